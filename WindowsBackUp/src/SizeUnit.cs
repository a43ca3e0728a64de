/// <summary>
/// How UnitFormatter writes a byte count: Byte and Auto in the fitting unit with the requested
/// decimals, Round in the fitting unit rounded to a whole number.
/// </summary>
public enum SizeUnit : int
{
    Byte = 0,
    Auto = 1,
    Round = 2,
}
