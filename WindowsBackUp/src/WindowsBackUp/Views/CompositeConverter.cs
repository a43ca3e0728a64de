using System;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace WindowsBackUp.Views
{
    /// <summary>
    /// Chains FirstStageConverter over all inputs, then runs TruncatingConverter on its result.
    /// Both stages are shared static instances, so they must hold no per-binding state.
    /// </summary>
    public sealed class CompositeConverter : IMultiValueConverter
    {
        private static readonly FirstStageConverter firstConverter = new FirstStageConverter();
        private static readonly TruncatingConverter secondConverter = new TruncatingConverter();
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null, or fewer than two inputs, returns an empty string without running either
            // stage.
            if (value == null || value.Length < 2)
            {
                return string.Empty;
            }

            var firstValue = firstConverter.Convert(value, targetType, parameter, culture);

            return secondConverter.Convert(firstValue, targetType, parameter, culture);
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
