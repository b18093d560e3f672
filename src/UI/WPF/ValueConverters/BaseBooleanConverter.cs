/*
 * Serves WPF bindings that show a boolean as one of two values of T.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace Pelvodor.UI.WPF.ValueConverters
{
    /// <summary>
    /// Converts a boolean to one of two values of T, and back.
    /// </summary>
    public class BaseBooleanConverter<T> : IValueConverter
    {
        public BaseBooleanConverter(T trueValue, T falseValue)
        {
            True = trueValue;
            False = falseValue;
        }

        public T True { get; set; }

        public T False { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and non-boolean input fall to False, so only an actual true gives True.
            return value is bool && (bool)value ? True : False;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a T, or differs from True, converts back to false; if True and
            // False are equal, both convert back to true.
            return value is T && EqualityComparer<T>.Default.Equals((T)value, True);
        }
    }
}
