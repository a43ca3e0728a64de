namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// 系统备份所有页面类型
    /// </summary>
    public enum RestoreViewProcessType
    {
        /// <summary>
        /// 本设备无备份记录
        /// </summary>
        BackUpIsNull,
        /// <summary>
        /// 一键还原第一步：数据读取与还原方式选择
        /// </summary>
        SystemRestoreProcessReadAndSelect,
        /// <summary>
        /// 一键还原第二步：导入备份数据
        /// </summary>
        SystemRestoreProcessImportDataSelect,
        /// <summary>
        /// 一键还原第三步：任务结果预览
        /// </summary>
        SystemRestoreProcessResultPreview,
        /// <summary>
        /// 一键还原第四步：正在还原
        /// </summary>
        SystemRestoreProcessRestoring,
        /// <summary>
        /// 一键还原第五步：还原成功
        /// </summary>
        SystemRestoreProcessSuccess,
        /// <summary>
        /// 一键还原第五步：还原失败
        /// </summary>
        SystemRestoreProcessFailed,

        /// <summary>
        /// 分区还原第一步：数据读取与还原方式选择
        /// </summary>
        DiskPartRestoreProcessReadAndSelect,
        /// <summary>
        /// 分区还原第二步：导入备份数据
        /// </summary>
        DiskPartRestoreProcessImportDataSelect,
        /// <summary>
        /// 分区还原第四步：正在还原
        /// </summary>
        DiskPartRestoreProcessRestoring,
        /// <summary>
        /// 分区还原第五步：还原成功
        /// </summary>
        DiskPartRestoreProcessSuccess,
        /// <summary>
        /// 分区还原第五步：还原失败
        /// </summary>
        DiskPartRestoreProcessFailed,

        /// <summary>
        /// 文件类型还原页面
        /// </summary>
        FileRestoreProcess,
    }
}
