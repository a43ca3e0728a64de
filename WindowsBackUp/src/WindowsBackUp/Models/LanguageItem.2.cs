using TS.Common;
using TS.Language;

namespace WindowsBackUp.Models
{
    public class LanguageItem : SelectedBindBase
    {
        /// <summary>
        /// Wraps LanguageItemInfo so it can be selected through the inherited binding base.
        /// </summary>
        public LanguageItemInfo Info { get; set; }
    }
}
