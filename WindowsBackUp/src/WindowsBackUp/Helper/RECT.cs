using System.Windows.Controls;

namespace WindowsBackUp.Helper
{
    /// <summary>
    /// 矩形结构用于表示屏幕上的一个矩形区域。
    /// </summary>
    public struct RECT
    {
        /// <summary>
        /// 矩形的左边界位置。
        /// </summary>
        public int left;
        /// <summary>
        /// 矩形的上边界位置。
        /// </summary>
        public int top;
        /// <summary>
        /// 矩形的右边界位置。
        /// </summary>
        public int right;
        /// <summary>
        /// 矩形的下边界位置。
        /// </summary>
        public int bottom;
    }

}
