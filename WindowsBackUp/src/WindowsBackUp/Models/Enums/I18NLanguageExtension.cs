namespace WindowsBackUp.Models.Enums
{
    public static class I18NLanguageExtension

    {
        public static string GetLanguageName()
        {
            // Returns the characters of DriveLetterHelper.TrimChars as one string.
            var sb = new System.Text.StringBuilder().Append(DriveLetterHelper.TrimChars);
            return sb.ToString();
        }
    }
}
