/*
 * Code-behind for a metafield map entry control. Its content and bindings come from the XAML that
 * the constructor loads.
 */
namespace Pelvodor.UI.WPF.View
{
    using Pelvodor.UI.WPF.ViewModel;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MetafieldMapEntryView.xaml
    /// </summary>
    public partial class MetafieldMapEntryView : UserControl
    {
        public MetafieldMapEntryView() {
            InitializeComponent();
        }
    }
}
