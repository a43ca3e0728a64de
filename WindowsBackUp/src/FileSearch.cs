using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using WindowsBackUp;

/// <summary>
/// 文件搜索工具类
/// </summary>
public static partial class FileSearch
{
    /// <summary>
    /// 递归枚举当前目录下的所有文件和文件夹 [非递归枚举，枚举方式不是深度优先，深度优先不太准确]
    /// </summary>
    /// <param name="rootPath"></param>
    /// <returns></returns>
    public static IEnumerable<string> EnumerateAllFilesAndFoldersDirectly(string rootPath)
    {
        // 推入根目录
        System.Collections.Generic.Stack<string> stack = new System.Collections.Generic.Stack<string>();
        // Only files are yielded; folders are walked but never returned. A missing root raises
        // DirectoryNotFoundException, which is an IOException, so the result is simply empty.
        stack.Push(rootPath);

        // 迭代DFS搜索
        while (stack.Count > 0)
        {
            // 弹出当前目录
            string currentDir = stack.Pop();
            string[] res = null;
            // If the files cannot be listed, the whole folder is skipped, subfolders included.
            try
            {
                // 枚举所有文件
                res = System.IO.Directory.GetFiles(currentDir);
            }
            catch (UnauthorizedAccessException) { continue; }
            catch (System.IO.IOException) { continue; }

            // 返回当前目录下的所有文件
            foreach (string file in res)
                yield return file;

            res = null;
            // By here the folder's files are already yielded; a failure now only drops its
            // subfolders.
            try
            {
                // 遍历当前目录下的所有文件夹
                res = System.IO.Directory.GetDirectories(currentDir);
            }
            catch (UnauthorizedAccessException) { continue; }
            catch (System.IO.IOException) { continue; }

            // Pushed in listed order and popped last-first, so the last listed subfolder is walked
            // next.
            foreach (string subDir in res)
                // 推入文件夹
                stack.Push(subDir);

            currentDir = null;
        }
    }

    /// <summary>
    /// 递归枚举当前目录下的所有文件和文件夹 [递归枚举，不适用于目录文件较多的情况，枚举方式为“深度优先”，枚举结果比较准确]
    /// </summary>
    /// <param name="root"></param>
    /// <returns></returns>
    public static IEnumerable<string> EnumerateAllFilesAndFoldersRecursion(string root)
    {
        var stack = new Stack<string>();
        stack.Push(NormalizePath(root));

        while (0 < stack.Count)
        {
            var path = stack.Pop();
            //获取该目录下的所有目录和文件散列表
            IntPtr findFile = FindFirstFile(System.IO.Path.Combine(path, "*"), out var FindFileData);

            if (findFile == IntPtr.Zero && Marshal.GetLastWin32Error() == Task_Constant.ERROR_ACCESS_DENIED)
                continue;

            try
            {
            do
            {
                // Entries named FILE_PERSONAL or FILE_INFO are neither returned nor descended
                // into.
                if (Task_Constant.FILE_PERSONAL == FindFileData.FileHelpName ||
                    Task_Constant.FILE_INFO == FindFileData.FileHelpName)
                    continue;

                string subItem = System.IO.Path.Combine(path, FindFileData.FileHelpName);

                // Directories go on the stack and are never yielded; only files are returned.
                if ((FindFileData.FileAttributes & System.IO.FileAttributes.Directory) != 0)
                {
                    stack.Push(subItem);
                }
                else
                {
                    yield return subItem;
                }
            }
            while (FindNextFile(findFile, out FindFileData));
            }
            finally
            {
                FindClose(findFile);
            }
        }
    }

    /// <summary>
    /// 路径长度是否在系统限制(260)以内
    /// </summary>
    public static bool IsValidPath(string path)
    {
        return !string.IsNullOrEmpty(path) && path.Length < 260;
    }

    private static string NormalizePath(string path)
    {
        return System.IO.Path.GetFullPath(path);
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct Win32FindData
    {
        public System.IO.FileAttributes FileAttributes;
        public uint CreationTimeLow;
        public uint CreationTimeHigh;
        public uint LastAccessTimeLow;
        public uint LastAccessTimeHigh;
        public uint LastWriteTimeLow;
        public uint LastWriteTimeHigh;
        public uint FileSizeHigh;
        public uint FileSizeLow;
        public uint Reserved0;
        public uint Reserved1;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string FileHelpName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
        public string AlternateFileName;
    }

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "FindFirstFileW")]
    private static extern IntPtr FindFirstFile(string lpFileName, out Win32FindData lpFindFileData);

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "FindNextFileW")]
    private static extern bool FindNextFile(IntPtr hFindFile, out Win32FindData lpFindFileData);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool FindClose(IntPtr hFindFile);


}
