using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace WindowsBackUp.Views
{
	/// <summary>
	/// Collapses the target when the bound value equals the parameter. A null value or null
	/// parameter keeps it visible.
	/// </summary>
	public class ValueToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return Visibility.Visible;
			}
			if (parameter == null)
			{
				return Visibility.Visible;
			}
			// A XAML parameter usually arrives as a string, so it is converted to the value's type
			// first, e.g. "2" becomes int 2.
			if (value.GetType() == parameter.GetType())
			{
				return value.Equals(parameter) ? Visibility.Collapsed : Visibility.Visible;
			}
			//若不是转换参数，则一个值等于转换参数的时候隐藏，其他不
			return value.Equals(System.Convert.ChangeType(parameter, value.GetType(), CultureInfo.InvariantCulture)) ? Visibility.Collapsed : Visibility.Visible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (Binding.DoNothing);
		}
	}
}
