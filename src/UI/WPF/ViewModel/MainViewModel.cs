/*
 * Backs the main AutoCAD panel. A user logs in to a classification service, picks a segment,
 * classifier, table and class, and writes values from that class into a property set on the
 * selected drawing objects. Picking a segment loads its classifiers and selects one. That
 * selection loads tables, which in turn loads classes and the filtered class view. Each choice is
 * saved to user settings and restored on the next load. Two property sub-view-models name the
 * target properties. SetValueCommand checks the selection and those names, then writes regular,
 * autofill and metafield values in that order.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Pelvodor.DataAccess;
using Pelvodor.DataModels.Pelvodor;
using Pelvodor.DataModels.PelvodorAPI;
using Pelvodor.DataModels.Enums;
using Pelvodor.UI.WPF.Model;
using Pelvodor.UI.WPF.Model.Interfaces;
using Pelvodor.UI.WPF.View;
using Pelvodor.Utils.AutoCAD;
using Pelvodor.Utils.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Table = Pelvodor.DataModels.PelvodorAPI.Table;

namespace Pelvodor.UI.WPF.ViewModel
{
    /// <summary>
    /// Holds the login state and the selection cascade, and owns the sub-view-models that configure
    /// which properties get written.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// The bound collections are cleared and refilled in place by the Load methods rather than
        /// replaced, so WPF bindings keep pointing at the same instances.
        /// </summary>
        private ObservableCollection<Segment> _segments = new ObservableCollection<Segment>();
        private ObservableCollection<Classifier> _classifiers = new ObservableCollection<Classifier>();
        private ObservableCollection<Table> _tables = new ObservableCollection<Table>();
        private ObservableCollection<Class> _classes = new ObservableCollection<Class>();
        /// <summary>
        /// Starts as an empty view; LoadFilteredClasses replaces it with a new view each time the
        /// table or filter text changes.
        /// </summary>
        private ListCollectionView _filteredClasses = new ListCollectionView(new List<Class>());
        private Segment _selectedSegment = null;
        private Classifier _selectedClassifier = null;
        private Table _selectedTable = null;
        private Class _selectedClass = null;
        /// <summary>
        /// Null or empty means no filter is applied to FilteredClasses.
        /// </summary>
        private string _filterString = null;
        private PelvodorPropertyViewModel _pelvodorPropertyVM1 = null;
        private PelvodorPropertyViewModel _pelvodorPropertyVM2 = null;
        private AutofillAndCopyConfigurationViewModel _autofillAndCopyConfigurationVM = null;
        /// <summary>
        /// Toggled between the Login and Logout resources by ExecuteLoginCommand.
        /// </summary>
        private string _loginButtonText = Localization.Resources.Login;
        /// <summary>
        /// Starts empty so SetValueCommand stays disabled until a non-empty list is assigned.
        /// </summary>
        private List<ObjectId> _selectedObjects = new List<ObjectId>();
        /// <summary>
        /// Class tree fetched after login; ExecuteShowICSProperties shows it as the picker for
        /// property names.
        /// </summary>
        private ObservableCollection<Class> _pelvodorProperyNameClasses = new ObservableCollection<Class>();
        private MetafieldConfigurationViewModel _metafieldConfigurationVM = null;
        /// <summary>
        /// Depth-tagged flat copy of the property-name tree, shared by reference with the autofill
        /// and metafield view models.
        /// </summary>
        private ObservableCollection<LevelClass> _pelvodorPropertyNamesClassesFlatt = new ObservableCollection<LevelClass>();
        /// <summary>
        /// Construction order matters: both property view models must exist before
        /// LoadAvailablePropertyDefNames writes into them. The autofill view model must exist
        /// before LoadAvailableConfigurations fills it.
        /// </summary>
        public MainViewModel()
        {
            // Any exception aborts the remaining steps and is shown as an AutoCAD alert, so
            // members assigned after the failing step stay null.
            try
            {
                LoginCommand = new CommandBase(o => ExecuteLoginCommand(), o => CanExecuteLoginCommand());
                SetValueCommand = new CommandBase(o => ExecuteSetValueCommand(), o => CanExecuteSetValueCommand());
                // Passes the command parameter through, which is the property view model whose
                // button invoked it; both sub-view-models receive this same command instance.
                ShowICSPropertiesCommand = new CommandBase(ExecuteShowICSProperties, o => CanExecuteShowICSProperties());

                // Autonumber and pattern are restored from user settings; the PropertyChanged
                // handlers write later edits back.
                var pelvodorProperty1 = new PelvodorProperty
                {
                    Autonumber = Properties.Settings.Default.Autonumber1,
                    ValuePattern = Properties.Settings.Default.ValuePattern1
                };
                PelvodorPropertyVM1 = new PelvodorPropertyViewModel(pelvodorProperty1, ShowICSPropertiesCommand);
                PelvodorPropertyVM1.PropertyChanged += PelvodorPropertyView1_PropertyChanged;

                var pelvodorProperty2 = new PelvodorProperty
                {
                    Autonumber = Properties.Settings.Default.Autonumber2,
                    ValuePattern = Properties.Settings.Default.ValuePattern2
                };
                PelvodorPropertyVM2 = new PelvodorPropertyViewModel(pelvodorProperty2, ShowICSPropertiesCommand);
                PelvodorPropertyVM2.PropertyChanged += PelvodorPropertyView2_PropertyChanged;

                LoadAvailablePropertyDefNames();
                LoadConfigurationSettings();

                AutofillAndCopyConfigurationVM = new AutofillAndCopyConfigurationViewModel();
                // Assigns the collection instance itself. LoadPropertyNamesClasses clears and
                // refills it, so the sub-view-model sees names loaded after login.
                AutofillAndCopyConfigurationVM.PropertyNames = PelvodorPropertyNamesClassesFlatt;
                // Picks the default autofill configuration and selects it in the view model
                // created just above.
                LoadAvailableConfigurations();

                MetafieldConfigurationVM = new MetafieldConfigurationViewModel();
                MetafieldConfigurationVM.PropertyNames = PelvodorPropertyNamesClassesFlatt;

            }
            catch (Exception ex)
            {
                // Shown through AutoCAD's alert dialog because the panel runs inside the AutoCAD
                // host.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(ex.Message);
            }
        }

        /// <summary>
        /// Null while logged out. ExecuteLoginCommand and CanExecuteShowICSProperties both branch
        /// on this value.
        /// </summary>
        private PelvodorClient PelvodorClient { get; set; }

        #region Public properties
        public string LoginButtonText
        {
            get { return _loginButtonText; }
            set { SetProperty(ref _loginButtonText, value); }
        }
        public ObservableCollection<Segment> Segments
        {
            get { return _segments; }
            set { SetProperty(ref _segments, value); }
        }
        public ObservableCollection<Classifier> Classifiers
        {
            get { return _classifiers; }
            set { SetProperty(ref _classifiers, value); }
        }
        public ObservableCollection<Table> Tables
        {
            get { return _tables; }
            set { SetProperty(ref _tables, value); }
        }
        public ObservableCollection<Class> Classes
        {
            get { return _classes; }
            set { SetProperty(ref _classes, value); }
        }
        public ListCollectionView FilteredClasses
        {
            get { return _filteredClasses; }
            set { SetProperty(ref _filteredClasses, value); }
        }
        /// <summary>
        /// The change handler runs on every assignment, even when SetProperty finds the value
        /// unchanged. Setting the same segment again reloads its classifiers and everything below
        /// them.
        /// </summary>
        public Segment SelectedSegment
        {
            get { return _selectedSegment; }
            set
            {
                SetProperty(ref _selectedSegment, value);
                OnSelectedSegmentChanged();
            }
        }
        public Classifier SelectedClassifier
        {
            get { return _selectedClassifier; }
            set
            {
                SetProperty(ref _selectedClassifier, value);
                OnSelectedClassifierChanged();
            }
        }
        public Table SelectedTable
        {
            get { return _selectedTable; }
            set
            {
                SetProperty(ref _selectedTable, value);
                OnSelectedTableChanged();
            }
        }
        public Class SelectedClass
        {
            get { return _selectedClass; }
            set
            {
                SetProperty(ref _selectedClass, value);
                OnSelectedClassChanged();
            }
        }
        public string FilterString
        {
            get { return _filterString; }
            set
            {
                SetProperty(ref _filterString, value);
                OnFilterStringChanged();
            }
        }
        /// <summary>
        /// Assigned only in the constructor and raises no change notification.
        /// </summary>
        public PelvodorPropertyViewModel PelvodorPropertyVM1
        {
            get { return _pelvodorPropertyVM1; }
            set { _pelvodorPropertyVM1 = value; }
        }
        public PelvodorPropertyViewModel PelvodorPropertyVM2
        {
            get { return _pelvodorPropertyVM2; }
            set { _pelvodorPropertyVM2 = value; }
        }
        public AutofillAndCopyConfigurationViewModel AutofillAndCopyConfigurationVM
        {
            get { return _autofillAndCopyConfigurationVM; }
            set { _autofillAndCopyConfigurationVM = value; }
        }
        /// <summary>
        /// Only assigning a new list re-evaluates SetValueCommand and forwards the list; adding to
        /// or removing from the current list in place does neither.
        /// </summary>
        public List<ObjectId> SelectedObjects
        {
            get { return _selectedObjects; }
            set
            {
                _selectedObjects = value;
                OnSelectedObjectsChanged();
            }
        }
        public ObservableCollection<Class> PelvodorPropertyNamesClasses
        {
            get { return _pelvodorProperyNameClasses; }
            set
            {
                SetProperty(ref _pelvodorProperyNameClasses, value);
            }
        }
        public MetafieldConfigurationViewModel MetafieldConfigurationVM {
            get { return _metafieldConfigurationVM; }
            set { _metafieldConfigurationVM = value; }
        }
        /// <summary>
        /// Replacing this collection raises no notification and does not update the PropertyNames
        /// already handed to the sub-view-models, which keep the old instance.
        /// </summary>
        public ObservableCollection<LevelClass> PelvodorPropertyNamesClassesFlatt {
            get { return _pelvodorPropertyNamesClassesFlatt; }
            set {
                _pelvodorPropertyNamesClassesFlatt = value;
            }
        }
        #endregion

        #region Commands
        public ICommand LoginCommand { get; }
        public CommandBase SetValueCommand { get; }
        public CommandBase ShowICSPropertiesCommand { get; }
        #endregion

        #region Command execution

        /// <summary>
        /// Always enabled because the same button handles both login and logout.
        /// </summary>
        private bool CanExecuteLoginCommand()
        {
            return true;
        }
        /// <summary>
        /// While logged in, asks for confirmation and then disconnects and discards the client.
        /// While logged out, opens the login dialog prefilled from settings. On success it keeps
        /// the dialog's client, saves the credentials, and loads segments and property-name
        /// classes. The last step runs on every path, including a cancelled dialog.
        /// </summary>
        private void ExecuteLoginCommand()
        {
            if (PelvodorClient != null)
            {
                // Answering No leaves the client connected and nothing changes.
                var result = System.Windows.Forms.MessageBox.Show(Localization.Resources.LogoutMessage, Localization.Resources.Attention, System.Windows.Forms.MessageBoxButtons.YesNo);
                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    PelvodorClient.Disconnect();
                    PelvodorClient.Dispose();
                    PelvodorClient = null;
                    LoginButtonText = Localization.Resources.Login;
                    // Re-evaluates the browse command so its buttons disable now that the client
                    // is null.
                    ShowICSPropertiesCommand.RaiseCanExecuteChanged();
                }
            }
            else
            {
                var loginView = new LoginView();
                var username = Properties.Settings.Default.Username;
                var password = Properties.Settings.Default.Password;
                // The password is kept encrypted in settings and only decrypted to prefill the
                // dialog.
                var loginViewModel = new LoginViewModel(username, EncryptionHelper.Decrypt(password));
                loginView.DataContext = loginViewModel;
                // ShowDialog returns null or false when the dialog is closed without confirming;
                // both leave the user logged out.
                bool? result = loginView.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    PelvodorClient = loginViewModel.PelvodorClient;
                    // Settings store the credentials the client actually logged in with, not the
                    // prefilled ones.
                    Properties.Settings.Default.Password = EncryptionHelper.Encrypt(PelvodorClient.Password);
                    Properties.Settings.Default.Username = PelvodorClient.Username;
                    Properties.Settings.Default.Save();
                    // Sets SelectedSegment, which cascades through classifiers, tables and classes
                    // before the next line runs.
                    LoadSegments();

                    LoadPropertyNamesClasses();

                    LoginButtonText = Localization.Resources.Logout;
                    ShowICSPropertiesCommand.RaiseCanExecuteChanged();

                }
            }
            // Keeps the metafield view model's client in step with this one, including null after
            // logout.
            MetafieldConfigurationVM.PelvodorClient = PelvodorClient;
        }
        /// <summary>
        /// Example: three objects selected, a class chosen and names "Code" and empty gives true;
        /// the same setup with both names "Code" gives false.
        /// </summary>
        private bool CanExecuteSetValueCommand()
        {
            bool canExecute = true;
            if (SelectedObjects == null || SelectedObjects.Count == 0)
            {
                canExecute = false;
            }
            else if (SelectedClass == null)
            {
                canExecute = false;
            }
            else if (!ArePropertyNamesValid())
            {
                canExecute = false;
            }

            return canExecute;
        }

        /// <summary>
        /// The property set definition must exist before it can be attached. Each Set method then
        /// creates its own missing property definitions before writing values. Any exception stops
        /// the remaining steps, including saving the metafield configuration, and is shown as an
        /// alert.
        /// </summary>
        private void ExecuteSetValueCommand()
        {
            try
            {
                if (!AutoCADUtils.PropertySetDefExists(DataModel.PropertySetDefinitionName))
                {
                    // create and write new propertysetdef
                    DataModel.InitializePropertySetDefinition();
                }

                // Attaches the shared property set to every selected object before any value is
                // written into it.
                AutoCADUtils.AttachPropertySet(SelectedObjects, DataModel.PropertySetDefinitionName);
                SetRegularProperties();
                SetAutofillProperties();
                SetMetadataProperties();
                // Refreshes the selection set after all three groups of values have been written.
                AutoCADUtils.RefreshSelectionSet();

                // Runs only after all writes succeed, saving the metafield configuration that was
                // just applied.
                SerializeCurrentMetafieldConfiguration();
            }
            catch (Exception ex)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(ex.Message);
            }
        }

        private bool CanExecuteShowICSProperties()
        {
            // Browsing property names needs the class tree, which is only loaded after a
            // successful login.
            return PelvodorClient != null;
        }

        /// <summary>
        /// The parameter is the property view model whose button was pressed. On confirmation, the
        /// string form of the chosen class becomes that view model's property name.
        /// </summary>
        private void ExecuteShowICSProperties(object parameter)
        {
            var vm = parameter as PelvodorPropertyViewModel;
            var showICSPropertiesView = new PelvodorPropertyNamesView();
            // The dialog receives the tree loaded at login, not the flattened list.
            var showICSPropertiesVM = new PelvodorPropertyNamesViewModel(PelvodorPropertyNamesClasses);
            showICSPropertiesView.DataContext = showICSPropertiesVM;
            bool? result = showICSPropertiesView.ShowDialog();
            if (result.HasValue && result.Value)
            {
                string selectedValue = showICSPropertiesVM.SelectedClass.ToString();
                vm.SelectedPropertyName = selectedValue;
            }
        }

        #endregion

        /// <summary>
        /// Clears both chosen names and re-reads the property names defined in the drawing's
        /// property set definition.
        /// </summary>
        public void Refresh()
        {
            PelvodorPropertyVM1.SelectedPropertyName = null;
            PelvodorPropertyVM2.SelectedPropertyName = null;
            LoadAvailablePropertyDefNames();
        }
        /// <summary>
        /// Repopulates segments and restores the last saved one. The UUID comparison ignores case,
        /// so a saved "ABC" matches "abc". If there is no match, the first segment is selected, or
        /// null when the list is empty. Exceptions are swallowed, leaving the list empty or partly
        /// filled.
        /// </summary>
        private void LoadSegments()
        {
            try
            {
                Segments.Clear();
                var segments = PelvodorClient.GetSegments();
                if (segments != null)
                {
                    foreach (var segment in segments)
                    {
                        Segments.Add(segment);
                    }
                }
                // get previously saved segment and set as selected
                var lastSavedSegmentUUID = Properties.Settings.Default.SelectedSegmentUUID;
                // An empty saved UUID skips the lookup and falls through to the first segment.
                if (!string.IsNullOrEmpty(lastSavedSegmentUUID) && Segments.Any(x => x.UUID.ToLower() == lastSavedSegmentUUID.ToLower()))
                {
                    SelectedSegment = Segments.First(x => x.UUID.ToLower() == lastSavedSegmentUUID.ToLower());
                }
                else if(Segments != null)
                {
                    // Null here is saved by OnSelectedSegmentChanged as an empty UUID.
                    SelectedSegment = Segments.FirstOrDefault();
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Same restore pattern as LoadSegments, but matched by integer Id. A saved 0, written
        /// after a null selection, only matches a classifier whose Id is 0.
        /// </summary>
        private void LoadClassifieres()
        {
            try
            {
                Classifiers.Clear();
                var classifiers = PelvodorClient.GetClassifiers(SelectedSegment);
                if (classifiers != null)
                {
                    foreach (var classifier in classifiers)
                    {
                        Classifiers.Add(classifier);
                    }
                }
                // get previously saved classifier and set as selected
                var lastSavedClassifierID = Properties.Settings.Default.SelectedClassifierID;
                if (Classifiers.Any(x => x.Id == lastSavedClassifierID))
                {
                    SelectedClassifier = Classifiers.First(x => x.Id == lastSavedClassifierID);
                }
                else
                {
                    // Setting this cascades into LoadTables; a null selection yields an empty
                    // classifier list below it.
                    SelectedClassifier = Classifiers.FirstOrDefault();
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Reloads tables for the current classifier and restores the saved table Id, otherwise the
        /// first table. The assignment then loads classes.
        /// </summary>
        private void LoadTables()
        {
            try
            {
                Tables.Clear();
                var tables = PelvodorClient.GetTables(SelectedClassifier);
                if (tables != null)
                {
                    foreach (var table in tables)
                    {
                        Tables.Add(table);
                    }
                }
                // get previously saved table and set as selected
                var lastSavedTableID = Properties.Settings.Default.SelectedTableID;
                if (Tables.Any(x => x.Id == lastSavedTableID))
                {
                    SelectedTable = Tables.First(x => x.Id == lastSavedTableID);
                }
                else
                {
                    SelectedTable = Tables.FirstOrDefault();
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Loads the class tree for the current table. No previous selection is restored here.
        /// </summary>
        private void LoadClasses()
        {
            try
            {
                Classes.Clear();
                var classes = PelvodorClient.GetClasses(SelectedTable);
                if (classes != null)
                {
                    foreach (var @class in classes)
                    {
                        Classes.Add(@class);
                    }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Builds a new view over the flattened tree, so nested classes can match the filter too.
        /// Replacing the view through the setter notifies the binding. Matching is a
        /// case-insensitive substring test on title, full code, description or synonyms. A null
        /// field counts as no match. Example: "wall" matches title "Exterior Wall".
        /// </summary>
        private void LoadFilteredClasses()
        {
            try
            {
                FilteredClasses = new ListCollectionView(FlattenClasses(Classes).ToList());
                if (!string.IsNullOrEmpty(FilterString))
                {
                    FilteredClasses.Filter = o =>
                    {
                        // beware of nulls ?.
                        var cl = o as Class;
                        return
                            (cl.Title?.ToLowerInvariant().Contains(FilterString.ToLowerInvariant()) ?? false) ||
                            (cl.FullCode?.ToLowerInvariant().Contains(FilterString.ToLowerInvariant()) ?? false) ||
                            (cl.Description?.ToLowerInvariant().Contains(FilterString.ToLowerInvariant()) ?? false) ||
                            (cl.Synonims?.ToLowerInvariant().Contains(FilterString.ToLowerInvariant()) ?? false);
                    };
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Both collections are cleared before the fetch, so a failed call leaves them empty. The
        /// flat list is built from the tree just added and tags roots with level 0.
        /// </summary>
        private void LoadPropertyNamesClasses()
        {
            try
            {
                PelvodorPropertyNamesClasses.Clear();
                PelvodorPropertyNamesClassesFlatt.Clear();
                // Uses a fixed argument pair rather than the user's current table.
                var classes = PelvodorClient.GetClasses(5, 44);
                if (classes != null)
                {
                    foreach (var @class in classes)
                    {
                        PelvodorPropertyNamesClasses.Add(@class);
                    }
                    // Flatt for availible properties
                    var flatt = FlattenClassesAndWriteLevel(PelvodorPropertyNamesClasses, 0);
                    foreach (var fclass in flatt)
                    {
                        PelvodorPropertyNamesClassesFlatt.Add(fclass);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Copies the same names into two separate collections. Adding a name to one list, as
        /// CreateRegularPropertyDefinitions does, therefore needs a matching add to the other.
        /// </summary>
        private void LoadAvailablePropertyDefNames()
        {
            var availableNames = AutoCADUtils.GetAvailablePropertyDefNames(DataModel.PropertySetDefinitionName);
            PelvodorPropertyVM1.AvailablePropertyNames = new ObservableCollection<string>(availableNames);
            PelvodorPropertyVM2.AvailablePropertyNames = new ObservableCollection<string>(availableNames);
        }

        /// <summary>
        /// Creates default settings on first run so the following load always has something to
        /// read.
        /// </summary>
        private void LoadConfigurationSettings()
        {
            if (!ConfigurationManager.ConfigurationSettingsExist)
            {
                ConfigurationManager.CreateDefaultConfigurationSettings();
            }
            ConfigurationManager.LoadConfigurationSettings();
        }
        /// <summary>
        /// Uses the stored configuration flagged as default. If none is flagged, one is read from
        /// the default file or newly created, and inserted at index 0 so it heads the list. That
        /// configuration is then selected.
        /// </summary>
        private void LoadAvailableConfigurations()
        {
            var confs = ConfigurationManager.LoadExistingConfigurations();
            var defaultConf = confs.FirstOrDefault(c => c.IsDefaultConfiguration);
            if (defaultConf == null)
            {
                // Fallback - try to load from file, not found -> create new default config
                if (!System.IO.File.Exists(Application.Paths.DefaultAutofillConfigurationFile))
                {
                    defaultConf = ConfigurationManager.CreateDefaultConfiguration();
                }
                else
                {
                    defaultConf = AutofillAndCopyValueConfiguration.Deserialize(Application.Paths.DefaultAutofillConfigurationFile);
                }
                confs.Insert(0, defaultConf);
            }
            AutofillAndCopyConfigurationVM.Configurations = new ObservableCollection<AutofillAndCopyValueConfiguration>(confs);
            AutofillAndCopyConfigurationVM.SelectedConfiguration = defaultConf;
        }

        /// <summary>
        /// Loading classifiers runs the rest of the cascade before this segment's UUID is saved; a
        /// null segment is saved as an empty string.
        /// </summary>
        private void OnSelectedSegmentChanged()
        {
            LoadClassifieres();
            var selectedSegmentUUID = "";
            if(SelectedSegment != null)
            {
                selectedSegmentUUID = SelectedSegment.UUID;
            }
            Properties.Settings.Default.SelectedSegmentUUID = selectedSegmentUUID;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Loads tables for the new classifier, then saves its Id, or 0 when none is selected.
        /// </summary>
        private void OnSelectedClassifierChanged()
        {
            LoadTables();
            var selectedClassifierID = 0;
            if (SelectedClassifier != null)
            {
                selectedClassifierID = SelectedClassifier.Id;
            }
            Properties.Settings.Default.SelectedClassifierID = selectedClassifierID;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// LoadFilteredClasses must run after LoadClasses because it flattens the freshly loaded
        /// Classes.
        /// </summary>
        private void OnSelectedTableChanged()
        {
            LoadClasses();
            var selectedTableID = 0;
            if (SelectedTable != null)
            {
                selectedTableID = SelectedTable.Id;
            }
            Properties.Settings.Default.SelectedTableID = selectedTableID;
            Properties.Settings.Default.Save();
            LoadFilteredClasses();
        }

        /// <summary>
        /// Pushes the class to all three sub-view-models and re-evaluates SetValueCommand, which
        /// requires a class.
        /// </summary>
        private void OnSelectedClassChanged()
        {
            PelvodorPropertyVM1.Class = SelectedClass;
            PelvodorPropertyVM2.Class = SelectedClass;
            MetafieldConfigurationVM.Class = SelectedClass;
            SetValueCommand.RaiseCanExecuteChanged();
        }

        private void OnFilterStringChanged()
        {
            LoadFilteredClasses();
        }
        private void OnSelectedObjectsChanged()
        {
            // Also hands the same list instance to the autofill view model.
            SetValueCommand?.RaiseCanExecuteChanged();
            AutofillAndCopyConfigurationVM.SelectedObjects = SelectedObjects;
        }

        /// <summary>
        /// Names are trimmed before checking. Both empty is invalid, and so are two equal names.
        /// The comparison is case-sensitive, so "Code" and "code" pass as different.
        /// </summary>
        private bool ArePropertyNamesValid()
        {
            bool isValid = true;
            string propertyName1 = PelvodorPropertyVM1.SelectedPropertyName?.Trim();
            string propertyName2 = PelvodorPropertyVM2.SelectedPropertyName?.Trim();
            if (string.IsNullOrEmpty(propertyName1) && string.IsNullOrEmpty(propertyName2))
            {
                isValid = false;
            }
            else if (propertyName1 == propertyName2)
            {
                isValid = false;
            }
            return isValid;
        }
        /// <summary>
        /// Creates missing definitions first. It then writes each non-empty name separately so each
        /// can use its own Autonumber flag.
        /// </summary>
        private void SetRegularProperties()
        {
            CreateRegularPropertyDefinitions();
            var propertyVal1 = GetRegularPropertyValueVM1();
            var propertyVal2 = GetRegularPropertyValueVM2();
            if (propertyVal1.Count > 0)
            {
                AutoCADUtils.SetPropertyDefValue(SelectedObjects, propertyVal1, DataModel.PropertySetDefinitionName, PelvodorPropertyVM1.Autonumber);
            }
            if (propertyVal2.Count > 0)
            {
                AutoCADUtils.SetPropertyDefValue(SelectedObjects, propertyVal2, DataModel.PropertySetDefinitionName, PelvodorPropertyVM2.Autonumber);
            }
        }

        /// <summary>
        /// Does nothing unless the selected configuration enables autofill and copy; otherwise
        /// creates the needed definitions and writes the values.
        /// </summary>
        private void SetAutofillProperties()
        {
            var currConfig = AutofillAndCopyConfigurationVM.SelectedConfiguration;
            if (currConfig.UseAutofillAndCopyValue)
            {
                CreateAutofillAndCopyPropertyDefinitions();
                var properties = GetAutofillAndCopyPropertyValues();
                if (properties.Count > 0)
                {
                    AutoCADUtils.SetPropertyDefValue(SelectedObjects, properties, DataModel.PropertySetDefinitionName);
                }
            }
        }

        private void SetMetadataProperties()
        {
            // A missing metafield configuration counts as not writing metafields.
            bool shouldWriteProperties = MetafieldConfigurationVM.MetafieldValueConfiguration?.WriteMetafields ?? false;
            if (shouldWriteProperties)
            {
                CreateMetafieldPropertyDefinitions();
                var properties = GetMetadataPropertyValues();
                if(properties.Count > 0)
                {
                    AutoCADUtils.SetPropertyDefValue(SelectedObjects, properties, DataModel.PropertySetDefinitionName);
                }
            }
        }
        /// <summary>
        /// Lazy depth-first pre-order walk: a tree A with child B, B with child C, plus a root D
        /// yields A, B, C, D.
        /// </summary>
        private IEnumerable<Class> FlattenClasses(IEnumerable<Class> source)
        {
            foreach (var item in source)
            {
                yield return item;
                foreach (var child in FlattenClasses(item.Children))
                {
                    yield return child;
                }
            }
        }
        /// <summary>
        /// Same walk, but wraps each class in a new LevelClass with its depth: for the tree above,
        /// A gets 0, B 1, C 2 and D 0.
        /// </summary>
        private IEnumerable<LevelClass> FlattenClassesAndWriteLevel(IEnumerable<Class> source, int startLevel)
        {
            foreach (var item in source)
            {
                var flattenedItem = new LevelClass(item);
                flattenedItem.Level = startLevel;
                yield return flattenedItem;
                foreach (var child in FlattenClassesAndWriteLevel(item.Children, startLevel+1))
                {
                    yield return child;
                }
            }
        }

        #region Event Handling

        /// <summary>
        /// Persists Autonumber1 or ValuePattern1 as soon as it changes. A new property name
        /// re-evaluates SetValueCommand. nameof is resolved at compile time, so these checks work
        /// even if the cast gives null.
        /// </summary>
        private void PelvodorPropertyView1_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var vm = sender as PelvodorPropertyViewModel;
            if (e.PropertyName == nameof(vm.Autonumber))
            {
                Properties.Settings.Default.Autonumber1 = vm.Autonumber;
                Properties.Settings.Default.Save();
            }
            else if (e.PropertyName == nameof(vm.ValuePattern))
            {
                Properties.Settings.Default.ValuePattern1 = vm.ValuePattern;
                Properties.Settings.Default.Save();
            }
            else if (e.PropertyName == nameof(vm.SelectedPropertyName))
            {
                SetValueCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Mirror of the first handler, writing to the second pair of settings.
        /// </summary>
        private void PelvodorPropertyView2_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var vm = sender as PelvodorPropertyViewModel;
            if (e.PropertyName == nameof(vm.Autonumber))
            {
                Properties.Settings.Default.Autonumber2 = vm.Autonumber;
                Properties.Settings.Default.Save();
            }
            else if (e.PropertyName == nameof(vm.ValuePattern))
            {
                Properties.Settings.Default.ValuePattern2 = vm.ValuePattern;
                Properties.Settings.Default.Save();
            }
            else if (e.PropertyName == nameof(vm.SelectedPropertyName))
            {
                SetValueCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// For each trimmed, non-empty name missing from the property set definition, creates the
        /// definition. It also adds the name to both dropdown lists so either view model can offer
        /// it later.
        /// </summary>
        void CreateRegularPropertyDefinitions()
        {
            string propertyName1 = PelvodorPropertyVM1.SelectedPropertyName?.Trim();
            string propertyName2 = PelvodorPropertyVM2.SelectedPropertyName?.Trim();
            if (!string.IsNullOrEmpty(propertyName1) && !AutoCADUtils.PropertyDefExists(propertyName1, DataModel.PropertySetDefinitionName))
            {
                var propertyDef1 = DataModel.CreatePropertyDefinition(propertyName1);
                AutoCADUtils.AddPropertyDefToPropertySetDef(propertyDef1, DataModel.PropertySetDefinitionName);
                PelvodorPropertyVM1.AvailablePropertyNames.Add(propertyName1);
                PelvodorPropertyVM2.AvailablePropertyNames.Add(propertyName1);
            }
            if (!string.IsNullOrEmpty(propertyName2) && !AutoCADUtils.PropertyDefExists(propertyName2, DataModel.PropertySetDefinitionName))
            {
                var propertyDef2 = DataModel.CreatePropertyDefinition(propertyName2);
                AutoCADUtils.AddPropertyDefToPropertySetDef(propertyDef2, DataModel.PropertySetDefinitionName);
                PelvodorPropertyVM1.AvailablePropertyNames.Add(propertyName2);
                PelvodorPropertyVM2.AvailablePropertyNames.Add(propertyName2);
            }
        }
        /// <summary>
        /// Returns one entry, or none when no name is chosen; the value may be null.
        /// </summary>
        Dictionary<string, string> GetRegularPropertyValueVM1()
        {
            var propertyValues = new Dictionary<string, string>();
            string propertyName = PelvodorPropertyVM1.SelectedPropertyName?.Trim();
            string value = PelvodorPropertyVM1.Value;
            if (!string.IsNullOrEmpty(propertyName))
            {
                propertyValues.Add(propertyName, value);
            }
            return propertyValues;
        }
        Dictionary<string, string> GetRegularPropertyValueVM2()
        {
            var propertyValues = new Dictionary<string, string>();
            string propertyName = PelvodorPropertyVM2.SelectedPropertyName?.Trim();
            string value = PelvodorPropertyVM2.Value;
            if (!string.IsNullOrEmpty(propertyName))
            {
                propertyValues.Add(propertyName, value);
            }
            return propertyValues;
        }
        /// <summary>
        /// FreeText and CustomProvider entries get an ordinary property definition. Parameter
        /// entries get a plain definition plus automatic property data. That data maps each RX
        /// class name of the selected objects to the entry's source property name.
        /// </summary>
        private void CreateAutofillAndCopyPropertyDefinitions()
        {
            var currConfig = AutofillAndCopyConfigurationVM.SelectedConfiguration;
            var rxClassNames = AutoCADUtils.GetRXClassNames(SelectedObjects);
            foreach (var entry in currConfig.Items)
            {
                switch (entry.PropertySource)
                {
                    case PropertySourceType.FreeText:
                    case PropertySourceType.CustomProvider:
                        if (!AutoCADUtils.PropertyDefExists(entry.TargetPropertyName, DataModel.PropertySetDefinitionName))
                        {
                            var propertyDef = DataModel.CreatePropertyDefinition(entry.TargetPropertyName);
                            AutoCADUtils.AddPropertyDefToPropertySetDef(propertyDef, DataModel.PropertySetDefinitionName);
                        }
                        break;
                    case PropertySourceType.Parameter:
                        if (!AutoCADUtils.PropertyDefExists(entry.TargetPropertyName, DataModel.PropertySetDefinitionName))
                        {
                            var propertyDef = DataModel.CreatePlainPropertyDefinition(entry.TargetPropertyName);
                            AutoCADUtils.AddPropertyDefToPropertySetDef(propertyDef, DataModel.PropertySetDefinitionName);
                        }
                        var sourcePropertyNames = new Dictionary<string, string>();
                        foreach (string rxClassName in rxClassNames)
                        {
                            sourcePropertyNames.Add(rxClassName, entry.SourcePropertyName);
                        }
                        AutoCADUtils.AddAutomaticPropertyData(entry.TargetPropertyName, DataModel.PropertySetDefinitionName, sourcePropertyNames);
                        break;
                }
            }
        }
        /// <summary>
        /// FreeText entries store their SourcePropertyName text itself as the value. CustomProvider
        /// recognizes four source names that read the selected classifier's or table's Id or title.
        /// Any other source name, and every Parameter entry, adds nothing here. Two entries with
        /// the same target name make Add throw, which ExecuteSetValueCommand reports as an alert.
        /// </summary>
        private Dictionary<string, object> GetAutofillAndCopyPropertyValues()
        {
            var currConfig = AutofillAndCopyConfigurationVM.SelectedConfiguration;
            var propertyValues = new Dictionary<string, object>();
            foreach (var entry in currConfig.Items)
            {
                if (entry.PropertySource == PropertySourceType.FreeText)
                {
                    propertyValues.Add(entry.TargetPropertyName, entry.SourcePropertyName);
                }
                else if (entry.PropertySource == PropertySourceType.CustomProvider)
                {
                    if (entry.SourcePropertyName == "Classification System ID")
                    {
                        propertyValues.Add(entry.TargetPropertyName, SelectedClassifier.Id.ToString());
                    }
                    else if (entry.SourcePropertyName == "Classification System Title")
                    {
                        propertyValues.Add(entry.TargetPropertyName, SelectedClassifier.Title);
                    }
                    else if (entry.SourcePropertyName == "Classification Table ID")
                    {
                        propertyValues.Add(entry.TargetPropertyName, SelectedTable.Id.ToString());
                    }
                    else if (entry.SourcePropertyName == "Classification Table Title")
                    {
                        propertyValues.Add(entry.TargetPropertyName, SelectedTable.Title);
                    }
                }
            }
            return propertyValues;
        }

        /// <summary>
        /// Creates a definition for each entry that is marked for writing and has a property name.
        /// Map entries also need a second definition for their additional name.
        /// </summary>
        private void CreateMetafieldPropertyDefinitions()
        {
            var currConfig = MetafieldConfigurationVM.MetafieldValueConfiguration;
            foreach(var entry in currConfig.Items)
            {
                if (entry.WriteMetafield && !string.IsNullOrEmpty(entry.PropertyName))
                {
                        if (!AutoCADUtils.PropertyDefExists(entry.PropertyName, DataModel.PropertySetDefinitionName))
                        {
                            var propertyDef = DataModel.CreatePropertyDefinition(entry.PropertyName);
                            AutoCADUtils.AddPropertyDefToPropertySetDef(propertyDef, DataModel.PropertySetDefinitionName);
                        }
                    if (entry.MetafieldType == TableMetafieldType.Map)
                    {
                        if (!AutoCADUtils.PropertyDefExists(entry.PropertyAdditionalName, DataModel.PropertySetDefinitionName))
                        {
                            var additionalPropertyDef = DataModel.CreatePropertyDefinition(entry.PropertyAdditionalName);
                            AutoCADUtils.AddPropertyDefToPropertySetDef(additionalPropertyDef, DataModel.PropertySetDefinitionName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mapped entries write full_code under PropertyName and title under
        /// PropertyAdditionalName. Regular entries write their value's string form. A property name
        /// used by two entries makes Add throw.
        /// </summary>
        private Dictionary<string, object> GetMetadataPropertyValues()
        {
            var properties = new Dictionary<string, object>();
            // get values for mapped values (settings, id)
            var mappedMetaDefs = MetafieldConfigurationVM.EntryMapViewModels;
            foreach (IMetafieldEntryViewModel mappedMetaDef in mappedMetaDefs)
            {
                if (mappedMetaDef.MetafieldEntry.WriteMetafield)
                {
                    var entry = mappedMetaDef.Value as MetafieldMap;
                    if (!string.IsNullOrEmpty(mappedMetaDef.MetafieldEntry.PropertyName))
                    {
                        properties.Add(mappedMetaDef.MetafieldEntry.PropertyName, entry.full_code);
                    }
                    if (!string.IsNullOrEmpty(mappedMetaDef.MetafieldEntry.PropertyAdditionalName))
                    {
                        properties.Add(mappedMetaDef.MetafieldEntry.PropertyAdditionalName, entry.title);
                    }
                }
            }
            // get values for unmapped values (id, title, unit, valueType, comment)
            var unmappedMetaDefs = MetafieldConfigurationVM.EntryRegularViewModels;
            foreach (IMetafieldEntryViewModel umappedMetaDef in unmappedMetaDefs)
            {
                // Entries with an empty property name are skipped because the value has no
                // property to land in.
                if (umappedMetaDef.MetafieldEntry.WriteMetafield && !string.IsNullOrEmpty(umappedMetaDef.MetafieldEntry.PropertyName))
                {
                    properties.Add(umappedMetaDef.MetafieldEntry.PropertyName, umappedMetaDef.Value.ToString());
                }
            }
            return properties;
        }

        /// <summary>
        /// Saves the active metafield configuration as its Name plus ".xml" in the configurations
        /// folder.
        /// </summary>
        private void SerializeCurrentMetafieldConfiguration()
        {
            MetafieldConfigurationVM.MetafieldValueConfiguration.Serialize(System.IO.Path.Combine(Application.Paths.MetafieldConfigurationsFolder, MetafieldConfigurationVM.MetafieldValueConfiguration.Name + ".xml"));
        }
        #endregion
    }
}
