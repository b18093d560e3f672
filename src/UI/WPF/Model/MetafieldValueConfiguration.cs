using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Pelvodor.UI.WPF.Model
{
    /// <summary>
    /// Metafield Value Configuration
    /// </summary>
    public class MetafieldValueConfiguration
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the GUID.
        /// </summary>
        /// <value>
        /// The GUID.
        /// </value>
        public string GUID { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is default configuration.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is default configuration; otherwise, <c>false</c>.
        /// </value>
        public bool IsDefaultConfiguration { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [write metafields].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [write metafields]; otherwise, <c>false</c>.
        /// </value>
        public bool WriteMetafields { get; set; }

        /// <summary>
        /// Serializes the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        public void Serialize(string path)
        {
            // Overwrites any existing file at the path. Name and the flags are written along with
            // Items; MetafieldEntry.Name is marked XmlIgnore, so it is not saved.
            using (StreamWriter sw = new StreamWriter(path, false, Encoding.UTF8))
            {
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
        public static MetafieldValueConfiguration Deserialize(string path)
        {
            // Unlike the autofill configuration, this default has no GUID, so after a failed read
            // GUID is null and Items is empty.
            MetafieldValueConfiguration config = new MetafieldValueConfiguration();
            TextReader textReader = new StreamReader(path, Encoding.UTF8);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(MetafieldValueConfiguration));
            try
            {
                // Errors in the XML are swallowed, so a damaged file gives back the default
                // instance; a missing or locked file still throws from the StreamReader.
                config = (MetafieldValueConfiguration)xmlSerializer.Deserialize(textReader);
            }
            catch
            {

            }
            textReader.Close();
            textReader.Dispose();
            return config;
        }

        /// <summary>
        /// Gets or sets the items to write metafield.
        /// </summary>
        /// <value>
        /// The items to write metafield.
        /// </value>
        public ObservableCollection<MetafieldEntry> Items { get; set; } = new ObservableCollection<MetafieldEntry>();
    }
}
