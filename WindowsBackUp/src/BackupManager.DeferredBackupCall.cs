/*
 * The result of a file-task command that BackupOperationContext.SendMessage hands to the UI
 * thread.
 */
public sealed partial class BackupManager
{
    private sealed class DeferredBackupCall
    {
        public BackupOperationContext Context;

        /// <summary>
        /// Whether the base library accepted the command.
        /// </summary>
        public bool IsForced;

        /// <summary>
        /// Failure text, or null when the command was accepted.
        /// </summary>
        public string Message;

        internal void Invoke()
        {
            Context.Owner.HandleTaskCommandResult(Context.TaskId, Context.Command, IsForced, Message);
        }
    }
}
