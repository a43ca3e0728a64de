/// <summary>
/// Layout of a formatted size (SizeFormatter): None and Spaced put a space between the number
/// and the unit ("1.5 GB"), Compact writes them together ("1.5GB"), and B gives the size in
/// gigabytes whatever its magnitude.
/// </summary>
public enum FormatFlags : int
{
    None = 0,
    Compact = 1,
    Spaced = 2,
    B = 3,
}
