using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

/// <summary>
/// 类似 Windows INI 格式的解析类。
/// </summary>
public sealed class IniFile
{
    private string _filePath;

    // Section => Key => Value
    private Dictionary<string, Dictionary<string, string>> _iniData;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="filePath">INI 文件路径</param>
    public IniFile(string filePath)
    {
        // A blank path falls back to a file named Conf beside the executing assembly.
        if (string.IsNullOrWhiteSpace(filePath))
        {
            _filePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Conf");
        }
        else
        { 
            _filePath = filePath;
        }

        // Section names compare case-insensitively.
        _iniData = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        if (!string.IsNullOrWhiteSpace(_filePath))
        {
            // A missing file leaves the data empty; Save then creates it.
            if (File.Exists(_filePath))
            {
                ReadIni();
            }
        }
    }

    /// <summary>
    /// 读取 INI 文件到内存。
    /// </summary>
    private void ReadIni()
    {
        try
        {
            // Cleared first, so if reading fails midway only the part read so far is kept.
            _iniData.Clear();
            string currentSection = null;

            using (var sr = new StreamReader(_filePath))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (string.IsNullOrEmpty(line))
                    {
                        continue;
                    }

                    // Only ';' starts a comment; key lines before the first section header are
                    // ignored.
                    if (line.StartsWith(";"))
                    {
                        continue;
                    }

                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        currentSection = line.Substring(1, line.Length - 2);
                        
                        // A repeated section header adds to the existing section instead of
                        // replacing it.
                        if (!_iniData.ContainsKey(currentSection))
                        {
                            // Keys in sections read from the file compare case-sensitively;
                            // sections created by SetKeyValue compare keys case-insensitively.
                            _iniData[currentSection] = new Dictionary<string, string>();
                        }
                    }
                    //如果是键值对
                    else if(currentSection != null && line.Contains("="))
                    { 
                        // Split at the first '=' only, so "a=b=c" gives key "a" and value "b=c"; a
                        // repeated key keeps its last value.
                        string[] parts = line.Split(new[] { '=' }, 2);
                        if (parts.Length == 2)
                        {
                            string key = parts[0].Trim();
                            string value = parts[1].Trim();

                            _iniData[currentSection][key] = value;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogInfo("读取 INI 出错: " + ex.Message);
        }
    }

    /// <summary>
    /// 设置某个节的键值。
    /// </summary>
    public void SetKeyValue(string sectionName, string keyName, string value)
    {
        // Changes stay in memory until Save.
        try
        {
            if (!_iniData.ContainsKey(sectionName))
            {
                _iniData[sectionName] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            }

            _iniData[sectionName][keyName] = value;
        }
        catch (Exception ex)
        { 
            string logmess = "写入 INI 出错: " + ex.Message;
            AppLogger3.LogInfo(logmess); 
            return;
        }
    }

    /// <summary>
    /// 获取某个节的字符串值（不存在时返回默认值）。
    /// </summary>
    public string GetKeyValue(string sectionName, string keyName, string defVal)
    {
        // A null section or key name throws inside; it is logged and defVal is returned.
        try
        {
            if (_iniData.ContainsKey(sectionName) && _iniData[sectionName].ContainsKey(keyName))
            {
                var result = _iniData[sectionName][keyName];
                return result;
            }
            return defVal;
        }
        catch (Exception ex)
        {
            string logmess = "写入 INI 出错: " + ex.Message;
            AppLogger3.LogInfo(logmess);
            return defVal;
        }
    }

    /// <summary>
    /// 将当前内存中的数据写回 INI 文件。
    /// </summary>
    private void WriteIni()
    {
        try
        {
            // The file is overwritten in full; comments and the original layout are not kept, and
            // each section is followed by a blank line.
            using (var sw = new StreamWriter(_filePath))
            {
                foreach (var section in _iniData)
                {
                    // 写入节名称
                    sw.WriteLine("[" + section.Key + "]");

                    // 写入节内的键值对
                    foreach (var entry in section.Value)
                    {
                        sw.WriteLine(entry.Key + "=" + entry.Value);
                    }
                    sw.WriteLine();
                }
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogInfo("写入 INI 出错: " + ex.Message);
        }
    }

    /// <summary>
    /// 清除指定节的指定键。
    /// </summary>
    /// <param name="section">节名称。</param>
    /// <param name="key">键名称。</param>
    public void RemoveKey(string section, string key)
    {
        // Removal is in memory only until Save.
        if (_iniData.ContainsKey(section) && _iniData[section].ContainsKey(key))
        {
            _iniData[section].Remove(key);
        }
    }

    /// <summary>
    /// 清除整个节。
    /// </summary>
    /// <param name="section">节名称。</param>
    public void RemoveSection(string section)
    {
        if (_iniData.ContainsKey(section))
        {
            _iniData.Remove(section);
        }
    }

    /// <summary>
    /// 保存所有内存中的数据到文件。
    /// </summary>
    public void Save()
    {
        WriteIni();
    }
}
