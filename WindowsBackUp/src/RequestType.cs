/// <summary>
/// Request word of a data request to the base library.
/// </summary>
public enum RequestType : int
{
    Data = 1,
}
