/*
 * Role of a partition on a disk: primary, logical or extended, with UnKnown as the default 0.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum NativePartitionType
    {
        UnKnown = 0,
        /// <summary>
        /// 主分区
        /// </summary>
        Primary = 1,
        /// <summary>
        /// 逻辑分区
        /// </summary>
        Logical =2,
        /// <summary>
        /// 扩展分区
        /// </summary>
        Extend = 3
    }
}
