using System;
using TS.MvvmLight.Command;

/// <summary>
/// View model of the backup plan dialog (DetailsWindow) for one task: the task id, whether the
/// plan is being edited or added, and the close request the window listens to.
/// </summary>
public sealed class BackupPlanDialogViewModel : FeedbackViewModelBase
{
    private EventHandler closeRequested;

    public BackupPlanDialogViewModel(long taskId, bool isEdit)
    {
        TaskId = taskId;
        IsEdit = isEdit;
    }

    public long TaskId { get; }

    public bool IsEdit { get; }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    public DelegateCommand CloseCommand => new DelegateCommand(RaiseCloseRequested);

    public void AddCloseHandler(EventHandler handler)
    {
        closeRequested += handler;
    }

    private void RaiseCloseRequested()
    {
        closeRequested?.Invoke(this, EventArgs.Empty);
    }
}
