/*
 * Code-behind for the metafield configuration control. It only loads its XAML, which holds the
 * layout and bindings.
 */
namespace Pelvodor.UI.WPF.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MetafieldConfigurationView.xaml
    /// </summary>
    public partial class MetafieldConfigurationView : UserControl
    {
        public MetafieldConfigurationView() {
            InitializeComponent();
        }
    }
}
