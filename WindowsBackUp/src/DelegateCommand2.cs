using System;
using System.Threading.Tasks;
using TS.MvvmLight.Command;

/// <summary>
/// 防止快速点击执行命令
/// </summary>
public sealed class DelegateCommand2 : DelegateCommandBase
{
    private readonly int delayMilliseconds;
    private bool isExecuting;
    private readonly Action execute;
    private readonly Func<bool> canExecute;

    /// <param name="action">Method to execute</param>
    /// <param name="_canExecute">可否执行的bool值</param>
    private DelegateCommand2(Action action, Func<bool> _canExecute)
    {
        if (action == null || _canExecute == null)
            throw new ArgumentNullException(nameof(action), "参数不能为空");
        execute = action;
        canExecute = _canExecute;
    }

    protected override bool CanExecute(object arg)
    {
        return !isExecuting && canExecute();
    }

    /// <summary>
    /// Re-entry is blocked from the start of the action until the delay elapses. The action runs
    /// synchronously on the caller's thread.
    /// </summary>
    protected override void Execute(object arg)
    {
        if (isExecuting) return;
        if (!CanExecute(arg)) return;
        isExecuting = true;
        execute?.Invoke();
        Task.Run(async () =>
        {
            await Task.Delay(delayMilliseconds).ConfigureAwait(false);
            // The flag is reset on a thread-pool thread.
            isExecuting = false;
        });
    }
}
