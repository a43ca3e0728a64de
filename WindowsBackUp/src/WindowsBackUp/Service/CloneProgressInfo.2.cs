using WindowsBackUp.Models;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Service
{
    public class CloneProgressInfo
    {
        /// <summary>
        /// ClonedSize is a signed long, while the Volume sizes are ulong.
        /// </summary>
        public long ClonedSize { get; set; }

        public string Letter { get; set; }

        public VolumeShadowsStatus VolumeshaodwsStatus { get; set; }
    }
}
