using System;
using System.Globalization;
using System.Windows.Data;

/// <summary>
/// Compares value and parameter as integers; null or non-numeric text counts as 0, so "abc" &gt;
/// "-1" is true.
/// </summary>
public sealed class GreaterThanConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		object obj = value;
		string text = ((obj != null) ? obj.ToString() : null);
		object obj2 = parameter;
		string text2 = ((obj2 != null) ? obj2.ToString() : null);
		int.TryParse(text, out var result);
		int.TryParse(text2, out var result2);
		return result > result2;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotSupportedException();
	}
}
