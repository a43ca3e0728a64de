namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// Implicit values from 0: BackUpIsNull is 0, system-restore states are 1–6 and data-disk
    /// states 7–11. The data-disk flow has no preview state.
    /// </summary>
    public enum RestoreViewProcessType
    {
        //备份文件不存在
        BackUpIsNull,

        //系统还原过程
        //解析备份,选择一种备份类型
        SystemRestoreProcessReadAndSelect,
        //导入备份
        SystemRestoreProcessImportDataSelect,
        //解析备份,内容预览
        SystemRestoreProcessResultPreview,
        //正在还原
        SystemRestoreProcessRestoring,
        //还原成功过
        SystemRestoreProcessSuccess,
        //还原失败过
        SystemRestoreProcessFailed,


        //数据盘还原过程
        //解析备份,选择一种备份类型
        DiskPartRestoreProcessReadAndSelect,
        //解析备份,导入备份
        DiskPartRestoreProcessImportDataSelect,
        //正在还原
        DiskPartRestoreProcessRestoring,
        //还原成功过
        DiskPartRestoreProcessSuccess,
        //还原失败过
        DiskPartRestoreProcessFailed,
    }
}
