// Stand-in for the maker's TS.Language library: the language service the client asks for the
// current language and the language list. The stand-in knows only the current UI culture.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace TS.Language
{
    public sealed class LanguageService
    {
        public static LanguageService Instance { get; } = new LanguageService();

        private LanguageService()
        {
            CurrentLanguage = new LanguageItemInfo(CultureInfo.CurrentUICulture);
            Languages = new List<LanguageItemInfo> { CurrentLanguage };
        }

        public LanguageItemInfo CurrentLanguage { get; }

        public List<LanguageItemInfo> Languages { get; }

        public string RegLanName => CurrentLanguage.Name;
    }

    public sealed class LanguageItemInfo
    {
        internal LanguageItemInfo(CultureInfo culture)
        {
            Culture = culture;
        }

        public CultureInfo Culture { get; }

        public string Name => Culture.Name;
    }

    public class LanguageChangedEventArgs : EventArgs
    {
    }
}
