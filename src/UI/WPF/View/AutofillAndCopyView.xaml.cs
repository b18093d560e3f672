namespace Pelvodor.UI.WPF.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for AutofillAndCopyConfigurationView.xaml
    /// </summary>
    public partial class AutofillAndCopyView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML, and all behaviour comes from its bindings.
        /// </summary>
        public AutofillAndCopyView() {
            InitializeComponent();
        }
    }
}
