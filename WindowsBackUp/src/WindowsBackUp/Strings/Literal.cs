namespace WindowsBackUp.Strings
{
    /// <summary>
    /// Keys of the file-backup completion messages in ComLangId.ListForFileBackUp.
    /// </summary>
    public static class Literal
    {
        public const string BackupTaskImageNotFound = nameof(BackupTaskImageNotFound);
        public const string BackupTaskSummaryUnavailable = nameof(BackupTaskSummaryUnavailable);
        public const string BackupTaskAllFilesFailed = nameof(BackupTaskAllFilesFailed);
        public const string CreateSuccessDocumentReturnedInvalidId = nameof(CreateSuccessDocumentReturnedInvalidId);
        public const string CreateSuccessDocumentFailed = nameof(CreateSuccessDocumentFailed);
        public const string UpdateBackupTaskCompleteStateFailed = nameof(UpdateBackupTaskCompleteStateFailed);
        public const string BackupTaskSummary = nameof(BackupTaskSummary);
        public const string BackupTaskImagePathUnavailable = nameof(BackupTaskImagePathUnavailable);
        public const string ResolveBackupTaskImagePathFailed = nameof(ResolveBackupTaskImagePathFailed);
        public const string ParseFailBackUpReceiveInfoFailed = nameof(ParseFailBackUpReceiveInfoFailed);
        public const string SendMarkProblemFilesStart = nameof(SendMarkProblemFilesStart);
    }
}
