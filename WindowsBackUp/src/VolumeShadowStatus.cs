/// <summary>
/// Volume shadow copy state reported with clone progress.
/// </summary>
public enum VolumeShadowStatus : int
{
    None = 0,
    Creating = 1,
    Created = 2,
    Failed = 3,
}
