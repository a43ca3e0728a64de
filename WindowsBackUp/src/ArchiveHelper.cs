/*
 * Packs, unpacks and copies folders for the backup tool, and hands files to an external program.
 * ExtractArchive unpacks any archive SharpCompress recognises into a folder, and CreateArchive
 * packs a whole directory tree into one archive file. TryRunTool passes a source, a destination
 * and an executable path to the program, and CopyDirectoryTree mirrors every file under one folder
 * into another. Each method reports failure by returning false instead of throwing, so callers
 * must check the result.
 */
using NLog;
using NLog.Fluent;
using SharpCompress.Archives;
using SharpCompress.Archives.Rar;
using SharpCompress.Archives.Zip;
using SharpCompress.Common;
using SharpCompress.Readers;
using SharpCompress.Writers;
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using TS.Json;
using WindowsBackUp;

/// <summary>
/// 压缩解压缩恢复共用类
/// </summary>
public static class ArchiveHelper
{
    #region 解压缩

    /// <summary>
    /// 解压缩
    /// </summary>
    /// <param name="sourceFile">原始文件</param>
    /// <param name="destDirectory">目标目录</param>
    /// <returns>解压缩是否成功</returns>
    public static bool ExtractArchive(string sourceFile, string destDirectory)
    {
        try
        {
            // A missing source returns false at once with no log entry, unlike the failures caught
            // below.
            if (!File.Exists(sourceFile))
                return false;
            using (FileStream stream = new FileStream(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                IReader reader;
                ReaderOptions options = new ReaderOptions();
                options.ArchiveEncoding.Default = Encoding.UTF8;
                // The format is detected from the stream's contents, and entry names are decoded
                // as UTF-8 so non-ASCII names come out intact.
                using (reader = ReaderFactory.Open(stream, options))
                {
                    // ExtractFullPath rebuilds the archive's folder layout under destDirectory,
                    // and Overwrite replaces files already there instead of failing.
                    reader.WriteAllToDirectory(destDirectory, new ExtractionOptions()
                    {
                        ExtractFullPath = true,
                        Overwrite = true
                    });
                }
            }
            return true;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex);
        }
        return false;
    }
    #endregion

    #region 压缩

    /// <summary>
    /// 压缩
    /// </summary>
    /// <param name="sourceDirectory"></param>
    /// <param name="destFileName"></param>
    /// <param name="compressionType"></param>
    /// <param name="archiveType"></param>
    /// <param name="fileSearchFunc"></param>
    /// <returns></returns>
    public static bool CreateArchive(string sourceDirectory, string destFileName
           , CompressionType compressionType, ArchiveType archiveType
           , Expression<Func<string, bool>> fileSearchFunc = null)
    {
        try
        {
            string directory = Path.GetDirectoryName(destFileName);
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);
            // FileMode.Create truncates any existing file of this name, so each call writes a
            // fresh archive.
            using (FileStream stream = new FileStream(destFileName
                , FileMode.Create, FileAccess.Write, FileShare.Write))
            {
                IWriter writer;
                WriterOptions options = new WriterOptions(compressionType);
                // The outer using owns the FileStream: disposing the writer first finishes the
                // archive, and then the stream closes.
                options.LeaveStreamOpen = true;
                options.ArchiveEncoding.Default = Encoding.UTF8;
                using (writer = WriterFactory.Open(stream, archiveType, options))
                {
                    // A null fileSearchFunc adds every file in every subfolder; otherwise only the
                    // paths it accepts are added.
                    writer.WriteAll(sourceDirectory, SearchPattern.All, fileSearchFunc?.Compile(), SearchOption.AllDirectories);
                }
            }
            return true;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex);
        }
        return false;
    }

    /// <summary>
    /// 恢复容量
    /// </summary>
    /// <param name="sourceFile"></param>
    /// <param name="destDirectory"></param>
    /// <param name="exeFullPath"></param>
    /// <returns></returns>
    public static bool TryRunTool(string sourceFile, string destDirectory, string exeFullPath)
    {
        try
        {
            // Each argument is wrapped in double quotes on the command line, so any input holding
            // a quote is refused with false before anything runs.
            if ((sourceFile + destDirectory + exeFullPath).Contains("\""))
                return false;
            string directory = Path.GetDirectoryName(destDirectory);
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);

            string path = Path.Combine(AppConfig.Instance().GetRootPath(), Global.DllName);
            // The arguments go in the order destination, source, executable path. Success is
            // judged only from the error text: any non-blank output there returns false, and an
            // exception also returns false, with no log entry.
            FileRemover.RunCommand($"\"{path}\" \"{destDirectory}\" \"{sourceFile}\" \"{exeFullPath}\" ", out _, out string error);
            return string.IsNullOrWhiteSpace(error);
        }
        catch
        {
        }
        return false;
    }

    #endregion

    /// <summary>
    /// 递归批量拷贝
    /// 指定路径下的子文件
    /// </summary>
    /// <param name="sourceDirectory">源文件</param>
    /// <param name="destFile">目标文件</param>
    /// <returns></returns>
    public static bool CopyDirectoryTree(string sourceDirectory, string destFile)
    {
        try
        {
            //找到文件数量大于0的情况
            string[] fileNameArray = Directory.GetFiles(sourceDirectory, "*.*", SearchOption.AllDirectories);
            // A source with no files returns false. Folders that hold no files are never
            // recreated, since the targets come only from file paths.
            if (fileNameArray == null || fileNameArray.Length <= 0)
                return false;
            var result = fileNameArray.GroupBy((p) => Path.GetDirectoryName(p));
            foreach (var gItem in result)
            {
                // Example: with source C:\A and destination D:\B, the group C:\A\x maps to D:\B\x,
                // and C:\A\x\f.txt is copied to D:\B\x\f.txt.
                string realDestDirectory = gItem.Key.Replace(sourceDirectory, destFile);
                if (!Directory.Exists(realDestDirectory))
                {
                    Directory.CreateDirectory(realDestDirectory);
                }
                foreach (var item in gItem)
                {
                    try
                    {
                        // Copies overwrite existing files, and a file that fails to copy stops
                        // the copy, so true means every file arrived.
                        File.Copy(item, item.Replace(sourceDirectory, destFile), true);
                    }
                    catch { throw; }
                }
            }
            return true;
        }
        catch (System.Exception ex)
        {
            AppLogger3.LogError(ex);
            return false;
        }
    }
}
