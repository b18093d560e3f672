namespace Pelvodor.UI.WPF.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for PelvodorPropertyView.xaml
    /// </summary>
    public partial class PelvodorPropertyView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML, and all behaviour comes from its bindings.
        /// </summary>
        public PelvodorPropertyView() {
            InitializeComponent();
        }
    }
}
