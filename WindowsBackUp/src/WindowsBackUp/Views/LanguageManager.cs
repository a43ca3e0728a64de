/*
 * The client's language texts. A text is looked up by its key in the language resource of the
 * current language (Languages/*.xaml, a ResourceDictionary of strings compiled into the client).
 * A key the resource does not hold is shown as it is: many keys are the Chinese text itself.
 * Localizer, AppResources.LanguageManager and AppGlobals.Localizer are other names of this class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using TS.Language;

namespace WindowsBackUp.Views
{
    public sealed class LanguageManager
    {
        /// <summary>
        /// Culture of the resource used when a language has none of its own.
        /// </summary>
        private const string DefaultCulture = "zh-CN";

        /// <summary>
        /// Key prefixes of the two name tables kept in the language resource.
        /// </summary>
        private const string MenuTitlePrefix = "MenuTitle.";
        private const string LanguageNamePrefix = "LanguageName.";

        private static readonly Lazy<LanguageManager> instance = new Lazy<LanguageManager>(() => new LanguageManager());

        /// <summary>
        /// The language resources that ship with the client, by culture name. Typed as IDictionary
        /// (a ResourceDictionary is one) so that this class loads without WPF.
        /// </summary>
        private static readonly Dictionary<string, Func<IDictionary>> resources =
            new Dictionary<string, Func<IDictionary>>(StringComparer.OrdinalIgnoreCase)
            {
                { DefaultCulture, () => new LanguageResourceZhCN() },
            };

        private Dictionary<string, string> texts = new Dictionary<string, string>();

        public static LanguageManager Instance => instance.Value;

        /// <summary>
        /// Name of each language as it is reported, by the language service's registry name.
        /// </summary>
        public StringDictionary NameMap { get; } = new StringDictionary();

        /// <summary>
        /// Title of the language menu in each language, by language name.
        /// </summary>
        public StringDictionary MenuTitles { get; } = new StringDictionary();

        /// <summary>
        /// The current language.
        /// </summary>
        public LanguageItemInfo LanguageInfo { get; private set; }

        public event EventHandler<LanguageChangedEventArgs> LanguageChanged;

        public string core_status_sturtup_setting_operation_failed => Translate(nameof(core_status_sturtup_setting_operation_failed));

        public string core_status_setting_windowsdialog_configure_secure_downloadfile_error => Translate(nameof(core_status_setting_windowsdialog_configure_secure_downloadfile_error));

        public string core_status_setting_windowsdialog_execution_failed => Translate(nameof(core_status_setting_windowsdialog_execution_failed));

        private LanguageManager()
        {
            LanguageInfo = LanguageService.Instance.CurrentLanguage;
            Load(LanguageInfo?.Culture);
        }

        /// <summary>
        /// The text of key in the current language, or key itself when the resource has none.
        /// </summary>
        public static string Translate(string key)
        {
            return GetText(key) ?? key;
        }

        /// <summary>
        /// The text of key in the current language, or null when the resource has none.
        /// </summary>
        public static string GetText(string key)
        {
            if (key == null)
            {
                return null;
            }
            return Instance.texts.TryGetValue(key, out string text) ? text : null;
        }

        /// <summary>
        /// Switches to the given language and tells every listener.
        /// </summary>
        public void ChangeLanguage(LanguageItemInfo info)
        {
            if (info == null)
            {
                return;
            }
            LanguageInfo = info;
            Load(info.Culture);
            LanguageChanged?.Invoke(this, new LanguageChangedEventArgs());
        }

        public void AddLanguageChangedHandler(EventHandler<LanguageChangedEventArgs> handler)
        {
            LanguageChanged += handler;
        }

        public void RemoveLanguageChangedHandler(EventHandler<LanguageChangedEventArgs> handler)
        {
            LanguageChanged -= handler;
        }

        /// <summary>
        /// Reads the resource of the culture (the default one when the culture has none) into the
        /// text table and the two name tables. Without a resource every key stands for itself.
        /// </summary>
        private void Load(CultureInfo culture)
        {
            string name = culture?.Name;
            if (string.IsNullOrEmpty(name) || !resources.ContainsKey(name))
            {
                name = DefaultCulture;
            }
            ArabAttachProperty2.IsArab = culture != null && culture.TwoLetterISOLanguageName == "ar";

            Dictionary<string, string> loaded = new Dictionary<string, string>();
            try
            {
                ReadResource(resources[name], loaded);
            }
            catch (Exception ex)
            {
                NLog.LogManager.GetCurrentClassLogger().Error(ex, "读取语言资源失败：" + name);
            }

            foreach (KeyValuePair<string, string> entry in loaded)
            {
                if (entry.Key.StartsWith(MenuTitlePrefix, StringComparison.Ordinal))
                {
                    MenuTitles[entry.Key.Substring(MenuTitlePrefix.Length)] = entry.Value;
                }
                else if (entry.Key.StartsWith(LanguageNamePrefix, StringComparison.Ordinal))
                {
                    NameMap[entry.Key.Substring(LanguageNamePrefix.Length)] = entry.Value;
                }
            }
            texts = loaded;
        }

        /// <summary>
        /// Kept apart so that a runtime without WPF fails here, inside Load's try.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ReadResource(Func<IDictionary> create, Dictionary<string, string> target)
        {
            IDictionary dictionary = create();
            foreach (DictionaryEntry entry in dictionary)
            {
                if (entry.Key is string key && entry.Value is string text)
                {
                    target[key] = text;
                }
            }
        }

        /// <summary>
        /// 是否为阿拉伯语言和地区 (right-to-left layout); set whenever the language is loaded.
        /// </summary>
        public static class ArabAttachProperty2
        {
            public static bool IsArab { get; set; }
        }
    }
}
