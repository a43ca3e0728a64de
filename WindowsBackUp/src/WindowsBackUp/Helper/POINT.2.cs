namespace WindowsBackUp.Helper
{
    /// <summary>
    /// Two ints, 8 bytes, in x then y order as in the native POINT.
    /// </summary>
    public struct POINT
    {
        public int x;

        public int y;
    }
}
