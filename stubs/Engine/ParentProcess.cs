// Stand-in for the backup engine BaseLib.exe: the id of the client process that started it.
using System;
using System.Diagnostics;
using System.IO;
using System.Management;

namespace EngineStandIn
{
    internal static class ParentProcess
    {
        private static int cached;

        public static int Id()
        {
            if (cached != 0) return cached;
            try
            {
                if (File.Exists("/proc/self/stat"))
                {
                    // "pid (comm) state ppid ...": comm may hold spaces, so read after the last ')'.
                    string stat = File.ReadAllText("/proc/self/stat");
                    cached = int.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]);
                }
                else
                {
                    int self = Process.GetCurrentProcess().Id;
                    using (var search = new ManagementObjectSearcher("SELECT ParentProcessId FROM Win32_Process WHERE ProcessId = " + self))
                    {
                        foreach (ManagementObject o in search.Get())
                        {
                            cached = Convert.ToInt32(o["ParentProcessId"]);
                        }
                    }
                }
            }
            catch (Exception)
            {
                cached = -1;
            }
            return cached;
        }

        public static bool IsAlive(int id)
        {
            try
            {
                using (var p = Process.GetProcessById(id))
                {
                    return !p.HasExited;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
