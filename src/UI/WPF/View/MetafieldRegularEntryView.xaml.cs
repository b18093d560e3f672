/*
 * Code-behind for a regular metafield entry control. It loads its XAML and opens clicked
 * hyperlinks outside WPF navigation.
 */
namespace Pelvodor.UI.WPF.View
{
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    /// <summary>
    /// Interaction logic for MetafieldRegularEntryView.xaml
    /// </summary>
    public partial class MetafieldRegularEntryView : UserControl
    {
        public MetafieldRegularEntryView() {
            InitializeComponent();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e) {
            if (sender is Hyperlink ho) {
                // Starts a process from the text of the link's URI.
                Process.Start(new ProcessStartInfo(ho.NavigateUri.ToString()));
                // Marking the event handled stops the click from bubbling further up the element
                // tree.
                e.Handled = true;
            }
        }
    }
}
