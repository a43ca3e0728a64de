namespace ObvoTia.Models
{
    /// <summary>
    /// A database row naming a folder queued for clearing. Id is the key marked when the clearing
    /// succeeds.
    /// </summary>
    public class AutoClearPathInfo
    { 
        public long Id { get; set; }
        public long TaskId { get; set; }
        public string Deleted_Dir_Path { get; set; }
        public int Clear_States { get; set; }
        public int Clear_Type { get; set; }
        public int IsDeleted { get; set; }
    }
}
