using ObvoTia.Helpers;
using Microsoft.Win32;
using System;

namespace ObvoTia.Helpers
{
    public class RegistryKeyHelper
    {
        /// <summary>
        /// Returns the BootId value as an int. Returns -1 when the key or value is missing or
        /// reading fails.
        /// </summary>
        public static int GetWindowsBootCount()
        {
            int result = -1;
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager\Memory Management\PrefetchParameters"))
                {
                    if (key != null)
                    {
                        var bootId = key.GetValue("BootId");
                        if (bootId != null)
                        {
                            // A value outside the int range or a non-numeric string throws here
                            // and yields -1.
                            result = Convert.ToInt32(bootId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Info("Get Windows Boot Count Error:" + ex.Message);
            }
            return result;
        }
    }
}
