/// <summary>
/// Checks of the backup plan fields of the file-backup page. A failed check gives the language
/// key of its message.
/// </summary>
public static class PlanValidator
{
    public const string TimingInvalidKey = "PLAN_TIMING_INVALID";
    public const string BehaviorInvalidKey = "PLAN_BEHAVIOR_INVALID";
    public const string RetainInvalidKey = "PLAN_RETAIN_INVALID";

    /// <summary>
    /// A timed plan: a whole number of at least 1 in the chosen unit (0 minutes, 1 hours,
    /// 2 days).
    /// </summary>
    public static bool TryValidate(string timingValue, int timingUnit, out long interval, out string message)
    {
        message = null;
        if (timingUnit < 0 || timingUnit > 2 || !long.TryParse(timingValue, out interval) || interval < 1)
        {
            interval = 0L;
            message = TimingInvalidKey;
            return false;
        }
        return true;
    }

    /// <summary>
    /// A startup plan: a whole number of at least 1 starts.
    /// </summary>
    public static bool TryValidate(string behaviorCount, out int count, out string message)
    {
        message = null;
        if (!int.TryParse(behaviorCount, out count) || count < 1)
        {
            count = 0;
            message = BehaviorInvalidKey;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Automatic cleaning: when on, a whole number of at least 1 backups to keep. When off the
    /// count is not checked.
    /// </summary>
    public static bool TryValidate(bool autoClean, string retainCount, out int count, out string message)
    {
        message = null;
        count = 0;
        if (!autoClean)
        {
            return true;
        }
        if (!int.TryParse(retainCount, out count) || count < 1)
        {
            count = 0;
            message = RetainInvalidKey;
            return false;
        }
        return true;
    }
}
