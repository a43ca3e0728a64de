using System;
using System.Threading.Tasks;
using TS.MvvmLight.Command;
using WindowsBackUp.Helper;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Views;

/// <summary>
/// View model of the backup plan dialog (DetailsWindow). The plan is the row the service reads from
/// task_execute_plan: its type (0 none, 1 timed, 2 boot count), the interval and its unit (0 min,
/// 1 h, 2 d), the boot count, auto-clean and the retained count. For a task being created
/// (ShowCommonDialog(-1, true)) the confirmed plan goes back as JSON in Result.ResultData, and the
/// creating page saves it with the new task id. For a saved task (ShowCommonDialog(taskId, false))
/// the stored plan is loaded and the confirmed plan is saved at once.
/// </summary>
public sealed class BackupPlanDialogViewModel : FeedbackViewModelBase
{
    private EventHandler closeRequested;

    private FileBackupPlanType planType = FileBackupPlanType.Timing;
    private string timingValue = "1";
    private int timingUnit = 1;
    private string behaviorCount = string.Empty;
    private bool autoClean;
    private string retainCount = string.Empty;
    private string validationMessage = string.Empty;

    /// <summary>
    /// isNewTask is the window's second argument: true while a task is being created (no task id
    /// yet), false for the saved plan of taskId.
    /// </summary>
    public BackupPlanDialogViewModel(long taskId, bool isNewTask)
    {
        TaskId = taskId;
        IsNewTask = isNewTask;
        if (!isNewTask)
        {
            LoadStoredPlan();
        }
    }

    public long TaskId { get; }

    public bool IsNewTask { get; }

    /// <summary>
    /// What the window hands back through its Tag; DialogResult stays false until a plan is
    /// confirmed.
    /// </summary>
    public CommonDialogResult Result { get; } = new CommonDialogResult();

    public FileBackupPlanType PlanType
    {
        get => planType;
        set
        {
            if (planType != value)
            {
                planType = value;
                RaisePropertyChanged(nameof(PlanType));
            }
        }
    }

    /// <summary>
    /// The interval of a timed plan as typed; PlanValidator parses it on confirm.
    /// </summary>
    public string TimingValue
    {
        get => timingValue;
        set
        {
            if (timingValue != value)
            {
                timingValue = value;
                RaisePropertyChanged(nameof(TimingValue));
            }
        }
    }

    /// <summary>
    /// 0 minutes, 1 hours, 2 days (timed_time_type).
    /// </summary>
    public int TimingUnit
    {
        get => timingUnit;
        set
        {
            if (timingUnit != value)
            {
                timingUnit = value;
                RaisePropertyChanged(nameof(TimingUnit));
            }
        }
    }

    /// <summary>
    /// The number of system starts of a boot-count plan as typed.
    /// </summary>
    public string BehaviorCount
    {
        get => behaviorCount;
        set
        {
            if (behaviorCount != value)
            {
                behaviorCount = value;
                RaisePropertyChanged(nameof(BehaviorCount));
            }
        }
    }

    public bool AutoClean
    {
        get => autoClean;
        set
        {
            if (autoClean != value)
            {
                autoClean = value;
                RaisePropertyChanged(nameof(AutoClean));
            }
        }
    }

    /// <summary>
    /// How many backups auto-clean keeps, as typed; checked only while AutoClean is on.
    /// </summary>
    public string RetainCount
    {
        get => retainCount;
        set
        {
            if (retainCount != value)
            {
                retainCount = value;
                RaisePropertyChanged(nameof(RetainCount));
            }
        }
    }

    /// <summary>
    /// The text of the last refused entry (PlanValidator's message) or of a failed save; empty
    /// otherwise.
    /// </summary>
    public string ValidationMessage
    {
        get => validationMessage;
        private set
        {
            if (validationMessage != value)
            {
                validationMessage = value;
                RaisePropertyChanged(nameof(ValidationMessage));
            }
        }
    }

    /// <summary>
    /// 确定
    /// </summary>
    public DelegateCommand ConfirmCommand => new DelegateCommand(ConfirmPlan);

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

    /// <summary>
    /// Shows the task's stored plan; with none stored (or when it cannot be read) the dialog starts
    /// from the defaults.
    /// </summary>
    private void LoadStoredPlan()
    {
        try
        {
            // Run off the calling (UI) thread so the helper's awaits cannot wait for it.
            TaskExecutePlanInfo plan = Task.Run(() => BackupDataAccessHelper.Instance.GetTaskExecutePlanByTaskIdAsync(TaskId)).GetAwaiter().GetResult();
            if (plan == null)
            {
                return;
            }
            PlanType = (FileBackupPlanType)plan.PlanType;
            if (plan.PlanType == (int)FileBackupPlanType.Timing)
            {
                TimingValue = plan.TimedPlanTime.ToString();
                TimingUnit = plan.TimedTimeType;
            }
            else if (plan.PlanType == (int)FileBackupPlanType.Behavior)
            {
                BehaviorCount = plan.BehavePlanCount.ToString();
            }
            AutoClean = plan.IsOpenAutoClean;
            RetainCount = plan.CleanRetainMaxCount > 0 ? plan.CleanRetainMaxCount.ToString() : string.Empty;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "读取任务执行计划失败，TaskId = " + TaskId);
        }
    }

    /// <summary>
    /// Checks the entries with PlanValidator (the plan's own field, then the retained count) and
    /// stays open with its message when one is refused. Otherwise builds the plan row: a timed plan
    /// counts from now, a boot-count plan from the current boot count.
    /// </summary>
    private void ConfirmPlan()
    {
        string message = null;
        long interval = 0L;
        int bootCount = 0;
        bool valid;
        switch (PlanType)
        {
            case FileBackupPlanType.Timing:
                valid = PlanValidator.TryValidate(TimingValue, TimingUnit, out interval, out message);
                break;
            case FileBackupPlanType.Behavior:
                valid = PlanValidator.TryValidate(BehaviorCount, out bootCount, out message);
                break;
            default:
                valid = true;
                break;
        }
        int retain = 0;
        if (!valid || !PlanValidator.TryValidate(AutoClean, RetainCount, out retain, out message))
        {
            ValidationMessage = Localizer.GetLanguageStr(message);
            return;
        }

        TaskExecutePlanInfo plan = new TaskExecutePlanInfo
        {
            TaskId = TaskId,
            PlanType = (int)PlanType,
            CreateTime = TimeConverter.GetNativeTimestampFromDateTime(DateTime.UtcNow),
            IsOpenAutoClean = AutoClean,
            CleanRetainMaxCount = retain,
            IsDeleted = false
        };
        if (PlanType == FileBackupPlanType.Timing)
        {
            plan.TimedPlanTime = interval;
            plan.TimedTimeType = TimingUnit;
        }
        else if (PlanType == FileBackupPlanType.Behavior)
        {
            plan.BehavePlanCount = bootCount;
            plan.CreatedWindowsStartCount = RegistryReader.ReadVersionFromRegistry();
        }

        // A saved task's plan is stored now; a new task's plan is saved by its page with the new id.
        if (!IsNewTask)
        {
            try
            {
                long planId = Task.Run(() => BackupDataAccessHelper.Instance.CreateOrUpdateTaskExecutePlanAsync(plan)).GetAwaiter().GetResult();
                if (planId <= 0)
                {
                    ValidationMessage = Localizer.GetLanguageStr("BACK_UP_UNKNOWN_ERROR");
                    return;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "保存任务执行计划失败，TaskId = " + TaskId);
                ValidationMessage = Localizer.GetLanguageStr("BACK_UP_UNKNOWN_ERROR");
                return;
            }
        }
        Result.ResultData = plan.SerializeJson();
        ValidationMessage = string.Empty;
        Result.DialogResult = true;
        RaiseCloseRequested();
    }
}
