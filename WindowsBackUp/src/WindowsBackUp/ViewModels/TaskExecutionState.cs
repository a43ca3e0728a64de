/*
 * Holds a snapshot of one task's progress: its status, percent done, bytes backed up, elapsed and
 * remaining time, backup GUID and start time. Each property wraps a plain field with no validation
 * or change notification, so callers must set every value themselves.
 */
using System;
using WindowsBackUp.Views;

namespace WindowsBackUp.ViewModels;
public class TaskExecutionState
{
    /// <summary>
    /// Defaults to TaskStatus2.Ready, the enum's zero value, until assigned.
    /// </summary>
    private TaskStatus2 excuteType;

    public TaskStatus2 ExcuteType
    {
        get
        {
            return excuteType;
        }

        set
        {
            excuteType = value;
        }
    }

    /// <summary>
    /// No range is enforced, so values outside 0 to 100 are stored as given.
    /// </summary>
    private int progress;
    public int Progress
    {
        get
        {
            return progress;
        }

        set
        {
            progress = value;
        }
    }
    private long backupedSize;
    public long BackupedSize
    {
        get
        {
            return backupedSize;
        }

        set
        {
            backupedSize = value;
        }
    }
    private TimeSpan elapsedTime;
    public TimeSpan ElapsedTime
    {
        get
        {
            return elapsedTime;
        }

        set
        {
            elapsedTime = value;
        }
    }
    private TimeSpan remainingTime;
    public TimeSpan RemainingTime
    {
        get
        {
            return remainingTime;
        }

        set
        {
            remainingTime = value;
        }
    }
    /// <summary>
    /// Null until assigned.
    /// </summary>
    private string backupGuid;
    public string BackupGuid
    {
        get
        {
            return backupGuid;
        }

        set
        {
            backupGuid = value;
        }
    }
    /// <summary>
    /// Null means no start time has been recorded.
    /// </summary>
    private DateTime? startTime;
    public DateTime? StartTime
    {
        get
        {
            return startTime;
        }

        set
        {
            startTime = value;
        }
    }
}
