/*
 * Shows an element only while a bound string is missing.
 */
using System;
using System.Windows;
using System.Globalization;
using System.Windows.Data;

namespace WindowsBackUp.Views
{
	public sealed class StringToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null, empty text or any value that is not a string gives Visible; any other string
			// gives Collapsed.
			bool flag = string.IsNullOrEmpty(value as string);
			bool flag2 = flag;
			Visibility result;
			if (flag2)
			{
				result = Visibility.Visible;
			}
			else
			{
				result = Visibility.Collapsed;
			}
			return result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
