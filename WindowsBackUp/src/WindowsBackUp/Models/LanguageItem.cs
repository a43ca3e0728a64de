/*
 * Pairs selection state with one interface language's details.
 */
using TS.Language;

namespace WindowsBackUp.Models
{
    public class LanguageItem:SelectedBindBase
    {
        public LanguageItemInfo Info { get; set; }
    }
}
