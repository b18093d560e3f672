/*
 * Edits one Map-type metafield entry. Two searchable pickers choose LevelClass items from the
 * shared list, one for the property code and one for the property title, and Value picks one of
 * the MetafieldMap relations. Typing text selects the class whose display text equals it and
 * refreshes the filter. A selection writes its Id and display text into the entry's PropertyId and
 * PropertyName, or into PropertyAdditionalId and PropertyAdditionalName. The constructor restores
 * the pickers and Value from ids already stored in the entry, and both filtered views are rebuilt
 * whenever the shared list changes.
 */
using System;
using System.Linq;
using Pelvodor.DataModels.PelvodorAPI;
using Pelvodor.UI.WPF.Model;
using Pelvodor.UI.WPF.Model.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace Pelvodor.UI.WPF.ViewModel
{
    public class MetafieldMapEntryViewModel : ViewModelBase, IMetafieldEntryViewModel
    {
        /// <summary>
        /// The entry is written to directly, so every selection change lands in the configuration's
        /// Items without a separate save step.
        /// </summary>
        private MetafieldEntry _metafieldEntry;
        private ObservableCollection<LevelClass> _classes;
        /// <summary>
        /// Starts as an empty view so bindings have a non-null source before CreateFilteredClasses
        /// replaces it.
        /// </summary>
        private ListCollectionView _filteredClassesPropertyCode = new ListCollectionView(new List<LevelClass>());
        private LevelClass _selectedClassPropertyCode;
        private string _classTextPropertyCode;
        private ListCollectionView _filteredClassesPropertyTitle = new ListCollectionView(new List<LevelClass>());
        private LevelClass _selectedClassPropertyTitle;
        private string _classTextPropertyTitle;
        private MetafieldMap[] _mapMetafields;
        private object _value;


        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="metafieldEntry"></param>
        /// <param name="classes"></param>
        public MetafieldMapEntryViewModel(MetafieldEntry metafieldEntry, ObservableCollection<LevelClass> classes, MetafieldMap[] metafieldMaps)
        {
            // Hodnota
            this.MetafieldEntry = metafieldEntry;
            this.Classes = classes;
            this.Classes.CollectionChanged += Classes_CollectionChanged;
            // Must run before ClassTextPropertyCode is set below, because that setter refreshes
            // these views.
            this.CreateFilteredClasses();

            // Propertek z manažéráku
            if (!string.IsNullOrEmpty(metafieldEntry.PropertyId))
            {
                // Stored ids are matched as strings against Id. A match sets the text, which
                // selects the class by display text and writes PropertyId and PropertyName back.
                // An id with no match leaves the text empty and the stored values unchanged.
                var enumItem =
                   Classes.FirstOrDefault(
                       c => c.Id.ToString() == metafieldEntry.PropertyId);
                if (enumItem != null)
                    ClassTextPropertyCode = enumItem.ToString();
            }

            if (!string.IsNullOrEmpty(metafieldEntry.PropertyAdditionalId))
            {
                var enumItem =
                   Classes.FirstOrDefault(
                       c => c.Id.ToString() == metafieldEntry.PropertyAdditionalId);
                if (enumItem != null)
                    ClassTextPropertyTitle = enumItem.ToString();
            }

            this.MapMetafields = metafieldMaps;
            if (!string.IsNullOrEmpty(metafieldEntry.SelectedMapRelationGuid))
            {
                // If the stored GUID matches no relation, Value becomes null and
                // OnSelectedMapMetafieldChanged clears SelectedMapRelationGuid in the entry.
                this.Value =
                   metafieldMaps.FirstOrDefault(
                       c => c.GUID == metafieldEntry.SelectedMapRelationGuid);
            }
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

        public LevelClass SelectedClassPropertyCode
        {
            get => _selectedClassPropertyCode;
            set
            {
                // The entry is updated after every assignment, even when SetProperty finds the
                // value unchanged.
                this.SetProperty(ref _selectedClassPropertyCode, value);
                // Hodí se i tady
                OnSelectedClassPropertyCodeChanged();
            }
        }

        public string ClassTextPropertyCode
        {
            get => _classTextPropertyCode;
            set
            {
                // Skipping equal text avoids repeating the lookup and the view refresh.
                if (_classTextPropertyCode != value)
                {
                    this.SetProperty(ref _classTextPropertyCode, value);
                    OnClassTextPropertyCodeChanged();
                }
            }
        }

        public ListCollectionView FilteredClassesPropertyCode
        {
            get => _filteredClassesPropertyCode;
            set
            {
                this.SetProperty(ref _filteredClassesPropertyCode, value);
            }
        }



        public LevelClass SelectedClassPropertyTitle
        {
            get => _selectedClassPropertyTitle;
            set
            {
                // As with the code picker, the entry's additional id and name are rewritten after
                // every assignment.
                this.SetProperty(ref _selectedClassPropertyTitle, value);
                // Hodí se i tady
                OnSelectedClassPropertyTitleChanged();
            }
        }

        public string ClassTextPropertyTitle
        {
            get => _classTextPropertyTitle;
            set
            {
                // Skipping equal text avoids repeating the lookup and the view refresh.
                if (_classTextPropertyTitle != value)
                {
                    this.SetProperty(ref _classTextPropertyTitle, value);
                    OnClassTextPropertyTitleChanged();
                }
            }
        }

        public ListCollectionView FilteredClassesPropertyTitle
        {
            get => _filteredClassesPropertyTitle;
            set
            {
                this.SetProperty(ref _filteredClassesPropertyTitle, value);
            }
        }

        public MetafieldMap[] MapMetafields
        {
            get => _mapMetafields;
            set
            {
                this.SetProperty(ref _mapMetafields, value);
            }
        }

        public object Value
        {
            get => _value;
            set
            {
                // Value is bound to a MetafieldMap, and OnSelectedMapMetafieldChanged copies its
                // GUID into the entry.
                this.SetProperty(ref _value, value);
                OnSelectedMapMetafieldChanged();
            }
        }
        #endregion
        #endregion

        #region Private members

        #region Property Change
        /// <summary>
        /// Selects a class only on an exact display-text match. Partial typing makes the selection
        /// null, which clears PropertyId and PropertyName in the entry until the text matches
        /// again. Any exception is swallowed.
        /// </summary>
        private void OnClassTextPropertyCodeChanged()
        {
            try
            {
                this.SelectedClassPropertyCode = this.Classes.FirstOrDefault(c => c.ToString() == this.ClassTextPropertyCode);
                this.FilteredClassesPropertyCode.Refresh();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Behaves like the code handler, but for the title picker and the additional id and name.
        /// </summary>
        private void OnClassTextPropertyTitleChanged()
        {
            try
            {
                this.SelectedClassPropertyTitle = this.Classes.FirstOrDefault(c => c.ToString() == this.ClassTextPropertyTitle);
                this.FilteredClassesPropertyTitle.Refresh();
            }
            catch
            {

            }
        }

        private void OnSelectedClassPropertyCodeChanged()
        {
            // A null selection writes null to both the id and the name.
            this.MetafieldEntry.PropertyId = this.SelectedClassPropertyCode?.Id.ToString();
            this.MetafieldEntry.PropertyName = this.SelectedClassPropertyCode?.ToString();
        }

        private void OnSelectedClassPropertyTitleChanged()
        {
            this.MetafieldEntry.PropertyAdditionalId = this.SelectedClassPropertyTitle?.Id.ToString();
            this.MetafieldEntry.PropertyAdditionalName = this.SelectedClassPropertyTitle?.ToString();
        }

        private void OnSelectedMapMetafieldChanged()
        {
            // A Value that is not a MetafieldMap, including null, stores a null GUID.
            MetafieldEntry.SelectedMapRelationGuid = (this.Value as MetafieldMap)?.GUID;
        }

        #endregion

        #region FilteredClassesProperty Methods

        /// <summary>
        /// Builds both views from a ToList copy of Classes, so each view is a snapshot that has to
        /// be rebuilt after the shared list changes. Each filter shows every item when its text is
        /// empty or equals the selected class's display text, so the full list is offered again
        /// after a pick. Otherwise it keeps the items whose display text contains the typed text,
        /// ignoring case.
        /// </summary>
        private void CreateFilteredClasses()
        {
            // Property Code
            this.FilteredClassesPropertyCode = new ListCollectionView(this.Classes.ToList())
            {
                Filter = (o) =>
                {
                    // Zwázněj
                    if (string.IsNullOrEmpty(this.ClassTextPropertyCode))
                        return true;

                    // Nalezl
                    if (this.SelectedClassPropertyCode?.ToString() == this.ClassTextPropertyCode)
                        return true;

                    // Pokusí se najít
                    var enumItem = o as LevelClass;
                    // For example, typed text "wal" keeps items shown as "Wall" and "Drywall" but
                    // not "Door".
                    return (enumItem.ToString()?.ToLowerInvariant()
                        .Contains(this.ClassTextPropertyCode.ToLowerInvariant()) == true);
                }
            };

            // Property Title
            this.FilteredClassesPropertyTitle = new ListCollectionView(this.Classes.ToList())
            {
                Filter = (o) =>
                {
                    // Zwázněj
                    if (string.IsNullOrEmpty(this.ClassTextPropertyTitle))
                        return true;

                    // Nalezl
                    if (this.SelectedClassPropertyTitle?.ToString() == this.ClassTextPropertyTitle)
                        return true;

                    // Pokusí se najít
                    var enumItem = o as LevelClass;
                    return (enumItem.ToString()?.ToLowerInvariant()
                        .Contains(this.ClassTextPropertyTitle.ToLowerInvariant()) == true);
                }
            };
        }

        #endregion
        #endregion

        #region Event Handlers

        private void Classes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Rebuilding with new views drops the old ones and takes in the current contents of
            // Classes; the filters still read the current text and selection.
            this.CreateFilteredClasses();
        }
        #endregion
    }
}
