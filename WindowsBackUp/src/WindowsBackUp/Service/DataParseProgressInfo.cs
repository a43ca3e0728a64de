namespace WindowsBackUp.Service
{
    /// <summary>
    /// Progress reply. Writed_bytes is a double, so large counts are approximate rather than exact.
    /// </summary>
    public class DataParseProgressInfo
    {
        private double writed_bytes;
        public double Writed_bytes
        {
            get
            {
                return this.writed_bytes;
            }
            set
            {
                this.writed_bytes = value;
            }
        }
    }
}
