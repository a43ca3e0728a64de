/*
 * One backup plan record as the plan server reads and writes it. The server acts on PlanType 1 by
 * elapsed minutes and on PlanType 2 by boot count.
 */
namespace ObvoTia.Models;

/// <summary>
/// TimedPlanTime is read in the unit chosen by TimedTimeType. For startup plans,
/// CreatedWindowsStartCount is rewritten at each run and becomes the base for the next count.
/// </summary>
public class TaskExecutePlanInfo
{
    /// <summary>
    /// 主建ID
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 父类ID
    /// </summary>
    public long TaskId { get; set; }

    /// <summary>
    /// 计划类型:0:One Time, 1:Timed, 2:Startup
    /// </summary>
    public int PlanType { get; set; }

    /// <summary>
    /// 创建时间（Unix时间戳）
    /// </summary>
    public long CreateTime { get; set; }

    /// <summary>
    /// 创建时Windows启动次数
    /// </summary>
    public int CreatedWindowsStartCount { get; set; }

    /// <summary>
    /// 定时时间:备份时间点X时间后
    /// </summary>
    public long TimedPlanTime { get; set; }

    /// <summary>
    /// 计划时间类型：0：分钟，1：小时，2：天
    /// </summary>
    public int TimedTimeType { get; set; }

    /// <summary>
    /// 行为驱动：Windows启动后X次执行
    /// </summary>
    public int BehavePlanCount { get; set; }

    /// <summary>
    /// 是否开启自动清除
    /// </summary>
    public bool IsOpenAutoClean { get; set; }


    /// <summary>
    /// 保留备份最大数量
    /// </summary>
    public int CleanRetainMaxCount { get; set; }

    /// <summary>
    /// 删除状态
    /// </summary>
    public bool IsDeleted { get; set; }

    /// <summary>
    /// Copies every property into a new object. All of them are value types, so changing the copy
    /// never touches the original.
    /// </summary>
    public TaskExecutePlanInfo DeepCopy()
    {
        return new TaskExecutePlanInfo
        {
            Id = Id,
            TaskId = TaskId,
            PlanType = PlanType,
            CreateTime = CreateTime,
            CreatedWindowsStartCount = CreatedWindowsStartCount,
            TimedPlanTime = TimedPlanTime,
            TimedTimeType = TimedTimeType,
            BehavePlanCount = BehavePlanCount,
            IsOpenAutoClean = IsOpenAutoClean,
            CleanRetainMaxCount = CleanRetainMaxCount,
            IsDeleted = IsDeleted
        };
    }
}
