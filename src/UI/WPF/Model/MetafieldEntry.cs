using Pelvodor.DataModels.Enums;
using System.Xml.Serialization;

namespace Pelvodor.UI.WPF.Model
{
    /// <summary>
    /// Metafield Entry definition
    /// </summary>
    public class MetafieldEntry
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [XmlIgnore]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [write metafield].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [write metafield]; otherwise, <c>false</c>.
        /// </value>
        public bool WriteMetafield { get; set; } = true;

        /// <summary>
        /// Gets or sets the metafield unique identifier.
        /// </summary>
        /// <value>
        /// The metafield unique identifier.
        /// </value>
        public string MetafieldGUID { get; set; }

        /// <summary>
        /// Gets or sets the property identifier.
        /// </summary>
        /// <value>
        /// The property identifier.
        /// </value>
        public string PropertyId { get; set; }
        /// <summary>
        /// Gets or sets the name of the property.
        /// </summary>
        /// <value>
        /// The name of the property.
        /// </value>
        public string PropertyName { get; set; }

        /// <summary>
        /// Gets or sets the property additional identifier.
        /// </summary>
        /// <value>
        /// The property additional identifier.
        /// </value>
        public string PropertyAdditionalId { get; set; }
        /// <summary>
        /// Gets or sets the name of the property additional.
        /// </summary>
        /// <value>
        /// The name of the property additional.
        /// </value>
        public string PropertyAdditionalName { get; set; }

        /// <summary>
        /// Gets or sets the selected map relation unique identifier.
        /// </summary>
        /// <value>
        /// The selected map relation unique identifier.
        /// </value>
        public string SelectedMapRelationGuid { get; set; }

        /// <summary>
        /// Gets or sets the type of the metafield.
        /// </summary>
        /// <value>
        /// The type of the metafield.
        /// </value>
        public TableMetafieldType MetafieldType { get; set; }
    }
}
