namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// Values are implicit from None = 0, so inserting a member shifts every later message number.
    /// </summary>
    public enum MsgType
    {
        None,
        BackGray,
        IsEnabledWinCloseBtn,
        DeviceChanged,
        RefreshDisk,
        UpdateDisk,

        //前往特定的页面
        BackMainPage,
        BackupTaskList,
        BackupRestoreAllType,
        BackupArchiveManage,
        MakeRescueUSBPage,

        Load,
        CreateBackup,

        //查看任务任务详情
        CheckDetail,

        BlinkNotifyIcon,

        OnOpenThisApp,

        AddScheduledTask,

        UnRegisterActive,

        ChangeMenuLan
    }
}
