/*
 * Carries a single volume identifier string, which stays null until Volume_id is assigned.
 */
namespace WindowsBackUp.Service {
    public class VolumeNumberGetMsg
    {
        private string? volumeId;

        /// <summary>
        /// 卷ID号
        /// </summary>
        public string Volume_id
        {
            get { return volumeId; }
            set { volumeId = value; }
        }
    }
}
