using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace WindowsBackUp.Views;

/// <summary>
/// 多值转换器：动态截断文本以适应指定宽度
/// </summary>
public sealed class TextFitConverter : IMultiValueConverter {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
        // With fewer than three values, the first value passes through unmeasured.
        if (values == null || values.Length < 3) return values?[0]!;

        var text = values[0]?.ToString();
        double maxWidth = 0;
        FontFamily? fontFamily = null;
        var fontSize = 14.0;
        var fontWeight = FontWeights.Normal;

        if (values.Length >= 2) {
            if (values[1] != null)
                double.TryParse(values[1].ToString(), out maxWidth);
        }

        if (values.Length >= 3) {
            if (values[2] is FontFamily)
                fontFamily = values[2] as FontFamily;
        }

        if (values.Length >= 4) {
            if (values[3] != null)
                double.TryParse(values[3].ToString(), out fontSize);
        }

        if (values.Length >= 5) {
            if (values[4] is FontWeight)
                fontWeight = (FontWeight)values[4];
        }

        if (string.IsNullOrEmpty(text) || (maxWidth <= 0 || fontFamily == null))
            return text!;

        return TruncateText(text!, maxWidth, fontFamily, fontSize, fontWeight);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Widths are in device-independent units. The result keeps a head and a tail of the text with
    /// the ellipsis between them.
    /// </summary>
    private string TruncateText(string text, double maxWidth, FontFamily fontFamily, double fontSize, FontWeight fontWeight) {
        if (string.IsNullOrEmpty(text)) return text;

        var typeface = new Typeface(fontFamily, FontStyles.Normal, fontWeight, FontStretches.Normal);
        var ellipsis = ResourceLookup.aup(249326825);

        //先测一下字符串全部长度的原始长度
        double fullWidth = InMesureText(text, typeface, fontSize);
        if (fullWidth <= maxWidth)
            return text;

        //接着测一下…的原始长度
        var ellipsisWidth = InMesureText(ellipsis, typeface, fontSize);

        //计算可用宽度（减去省略号宽度）
        var availableWidth = maxWidth - ellipsisWidth;
        if (availableWidth <= 0)
            return ellipsis;

        var length = text.Length;
        var leftCount = 0; // 左边保留长度
        var rightCount = 0; // 右边保留长度

        //moreLeft 往左边加几个字，right往右边加几个字
        for (var moreLeft = 1; moreLeft < length / 2; moreLeft++) {
            for (var right = 1; right < length - moreLeft; right++) {
                if (moreLeft + right >= length) break;

                var left = text.Substring(0, moreLeft);
                var rightPart = text.Substring(length - right);
                var combined = left + rightPart;

                // The pair is measured without the ellipsis because its width was already
                // subtracted from the space.
                if (InMesureText(combined, typeface, fontSize) <= availableWidth) {
                    leftCount = moreLeft;
                    rightCount = right;
                }
                else break;
            }
        }

        // This runs when no pair with at least one character per side fits. Texts under four
        // characters never enter the search and also land here.
        if (leftCount == 0 || rightCount == 0) {
            //连固定头部都放不下，只显示左边截掉
            for (var num = 1; num < length; num++) {
                var prefix = text.Substring(0, num);
                if (InMesureText(prefix, typeface, fontSize) > availableWidth) {
                    // This returns the longest prefix that fits, followed by the ellipsis.
                    return num <= 1 ? ellipsis : text.Substring(0, num - 1) + ellipsis;
                }
            }

            return length <= 1 ? ellipsis : text.Substring(0, length - 1) + ellipsis;
        }

        var head = text.Substring(0, leftCount);
        var tail = text.Substring(length - rightCount);
        return head + ellipsis + tail;
    }

    private double InMesureText(string text, Typeface typeface, double fontSize) {
        if (string.IsNullOrEmpty(text)) return 0;

        var formattedText = new FormattedText(
            text,
            CultureInfo.CurrentUICulture,
            FlowDirection.LeftToRight,
            typeface,
            fontSize,
            Brushes.Black
        );

        return formattedText.Width;
    }
}
