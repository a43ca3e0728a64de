using System;
using Microsoft.Win32;

/// <summary>
/// 获取ULS特定信息
/// </summary>
public sealed class RegistryHelper
{
    #region public static function

    /// <summary>
    ///  [辅助] 获取ULS冻结机制 0： 不生效 ， 1： 生效
    /// </summary>
    /// <returns></returns>
    public static int ReadRegistryInt()
    {
        RegistryKey myKey = null;
        object oResult = null;
        // Stays -1 when the key or the ULS_ENABLE value is missing, or when reading or converting
        // it throws. Otherwise it holds the stored value, whatever it is.
        int result = -1;
        try
        {
            // Opened read-only and disposed in finally on every path.
            myKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\BackupRestore\\FilesNotToSnapshot", false);
            if (myKey != null)
            {
                oResult = myKey.GetValue("ULS_ENABLE");
                if (oResult != null)
                {
                    result = Convert.ToInt32(oResult);
                }
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogInfo("GetUlsFreezeState exception!ex=" + ex.Message);
        }
        finally
        {
            if (myKey != null)
                myKey.Dispose();
        }

        return result;
    }

    #endregion public static function
}
