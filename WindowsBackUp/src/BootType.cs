/// <summary>
/// Boot role of a partition in a restore preview.
/// </summary>
public enum BootType : int
{
    Other = 0,
    ESP = 1,
    System = 2,
    UEFI_MBR_System = 3,
}
