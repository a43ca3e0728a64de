/*
 * Kinds of in-app message: navigation, disk refresh, device changes, notifications, language
 * switches and completed size calculations.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum MsgType
    {
        None = 0,
        BackGray = 1,//窗体背景变灰或返回正常
        IsEnabledWinCloseBtn = 2,//是否启用窗体关闭按钮
        DeviceChanged = 3,//设备USB发送变化
        RefreshDisk = 4,//刷新磁盘信息
        UpdateDisk = 5,//开始更新磁盘信息
        BackMainPage = 6,//返回首页
        /// <summary>
        /// These numbers differ from MainWindowViewType. BackupTaskList is 7 here but 2 there, so
        /// converting between the two must go by name.
        /// </summary>
        BackupTaskList = 7,  //系统备份还原主页
        BackupRestoreAllType = 8,//系统备份还原详情页
        BackupArchiveManage = 9,//备份档案管理页
        MakeRescueUSBPage = 10,//制作抢救U盘页
        Load = 11,//窗体加载初始化数据
        CreateBackup = 12,//创建备份
        CheckDetail = 13,//查看任务详情
        BlinkNotifyIcon=14,//开始闪烁消息提醒通知
        OnOpenThisApp=15,//联动打开本应用
        AddScheduledTask=16,//增加计划任务，完成后刷写界面数据
        UnRegisterActive= 17, // 取消激活
        ChangeMenuLan= 18, // 菜单语言切换
        FileBackupSizeCalculated=19,//文件备份大小计算完成
    }
}
