using System;
using System.Diagnostics;
using System.IO;

public static class ProcessHelper
{
    /// <summary>
    /// Despite the name, this runs "del" on the file through an elevated hidden shell. Errors,
    /// including a declined elevation prompt, are swallowed.
    /// </summary>
    public static void OpenFile(string path)
    {
        try
        {
            if (File.Exists(path) && IsSafeArgument(path))
            {
                Process p = StartHiddenProcess(@"del " + path + @"");
            }

        }
        catch
        {
        }
    }

    /// <summary>
    /// Despite the name, this runs "rd" with /s/q on the folder.
    /// </summary>
    public static void OpenFolder(string path)
    {
        try
        {
            if (Directory.Exists(path) && IsSafeArgument(path))
            {
                Process p = StartHiddenProcess(@"rd " + path + @"/s/q");
            }

        }
        catch
        {
        }
    }

    /// <summary>
    /// Runs "md" on the path.
    /// </summary>
    public static void OpenDirectory(string path)
    {
        try
        {
            if (Directory.Exists(path) && IsSafeArgument(path))
            {
                Process p = StartHiddenProcess(@"md " + path + @"");
            }

        }
        catch
        {
        }
    }

    /// <summary>
    /// The path goes into the /c command line unquoted. Shell metacharacters and line breaks are
    /// therefore rejected.
    /// </summary>
    private static bool IsSafeArgument(string value)
    {
        return value.IndexOfAny(new[] { '&', '|', '<', '>', '^', '"', '%', '\r', '\n' }) < 0;
    }

    public static Process StartHiddenProcess(string str)
    {
        // Trailing '&' characters are trimmed before "&exit" is appended.
        str = str.Trim().TrimEnd('&') + @"&exit";
        string file = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.System), @"cmd.exe");
        ProcessStartInfo info = new ProcessStartInfo();
        info.FileName = file;
        info.WorkingDirectory = Path.GetDirectoryName(file);
        // The "runas" verb only takes effect with UseShellExecute set to true, and it triggers an
        // elevation prompt.
        info.UseShellExecute = true;
        info.WindowStyle = ProcessWindowStyle.Hidden;
        info.CreateNoWindow = true;
        info.Verb = @"runas";
        info.Arguments = @"/c " + str;
        Process p = System.Diagnostics.Process.Start(info);
        return p;
    }
    public static int RunCommand(string cmd, out string output, out string error)
    {
        output = string.Empty;
        error = string.Empty;
        Process p = new Process();
        p.StartInfo.FileName = "cmd.exe";
        p.StartInfo.Arguments = "/c " + cmd;
        p.StartInfo.CreateNoWindow = true;
        // Redirecting output requires UseShellExecute to be false.
        p.StartInfo.UseShellExecute = false;
        p.StartInfo.RedirectStandardOutput = true;
        p.StartInfo.RedirectStandardError = true;
        p.Start();
        //这里分别获取输出流和错误信息  
        output = p.StandardOutput.ReadToEnd();
        error = p.StandardError.ReadToEnd();
        p.WaitForExit();
        return 0;
    }
}
