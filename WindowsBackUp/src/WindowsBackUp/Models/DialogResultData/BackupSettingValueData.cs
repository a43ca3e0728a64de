/*
 * Pairs a plan-type code with one numeric setting value; neither value is range-checked here.
 */
namespace WindowsBackUp.Models.DialogResultData
{
    public class BackupSettingValueData
    {
        public int Plan_Type { get; set; }

        public long Num_Value { get; set; }
    }
}
