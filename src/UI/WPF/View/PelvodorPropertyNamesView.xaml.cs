/*
 * Window code-behind that passes each tree selection to its PelvodorPropertyNamesViewModel.
 * SelectedClass is set to the chosen Class, or to null when nothing is selected.
 */
namespace Pelvodor.UI.WPF.View
{
    using Pelvodor.DataModels.PelvodorAPI;
    using Pelvodor.UI.WPF.ViewModel;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for PelvodorPropertyNamesView.xaml
    /// </summary>
    public partial class PelvodorPropertyNamesView : Window
    {
        public PelvodorPropertyNamesView() {
            InitializeComponent();
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            // Tree nodes that are not Class objects also give null through the as-cast, so the
            // view model sees them as no selection.
            if (e.NewValue != null) {
                (((TreeView)sender).DataContext as PelvodorPropertyNamesViewModel).SelectedClass = e.NewValue as Class;
            }
            else {
                (((TreeView)sender).DataContext as PelvodorPropertyNamesViewModel).SelectedClass = null;
            }
        }
    }
}
