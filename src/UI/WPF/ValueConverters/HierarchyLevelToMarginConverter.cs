/*
 * Indents hierarchy items in XAML. A LevelClass's Level becomes a left-only Thickness of ten units
 * per level. Because it is also a MarkupExtension, it can be used inline as a converter without
 * being declared as a resource.
 */
using System;
using System.Windows.Markup;
using System.Windows.Data;
using Pelvodor.DataModels.PelvodorAPI;
using System.Windows;

namespace Pelvodor.UI.WPF.ValueConverters
{
    public class HierarchyLevelToMarginConverter : MarkupExtension, IValueConverter
    {
        const int levelmargin = 10;
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var p = value as LevelClass;
            // For example, a LevelClass with Level 3 gives Thickness(30, 0, 0, 0).
            return new Thickness(p.Level * levelmargin, 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returns this same instance, so XAML uses the extension object itself as the
            // converter.
            return this;
        }
    }
}
