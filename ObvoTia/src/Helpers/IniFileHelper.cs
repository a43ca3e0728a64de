using System;
using System.Collections.Generic;
using System.IO;
using ObvoTia.Helpers;

namespace ObvoTia.Helpers
{
    /// <summary>
    /// Holds the INI data in memory. It is loaded once in the constructor, and edits stay in memory
    /// until CloseFile rewrites the whole file.
    /// </summary>
    public class IniFileHelper
    {
        private string _filePath;
        private Dictionary<string, Dictionary<string, string>> _iniData;

        public IniFileHelper(string filePath)
        {
            _filePath = filePath;
            // Section names match case-insensitively.
            _iniData = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

            // A null, blank or missing path starts with no sections.
            if (!string.IsNullOrWhiteSpace(_filePath) && File.Exists(_filePath))
            {
                LoadIniFile();
            }
        }

        private void LoadIniFile()
        {
            try
            {
                _iniData.Clear();
                string currentSection = null;

                using (StreamReader sr = new StreamReader(_filePath))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        line = line.Trim();
                        // Blank lines and lines starting with ';' are skipped, so comments are
                        // lost when the file is saved.
                        if (string.IsNullOrEmpty(line) || line.StartsWith(";"))
                            continue;

                        if (line.StartsWith("[") && line.EndsWith("]"))
                        {
                            currentSection = line.Substring(1, line.Length - 2);
                            if (!_iniData.ContainsKey(currentSection))
                            {
                                // Sections read from the file compare keys case-sensitively, but
                                // sections added by IniWriteValue do not.
                                _iniData[currentSection] = new Dictionary<string, string>();
                            }
                        }
                        else if (currentSection != null && line.Contains("="))
                        {
                            // Splits only at the first '=', so "a=b=c" gives key "a" and value
                            // "b=c".
                            var parts = line.Split(new[] { '=' }, 2);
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
                // If reading fails partway, the sections read so far are kept.
                LoggerHelper.Info("Load Ini File Error:" + ex.Message);
            }
        }

        public void IniWriteValue(string section, string key, string value)
        {
            try
            {
                if (!_iniData.ContainsKey(section))
                {
                    _iniData[section] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                }
                _iniData[section][key] = value;
            }
            catch (Exception ex)
            {
                LoggerHelper.Info("Ini File Write Value Error:" + ex.Message);
            }
        }

        public string IniReadValue(string section, string key, string defaultValue = "")
        {
            try
            {
                // A null section or key throws inside the dictionary, and that is caught and
                // turned into defaultValue.
                if (_iniData.ContainsKey(section) && _iniData[section].ContainsKey(key))
                {
                    return _iniData[section][key];
                }
                return defaultValue;
            }
            catch (Exception ex)
            {
                LoggerHelper.Info("Ini File Read Value Error:" + ex.Message);
                return defaultValue;
            }
        }

        private void SaveIniFile()
        {
            try
            {
                // Truncates and rewrites the file, writing each section followed by a blank line.
                using (StreamWriter sw = new StreamWriter(_filePath))
                {
                    foreach (var section in _iniData)
                    {
                        sw.WriteLine("[" + section.Key + "]");
                        foreach (var kvp in section.Value)
                        {
                            sw.WriteLine(kvp.Key + "=" + kvp.Value);
                        }
                        sw.WriteLine();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Info("Save Ini File Error:" + ex.Message);
            }
        }

        public void DeleteKey(string section, string key)
        {
            if (_iniData.ContainsKey(section) && _iniData[section].ContainsKey(key))
            {
                _iniData[section].Remove(key);
            }
        }

        public void DeleteSection(string section)
        {
            if (_iniData.ContainsKey(section))
            {
                _iniData.Remove(section);
            }
        }

        /// <summary>
        /// This is the only call that writes to disk.
        /// </summary>
        public void CloseFile()
        {
            SaveIniFile();
        }
    }
}
