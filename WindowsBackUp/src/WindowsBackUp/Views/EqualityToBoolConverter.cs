using System;
using System.Globalization;
using System.Windows.Data;

namespace WindowsBackUp.Views
{
	/// <summary>
	/// Returns true when the value equals the parameter, converting a differently typed parameter
	/// to the value's type first.
	/// </summary>
	public class EqualityToBoolConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return Binding.DoNothing;
			}
			if (parameter == null)
			{
				return Binding.DoNothing;
			}

			if (value.GetType() == parameter.GetType())
			{
				return value.Equals(parameter);
			}
			return value.Equals(System.Convert.ChangeType(parameter, value.GetType(), CultureInfo.InvariantCulture));
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return Binding.DoNothing;
			}
			if (parameter == null)
			{
				return Binding.DoNothing;
			}
			// A false value writes nothing back, so unchecking one target never clears a value set
			// through another target bound to the same source.
			if (!((bool)value))
			{
				return Binding.DoNothing;
			}
			// Otherwise the parameter is converted to the source type, e.g. "1" to int 1.
			if (parameter.GetType() == targetType)
			{
				return parameter;
			}
			return System.Convert.ChangeType(parameter, targetType, CultureInfo.InvariantCulture);
		}
	}
}
