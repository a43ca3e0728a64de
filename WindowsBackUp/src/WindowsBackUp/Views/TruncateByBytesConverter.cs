/*
 * Shortens long text to a leading part, an ellipsis string and a trailing part, counting length in
 * encoded bytes rather than characters. The parameter holds up to three space-separated integers,
 * read as byte limit, prefix bytes and suffix bytes; each missing or unreadable one becomes 50, 15
 * or 10. Convert decides whether to cut, then two static helpers walk the string from opposite
 * ends, and any exception returns the input unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Text;

namespace WindowsBackUp.Views
{
    public sealed class TruncateByBytesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo cultureInfo) {
            string text = value?.ToString();
            try {
                if (string.IsNullOrEmpty(text)) {
                    return text;
                }
                string paramsStr = parameter?.ToString() ?? StringResources.eco(1379991565);
                string[] paramsArray = paramsStr.Split(' ');
                string[] paramsArray2;
                paramsArray2 = paramsArray;
                int maxTotalBytes;
                if (!int.TryParse(paramsArray2[0], out maxTotalBytes)) {
                    maxTotalBytes = 50;
                }
                int maxTotalBytes2;
                maxTotalBytes2 = maxTotalBytes;
                int prefixBytes;
                if (paramsArray2.Length <= 1 || !int.TryParse(paramsArray2[1], out prefixBytes)) {
                    prefixBytes = 15;
                }
                int prefixBytes2;
                prefixBytes2 = prefixBytes;
                int suffixBytes;
                if (paramsArray2.Length <= 2 || !int.TryParse(paramsArray2[2], out suffixBytes)) {
                    suffixBytes = 10;
                }
                int suffixBytes2;
                suffixBytes2 = suffixBytes;
                Encoding encoding;
                try {
                    // An unknown encoding name raises ArgumentException, and the system ANSI code
                    // page is used instead, so byte counts then depend on machine settings.
                    encoding = Encoding.GetEncoding(StringResources.eco(1379991879));
                } catch (ArgumentException) {
                    encoding = Encoding.Default;
                }
                Encoding encoding2;
                encoding2 = encoding;
                int totalBytes;
                totalBytes = encoding2.GetByteCount(text);
                // The limit only decides whether to cut; the length of a cut result comes from
                // prefix, suffix and ellipsis alone.
                if (totalBytes <= maxTotalBytes2) {
                    return text;
                }
                string ellipsis;
                ellipsis = StringResources.eco(1379991614);
                int ellipsisBytes;
                ellipsisBytes = encoding2.GetByteCount(ellipsis);
                int requiredBytes;
                requiredBytes = prefixBytes2 + suffixBytes2 + ellipsisBytes;
                // Cutting would not shorten the text, so it stays whole. Example with one byte per
                // character, parameter "50 15 10" and an ellipsis of E bytes: a 60-byte text is
                // cut to 15 leading characters, the ellipsis and 10 trailing ones whenever 25 + E
                // is below 60.
                if (requiredBytes >= totalBytes) {
                    return text;
                }
                string front;
                front = TakePrefixBytes(text, prefixBytes2, encoding2);
                string back;
                back = TakeSuffixBytes(text, suffixBytes2, encoding2);
                return front + ellipsis + back;
            } catch {
                return text;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo cultureInfo) {
            return Binding.DoNothing;
        }

        /// <summary>
        /// Greedy: keeps leading characters while their summed byte counts fit and stops at the
        /// first that would overflow, so no character is split; costs of 1, 1, 2, 1 with maxBytes 3
        /// give the first two characters.
        /// </summary>
        static string TakePrefixBytes(string text, int maxBytes, Encoding encoding) {
            if (string.IsNullOrEmpty(text) || maxBytes <= 0) {
                return string.Empty;
            }
            int currentBytes;
            currentBytes = 0;
            int i;
            i = 0;
            while (i < text.Length) {
                char c;
                c = text[i];
                int charBytes;
                charBytes = encoding.GetByteCount(new char[] {
                    c
                });
                if (currentBytes + charBytes > maxBytes) {
                    break;
                }
                currentBytes = currentBytes + charBytes;
                i = i + 1;
                continue;
            }
            return text.Substring(0, i);
        }

        static string TakeSuffixBytes(string text, int maxBytes, Encoding encoding) {
            if (string.IsNullOrEmpty(text) || maxBytes <= 0) {
                return string.Empty;
            }
            int currentBytes;
            currentBytes = 0;
            int i;
            i = text.Length - 1;
            while (i >= 0) {
                char c;
                c = text[i];
                int charBytes;
                charBytes = encoding.GetByteCount(new char[] {
                    c
                });
                if (currentBytes + charBytes > maxBytes) {
                    break;
                }
                currentBytes = currentBytes + charBytes;
                i = i - 1;
                continue;
            }
            // i ends one before the first kept character; if every character fits, i reaches -1
            // and the whole text is returned.
            return text.Substring(i + 1);
        }
    }
}
