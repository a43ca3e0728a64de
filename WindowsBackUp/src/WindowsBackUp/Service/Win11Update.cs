/*
 * Holds the settings for unpacking an ISO image: the source path, the target folder, the location
 * of the extractor, whether unpacking is needed, and a flags value for the setup page. Every
 * member is a plain settable property with no checks, so the paths stay null until assigned.
 */
using Microsoft.VisualBasic;
using System.IO;
using System.Reflection;
using System.Security.Principal;
namespace WindowsBackUp.Service;
public class Win11Update
{
    private string? isoPathValue;

    /// <summary>
    /// 【需解压】ISO文件路径
    /// </summary>
    public string? isoPath
    {
        get { return isoPathValue; }
        set { isoPathValue = value; }
    }

    private string? unZipPathValue;

    /// <summary>
    /// 解压到路径
    /// </summary>
    public string? unZipPath
    {
        get { return unZipPathValue; }
        set { unZipPathValue = value; }
    }

    /// <summary>
    /// Resolved once for each instance against the entry assembly's folder, so the extractor is
    /// looked for beside the running program and not in the current directory.
    /// </summary>
    private string path7zValue = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), StringResources.eco(1380017874));
    /// <summary>
    /// 7zr.exe 的位置
    /// </summary>
    public string path7z
    {
        get { return path7zValue; }
        set { path7zValue = value; }
    }
    private int needUnzipValue = 1;
    /// <summary>
    /// 【1是需解压，0是无需解压】
    /// </summary>
    public int needUnzip
    {
        get { return needUnzipValue; }
        set { needUnzipValue = value; }
    }
    private int flagsValue = 237;
    /// <summary>
    /// 全是0为安装配置页，0是不需要安装配置页，237是需要安装配置页
    /// </summary>
    public int flags
    {
        get { return flagsValue; }
        set { flagsValue = value; }
    }
}
