/*
 * Turns an equality test against the converter parameter into a bound value. A true coming back
 * from the target yields the parameter. Any other value leaves the source untouched through
 * Binding.DoNothing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Pelvodor.UI.WPF.ValueConverters
{
    public class ComparisonConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value gives null here, not false.
            return value?.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && value.Equals(true) ? parameter : Binding.DoNothing;
        }

        #endregion
    }
}
