using System;
using System.Text;

public sealed class DurationConverter : System.Windows.Data.IValueConverter {
    public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
        // Null, unparsable or negative input returns DoNothing, so the bound target keeps its
        // previous value.
        if (value == null)
            return System.Windows.Data.Binding.DoNothing;
        double number;
        if (!double.TryParse(value.ToString(), out number))
            return System.Windows.Data.Binding.DoNothing;
        if (number < 0)
            return System.Windows.Data.Binding.DoNothing;
        // The cast drops fractional milliseconds.
        return FormatDuration((int)number);
    }

    public static string FormatDuration(int milliseconds) {

        // Example: 3,725,000 ms gives 1 h, 2 min, 5 s. Hours do not wrap at 24.
        int hours = milliseconds / 60 / 60 / 1000;
        int minutes = milliseconds / 60 / 1000 - hours * 60;
        int seconds = milliseconds / 1000 - minutes * 60 - hours * 60 * 60;


        return string.Format(ExecutionGuard.GetString(249326611), hours, minutes, seconds);
    }
    public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) => System.Windows.Data.Binding.DoNothing;
}
