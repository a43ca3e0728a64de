using System.Collections.Generic;
using System.IO;

/// <summary>
/// Drive letters for restored partitions.
/// </summary>
public static class LetterAllocator
{
    /// <summary>
    /// The first letter from D: to Z: that is neither in use on this computer nor among the
    /// letters already given ("E:" or "E"); empty when none is left.
    /// </summary>
    public static string GetFreeDriveLetter(List<string> usedLetters)
    {
        HashSet<char> used = new HashSet<char>();
        foreach (string letter in usedLetters ?? new List<string>())
        {
            if (!string.IsNullOrWhiteSpace(letter))
            {
                used.Add(char.ToUpperInvariant(letter.Trim()[0]));
            }
        }
        foreach (DriveInfo drive in DriveInfo.GetDrives())
        {
            if (!string.IsNullOrEmpty(drive.Name))
            {
                used.Add(char.ToUpperInvariant(drive.Name[0]));
            }
        }
        for (char c = 'D'; c <= 'Z'; c++)
        {
            if (!used.Contains(c))
            {
                return c + ":";
            }
        }
        return string.Empty;
    }
}
