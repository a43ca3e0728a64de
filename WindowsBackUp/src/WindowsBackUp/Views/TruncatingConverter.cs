using System;
using System.Globalization;
using System.Windows.Data;

namespace WindowsBackUp.Views;

/// <summary>
/// 值转换器：在字符串超出显示宽度时，截取两端内容并用省略号连接
/// </summary>
public sealed class TruncatingConverter : IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
        var text = value?.ToString();
        if (string.IsNullOrEmpty(text)) return text!;

        // The parameter reads as "max,left,right", for example "40,12,8". A missing or unparsable
        // part falls back to 50, 15 or 10.
        var parameterText = parameter?.ToString() ?? ResourceLookup.aup(249326840);
        var parts = parameterText.Split(',');

        var maxLength = parts.Length > 0 && int.TryParse(parts[0], out var parsedMax) ? parsedMax : 50; // 最大显示宽度
        var leftCount = parts.Length > 1 && int.TryParse(parts[1], out var parsedLeft) ? parsedLeft : 15; // 左边留几个
        var rightCount = parts.Length > 2 && int.TryParse(parts[2], out var parsedRight) ? parsedRight : 10; // 右边留几个

        if (text.Length <= maxLength) return text;
        // With the defaults, a 60-character text becomes its first 15 characters, the ellipsis,
        // then its last 10. The result is not cut further to maxLength.
        if (leftCount + rightCount >= text.Length) return text; // 无需截断

        var left = text.Substring(0, leftCount);
        var right = text.Substring(text.Length - rightCount);
        return left + ResourceLookup.aup(249326825) + right;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
        throw new NotSupportedException();
    }
}
