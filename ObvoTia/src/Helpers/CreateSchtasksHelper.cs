using System;
using System.Diagnostics;
using System.IO;

namespace ObvoTia.Helpers
{
    /// <summary>
    /// Wraps schtasks.exe to query, create and run a scheduled task. Each method reports failure as
    /// false and does not throw.
    /// </summary>
    public class CreateSchtasksHelper
    {
        public const string _planTaskName = "RALLEBEXBackupService_WakeUpMainApp";

        /// <summary>
        /// Prefers the full path in the system folder. If that file is missing, the bare name is
        /// used and found through the search path at start.
        /// </summary>
        private static string GetSchtasksPath()
        {
            string systemPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "schtasks.exe");

            if (File.Exists(systemPath))
            {
                return systemPath;
            }

            return "schtasks.exe";
        }

        /// <summary>
        /// A double quote inside a value would close the quoted argument early and change the
        /// schtasks command line, so callers refuse such input. Null entries are skipped.
        /// </summary>
        private static bool ContainsQuote(params string[] values)
        {
            foreach (string value in values)
            {
                if (value != null && value.Contains("\""))
                {
                    return true;
                }
            }
            return false;
        }

        public static Boolean IsTaskExists(string sc_path, string taskName)
        {
            try
            {
                if (ContainsQuote(taskName))
                {
                    return false;
                }

                using (Process process = new Process())
                {
                    process.StartInfo.FileName = sc_path;
                    process.StartInfo.Arguments = $"/Query /TN \"{taskName}\"";
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;
                    process.Start();
                    // Exit code 0 means schtasks found the task. Any other code, a quote in the
                    // name or an exception reads as "not found".
                    process.WaitForExit();
                    return process.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Info("Check Task Exists Error: " + ex.Message);
                return false;
            }
        }

        public static Boolean CreateAppWakeUpPlanTask(string sc_path, string taskName, string exePath, string arg)
        {
            bool isSuccess = false;
            try
            {
                if (ContainsQuote(taskName, exePath, arg, Environment.UserName))
                {
                    return false;
                }

                // The single quotes inside /TR keep an exe path with spaces as one token. /F
                // replaces an existing task of the same name. /RL HIGHEST runs it with the user's
                // highest privileges.
                string arguments = $"/Create /TN \"{taskName}\" /TR \"'{exePath}' {arg}\" /SC ONCE /ST 23:59 /RU \"{Environment.UserName}\" /RL HIGHEST /F";
                Process process = Process.Start(new ProcessStartInfo
                {
                    FileName = sc_path,
                    Arguments = arguments,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                });

                try
                {
                    process.WaitForExit();

                    string output = process.StandardOutput.ReadToEnd();
                    string error = process.StandardError.ReadToEnd();
                    // Only exit code 0 counts as created. An exception also leaves the result
                    // false.
                    isSuccess = process.ExitCode == 0;
                }
                finally
                {
                    process?.Dispose();
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Info("Create App Wake Up Plan Task Error:" + ex.Message);
            }

            return isSuccess;
        }

        public static Boolean RunTask(string sc_path, string taskName)
        {
            bool isSuccess = false;
            try
            {
                if (ContainsQuote(taskName))
                {
                    return false;
                }

                string arguments = $"/Run /TN \"{taskName}\"";
                Process process = Process.Start(new ProcessStartInfo
                {
                    FileName = sc_path,
                    Arguments = arguments,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                });

                try
                {
                    process.WaitForExit();

                    string output = process.StandardOutput.ReadToEnd();
                    string error = process.StandardError.ReadToEnd();
                    // The error text is logged on every run, even when it is empty.
                    LoggerHelper.Info("Run Task Error Str:" + error);
                    isSuccess = process.ExitCode == 0;

                }
                finally
                {
                    process?.Dispose();
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Info("Run Task Error:" + ex.Message);
            }

            return isSuccess;
        }

        /// <summary>
        /// Never creates the task. Returns false when _planTaskName is not registered or cannot be
        /// run.
        /// </summary>
        public static Boolean PassUsersPermissionStartApp(string app_path, string arg)
        {
            bool isSuccess = false;
            try
            {
                string sc_path = GetSchtasksPath();
                if (IsTaskExists(sc_path, _planTaskName))
                {
                    LoggerHelper.Info("exists run");
                    isSuccess = RunTask(sc_path, _planTaskName);
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Info("Pass Users Permission Start App" + ex.Message);
            }

            return isSuccess;
        }
    }

}
