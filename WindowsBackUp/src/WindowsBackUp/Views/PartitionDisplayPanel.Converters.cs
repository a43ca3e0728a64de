using System.Windows.Data;

namespace WindowsBackUp.Views
{
    /// <summary>
    /// Returns true when value equals parameter, e.g. value 3 with parameter "3" converts
    /// the string to int and yields true.
    /// </summary>
    public sealed class BoolEqualityConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((value == null) || (parameter == null))
            {
                // DoNothing leaves the target unchanged instead of writing a default.
                return Binding.DoNothing;
            }
            if (value.GetType() == parameter.GetType())
            {
                return (value.Equals(parameter));
            }
            return (value.Equals(System.Convert.ChangeType(parameter, value.GetType(), System.Globalization.CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Only a true value writes back; it sets the source to parameter, converted to the source
        /// type with the invariant culture when the types differ.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((value == null) || (parameter == null))
            {
                return Binding.DoNothing;
            }
            if ((bool)value == false)
            {
                return Binding.DoNothing;
            }
            if (parameter.GetType() != targetType)
            {
                return System.Convert.ChangeType(parameter, targetType, System.Globalization.CultureInfo.InvariantCulture);
            }
            return parameter;
        }
    }
}
