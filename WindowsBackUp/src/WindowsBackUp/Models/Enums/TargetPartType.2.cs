namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// None is 0 and the part kinds follow implicitly, from MainPart at 1 to WRE at 6.
    /// </summary>
    public enum TargetPartType
    {
        //虚拟分区，意味着用户没有做任何设置，需要使用系统自动分配分区
        None = 0,
        MainPart,//操作系统分区
        LogicalPart,//逻辑分区
        BaseDataPart,//基础数据分区
        EFI,//启动分区
        MSR,//保留分区
        WRE//恢复分区
    }
}
