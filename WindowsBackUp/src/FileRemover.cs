using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Runs a helper command line and deletes single files.
/// </summary>
public static class FileRemover
{
    /// <summary>
    /// Runs a command line whose first token (quoted or not) is the program and the rest its
    /// arguments; waits for it and returns its standard output and error output.
    /// </summary>
    public static void RunCommand(string commandLine, out string output, out string error)
    {
        output = string.Empty;
        error = string.Empty;
        string text = (commandLine ?? string.Empty).Trim();
        string program;
        string arguments;
        if (text.StartsWith("\"", StringComparison.Ordinal))
        {
            int end = text.IndexOf('"', 1);
            program = end > 0 ? text.Substring(1, end - 1) : text.Trim('"');
            arguments = end > 0 ? text.Substring(end + 1).Trim() : string.Empty;
        }
        else
        {
            int space = text.IndexOf(' ');
            program = space > 0 ? text.Substring(0, space) : text;
            arguments = space > 0 ? text.Substring(space + 1).Trim() : string.Empty;
        }
        using (Process process = new Process())
        {
            process.StartInfo = new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            process.Start();
            var errorTask = process.StandardError.ReadToEndAsync();
            output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            error = errorTask.Result;
        }
    }

    /// <summary>
    /// Deletes the file if it exists; a failure is logged.
    /// </summary>
    public static void DeleteFileIfExists(string filePath)
    {
        try
        {
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                File.SetAttributes(filePath, FileAttributes.Normal);
                File.Delete(filePath);
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex, "删除文件失败：" + filePath);
        }
    }
}
