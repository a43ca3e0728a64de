// Stand-in for the maker's TS.Json settings (JsConfig, Config, TextCase): the switches that the
// client sets for ToJson/FromJson, handed on to Newtonsoft.Json settings.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace TS.Json
{
    public static class JsConfig
    {
        [ThreadStatic]
        private static Config scope;

        public static bool IncludeNullValues { get; set; }

        public static bool TreatEnumAsInteger { get; set; }

        /// <summary>The given config applies on this thread until the returned scope is disposed.</summary>
        public static IDisposable With(Config config) => new Scope(config);

        internal static JsonSerializerSettings CurrentSettings()
        {
            var settings = new JsonSerializerSettings
            {
                NullValueHandling = IncludeNullValues ? NullValueHandling.Include : NullValueHandling.Ignore
            };
            if (!TreatEnumAsInteger)
            {
                settings.Converters.Add(new StringEnumConverter());
            }
            if (scope?.TextCase == TextCase.CamelCase)
            {
                settings.ContractResolver = new CamelCasePropertyNamesContractResolver();
            }
            return settings;
        }

        private sealed class Scope : IDisposable
        {
            private readonly Config previous;

            internal Scope(Config config)
            {
                previous = scope;
                scope = config;
            }

            public void Dispose() => scope = previous;
        }
    }

    public class Config
    {
        public TextCase TextCase { get; set; }
    }

    public enum TextCase
    {
        Default,
        CamelCase
    }
}
