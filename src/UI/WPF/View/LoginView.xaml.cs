namespace Pelvodor.UI.WPF.View
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for LoginView.xaml
    /// </summary>
    public partial class LoginView : Window
    {
        /// <summary>
        /// InitializeComponent loads the XAML, and all behaviour comes from its bindings.
        /// </summary>
        public LoginView() {
            InitializeComponent();
        }
    }
}
