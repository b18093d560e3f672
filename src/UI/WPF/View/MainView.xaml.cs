/*
 * Code-behind for the main user control, which supplies itself as the palette-set content.
 * Selection changes in its tree and grid set SelectedClass on the MainViewModel that serves as
 * their DataContext, either to the chosen Class or to null. Switching tabs hides the properties
 * row while the autofill or metafields tab is selected and shows it for every other tab.
 */
namespace Pelvodor.UI.WPF.View {
    using Pelvodor.DataModels.Interfaces;
    using Pelvodor.UI.WPF.ViewModel;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : UserControl, IPaletteSetComponent {
        public MainView() {
            InitializeComponent();
        }

        UserControl IPaletteSetComponent.Content => this;

        public bool IsLightTheme() {
            throw new NotSupportedException();
        }

        public void SetDarkColorTheme() {
            throw new NotSupportedException();
        }

        public void SetLightColorTheme() {
            throw new NotSupportedException();
        }

        /// <summary>
        /// If the selected node is not a Class, the as-cast gives null, and the view model treats
        /// it the same as a cleared selection.
        /// </summary>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            if (e.NewValue != null) {
                (((TreeView)sender).DataContext as MainViewModel).SelectedClass = e.NewValue as DataModels.PelvodorAPI.Class;
            }
            else {
                (((TreeView)sender).DataContext as MainViewModel).SelectedClass = null;
            }
        }

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Only the first newly added row is used. If rows are only removed, AddedItems is
            // empty and the selection is cleared.
            if (e.AddedItems.Count > 0) {
                (((DataGrid)sender).DataContext as MainViewModel).SelectedClass = e.AddedItems[0] as DataModels.PelvodorAPI.Class;
            }
            else {
                (((DataGrid)sender).DataContext as MainViewModel).SelectedClass = null;
            }
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // SelectionChanged also bubbles up from nested selectors such as this control's data
            // grid, so events whose source is not a TabControl are ignored here.
            if (e.Source is TabControl) {
                if (AutofillTab.IsSelected || MetafieldsTab.IsSelected) {
                    PropertiesRow.Visibility = Visibility.Collapsed;
                }
                else {
                    PropertiesRow.Visibility = Visibility.Visible;
                }
            }
        }
    }
}
