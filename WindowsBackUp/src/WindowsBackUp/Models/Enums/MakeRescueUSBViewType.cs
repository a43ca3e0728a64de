/*
 * The four pages shown while making a rescue USB stick, numbered 0–3 in flow order: guide, in
 * progress, then success or failure.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum MakeRescueUSBViewType
    {
        /// <summary>
        /// 制作抢救U盘准备页面
        /// </summary>
        RescueUSBMakeGuid=0,

        /// <summary>
        /// 正在制作抢救U盘页面
        /// </summary>
        RescueUSBMaking=1,

        /// <summary>
        /// 制作成功页面
        /// </summary>
        RescueUSBMakeSuccess=2,

        /// <summary>
        /// 制作失败页面
        /// </summary>
        RescueUSBMakeFailed=3
    }
}
