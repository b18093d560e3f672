/*
 * Builds the editable metafield configuration for the chosen Class. Setting Class clears both
 * entry lists and loads the saved configuration XML named by the class's ConfigGUID, or a default
 * configuration if loading throws. It then makes sure every metafield of the class has a
 * MetafieldEntry and reads that metafield's current value. Each entry is wrapped in a map or
 * regular entry view model, and every one of them shares the PropertyNames collection.
 * PelvodorClient has to be set before Class, or map values cannot be resolved. WriteMetafields
 * passes straight through to the loaded configuration.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Pelvodor.DataAccess;
using Pelvodor.DataModels.PelvodorAPI;
using Pelvodor.DataModels.Enums;
using Pelvodor.UI.WPF.Model;
using Pelvodor.UI.WPF.Model.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using Environment = System.Environment;
using System.IO;

namespace Pelvodor.UI.WPF.ViewModel
{
    public class MetafieldConfigurationViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the configuration whose Items are edited in place by every entry view model
        /// created in OnClassChanged.
        /// </summary>
        private MetafieldValueConfiguration _metafieldValueConfiguration;
        /// <summary>
        /// Receives the view models for Map-type metafields, while every other type goes to the
        /// regular collection.
        /// </summary>
        private ObservableCollection<IMetafieldEntryViewModel> _entryMapViewModels = new ObservableCollection<IMetafieldEntryViewModel>();
        private ObservableCollection<IMetafieldEntryViewModel> _entryRegularViewModels = new ObservableCollection<IMetafieldEntryViewModel>();
        /// <summary>
        /// This same collection instance is handed to each entry view model, which subscribes to
        /// its CollectionChanged and rebuilds its filtered views when the collection changes.
        /// </summary>
        private ObservableCollection<LevelClass> _propertyNames = new ObservableCollection<LevelClass>();
        private Class _class;

        #region Public members

        #region Proprties

        /// <summary>
        /// Konfigurace
        /// </summary>
        public MetafieldValueConfiguration MetafieldValueConfiguration
        {
            get => _metafieldValueConfiguration;
            set
            {
                _metafieldValueConfiguration = value;
                // Only WriteMetafields is notified, because its getter reads through this
                // configuration.
                OnPropertyChanged(nameof(WriteMetafields));
            }
        }

        /// <summary>
        /// viewmodels pro Map
        /// </summary>
        public ObservableCollection<IMetafieldEntryViewModel> EntryMapViewModels
        {
            get => _entryMapViewModels;
            set
            {
                this.SetProperty(ref _entryMapViewModels, value);
            }
        }

        /// <summary>
        /// viewmodels pro regular
        /// </summary>
        public ObservableCollection<IMetafieldEntryViewModel> EntryRegularViewModels
        {
            get => _entryRegularViewModels;
            set
            {
                this.SetProperty(ref _entryRegularViewModels, value);
            }
        }

        /// <summary>
        /// PropertyNames
        /// </summary>
        public ObservableCollection<LevelClass> PropertyNames
        {
            get => _propertyNames;
            set
            {
                this.SetProperty(ref _propertyNames, value);
            }
        }

        /// <summary>
        /// Zvolená třída
        /// </summary>
        public Class Class
        {
            get => _class;
            set
            {
                // The value is not compared with the current one, so assigning the same class
                // again rebuilds all entries.
                _class = value;
                OnClassChanged();
            }
        }

        /// <summary>
        /// Save metafield values if IFC is to be exported
        /// </summary>
        public bool WriteMetafields
        {
            // Reads false when no configuration is loaded, and the setter below ignores writes in
            // that case.
            get => MetafieldValueConfiguration != null ? MetafieldValueConfiguration.WriteMetafields : false;
            set
            {
                if (MetafieldValueConfiguration != null)
                {
                    MetafieldValueConfiguration.WriteMetafields = value;
                    OnPropertyChanged(nameof(WriteMetafields));
                }
            }
        }

        /// <summary>
        /// PelvodorClient
        /// </summary>
        public PelvodorClient PelvodorClient { get; set; }
        #endregion
        #endregion

        #region Private members

        #region Property Change

        /// <summary>
        /// Rebuilds all entry view models for the current Class. Any exception is reported in an
        /// AutoCAD alert dialog instead of being thrown, which can leave the lists only partly
        /// filled.
        /// </summary>
        private void OnClassChanged()
        {
            try
            {
                // Vymaz hodnoty
                this.EntryMapViewModels.Clear();
                // Both lists are emptied even when Class becomes null, so no entries from the
                // previous class remain.
                this.EntryRegularViewModels.Clear();

                if (this.Class != null)
                {
                    // Config path
                    string configPath = Path.Combine(Pelvodor.Application.Paths.MetafieldConfigurationsFolder, this.Class.ConfigGUID + ".xml");
                    // A ConfigGUID of X is loaded from X.xml inside the metafield configurations
                    // folder.
                    this.MetafieldValueConfiguration = this.GetMetafieldValueConfiguration(configPath);

                    // Nesedí název, tudíž z manažéráku
                    if (this.MetafieldValueConfiguration.Name == null)
                    {
                        // Naming the configuration after ConfigGUID makes the save path in
                        // OnMetafieldConfigurationPropertyChanged resolve to the same X.xml that
                        // was loaded.
                        this.MetafieldValueConfiguration.Name = this.Class.ConfigGUID;
                        this.MetafieldValueConfiguration.GUID = this.Class.ConfigGUID;
                    }

                    // Metafields
                    if (this.Class.Metafields != null)
                    {

                        // Entries are matched to metafields by MetafieldGUID against Uid. Saved
                        // items with no matching metafield stay in Items untouched.
                        foreach (var metafield in this.Class.Metafields)
                        {
                            // Najde
                            var entry = this.MetafieldValueConfiguration.Items
                                .FirstOrDefault(e => e.MetafieldGUID == metafield.Uid);

                            // Nenajde
                            if (entry == null)
                            {
                                // A metafield missing from the saved configuration gets a new
                                // entry, which is added to Items so that it is saved too.
                                entry = new MetafieldEntry()
                                {
                                    MetafieldGUID = metafield.Uid,
                                };
                                this.MetafieldValueConfiguration.Items.Add(entry);
                            }

                            // Meta
                            entry.Name = metafield.Name;
                            // Name and type are overwritten from the class's metafield on every
                            // load, so stale saved values are replaced.
                            entry.MetafieldType = metafield.MetafieldType;
                            
                            // Hodnota
                            var val = GetMetafieldValue(metafield);

                            // For Map, val is the MetafieldMap[] built by GetMetafieldValue; any
                            // other value would become null through the as cast.
                            if (metafield.MetafieldType == TableMetafieldType.Map)
                            {
                                // Vytvoř viewmodel
                                MetafieldMapEntryViewModel viewModel = new MetafieldMapEntryViewModel(entry, this.PropertyNames, val as MetafieldMap[]);
                                this.EntryMapViewModels.Add(viewModel);
                            }
                            else
                            {
                                // Vytvoř viewmodel
                                MetafieldRegularEntryViewModel viewModel = new MetafieldRegularEntryViewModel(entry, this.PropertyNames, val);
                                this.EntryRegularViewModels.Add(viewModel);

                            }
                        }
                    }
                }
                else
                {
                    // With no configuration loaded, WriteMetafields reads false.
                    this.MetafieldValueConfiguration = null;
                }
            }
            catch (Exception ex)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(ex.Message);
            }
        }

        private void OnMetafieldConfigurationPropertyChanged()
        {
            // Writes the configuration to the folder as Name.xml, which matches the load path once
            // Name has been set to ConfigGUID.
            this.MetafieldValueConfiguration.Serialize(System.IO.Path.Combine(Pelvodor.Application.Paths.MetafieldConfigurationsFolder, this.MetafieldValueConfiguration.Name + ".xml"));
        }
        #endregion

        #region Util Methods


        /// <summary>
        /// Any exception thrown by Deserialize is swallowed and replaced by a new default
        /// configuration, so callers always get a non-null result.
        /// </summary>
        private MetafieldValueConfiguration GetMetafieldValueConfiguration(string path)
        {
            MetafieldValueConfiguration metafieldValueConfiguration;
            try
            {
                metafieldValueConfiguration = MetafieldValueConfiguration.Deserialize(path);
            }
            catch
            {
                metafieldValueConfiguration = new MetafieldValueConfiguration();
            }

            return metafieldValueConfiguration;
        }

        /// <summary>
        /// Converts the raw Value by type: a trimmed string for Textfield and Image, a MetafieldURL
        /// parsed from JSON for Url, and a MetafieldMap array for Map. Every other type yields
        /// null.
        /// </summary>
        private object GetMetafieldValue(Metafield metafield)
        {
            object val = null;
            switch (metafield.MetafieldType)
            {
                case TableMetafieldType.Textfield:
                case TableMetafieldType.Image:
                    // A null Value yields null, not an empty string.
                    val = metafield.Value?.ToString().Trim();
                    break;

                case TableMetafieldType.Url:
                    try
                    {
                        string dataUrl = metafield.Value?.ToString();
                        // A null or malformed JSON string throws here; the exception is caught and
                        // val stays null.
                        var metafieldUrl = JsonConvert.DeserializeObject<MetafieldURL>(dataUrl);
                        val = metafieldUrl;
                    }
                    catch
                    {
                        // ignored
                    }
                    break;

                case TableMetafieldType.Map:

                    // Starts from an empty list, so Map always yields an array, never null, even
                    // when the client is missing or a step fails.
                    List<MetafieldMap> metafieldMaps = new List<MetafieldMap>();
                    try
                    {
                        if (this.PelvodorClient != null)
                        {
                            //Může obsahovat více hodnot metafield map čárkou oddělených
                            string dataString = metafield.Value?.ToString();

                            if (!string.IsNullOrWhiteSpace(dataString))
                            {
                                // Získej Id prvky
                                var intIDs = JsonConvert.DeserializeObject<int[]>(dataString);
                                

                                if (intIDs != null && intIDs.Length > 0)
                                {// Konverze je pro future use, pokud by byly mapy na více než jednu - je to lepší než nějaké směshi
                                    var metafieldMapsConverted = this.PelvodorClient.GetClassifierRelationshipMap(intIDs)?.ToList();
                                    // Only a non-empty result replaces the empty list. A null
                                    // result, an empty result or any exception leaves it empty.
                                    if (metafieldMapsConverted != null && metafieldMapsConverted.Count > 0)
                                        metafieldMaps = metafieldMapsConverted;
                                }
                            }
                        }
                    }
                    catch
                    {
                        // ignored
                    }

                    val = metafieldMaps.ToArray();
                    break;
            }
            return val;
        }

        #endregion
        #endregion
    }
}
