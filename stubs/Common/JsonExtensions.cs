// Stand-in for the maker's TS / TS.Json library (not served by any registry): the JSON extension
// methods that the service and the client call, handed on to Newtonsoft.Json.
using Newtonsoft.Json;
using TS.Json;

namespace TS
{
    public static class JsonExtensions
    {
        public static string ToJson(this object value) => JsonConvert.SerializeObject(value, JsConfig.CurrentSettings());

        public static T FromJson<T>(this string json) => JsonConvert.DeserializeObject<T>(json, JsConfig.CurrentSettings());
    }
}
