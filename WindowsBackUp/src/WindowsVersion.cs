/// <summary>
/// Windows version of the running system. The WIN_* names are the same values as the Win*
/// names; the Win_20xx and Win_Other values are the server editions and anything else.
/// </summary>
public enum WindowsVersion : int
{
    Vista = 0,
    Win7 = 1,
    Win8 = 2,
    Win81 = 3,
    Win10 = 4,
    Win11 = 5,
    PE = 6,
    Win_2008 = 7,
    Win_2008R2 = 8,
    Win_2012 = 9,
    Win_2012R2 = 10,
    Win_Other = 11,
    WIN_7 = Win7,
    WIN_8 = Win8,
    WIN_81 = Win81,
    WIN_10 = Win10,
    WIN_11 = Win11,
}
