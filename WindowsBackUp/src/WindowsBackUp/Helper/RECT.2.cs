namespace WindowsBackUp.Helper
{
    /// <summary>
    /// Width is right - left; for example, left 10 and right 110 give a width of 100.
    /// </summary>
    public struct RECT
    {
        public int left;

        public int top;

        public int right;

        public int bottom;
    }
}
