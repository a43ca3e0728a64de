namespace WindowsBackUp.Service
{
    /// <summary>
    /// Adds Is_quick to CommonMsg. It is false unless the caller sets it.
    /// </summary>
    public class FormatMsg : CommonMsg
    {
        private bool is_quick;
        public bool Is_quick
        {
            get
            {
                return this.is_quick;
            }
            set
            {
                this.is_quick = value;
            }
        }
    }
}
