/*
 * Another name of LanguageManager: every lookup here is LanguageManager's. The Log* constants
 * are the fixed log lines and file-name parts of the backup-log page.
 */
using System;
using TS.Language;

namespace WindowsBackUp.Views
{
    public static class Localizer
    {
        public const string LogFresh = "刷新备份日志列表";
        public const string LogFreshTaskClear = "清空日志任务列表";
        public const string LogFreshTaskNew = "新建日志任务列表";
        public const string LogFreshModelClear = "清空日志列表";
        public const string LogFreshModelNew = "新建日志列表";
        public const string LogFreshAllTask = "添加全部任务项";
        public const string LogFreshLocal = "添加本地日志项";
        public const string LogFreshConnLogNoData = "没有备份任务，仅加载日志";
        public const string LogFreshBackLogModel = "加载的备份日志数量";
        public const string LogFreshBackLogNo = "没有备份日志";
        public const string LogFreshTotal = "日志任务数量";
        public const string LogFreshTotalList = "日志数量";
        public const string LogFreshException = "刷新备份日志列表异常";
        public const string LogSavePath = "未选择日志保存路径：";
        public const string LogSaveFileFormat = "yyyyMMddHHmmss";
        public const string LogSaveFileBack = "BackupLog_";
        public const string LogSaveFileExtension = ".txt";
        public const string LogSaveException = "导出备份日志异常：";
        public const string LogFolderOpenFailedNoExit = "打开日志所在文件夹失败，文件夹不存在：";
        public const string LogFolderOpenFailedException = "打开日志所在文件夹异常：";

        public static LanguageManager Instance => LanguageManager.Instance;

        public static LanguageManager Manager => LanguageManager.Instance;

        /// <summary>
        /// Name of the log-list entry that shows the logs of every task.
        /// </summary>
        public static string AllTask => LanguageManager.Translate(nameof(AllTask));

        /// <summary>
        /// Name of the log-list entry that shows the logs that belong to no task.
        /// </summary>
        public static string LocalLog => LanguageManager.Translate(nameof(LocalLog));

        public static string Translate(string key) => LanguageManager.Translate(key);

        public static string GetString(string key) => LanguageManager.Translate(key);

        public static string Get(string key) => LanguageManager.Translate(key);

        public static string GetLanguageStr(string key) => LanguageManager.Translate(key);

        public static string FindLanguageValueByKey(string key) => LanguageManager.Translate(key);

        /// <summary>
        /// Null when the resource has no text for the key.
        /// </summary>
        public static string GetText(string key) => LanguageManager.GetText(key);

        /// <summary>
        /// The language flag and change notification.
        /// </summary>
        public static class LanguageEvents
        {
            public static bool IsArab => LanguageManager.ArabAttachProperty2.IsArab;

            public static void AddChangedHandler(EventHandler<LanguageChangedEventArgs> handler) => LanguageManager.Instance.AddLanguageChangedHandler(handler);

            public static void RemoveChangedHandler(EventHandler<LanguageChangedEventArgs> handler) => LanguageManager.Instance.RemoveLanguageChangedHandler(handler);
        }
    }
}
