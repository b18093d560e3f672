namespace Pelvodor.UI.WPF.View
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for EnterFileNameView.xaml
    /// </summary>
    public partial class EnterFileNameView : Window
    {
        /// <summary>
        /// InitializeComponent loads the XAML, and all behaviour comes from its bindings.
        /// </summary>
        public EnterFileNameView() {
            InitializeComponent();
        }
    }
}
