using System.Collections.Generic;

namespace WindowsBackUp.Strings
{
    /// <summary>
    /// Message formats of the file-backup completion, by Literal key. BackupTaskSummary is the
    /// summary stored with the success log; the others are log lines.
    /// </summary>
    public static class ComLangId
    {
        public static readonly Dictionary<string, string> ListForFileBackUp = new Dictionary<string, string>
        {
            { Literal.BackupTaskImageNotFound, "备份任务{0}的备份文件不存在：{1}" },
            { Literal.BackupTaskSummaryUnavailable, "备份任务{0}无法获取备份结果统计" },
            { Literal.BackupTaskAllFilesFailed, "备份任务{0}的所有文件都备份失败" },
            { Literal.CreateSuccessDocumentReturnedInvalidId, "创建备份成功文档返回的ID无效" },
            { Literal.CreateSuccessDocumentFailed, "备份任务{0}创建备份成功文档失败：{1}" },
            { Literal.UpdateBackupTaskCompleteStateFailed, "备份任务{0}更新完成状态失败" },
            { Literal.BackupTaskSummary, "已备份{0}个文件，共{1}个文件" },
            { Literal.BackupTaskImagePathUnavailable, "备份任务{0}无法获取备份文件路径" },
            { Literal.ResolveBackupTaskImagePathFailed, "备份任务{0}获取备份文件路径异常：{1}" },
            { Literal.ParseFailBackUpReceiveInfoFailed, "解析备份失败回执异常：" },
            { Literal.SendMarkProblemFilesStart, "显示备份失败的文件，共{0}个" },
        };
    }
}
