/// <summary>
/// Mount mode of a partition (PartitionItem.Mount_mod).
/// </summary>
public enum MountState : int
{
    UNMOUNT = 0,
    MOUNT = 1,
}
