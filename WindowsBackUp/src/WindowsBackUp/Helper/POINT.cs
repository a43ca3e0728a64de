/*
 * A pair of 32-bit integer coordinates, used as the element type of MINMAXINFO.
 */
using System.Windows;

namespace WindowsBackUp.Helper;

public struct POINT
{
    public int x;
    public int y;
}
