using SharpCompress.Common;
using SharpCompress.Readers;
using SharpCompress.Writers;
using System;
using System.IO;
using System.Text;
using System.Linq.Expressions;
using System.Linq;

/// <summary>
/// 压缩帮助类
/// </summary>
public static class ArchiveHelper
{
    /// <summary>
    /// 解压
    /// </summary>
    /// <param name="sfilepath"></param>
    /// <param name="sfolderpath"></param>
    public static bool ExtractArchive(string sfilepath, string sfolderpath)
    {
        if (!File.Exists(sfilepath))
        {
            // A missing archive returns false without logging anything.
            return false;
        }
        try
        {
            using (Stream stream = File.Open(sfilepath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var readerOptions = new ReaderOptions();
                // Entry names are decoded as UTF-8.
                readerOptions.ArchiveEncoding.Default = Encoding.UTF8;
                using (var reader = ReaderFactory.Open(stream, readerOptions))
                {
                    var extractionOptions = new ExtractionOptions()
                    {
                        ExtractFullPath = true,
                        Overwrite = true
                    };
                    string destinationRoot = Path.GetFullPath(sfolderpath);
                    while (reader.MoveToNextEntry())
                    {
                        // Every entry is checked before it is written. The first entry outside the
                        // folder aborts the whole extraction and returns false, and entries
                        // already written stay on disk.
                        if (!IsInsideFolder(destinationRoot, reader.Entry.Key))
                        {
                            throw new InvalidOperationException("Archive entry lies outside the destination folder: " + reader.Entry.Key);
                        }
                        reader.WriteEntryToDirectory(sfolderpath, extractionOptions);
                    }
                }
            }
            return true;
        }
        catch(Exception ex)
        {
            AppLogger3.LogError(ex);
        }
        return false;
    }

    /// <summary>
    /// An empty key counts as inside. A rooted key makes Path.Combine return the key itself, so it
    /// passes only if it falls under the folder.
    /// </summary>
    private static bool IsInsideFolder(string folder, string entryKey)
    {
        if (string.IsNullOrEmpty(entryKey))
        {
            return true;
        }
        string root = folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        string target = Path.GetFullPath(Path.Combine(root + Path.DirectorySeparatorChar, entryKey))
            .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        // The separator is appended before the prefix test so that a sibling folder is rejected.
        // For example, C:\out\x passes for root C:\out, but C:\output\x does not. The comparison
        // ignores case, as Windows paths do.
        return string.Equals(target, root, StringComparison.OrdinalIgnoreCase)
            || target.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
    }

    public static bool CreateArchive(string sourcepath, string desfilepath, CompressionType compressType, ArchiveType archiveType, Expression<Func<string, bool>> filedExpression)
    {
        try
        {
            string directory = Path.GetDirectoryName(desfilepath);
            // A desfilepath with no directory part gives a null directory; CreateDirectory then
            // throws, which is caught and returns false.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            // FileMode.Create truncates any existing archive at this path.
            var stream = new FileStream(desfilepath, FileMode.Create, FileAccess.Write, FileShare.Write);
            using (stream)
            {
                var writeOptions = new WriterOptions(compressType)
                {
                    LeaveStreamOpen = true
                };
                writeOptions.ArchiveEncoding.Default = Encoding.UTF8;
                using (var writer = WriterFactory.Open(stream, archiveType, writeOptions))
                {
                    writer.WriteAll(sourcepath, "*.*", filedExpression?.Compile(), SearchOption.AllDirectories);
                }

                return true;
            }
        } catch (Exception ex)
        {
            AppLogger3.LogError(ex);
        }

        return false;
    }

    public static bool RunPackagingCommand(string sourcepath, string desfilepath, string fileextension)
    {
        try
        {
            string directory = Path.GetDirectoryName(desfilepath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            string userpath = Path.Combine(AppConfig.GetInstance().GetAppDirectory(), "lib/sqlite-tools-win32-x86-3460100");
            string stdout,error;
            ProcessHelper.RunCommand(ExecutionGuard.GetString(249301073) + userpath + ExecutionGuard.GetString(249301064) + desfilepath
                + ExecutionGuard.GetString(249328003) + sourcepath + ExecutionGuard.GetString(249301046) + fileextension
                + ExecutionGuard.GetString(249301033), out stdout, out error);
            // Success is judged only by stderr being blank; the exit code is not looked at here.
            // Any exception returns false without being logged.
            return string.IsNullOrWhiteSpace(error);

        }catch{} return false;
    }

    public static bool CopyDirectoryTree(string sourcePath, string destinationPath)
    {
        try
        {
            string[] files = Directory.GetFiles(sourcePath, ExecutionGuard.GetString(249321509), SearchOption.AllDirectories);
            // No matching files returns false, and nothing is created at the destination.
            if (files.Length == 0)
            {
                return false;
            }

            // Files are grouped by folder so each target folder is created once. Folders that hold
            // no files are not recreated.
            foreach (var group in files.GroupBy(Path.GetDirectoryName))
            {
                // Target paths are made by replacing every occurrence of the sourcePath text
                // within the path, not only a leading prefix.
                string targetDirectory = group.Key.Replace(sourcePath, destinationPath);
                if (!Directory.Exists(targetDirectory))
                {
                    Directory.CreateDirectory(targetDirectory);
                }
                foreach (string file in group)
                {
                    // A file that fails to copy stops the copy, the error is logged and the method
                    // returns false. Existing target files are overwritten.
                    try
                    {
                        File.Copy(file, file.Replace(sourcePath, destinationPath), true);
                    }
                    catch
                    {
                        throw;
                    }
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
}
