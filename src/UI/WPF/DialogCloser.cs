using System.Windows;

namespace Pelvodor.UI.WPF
{
    /// <summary>
    /// Closes a dialog window when its view model sets DialogResult: Window.DialogResult itself
    /// cannot be bound, so the window binds this attached property instead.
    /// </summary>
    public static class DialogCloser
    {
        public static readonly DependencyProperty DialogResultProperty = DependencyProperty.RegisterAttached(
            "DialogResult", typeof(bool?), typeof(DialogCloser), new PropertyMetadata(DialogResultChanged));

        public static void SetDialogResult(Window target, bool? value)
        {
            target.SetValue(DialogResultProperty, value);
        }

        private static void DialogResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Window window && e.NewValue != null)
            {
                window.DialogResult = e.NewValue as bool?;
            }
        }
    }
}
