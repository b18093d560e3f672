/*
 * Edits autofill-and-copy configurations, where each configuration holds entries that map a value
 * source to a target class. The configuration view model keeps the list of configurations and
 * rebuilds one entry view model per item whenever the selection changes. It also handles add,
 * remove, save, save-as and delete, with each configuration written to an XML file named after it.
 * Every entry view model shares the same target class list and the same list of CAD parameter
 * properties, which is refilled in place when the selected drawing objects change. Entries listen
 * to that list to restore their saved source, and write every user choice straight back into their
 * model entry. A separate small view model backs a dialog that picks one class.
 */
using Autodesk.AutoCAD.DatabaseServices;

using Pelvodor.Application;
using Pelvodor.DataModels;
using Pelvodor.DataModels.Pelvodor;
using Pelvodor.DataModels.PelvodorAPI;
using Pelvodor.DataModels.Enums;
using Pelvodor.Localization;
using Pelvodor.UI.WPF.Model;
using Pelvodor.UI.WPF.Model.Interfaces;
using Pelvodor.UI.WPF.View;
using Pelvodor.Utils.Civil3D;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Data;

namespace Pelvodor.UI.WPF.ViewModel
{
    /// <summary>
    /// Wraps one AutofillAndCopyEntry for editing. It keeps two source selections side by side, a
    /// custom one (free text or provider item) and a CAD parameter one, and copies whichever
    /// applies into the entry's source fields, while the chosen class goes into the entry's target
    /// fields.
    /// </summary>
    public class AutofillAndCopyEntryViewModel : ViewModelBase
    {
        private LevelClass _selectedClass;
        private string _selectedPropertySourceCustomString;
        private IPropertySourceItem _selectedPropertySourceCustom;

        private ObservableCollection<IPropertySourceItem> _propertySourceCAD;
        private IPropertySourceItem _selectedPropertySourceCAD;
        private bool _isPropertyValueInputEditable;

        private string _classText;
        private ObservableCollection<LevelClass> _classes = new ObservableCollection<LevelClass>();
        private ObservableCollection<IPropertySourceItem> _propertySourceCustom = new ObservableCollection<IPropertySourceItem>();
        /// <summary>
        /// Starts as an empty view so bindings have an object before the constructor builds the
        /// real one from Classes.
        /// </summary>
        private ListCollectionView _filteredClasses = new ListCollectionView(new List<LevelClass>());

        /// <summary>
        /// Restores the UI state from the entry's saved ids. Restoring goes through the same
        /// setters as user input, so matched items are written back into the entry. A saved id that
        /// matches nothing leaves that field unselected and the entry's old values in place. Any
        /// exception is shown in an alert instead of propagating, which can leave this object only
        /// partly set up.
        /// </summary>
        public AutofillAndCopyEntryViewModel(AutofillAndCopyEntry entry, ObservableCollection<LevelClass> propertyTargetList, ObservableCollection<IPropertySourceItem> propertySourceCustomList, ObservableCollection<IPropertySourceItem> propertySourceCADList)
        {
            try
            {
                Entry = entry;

                // Classes must be assigned before CreateFilteredClasses, which copies its current
                // items; the CollectionChanged handler rebuilds that copy whenever the shared list
                // changes.
                Classes = propertyTargetList;
                Classes.CollectionChanged += Classes_CollectionChanged;
                CreateFilteredClasses();

                this.PropertySourceCustom = propertySourceCustomList;

                PropertySourceCAD = propertySourceCADList;
                // The CAD list comes from the parent and is refilled later, so the entry
                // subscribes in order to reselect its saved source once matching items arrive.
                PropertySourceCAD.CollectionChanged += PropertySourceCAD_CollectionChanged;

                ShowICSPropertiesCommand = new CommandBase(_ => ExecuteShowICSProperties(), _ => CanExecuteShowICSProperties());

                // Setting ClassText runs OnClassTextChanged, which picks the class by its text and
                // sets SelectedClass, which in turn writes the target name and id back to the
                // entry.
                if (!string.IsNullOrEmpty(Entry.TargetPropertyId))
                {
                    LevelClass selectedClass = Classes.FirstOrDefault(p => p.Id.ToString() == entry.TargetPropertyId);
                    if (selectedClass != null)
                        ClassText = selectedClass.ToString();
                }

                // FreeText restores the typed text, which resolves to the Enter Value item.
                // CustomProvider matches by GUID and restores through the display name. Parameter
                // matches by GUID in the CAD list, which may still be empty here; in that case
                // PropertySourceCAD_CollectionChanged restores it later.
                if (!string.IsNullOrEmpty(entry.SourcePropertyId))
                {
                    switch (entry.PropertySource)
                    {
                        case PropertySourceType.FreeText:
                            this.SelectedPropertySourceCustomString = entry.SourcePropertyName;
                            break;
                        case PropertySourceType.CustomProvider:
                            var selectedCustomSource = this.PropertySourceCustom.FirstOrDefault(p => p.GUID == entry.SourcePropertyId);
                            if (selectedCustomSource != null)
                                this.SelectedPropertySourceCustomString = selectedCustomSource.DisplayName;
                            break;
                        case PropertySourceType.Parameter:
                            var selectedCADSource = this.PropertySourceCAD.FirstOrDefault(p => p.GUID == entry.SourcePropertyId);
                            if (selectedCADSource != null)
                                this.SelectedPropertySourceCAD = selectedCADSource;
                            break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(ex.Message);
            }
        }

        /// <summary>
        /// The model object this view model edits; the selection handlers below write directly into
        /// it.
        /// </summary>
        public AutofillAndCopyEntry Entry { get; }

        public bool IsPropertyValueInputEditable
        {
            get => _isPropertyValueInputEditable;
            set => SetProperty(ref _isPropertyValueInputEditable, value);
        }

        /// <summary>
        /// Changing the mode reapplies the matching stored selection to the entry, so its source
        /// fields follow the active mode.
        /// </summary>
        public PropertyAssignmentType AssignmentType
        {
            get => Entry.AssignmentType;
            set
            {
                Entry.AssignmentType = value;
                OnPropertyChanged("AssignmentType");
                OnAssignmentTypeChanged();
            }
        }

        /// <summary>
        /// Plain pass-through with no change notification; the handlers set it from the selected
        /// source item's type.
        /// </summary>
        public PropertySourceType PropertySource
        {
            get { return Entry.PropertySource; }
            set { Entry.PropertySource = value; }
        }

        public ObservableCollection<LevelClass> Classes
        {
            get => _classes;
            set => SetProperty(ref _classes, value);
        }

        public LevelClass SelectedClass
        {
            get => _selectedClass;
            set
            {
                SetProperty(ref _selectedClass, value);
                OnSelectedClassChanged();
            }
        }

        /// <summary>
        /// The guard keeps OnClassTextChanged from running again when the same text is set.
        /// </summary>
        public string ClassText
        {
            get => _classText;
            set
            {
                if (_classText != value)
                {
                    SetProperty(ref _classText, value);

                    OnClassTextChanged();
                }
            }
        }

        public ObservableCollection<IPropertySourceItem> PropertySourceCustom
        {
            get => _propertySourceCustom;
            set => SetProperty(ref _propertySourceCustom, value);
        }

        /// <summary>
        /// Holds either a provider item's display name or free text typed by the user; the change
        /// handler resolves which one it is.
        /// </summary>
        public string SelectedPropertySourceCustomString
        {
            get => _selectedPropertySourceCustomString;
            set
            {
                SetProperty(ref _selectedPropertySourceCustomString, value);

                OnSelectedPropertySourceCustomStringChanged();
            }
        }

        /// <summary>
        /// Private and without change notification; it only routes the resolved item into
        /// OnSelectedPropertySourceCustomChanged.
        /// </summary>
        private IPropertySourceItem SelectedPropertySourceCustom
        {
            get => _selectedPropertySourceCustom;
            set
            {
                _selectedPropertySourceCustom = value;
                OnSelectedPropertySourceCustomChanged();
            }
        }

        public ObservableCollection<IPropertySourceItem> PropertySourceCAD
        {
            get => _propertySourceCAD;
            set => SetProperty(ref _propertySourceCAD, value);
        }

        public IPropertySourceItem SelectedPropertySourceCAD
        {
            get => _selectedPropertySourceCAD;
            set
            {
                SetProperty(ref _selectedPropertySourceCAD, value);
                OnSelectedPropertySourceCADChanged();
            }
        }

        public ListCollectionView FilteredClasses
        {
            get => _filteredClasses;
            set => SetProperty(ref _filteredClasses, value);
        }

        public CommandBase ShowICSPropertiesCommand { get; }

        private bool CanExecuteShowICSProperties()
        {
            return true;
        }
        private void ExecuteShowICSProperties()
        {
        }
        /// <summary>
        /// Text that exactly equals a class's ToString selects that class, and any other text sets
        /// SelectedClass to null. Refresh then reapplies the filter with the new text. Exceptions
        /// here are swallowed.
        /// </summary>
        private void OnClassTextChanged()
        {
            try
            {
                this.SelectedClass = this.Classes.FirstOrDefault(c => c.ToString() == ClassText);

                FilteredClasses.Refresh();
            }
            catch { }
        }
        /// <summary>
        /// A null selection leaves the entry's target fields unchanged, so clearing or mistyping
        /// the text keeps the last matched target.
        /// </summary>
        private void OnSelectedClassChanged()
        {
            if (this.SelectedClass != null)
            {
                this.Entry.TargetPropertyName = this.SelectedClass.ToString();
                this.Entry.TargetPropertyId = this.SelectedClass.Id.ToString();
            }
        }

        /// <summary>
        /// Resolves the text to a custom source item by display name. Text that matches none is
        /// treated as a typed value and stored as the display name of the item named Enter Value;
        /// that item must be in the list, because First throws otherwise. Example: typing 12.5 with
        /// no item of that display name makes Enter Value show 12.5, and the entry's source name
        /// becomes 12.5.
        /// </summary>
        private void OnSelectedPropertySourceCustomStringChanged()
        {
            var item = this.PropertySourceCustom.FirstOrDefault(v => v.DisplayName == SelectedPropertySourceCustomString);

            if (item != null)
                SelectedPropertySourceCustom = item;
            else
            {
                var enterValueItem = this.PropertySourceCustom.First(v => v.Name == "Enter Value");
                enterValueItem.DisplayName = SelectedPropertySourceCustomString;

                SelectedPropertySourceCustom = enterValueItem;
            }
        }

        /// <summary>
        /// For the Enter Value item, the typed text becomes the source name and the input is
        /// editable. For provider items, the item's Name is used and the input is read-only. The
        /// source id and source type always come from the item.
        /// </summary>
        private void OnSelectedPropertySourceCustomChanged()
        {
            if (this.SelectedPropertySourceCustom != null)
            {
                if (this.SelectedPropertySourceCustom.Name == "Enter Value")
                {
                    this.IsPropertyValueInputEditable = true;
                    this.Entry.SourcePropertyName = this.SelectedPropertySourceCustom.DisplayName;
                }
                else
                {
                    this.IsPropertyValueInputEditable = false;
                    this.Entry.SourcePropertyName = this.SelectedPropertySourceCustom.Name;
                }

                this.Entry.SourcePropertyId = this.SelectedPropertySourceCustom.GUID;
                this.PropertySource = this.SelectedPropertySourceCustom.PropertySourceType;
            }
        }
        /// <summary>
        /// Copies the chosen CAD parameter's name, id and source type into the entry; a null
        /// selection changes nothing.
        /// </summary>
        private void OnSelectedPropertySourceCADChanged()
        {
            if (this.SelectedPropertySourceCAD != null)
            {
                this.Entry.SourcePropertyName = this.SelectedPropertySourceCAD.Name;
                this.Entry.SourcePropertyId = this.SelectedPropertySourceCAD.GUID;
                this.PropertySource = this.SelectedPropertySourceCAD.PropertySourceType;
            }
        }

        /// <summary>
        /// Modes other than AutoFillValue and CopyValue leave the entry's source fields as they
        /// were.
        /// </summary>
        private void OnAssignmentTypeChanged()
        {
            if (this.AssignmentType == PropertyAssignmentType.AutoFillValue)
                OnSelectedPropertySourceCustomChanged();
            else if (this.AssignmentType == PropertyAssignmentType.CopyValue)
                OnSelectedPropertySourceCADChanged();
        }

        /// <summary>
        /// Runs for each change to the shared CAD list and only acts when the entry's saved source
        /// is a parameter. A Clear leaves the count at zero and is ignored, so the old selection
        /// remains. Once an item with the entry's saved GUID is added, it is selected again and
        /// written back.
        /// </summary>
        private void PropertySourceCAD_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (this.Entry.PropertySource == PropertySourceType.Parameter && PropertySourceCAD?.Count > 0)
            {
                var exists = this.PropertySourceCAD.FirstOrDefault(p => p.GUID == this.Entry.SourcePropertyId);
                if (exists != null)
                    this.SelectedPropertySourceCAD = exists;
            }
        }

        /// <summary>
        /// The view holds a copy of Classes taken at this moment. The filter shows every item while
        /// the text is empty or equals the selected class's text, so the full list appears once a
        /// class is picked. Otherwise it is a case-insensitive substring match; for example, the
        /// text wal keeps Wall and Drywall but drops Door.
        /// </summary>
        private void CreateFilteredClasses()
        {
            FilteredClasses = new ListCollectionView(Classes.ToList())
            {
                Filter = o =>
                {
                    if (string.IsNullOrEmpty(ClassText))
                        return true;

                    var selected = this.SelectedClass;
                    if (selected?.ToString() == ClassText)
                        return true;

                    var c = o as LevelClass;
                    return c.ToString()?.ToLowerInvariant().Contains(ClassText.ToLowerInvariant()) ?? false;
                }
            };
        }

        private void Classes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            CreateFilteredClasses();
        }
    }

    /// <summary>
    /// Edits the set of saved configurations. Selecting a configuration rebuilds EntryViewModels
    /// from its Items, and the add and remove commands change Items and EntryViewModels together so
    /// the two stay in step.
    /// </summary>
    public class AutofillAndCopyConfigurationViewModel : ViewModelBase
    {
        private AutofillAndCopyValueConfiguration _selectedConfiguration;
        private ObservableCollection<AutofillAndCopyValueConfiguration> _configurations = new ObservableCollection<AutofillAndCopyValueConfiguration>();
        private ObservableCollection<AutofillAndCopyEntryViewModel> _entryViewModels = new ObservableCollection<AutofillAndCopyEntryViewModel>();
        private ObservableCollection<LevelClass> _propertyNames = new ObservableCollection<LevelClass>();
        private List<ObjectId> _selectedObjects = new List<ObjectId>();
        /// <summary>
        /// One list handed to every entry view model and refilled in place by
        /// OnSelectedObjectsChanged. Entries hold this instance, so assigning a new list through
        /// the setter would not reach existing entries.
        /// </summary>
        private ObservableCollection<IPropertySourceItem> _propertyValuesCAD = new ObservableCollection<IPropertySourceItem>();

        public AutofillAndCopyConfigurationViewModel()
        {
            AddNewEntryCommand = new CommandBase(_ => this.ExecuteAddNewEntry(), _ => this.CanExecute());
            RemoveEntryCommand = new CommandBase(o => this.ExecuteRemoveEntry(o), _ => this.CanExecute());

            SaveCommand = new CommandBase(_ => this.ExecuteSaveCommand(), _ => this.CanExecuteSaveCommand());
            SaveAsCommand = new CommandBase(_ => this.ExecuteSaveAsCommand(), _ => this.CanExecuteSaveAsCommand());
            DeleteCommand = new CommandBase(_ => this.ExecuteDeleteCommand(), _ => this.CanExecuteDeleteCommand());

            // This command is handed to the file name dialog and receives that dialog's view model
            // as its parameter.
            EnterFileName_OKCommand = new CommandBase(ExecuteEnterFileName_OKCommand, CanExecuteEnterFileName_OKCommand);
        }

        /// <summary>
        /// Reads and writes the selected configuration, so SelectedConfiguration must be set before
        /// this is read. The SelectedConfiguration setter raises this property's change as well.
        /// </summary>
        public bool UseAutofillAndCopy
        {
            get => this.SelectedConfiguration.UseAutofillAndCopyValue;

            set
            {
                this.SelectedConfiguration.UseAutofillAndCopyValue = value;
                OnPropertyChanged("UseAutofillAndCopy");
            }
        }

        public ObservableCollection<AutofillAndCopyValueConfiguration> Configurations
        {
            get => _configurations;
            set => SetProperty(ref _configurations, value);
        }

        public AutofillAndCopyValueConfiguration SelectedConfiguration
        {
            get => _selectedConfiguration;
            set
            {
                // Entries are rebuilt before UseAutofillAndCopy is raised, so bindings read the
                // flag from the new configuration.
                SetProperty(ref _selectedConfiguration, value);
                OnSelectedConfigurationChanged();
                OnPropertyChanged("UseAutofillAndCopy");
            }
        }

        public ObservableCollection<AutofillAndCopyEntryViewModel> EntryViewModels
        {
            get => _entryViewModels;
            set => SetProperty(ref _entryViewModels, value);
        }

        public ObservableCollection<LevelClass> PropertyNames
        {
            get => _propertyNames;
            set => SetProperty(ref _propertyNames, value);
        }

        /// <summary>
        /// Only assigning a list triggers the reload of CAD properties; changing the contents of
        /// the current list does not.
        /// </summary>
        public List<ObjectId> SelectedObjects
        {
            get => _selectedObjects;
            set
            {
                _selectedObjects = value;
                OnSelectedObjectsChanged();
            }
        }
        public ObservableCollection<IPropertySourceItem> PropertyValuesCAD
        {
            get { return _propertyValuesCAD; }
            set { _propertyValuesCAD = value; }
        }

        public System.Windows.Input.ICommand SaveCommand { get; }
        public System.Windows.Input.ICommand SaveAsCommand { get; }
        public System.Windows.Input.ICommand DeleteCommand { get; }

        public System.Windows.Input.ICommand AddNewEntryCommand { get; }
        public System.Windows.Input.ICommand RemoveEntryCommand { get; }
        public System.Windows.Input.ICommand EnterFileName_OKCommand { get; }

        private bool CanExecute()
        {
            return true;
        }

        /// <summary>
        /// The new entry gets a fresh GUID and is added to the model and the view together. A
        /// separate custom source list is built for each entry, since each entry writes its typed
        /// text into the Enter Value item's DisplayName.
        /// </summary>
        private void ExecuteAddNewEntry()
        {
            var entry = new AutofillAndCopyEntry();
            entry.GUID = Guid.NewGuid().ToString();

            this.SelectedConfiguration.Items.Add(entry);

            var propertySourceCustomList = new ObservableCollection<IPropertySourceItem>(CustomProviderProperties.Create());

            var entryViewModel = new AutofillAndCopyEntryViewModel(entry, this.PropertyNames, propertySourceCustomList, this.PropertyValuesCAD);
            this.EntryViewModels.Add(entryViewModel);
        }

        /// <summary>
        /// The parameter is the entry view model of the row; its model entry is removed from the
        /// configuration at the same time.
        /// </summary>
        private void ExecuteRemoveEntry(object parameter)
        {
            var item = (AutofillAndCopyEntryViewModel)parameter;

            this.SelectedConfiguration.Items.Remove(item.Entry);
            this.EntryViewModels.Remove(item);
        }

        private bool CanExecuteSaveCommand()
        {
            return this.ValidateSelectedConfiguration();
        }

        /// <summary>
        /// The file path is the configurations folder plus the configuration name and .xml; for
        /// example, Roads is written as Roads.xml.
        /// </summary>
        private void ExecuteSaveCommand()
        {
            this.SelectedConfiguration.Serialize(Path.Combine(ConfigurationManager.ConfigurationsFolder, this.SelectedConfiguration.ConfigurationName + ".xml"));
        }

        private bool CanExecuteSaveAsCommand()
        {
            return this.ValidateSelectedConfiguration();
        }

        /// <summary>
        /// Only when the OK command sets DialogResult to true is a copy made. The copy is marked
        /// non-default, so it can be deleted later. It is then saved, added and selected, and
        /// selecting it rebuilds the entries around the copy's items.
        /// </summary>
        private void ExecuteSaveAsCommand()
        {
            var view = new EnterFileNameView();

            var vm = new EnterFileNameViewModel(EnterFileName_OKCommand);
            view.DataContext = vm;

            var dialog = view.ShowDialog();
            if (dialog.HasValue && dialog.Value)
            {
                var name = vm.Name;

                var configuration = AutofillAndCopyValueConfiguration.CreateNew(this.SelectedConfiguration);
                configuration.ConfigurationName = name;
                configuration.IsDefaultConfiguration = false;

                configuration.Serialize(Path.Combine(ConfigurationManager.ConfigurationsFolder, name + ".xml"));
                this.Configurations.Add(configuration);
                this.SelectedConfiguration = configuration;
            }
        }

        /// <summary>
        /// Default configurations cannot be deleted. OnSelectedConfigurationChanged refreshes this
        /// state whenever the selection changes.
        /// </summary>
        private bool CanExecuteDeleteCommand()
        {
            return this.SelectedConfiguration != null && !this.SelectedConfiguration.IsDefaultConfiguration;
        }

        /// <summary>
        /// Deletes the file, removes the configuration and falls back to the first default
        /// configuration. With no default, the selection becomes null and the entry list is left
        /// empty.
        /// </summary>
        private void ExecuteDeleteCommand()
        {
            File.Delete(Path.Combine(ConfigurationManager.ConfigurationsFolder, this.SelectedConfiguration.ConfigurationName + ".xml"));

            this.Configurations.Remove(this.SelectedConfiguration);
            this.SelectedConfiguration = this.Configurations.FirstOrDefault(c => c.IsDefaultConfiguration);
        }

        private bool CanExecuteEnterFileName_OKCommand(object parameter)
        {
            var vm = parameter as EnterFileNameViewModel;

            return Validate(vm);
        }
        private void ExecuteEnterFileName_OKCommand(object parameter)
        {
            var enterFileNameVM = parameter as EnterFileNameViewModel;

            // A name that is already used, in any letter case, is rejected with an alert. The dialog
            // stays open until a new name is entered.
            if (Configurations.Any(c => string.Equals(c.ConfigurationName, enterFileNameVM.Name, StringComparison.OrdinalIgnoreCase)))
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(Resources.MessageConfigurationExists);
            else
                enterFileNameVM.DialogResult = true;
        }

        /// <summary>
        /// Empty or whitespace-only names disable OK; for example, a name of three spaces returns
        /// false.
        /// </summary>
        private bool Validate(EnterFileNameViewModel enterFileNameVM)
        {
            var name = enterFileNameVM.Name;
            if (string.IsNullOrEmpty(name) || string.IsNullOrWhiteSpace(name))
                return false;

            // Names matching the settings file or the default autofill file, in any letter case, are
            // refused, so Save As cannot overwrite them.
            if (string.Equals(name, Path.GetFileNameWithoutExtension(Paths.ConfigurationSettingsFile), StringComparison.OrdinalIgnoreCase) || string.Equals(name, Path.GetFileNameWithoutExtension(Paths.DefaultAutofillConfigurationFile), StringComparison.OrdinalIgnoreCase))
                return false;

            return true;
        }

        /// <summary>
        /// Entry view models are always rebuilt rather than reused. Each gets a new custom source
        /// list plus the shared class and CAD lists. Delete is refreshed here because its
        /// availability depends on the selected configuration.
        /// </summary>
        private void OnSelectedConfigurationChanged()
        {
            this.EntryViewModels.Clear();

            if (this.SelectedConfiguration != null)
            {
                foreach (var entry in this.SelectedConfiguration.Items)
                {
                    var propertySourceCustomList = new ObservableCollection<IPropertySourceItem>(CustomProviderProperties.Create());
                    var entryViewModel = new AutofillAndCopyEntryViewModel(entry, this.PropertyNames, propertySourceCustomList, this.PropertyValuesCAD);
                    this.EntryViewModels.Add(entryViewModel);
                }
            }

            (DeleteCommand as CommandBase).RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The list is cleared in place and filled item by item, so every entry view model sees the
        /// changes through CollectionChanged and can reselect its saved source. A null or empty
        /// selection leaves the list empty.
        /// </summary>
        private void OnSelectedObjectsChanged()
        {
            this.PropertyValuesCAD.Clear();

            if (this.SelectedObjects?.Count > 0)
            {
                List<CADParameterProperty> automaticProperties = Civil3DUtils.GetObjectAutomaticProperties(this.SelectedObjects);
                foreach (var item in automaticProperties)
                {
                    this.PropertyValuesCAD.Add(item);
                }
            }
        }

        private bool ValidateSelectedConfiguration()
        {
            return true;
        }
    }

    /// <summary>
    /// Backs a dialog for choosing one class. OK is enabled only while a class is selected, and it
    /// sets DialogResult to true.
    /// </summary>
    public class PelvodorPropertyNamesViewModel : ViewModelBase
    {
        private bool? _dialogResult;
        private Class _selectedClass;
        private ObservableCollection<Class> _classes = new ObservableCollection<Class>();

        public PelvodorPropertyNamesViewModel(IEnumerable<Class> classes)
        {
            // The classes are copied into a new collection, so later changes to the passed
            // sequence are not seen here.
            this.Classes = new ObservableCollection<Class>(classes);
            OKCommand = new CommandBase(_ => ExecuteOKCommand(), _ => CanExecuteOKCommand());
        }

        public bool? DialogResult
        {
            get => this._dialogResult;
            set => SetProperty(ref _dialogResult, value);
        }
        public ObservableCollection<Class> Classes
        {
            get => this._classes;
            set => SetProperty(ref _classes, value);
        }
        public Class SelectedClass
        {
            get => this._selectedClass;
            set
            {
                SetProperty(ref _selectedClass, value);

                OnSelectedClassChanged();
            }
        }

        public CommandBase OKCommand { get; }

        public bool CanExecuteOKCommand()
        {
            return SelectedClass != null;
        }

        public void ExecuteOKCommand()
        {
            this.DialogResult = true;
        }

        /// <summary>
        /// Raising CanExecuteChanged makes the OK button query CanExecuteOKCommand again as soon as
        /// the selection changes.
        /// </summary>
        private void OnSelectedClassChanged()
        {
            OKCommand.RaiseCanExecuteChanged();
        }
    }
}
