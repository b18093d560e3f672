/*
 * Edits one metafield entry that is not of Map type. It offers a single searchable picker over the
 * shared LevelClass list, and choosing a class writes its Id and display text into the entry's
 * PropertyId and PropertyName. The constructor restores the picker from a stored PropertyId. Value
 * holds the metafield's current value for display only and is not written back to the entry.
 * Whenever the shared list changes, the filtered view is rebuilt.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using Pelvodor.DataModels.PelvodorAPI;
using Pelvodor.UI.WPF.Model;
using Pelvodor.UI.WPF.Model.Interfaces;

namespace Pelvodor.UI.WPF.ViewModel
{
    public class MetafieldRegularEntryViewModel : ViewModelBase, IMetafieldEntryViewModel
    {
        private MetafieldEntry _metafieldEntry;
        private ObservableCollection<LevelClass> _classes;
        private ListCollectionView _filteredClasses = new ListCollectionView(new List<LevelClass>());
        private LevelClass _selectedClass;
        private object _value;
        private string _classText;


        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="metafieldEntry"></param>
        /// <param name="classes"></param>
        public MetafieldRegularEntryViewModel(MetafieldEntry metafieldEntry,ObservableCollection<LevelClass> classes, object value)
        {
            // Hodnota
            this.MetafieldEntry = metafieldEntry;
            this.Classes = classes;
            this.Classes.CollectionChanged += Classes_CollectionChanged;
            // Must run before ClassText is set below, because that setter refreshes this view.
            this.CreateFilteredClasses();

            // Propertek z manažéráku
            if (!string.IsNullOrEmpty(metafieldEntry.PropertyId))
            {
                // A matching Id sets the text, which selects the class and writes PropertyId and
                // PropertyName back. An unknown id leaves both unchanged.
                var enumItem =
                   Classes.FirstOrDefault(
                       c => c.Id.ToString() == metafieldEntry.PropertyId);
                if (enumItem != null)
                    ClassText = enumItem.ToString();
            }

            this.Value = value;
        }

        #region Public members

        #region Properties

        /// <summary>
        /// Entry
        /// </summary>
        public MetafieldEntry MetafieldEntry
        {
            get => _metafieldEntry;
            set => _metafieldEntry = value;
        }

        #endregion

        #region Name
        public ObservableCollection<LevelClass> Classes
        {
            get => _classes;
            set
            {
                this.SetProperty(ref _classes, value);
            }
        }

        public LevelClass SelectedClass
        {
            get => _selectedClass;
            set
            {
                // The entry is updated after every assignment, even when the value is unchanged.
                this.SetProperty(ref _selectedClass, value);
                // Hodí se i tady
                OnSelectedClassChanged();
            }
        }

        public string ClassText
        {
            get => _classText;
            set
            {
                // Skipping equal text avoids repeating the lookup and the refresh.
                if (_classText != value)
                {
                    this.SetProperty(ref _classText, value);
                    OnClassTextChanged();
                }
            }
        }

        public object Value
        {
            get => _value;
            set
            {
                this.SetProperty(ref _value, value);
            }
        }

        public string DisplayText
        {
            // Shows Value's string form, or null when there is no value. Writes to DisplayText are
            // discarded.
            get => this.Value?.ToString();
            set
            {
                // Do nothing frankly
            }
        }

        public ListCollectionView FilteredClasses
        {
            get => _filteredClasses;
            set
            {
                this.SetProperty(ref _filteredClasses, value);
            }
        }
        #endregion
        #endregion

        #region Private members

        #region Property Change
        /// <summary>
        /// Selects a class only on an exact display-text match; partial text selects null, which
        /// clears PropertyId and PropertyName. Any exception is swallowed.
        /// </summary>
        private void OnClassTextChanged()
        {
            try
            {
                this.SelectedClass = this.Classes.FirstOrDefault(c => c.ToString() == this.ClassText);
                this.FilteredClasses.Refresh();
            }
            catch
            {

            }
        }

        private void OnSelectedClassChanged()
        {
            // A null selection writes null to both fields.
            this.MetafieldEntry.PropertyId = this.SelectedClass?.Id.ToString();
            this.MetafieldEntry.PropertyName = this.SelectedClass?.ToString();
        }
        #endregion

        #region FilteredClassesProperty Methods

        private void CreateFilteredClasses()
        {
            // The view is built from a ToList copy of Classes. It shows every item when the text
            // is empty or equals the selected class's text, and otherwise keeps the items whose
            // display text contains the typed text, ignoring case.
            this.FilteredClasses = new ListCollectionView(this.Classes.ToList())
            {
                Filter = (o) =>
                {
                    // Zwázněj
                    if (string.IsNullOrEmpty(this.ClassText))
                        return true;

                    // Nalezl
                    if (this.SelectedClass?.ToString() == this.ClassText)
                        return true;

                    // Pokusí se najít
                    var enumItem = o as LevelClass;
                    return (enumItem.ToString()?.ToLowerInvariant()
                        .Contains(this.ClassText.ToLowerInvariant()) == true);
                }
            };
        }

        #endregion
        #endregion

        #region Event Handlers

        private void Classes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Replacing the view brings it up to date with the shared list's current contents.
            this.CreateFilteredClasses();
        }
        #endregion
    }
}
