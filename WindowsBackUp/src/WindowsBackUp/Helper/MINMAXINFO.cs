/*
 * Holds five integer point pairs that give a window's maximized size and position and its
 * tracking-size limits.
 */
using System.Windows;

namespace WindowsBackUp.Helper
{
    public struct MINMAXINFO
    {
        public POINT ptReserved;
        public POINT ptMaxSize;
        public POINT ptMaxPosition;
        public POINT ptMinTrackSize;
        public POINT ptMaxTrackSize;
    }
}
