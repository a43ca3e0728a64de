using System;
using System.Globalization;
using System.Linq;

namespace WindowsBackUp.Views
{
    /// <summary>
    /// First stage of CompositeConverter: joins the text of all inputs in order (null inputs
    /// count as empty).
    /// </summary>
    public sealed class FirstStageConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
            {
                return string.Empty;
            }
            return string.Concat(values.Select(v => v == null ? string.Empty : System.Convert.ToString(v, culture)));
        }
    }
}
