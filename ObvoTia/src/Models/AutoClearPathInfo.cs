/*
 * A row for one path awaiting deletion. The cleanup server reads only Deleted_Dir_Path, which may
 * name a file or a folder, and Id, which it uses to mark the row once the path is cleared.
 */
namespace ObvoTia.Models;

public class AutoClearPathInfo
{
    /// <summary>
    /// 主键
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 任务ID
    /// </summary>
    public long TaskId { get; set; }

    /// <summary>
    /// 待删除路径
    /// </summary>
    public string Deleted_Dir_Path { get; set; }

    /// <summary>
    /// 待删除状态（200:未删除,201:已删除）
    /// </summary>
    public int Clear_States { get; set; }

    /// <summary>
    /// 清理方式（0:加入备份个数超过设定后剔除,1:新版本覆盖,2:用户在UI界面删除）
    /// </summary>
    public int Clear_Type { get; set; }

    /// <summary>
    /// 删除状态
    /// </summary>
    public int IsDeleted { get; set; }
}
