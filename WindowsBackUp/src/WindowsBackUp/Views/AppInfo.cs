using System;
using System.IO;
using System.Reflection;
using TS.MvvmLight;

namespace WindowsBackUp.Views
{
    public static class AppInfo
    {
        public static readonly string AppTitle = string.Empty;

        public static readonly string AppTrademark = string.Empty;

        public static readonly string AppCopyright = string.Empty;

        public static readonly string FullVersion = string.Empty;

        public static readonly string ShortVersion = string.Empty;

        public static readonly DateTime BuildDate = DateTime.Now;

        public static readonly bool IsSpecialBuild = false;

        static AppInfo()
        {
            // In the designer the fields keep their initial values: empty strings, the time the
            // type loaded, and false.
            if (ViewModelBase.IsInDesignModeStatic)
            {
                return;
            }
            Assembly assembly = Assembly.GetEntryAssembly();
            AppInfo.FullVersion = assembly.GetName().Version.ToString(4);
            AppInfo.ShortVersion = assembly.GetName().Version.ToString(3);
            // The build date is the last write time of the executable file, in local time.
            AppInfo.BuildDate = File.GetLastWriteTime(Assembly.GetEntryAssembly().Location);
            AppInfo.AppTitle = assembly.GetCustomAttribute<AssemblyTitleAttribute>().Title;
            AppInfo.AppTrademark = assembly.GetCustomAttribute<AssemblyTrademarkAttribute>().Trademark;
            AppInfo.AppCopyright = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright;
            // True when the trademark starts with one resource string or ends with another,
            // ignoring case.
            AppInfo.IsSpecialBuild = AppInfo.AppTrademark.StartsWith(StringResources.eco(1380008491), StringComparison.OrdinalIgnoreCase) || AppInfo.AppTrademark.EndsWith(StringResources.eco(1380007985), StringComparison.OrdinalIgnoreCase);
        }
    }
}
