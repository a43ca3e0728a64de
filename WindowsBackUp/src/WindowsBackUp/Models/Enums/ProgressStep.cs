/*
 * Steps of writing system media, numbered 0–3. TaskStep numbers these from 117, but BURNISO is 3
 * here and 119 there, so no fixed offset converts between them.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum ProgressStep
    {
        /// <summary>
        /// 下载配置环境
        /// </summary>
        CONFIGDOWNLOAD = 0x0,
        /// <summary>
        /// 下载高级环境
        /// </summary>
        PEDOWNLOAD = 0x1,
        /// <summary>
        /// 格式化过程
        /// </summary>
        FORMAT_PART = 0x2,
        /// <summary>
        /// 存储写入镜像
        /// </summary>
        BURNISO = 0x3
    }
}
