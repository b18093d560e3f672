using System;

namespace Pelvodor.UI.WPF.Model
{
    /// <summary>
    /// The CAD parameter property
    /// </summary>
    /// <seealso cref="Pelvodor.UI.WPF.Model.Interfaces.IPropertySourceItem" />
    public class CADParameterProperty : Interfaces.IPropertySourceItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CADParameterProperty" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="ownerType">Type of the owner.</param>
        public CADParameterProperty(string name, Type ownerType)
        {
            // The name also serves as the GUID, so two parameters with the same name cannot be
            // told apart by GUID.
            this.Name = name;
            this.OwnerType = ownerType;
            this.GUID = name;
            // DisplayName is not set here, so ToString returns null until a caller assigns it.
            this.PropertySourceType = DataModels.Enums.PropertySourceType.Parameter;
        }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        /// <value>
        /// The unique identifier.
        /// </value>
        public string GUID { get; set; }

        /// <summary>
        /// Gets or sets the type of the owner.
        /// </summary>
        /// <value>
        /// The type of the owner.
        /// </value>
        public Type OwnerType { get; set; }

        /// <summary>
        /// Gets or sets the type of the property.
        /// </summary>
        /// <value>
        /// The type of the property.
        /// </value>
        public Type PropertyType { get; set; }

        /// <summary>
        /// Gets or sets the type of the declaring.
        /// </summary>
        /// <value>
        /// The type of the declaring.
        /// </value>
        public Type DeclaringType { get; set; }

        /// <summary>
        /// Gets or sets the type of the property source.
        /// </summary>
        /// <value>
        /// The type of the property source.
        /// </value>
        public DataModels.Enums.PropertySourceType PropertySourceType { get; set; }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // Lists and combo boxes show this text; it is null when DisplayName was never set.
            return this.DisplayName;
        }
    }
}
