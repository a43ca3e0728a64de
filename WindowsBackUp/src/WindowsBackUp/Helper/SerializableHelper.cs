/*
 * Extension helpers turn objects into JSON text, optionally with camel-case names, and parse JSON
 * strings back into reference types, treating null input as null output. The two file writers both
 * use camel case but behave differently: one builds the path by concatenation, logs the JSON and
 * writes without a BOM, while the other takes a full path, writes with UTF-8 and reports success
 * as a bool.
 */
using System.IO;
using System.Runtime.Serialization;
using TS;
using TS.Json;
using System.Text;

namespace WindowsBackUp.Helper
{
    public static class SerializableHelper
    {
        /// <summary>
        ///     序列化集合至Json字符串
        /// </summary>
        public static string SerializeJson(this object obj)
        {
            return obj == null ? null : obj.ToJson();
        }

        /// <summary>
        /// Camel case applies only inside the using block, so later serialization uses the default
        /// casing again; null input gives null.
        /// </summary>
        public static string SerializeJsonCaseName(this object obj)
        {
            string json = null;
            using (JsConfig.With(new Config { TextCase = TextCase.CamelCase }))
            {
                json = obj?.ToJson();
            }
            return json;
        }

        /// <summary>
        ///     反序列化Json字符串到指定类型
        /// </summary>
        public static T DerializeJson<T>(this string json) where T : class
        {
            // T is limited to classes, so default(T) here is null.
            return json == null ? default(T) : ((string)json).FromJson<T>();
        }

        public static void ObjToJsonAndWriteJsonFile(object jsonData, string filename, string createPath)
        {
            string jsonStr = string.Empty;

            // The directory is created even when nothing is written afterwards.
            if (!Directory.Exists(createPath))
            {
                Directory.CreateDirectory(createPath);
            }
            // This is plain concatenation, so createPath must end with a separator: "C:\\bak\\"
            // and "job" give "C:\\bak\\job.json".
            string path = createPath + filename + ".json";

            if (jsonData != null)
            {
                jsonStr = SerializeJsonCaseName(jsonData);
                AppLogger3.LogInfo(jsonStr);
            }
            // Null data or an empty result writes no file and leaves any existing file as it was.
            if (!string.IsNullOrEmpty(jsonStr))
            {
                using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    // OpenOrCreate keeps old content, so the file is cleared first; otherwise
                    // shorter new JSON would leave old bytes at the end.
                    fs.Seek(0, SeekOrigin.Begin);
                    fs.SetLength(0);

                    Encoding encode = new UTF8Encoding(false);//不使用BOM，防止读取时解析错误
                    using (var sw = new StreamWriter(fs, encode))
                    {
                        // WriteLine adds a trailing line break after the JSON.
                        sw.WriteLine(jsonStr);
                    }
                }
            }
        }

        public static string JsonSerializeCaseName(this object obj)
        {
            string json = null;
            using (JsConfig.With(new Config { TextCase = TextCase.CamelCase }))
            {
                json = obj?.ToJson();
            }
            return json;
        }

        public static bool JsonSerializeCaseNameToFile(this object obj, string jsonFile)
        {
            if (obj == null)
            {
                return false;
            }
            try
            {
                string dir = Path.GetDirectoryName(jsonFile);
                // A bare file name has no directory part, so no directory is created for it.
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                // FileMode.Create truncates an existing file; a StreamWriter over Encoding.UTF8
                // writes a BOM at the start.
                using (FileStream fs = new FileStream(jsonFile, FileMode.Create, FileAccess.Write, FileShare.Write))
                {
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
                    {
                        using (JsConfig.With(new Config { TextCase = TextCase.CamelCase }))
                        {
                            string jsonString = obj.ToJson();
                            sw.Write(jsonString);
                        }
                    }
                }
                return true;
            }
            catch 
            {
            }
            return false;
        }

        /// <summary>
        ///     反序列化Json字符串到指定类型
        /// </summary>
        public static T JsonDerialize<T>(this string json) where T : class
        {
            return json == null ? default(T) : (((string)json)).FromJson<T>();
        }
    }


    public class StopMessage
    {
        private string _uuid;

        /// <summary>
        /// uuid
        /// </summary>
        [DataMember(Name = "backup_guid")]
        public string Backup_guid
        {
            get { return _uuid; }
            set { _uuid = value; }
        }

        private int controller;
        [IgnoreDataMember]
        public int Trigger_control
        {
            get { return controller; }
            set { controller = value; }
        }
    }
}
