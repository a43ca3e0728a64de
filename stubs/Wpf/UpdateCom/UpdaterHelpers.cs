// Stand-in for the maker's UpdateCom library (UpdateCom.Helpers): the auto-updater's update check
// and its logger. The stand-in makes no network access: an update check does nothing.
using System.Globalization;
using System.Windows;
using TS.Base;

namespace UpdateCom.Helpers
{
    public static class UpdaterHelper
    {
        public static void CheckUpdateWithAutoCheck(CultureInfo culture, int pid, Window owner)
        {
        }

        public static void CheckUpdateWithMenu(CultureInfo culture, int pid, Window owner)
        {
        }
    }

    /// <summary>The updater's logger; with no update check there is nothing to log.</summary>
    public static class LogHelper
    {
        public static void InitLogger(ILogBase log)
        {
        }
    }
}
