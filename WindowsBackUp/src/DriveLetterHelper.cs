using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

/// <summary>
/// 盘符工具类
/// 提供盘符相关的实用工具方法
/// </summary>
public static class DriveLetterHelper
{
    public static readonly char[] TrimChars = { ':' };

    /// <summary>
    /// 一键获取首个空闲盘符
    /// </summary>
    /// <returns>首个未被占用的盘符，若无则返回空字符串</returns>
    public static string GetFirstAvailableDriveLetter()
    {
        var freeLetters = ListFreeDriveLetters();
        if (freeLetters.Count == 0) return string.Empty;
        // The list is in ascending letter order, so this is the lowest free letter.
        return freeLetters[0];
    }

    /// <summary>
    /// 获取首个未被排除的空闲盘符
    /// </summary>
    /// <param name="exceptLetters">要去除的盘符列表</param>
    /// <returns>首个未被排除的空闲盘符，若无则返回空字符串</returns>
    public static string GetFirstUnusedDriveLetter(List<string> exceptLetters)
    {
        // 步骤1：获取系统本身未占用盘符
        var freeLetters = ListFreeDriveLetters();
        var except = string.Empty;
        if (freeLetters.Count == 0) return except;

        // 步骤2：找出「系统空闲盘符」中「未被 exceptLetters 排除的第一个盘符」
        foreach (var item in freeLetters)
        {
            // Contains compares whole strings case-sensitively, so excluded letters must use the
            // same format as the listed ones.
            if (exceptLetters.Contains(item)) continue;
            except = item;
            var itemUpper = item.ToUpper().Trim(':');
            // A letter equal to either of these two values is remembered, but the search goes on.
            // Such a letter is returned only if no other free letter follows it.
            if (itemUpper != ExecutionGuard.aup(249322018) && itemUpper != ExecutionGuard.aup(249300001)) break;
        }

        return except;
    }

    /// <summary>
    /// 获取首选的空闲盘符
    /// </summary>
    /// <param name="exceptLetters">要去除的盘符列表</param>
    /// <returns>首选的空闲盘符，若无可用盘符则返回默认盘符</returns>
    public static string GetPreferredFreeDriveLetter(List<string> exceptLetters)
    {
        // 步骤1：获取系统本身未占用盘符
        var freeLetters = ListFreeDriveLetters();
        var except = string.Empty;
        // With no free letters at all, this returns empty rather than the default.
        if (freeLetters.Count == 0) return except;

        // 步骤2：找出「系统空闲盘符」中「未被 exceptLetters 排除的第一个盘符」
        var skippedLetters = new List<string>();
        foreach (var item in freeLetters)
        {
            if (exceptLetters.Contains(item)) continue;
            except = item;
            var itemUpper = item.ToUpper().Trim(':');
            if (itemUpper != ExecutionGuard.aup(249322018) && itemUpper != ExecutionGuard.aup(249300001)) break;
            skippedLetters.Add(item);
        }

        if (string.IsNullOrEmpty(except) && skippedLetters.Count > 0) except = skippedLetters[0];

        // When every free letter is excluded, a fixed default is returned without checking that it
        // is free.
        if (string.IsNullOrEmpty(except)) except = ExecutionGuard.aup(249325473);

        return except;
    }

    /// <summary>
    /// 获取所有未被占用的盘符
    /// </summary>
    /// <returns>按字母排序的空闲盘符列表</returns>
    public static List<string> ListFreeDriveLetters()
    {
        var freeLetters = new List<string>();
        try
        {
            // Only roots shaped like "X:\" count. Letters are upper-cased and kept as ASCII bytes.
            var drives = DriveInfo.GetDrives()
                .Where(d => d.RootDirectory.Name.Length == 3 && d.RootDirectory.Name[1] == ':')
                .Select(d => (byte)char.ToUpper(d.RootDirectory.Name[0])).ToList();

            // With no recognisable drives, the list is empty rather than the full alphabet.
            if (drives.Count == 0) return freeLetters;

            var charA = Encoding.ASCII.GetBytes(ExecutionGuard.aup(249322018))[0];
            // The two loops skip the lowest used letter itself. With C and E in use, the result is
            // A, B, D, then F through Z.
            for (var b = charA; b < drives.Min(); b++)
                if (!drives.Contains(b))
                    freeLetters.Add(Encoding.ASCII.GetString(new[] { b }) + ExecutionGuard.aup(249301503));

            var charZ = Encoding.ASCII.GetBytes(ExecutionGuard.aup(249299993))[0];
            for (var b = (byte)(drives.Min() + 1); b <= charZ; b++)
                if (!drives.Contains(b))
                    freeLetters.Add(Encoding.ASCII.GetString(new[] { b }) + ExecutionGuard.aup(249301503));
        }
        catch
        {
        }

        // An exception midway returns whatever letters were collected before it.
        return freeLetters;
    }
}
