/*
 * Pairs a check's pass or fail flag with the partition type it reports.
 */
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models
{
    public class CheckMBRPartResultData
    {
        public bool Check_Result { get; set; }

        public TargetPartType PartType { get; set; }
    }
}
