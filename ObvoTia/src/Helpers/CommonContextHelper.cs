using System;
using System.Diagnostics;
using System.Linq;

namespace ObvoTia.Helpers
{
    public class CommonContextHelper
    {
        /// <summary>
        /// Input is seconds, and the result is UTC: 86400 gives 1970-01-02 00:00 UTC.
        /// </summary>
        public static DateTime ConvertFromUnixTimestamp(long unixTimestamp)
        {
            // 使用UTC时间作为基础
            DateTime baseTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // 添加秒数并返回UTC时间
            return baseTime.AddSeconds(unixTimestamp);
        }
        /// <summary>
        /// Any error is logged and reported as not running.
        /// </summary>
        public static bool IsWpfAppRunning(string processName)
        {
            try
            {
                return Process.GetProcessesByName(processName).Any();
            }
            catch (Exception ex)
            {
                LoggerHelper.Info($"Is App Running Error:" + ex.Message);
                return false;
            }

        }
        /// <summary>
        /// Failures are only logged; callers get no result.
        /// </summary>
        public static void StartWpfApp(string exePath)
        {
            try
            {
                var isStartUpSuccess = CreateSchtasksHelper.PassUsersPermissionStartApp(exePath, "/servicestart");
                LoggerHelper.Info($"Start Up App result:{isStartUpSuccess}");
            }
            catch (Exception ex)
            {
                LoggerHelper.Info($"Start Up App Error:" + ex.Message);
            }

        }
    }
}
