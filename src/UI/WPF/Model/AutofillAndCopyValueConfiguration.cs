using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Pelvodor.UI.WPF.Model
{
    /// <summary>
    /// user defined autofill and copy value configuration
    /// </summary>
    public class AutofillAndCopyValueConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AutofillAndCopyValueConfiguration" /> class.
        /// </summary>
        public AutofillAndCopyValueConfiguration()
        {
            // Each new configuration gets a fresh GUID; the XML serializer runs this constructor
            // before reading, so a GUID stored in the file overwrites this one when loading.
            this.GUID = Guid.NewGuid().ToString();
        }
        /// <summary>
        /// gets or sets the configuration name.
        /// </summary>
        /// <value>
        /// The configuration name.
        /// </value>
        public string ConfigurationName { get; set; }

        /// <summary>
        /// gets or sets the GUID.
        /// </summary>
        /// <value>
        /// The GUID.
        /// </value>
        public string GUID { get; set; }

        /// <summary>
        /// gets or sets a value indicating whether this instance is default configuration.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is default configuration; otherwise, <c>false</c>.
        /// </value>
        public bool IsDefaultConfiguration { get; set; }

        /// <summary>
        /// gets or sets a value indicating whether [use autofill and copy value].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use autofill and copy value]; otherwise, <c>false</c>.
        /// </value>
        public bool UseAutofillAndCopyValue { get; set; }
        /// <summary>
        /// gets or sets the items.
        /// </summary>
        /// <value>
        /// The items.
        /// </value>
        public ObservableCollection<AutofillAndCopyEntry> Items { get; set; } = new ObservableCollection<AutofillAndCopyEntry>();

        /// <summary>
        /// Creates the new.
        /// </summary>
        /// <param name="currentConfig">The current configuration.</param>
        /// <returns></returns>
        public static AutofillAndCopyValueConfiguration CreateNew(AutofillAndCopyValueConfiguration currentConfig)
        {
            // Builds a copy that shares no items with the source, so edits to the copy leave the
            // original untouched. The copy always gets a new GUID, so it is never treated as the
            // same configuration as its source.
            AutofillAndCopyValueConfiguration config = new AutofillAndCopyValueConfiguration();
            config.ConfigurationName = currentConfig.ConfigurationName;
            config.GUID = Guid.NewGuid().ToString();
            config.IsDefaultConfiguration = currentConfig.IsDefaultConfiguration;
            config.Items = new ObservableCollection<AutofillAndCopyEntry>();
            // Each entry is copied through its own CreateNew, so the copied entries also get new
            // GUIDs. An empty Items list gives an empty copy; a null Items list throws here.
            foreach (AutofillAndCopyEntry obj in currentConfig.Items)
            {
                config.Items.Add(AutofillAndCopyEntry.CreateNew(obj));
            }

            config.UseAutofillAndCopyValue = currentConfig.UseAutofillAndCopyValue;
            return config;
        }
        /// <summary>
        /// Returns a <see cref="string" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="string" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return ConfigurationName;
        }
        /// <summary>
        /// Serializes the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        public void Serialize(string path)
        {
            // The false argument truncates any existing file at the path, so a save always
            // replaces the whole rule set.
            using (StreamWriter sw = new StreamWriter(path, false, Encoding.UTF8))
            {
                // The serializer is built from the runtime type, so a derived class is written
                // with its own extra members.
                System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(this.GetType());
                xmlSerializer.Serialize(sw, this);
                sw.Flush();
            }
        }
        /// <summary>
        /// Deserializes the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static AutofillAndCopyValueConfiguration Deserialize(string path)
        {
            // This default instance, with a new GUID and empty Items, is what comes back if the
            // XML cannot be read.
            AutofillAndCopyValueConfiguration config = new AutofillAndCopyValueConfiguration();
            TextReader textReader = new StreamReader(path, Encoding.UTF8);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(AutofillAndCopyValueConfiguration));
            try
            {
                // Any deserialization error is swallowed, so a damaged file gives the empty
                // default configuration, not an exception. A missing file still throws, from the
                // StreamReader above.
                config = (AutofillAndCopyValueConfiguration)xmlSerializer.Deserialize(textReader);
            }
            catch
            {

            }
            // The reader is closed only when the method reaches this point; if the serializer
            // constructor throws, the file handle stays open.
            textReader.Close();
            textReader.Dispose();
            return config;
        }
    }
/// <summary>
/// autofill and copy entry
/// </summary>
    public class AutofillAndCopyEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AutofillAndCopyEntry" /> class.
        /// </summary>
        public AutofillAndCopyEntry()
        {
            // Like the configuration, an entry gets a new GUID here, and a GUID stored in the XML
            // replaces it on load.
            this.GUID = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// gets or sets the GUID.
        /// </summary>
        /// <value>
        /// The GUID.
        /// </value>
        public string GUID { get; set; }

        /// <summary>
        /// gets or sets the target property identifier.
        /// </summary>
        /// <value>
        /// The target property identifier.
        /// </value>
        public string TargetPropertyId { get; set; }

        /// <summary>
        /// gets or sets the name of the target property.
        /// </summary>
        /// <value>
        /// The name of the target property.
        /// </value>
        public string TargetPropertyName { get; set; }

        /// <summary>
        /// Gets or sets the type of the assignment.
        /// </summary>
        /// <value>
        /// The type of the assignment.
        /// </value>
        public Pelvodor.DataModels.Enums.PropertyAssignmentType AssignmentType { get; set; } = Pelvodor.DataModels.Enums.PropertyAssignmentType.AutoFillValue;

        /// <summary>
        /// gets or sets the type of the property source.
        /// </summary>
        /// <value>
        /// The type of the property source.
        /// </value>
        public Pelvodor.DataModels.Enums.PropertySourceType PropertySource { get; set; } = Pelvodor.DataModels.Enums.PropertySourceType.CustomProvider;

        /// <summary>
        /// gets or sets the source property identifier.
        /// </summary>
        /// <value>
        /// The source property identifier.
        /// </value>
        public string SourcePropertyId { get; set; }

        /// <summary>
        /// gets or sets the name of the source property.
        /// </summary>
        /// <value>
        /// The name of the source property.
        /// </value>
        public string SourcePropertyName { get; set; }

        /// <summary>
        /// Creates the new.
        /// </summary>
        /// <param name="autofillAndCopyEntry">The autofill and copy entry.</param>
        /// <returns></returns>
        public static AutofillAndCopyEntry CreateNew(AutofillAndCopyEntry autofillAndCopyEntry)
        {
            // Copies every stored field but gives the copy a new GUID, so the copy and its source
            // can sit in the same list and still be told apart.
            AutofillAndCopyEntry entry = new AutofillAndCopyEntry();
            entry.AssignmentType = autofillAndCopyEntry.AssignmentType;
            entry.PropertySource = autofillAndCopyEntry.PropertySource;
            entry.GUID = Guid.NewGuid().ToString();
            entry.TargetPropertyId = autofillAndCopyEntry.TargetPropertyId;
            entry.TargetPropertyName = autofillAndCopyEntry.TargetPropertyName;
            entry.SourcePropertyId = autofillAndCopyEntry.SourcePropertyId;
            entry.SourcePropertyName = autofillAndCopyEntry.SourcePropertyName;
            return entry;
        }
    }
}
