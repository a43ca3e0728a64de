namespace WindowsBackUp.Helper
{
    /// <summary>
    /// The five POINTs must stay in this order to match the native MINMAXINFO layout.
    /// </summary>
    public struct MINMAXINFO
    {
        public POINT ptReserved;

        public POINT ptMaxSize;

        public POINT ptMaxPosition;

        public POINT ptMinTrackSize;

        public POINT ptMaxTrackSize;
    }
}
