namespace WindowsBackUp.Models
{
    using WindowsBackUp.Models.Enums;

    /// <summary>
    /// Mbr 检查分区操作
    /// </summary>
    public class CheckMBRPartResultData
    {
        /// <summary>
        /// Defaults to false until the check result is assigned.
        /// </summary>
        public bool Check_Result { get; set; }

        public TargetPartType PartType { get; set; }
    }
}
