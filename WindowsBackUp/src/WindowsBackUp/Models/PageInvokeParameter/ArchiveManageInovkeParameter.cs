/*
 * Tells the archive management page why it is opened, with task and archive IDs that default to 0.
 */
namespace WindowsBackUp.Models.PageInvokeParameter
{
    public class ArchiveManageInovkeParameter
    {
        public Enums.ArchiveManageInovkeType PageInovkeType { get; set; }

        public long Task_ID { get; set; } = 0;

        public long Archive_ID { get; set; } = 0;
    }
}
