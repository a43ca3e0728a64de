using System.IO;
using System.Text;
using TS;
using TS.Json;
namespace WindowsBackUp.Helper
{
    /// <summary>
    /// Extension helpers for JSON text and files; a null input yields null, default or false and
    /// never throws for that reason.
    /// </summary>
    public static class SerializableHelper
    {
        /// <summary>
        /// 序列化 json 格式化
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string SerializeJson(this object obj)
        {
            if (obj == null)
            {
                return null;
            }
            return obj.ToJson();
        }
        /// <summary>
        /// 序列化 json 格式化 驼峰转化
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string SerializeJsonCaseName(this object obj)
        {
            string result;
            // ToJson has to run inside this using block so that the camel-case setting applies to
            // it.
            using (JsConfig.With(new Config { TextCase = TextCase.CamelCase }))
            {
                string json = obj == null ? null : obj.ToJson();
                result = json;
            }
            return result;

        }
        /// <summary>
        /// 反序列化 json 格式化
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static T DerializeJson<T>(this string json) where T : class
        {
            if (json == null)
            {
                return default(T);
            }
            return json.FromJson<T>();
        }
        /// <summary>
        /// obj 序列化到json文件
        /// </summary>
        /// <param name="jsonData"></param>
        /// <param name="filename"></param>
        /// <param name="createPath"></param>
        public static void ObjToJsonAndWriteJsonFile(object jsonData, string filename, string createPath)
        {
            var json = string.Empty;
            //文件夹不存在创建文件夹
            if (!Directory.Exists(createPath)) Directory.CreateDirectory(createPath);
            // There is no separator between the folder and the name, so createPath must end with
            // one: "C:\\out\\" plus "a" gives "C:\\out\\a.json".
            var file = createPath + filename + ".json";
            if (jsonData!=null)
            {
                json = jsonData.SerializeJsonCaseName();
                AppLogger3.LogInfo(json);
            }
            // Null data leaves json empty, so no file is written, although the folder has already
            // been created.
            if (!string.IsNullOrEmpty(json))
            {
                using (var fileStream = new FileStream(file, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    // OpenOrCreate keeps the old bytes, so the length is cut to zero; otherwise a
                    // shorter JSON would leave the old tail behind.
                    fileStream.Seek(0, SeekOrigin.Begin);
                    fileStream.SetLength(0);
                    // With false, no byte-order mark is written.
                    UTF8Encoding utF8Encoding = new UTF8Encoding(false);
                    using (var sWrite = new StreamWriter(fileStream, utF8Encoding))
                    {
                        sWrite.WriteLine(json);
                    }
                }
            } 
        }


        public static string JsonSerializeCaseName(this object obj)
        {
            string result;
            using (JsConfig.With(new Config { TextCase = TextCase.CamelCase }))
            {
                string json = obj == null ? null : obj.ToJson();
                result = json;
            }
            return result;
        }
        public static bool JsonSerializeCaseNameToFile(this object obj, string jsonFile)
        {
            if (obj == null)
            {
                return false;
            }
            try
            {
                var directory = Path.GetDirectoryName(jsonFile);
                // A bare file name has no directory part, so no directory is created for it.
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                // Create replaces any existing file.
                using (FileStream fileStream = new FileStream(jsonFile, FileMode.Create, FileAccess.Write, FileShare.Write))
                {
                    // Encoding.UTF8 writes a byte-order mark, unlike the other file writer.
                    using (StreamWriter sw = new StreamWriter(fileStream, Encoding.UTF8))
                    {
                        using (JsConfig.With(new Config { TextCase = TextCase.CamelCase }))
                        {
                            sw.Write(obj.ToJson());
                        }
                    }
                }
                return true;
            }
            catch
            {
            }
            // Any failure while creating the folder or writing returns false instead of throwing.
            return false;
        }
        /// <summary>
        /// 是否可以反序列化为 json
        /// </summary>
        public static bool CanDeserializableJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return false;
            }
            try
            {
                return json.FromJson<object>() != null;
            }
            catch
            {
                return false;
            }
        }
        public static T JsonDerialize<T>(this string json) where T : class
        {
            if (json == null)
            {
                return default(T);
            }
            return json.FromJson<T>();
        }
    }
}
