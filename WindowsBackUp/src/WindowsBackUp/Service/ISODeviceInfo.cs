namespace WindowsBackUp.Service
{
    using System.Collections.Generic;

    /// <summary>
    /// ISO信息
    /// </summary>
    public class ISODeviceInfo
    {
        private List<string> display_names;
        private List<string> names;
        private List<int> device_nums;
        private List<string> device_ids;
        /// <summary>
        /// Count is a plain stored field, not derived from the lists. Whoever fills the lists must
        /// set it to match.
        /// </summary>
        private int count;
        public List<string> Display_names
        {
            get
            {
                return this.display_names;
            }
            set
            {
                this.display_names = value;
            }
        }
        public List<string> Names
        {
            get
            {
                return this.names;
            }
            set
            {
                this.names = value;
            }
        }
        public List<int> Device_nums
        {
            get
            {
                return this.device_nums;
            }
            set
            {
                this.device_nums = value;
            }
        }
        /// <summary>
        /// This property is named DeviceId but returns the device_ids list. The list is null until
        /// assigned.
        /// </summary>
        public List<string> DeviceId
        {
            get
            {
                return this.device_ids;
            }
            set
            {
                this.device_ids = value;
            }
        }
        public int Count
        {
            get
            {
                return this.count;
            }
            set
            {
                this.count = value;
            }
        }
    }
}
