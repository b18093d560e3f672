using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Pelvodor.UI.WPF
{
    /// <summary>
    /// PasswordBox.Password is not a dependency property and cannot be bound, so a PasswordBox
    /// binds this attached property instead; it copies the text both ways.
    /// </summary>
    public static class PasswordBoxHelper
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached(
            "Password", typeof(string), typeof(PasswordBoxHelper),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, PasswordChanged));

        static PasswordBoxHelper()
        {
            // A class handler sees every typed change, even when the bound value never differed
            // from the default and so never ran PasswordChanged to hook a per-box handler.
            EventManager.RegisterClassHandler(typeof(PasswordBox), PasswordBox.PasswordChangedEvent, new RoutedEventHandler(BoxPasswordChanged));
        }

        public static string GetPassword(PasswordBox target)
        {
            return (string)target.GetValue(PasswordProperty);
        }

        public static void SetPassword(PasswordBox target, string value)
        {
            target.SetValue(PasswordProperty, value);
        }

        private static void PasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PasswordBox box && box.Password != (e.NewValue as string ?? string.Empty))
            {
                box.Password = e.NewValue as string ?? string.Empty;
            }
        }

        private static void BoxPasswordChanged(object sender, RoutedEventArgs e)
        {
            // Only boxes that bind this property are written to; SetCurrentValue keeps the binding.
            if (sender is PasswordBox box && BindingOperations.IsDataBound(box, PasswordProperty) && GetPassword(box) != box.Password)
            {
                box.SetCurrentValue(PasswordProperty, box.Password);
            }
        }
    }
}
