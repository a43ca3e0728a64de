using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Views;

/// <summary>
/// 模板选择器：把备份日志转成对应的 DataTemplate
/// </summary>
[ValueConversion(typeof(BackupLogModel), typeof(DataTemplate))]
public sealed class BackupLogTemplateSelector : DataTemplateSelector {
    /// <summary>
    /// Each template is assigned from XAML. A template left unset makes its status return null.
    /// </summary>
    public DataTemplate? CreateTemplate { get; set; } //创建备份日志
    public DataTemplate? ExecuteSuccessTemplate { get; set; } //创建备份成功
    public DataTemplate? ExecuteFailedTemplate { get; set; } //创建备份失败
    public DataTemplate? RestoreSuccessTemplate { get; set; } //恢复备份成功
    public DataTemplate? RestoreFailedTemplate { get; set; } //恢复备份失败
    public DataTemplate? DeleteSuccessTemplate { get; set; } //删除成功
    public DataTemplate? UserImportTemplate { get; set; } //导入成功

    /// <summary>
    /// This returns null for items that are not BackupLogModel and for unlisted statuses. WPF then
    /// shows the item with its default presentation.
    /// </summary>
    public override DataTemplate? SelectTemplate(object item, DependencyObject container) {
        if (item is BackupLogModel backupLogModel) {
            // Only ExcuteStatus decides the template. A new BackupLogType member needs its own
            // case and property here.
            switch (backupLogModel.ExcuteStatus) {
                case BackupLogType.CreateBackupTask:
                    return CreateTemplate;
                case BackupLogType.ExecuteBackupTaskSuccess:
                    return ExecuteSuccessTemplate;
                case BackupLogType.ExecuteBackupTaskFailed:
                    return ExecuteFailedTemplate;
                case BackupLogType.ExecuteRestoreTaskSuccess:
                    return RestoreSuccessTemplate;
                case BackupLogType.ExecuteRestoreTaskFailed:
                    return RestoreFailedTemplate;
                case BackupLogType.DeleteBackupSuccessDoccument:
                    return DeleteSuccessTemplate;
                case BackupLogType.UserImport:
                    return UserImportTemplate;
            }
        }

        return null;
    }
}
