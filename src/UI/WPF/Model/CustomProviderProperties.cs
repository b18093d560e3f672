using Pelvodor.Localization;
using System;
using System.Collections.Generic;


namespace Pelvodor.UI.WPF.Model
{
    /// <summary>
    /// The custom provider properties
    /// </summary>
    public class CustomProviderProperties
    {
        /// <summary>
        /// The properties
        /// </summary>
        private static List<CustomProviderProperty> _properties = new List<CustomProviderProperty>()
        {
           new CustomProviderProperty("Classification System ID", Pelvodor.Localization.Resources.ClassificationSystemID , "AA0460CF-8A20-4653-A1D9-BCCEFE590A0B" , DataModels.Enums.PropertySourceType.CustomProvider),
           new CustomProviderProperty("Classification System Title", Pelvodor.Localization.Resources.ClassificationSystemTitle , "C9D48D5A-75AB-4331-AF42-283E0D4B9FF5" , DataModels.Enums.PropertySourceType.CustomProvider),
           new CustomProviderProperty("Classification Table ID", Pelvodor.Localization.Resources.ClassificationTableID , "290A376B-9467-443A-ADAE-B1310FCFADEC" , DataModels.Enums.PropertySourceType.CustomProvider),
           new CustomProviderProperty("Classification Table Title", Pelvodor.Localization.Resources.ClassificationTableTitle,"9FFF6526-EB93-4BDC-A995-1346B22CB522" , DataModels.Enums.PropertySourceType.CustomProvider),
          
        };

        /// <summary>
        /// Creates this instance.
        /// </summary>
        /// <returns></returns>
        public static List<CustomProviderProperty> Create()
        {
            // Returns a new list on each call, so inserting into it does not change the shared
            // static list. The item objects themselves are still shared between calls.
            List<CustomProviderProperty> result = new List<CustomProviderProperty>(_properties);
            // The free-text choice is built fresh on each call and goes first in the list, ahead
            // of the provider properties.
            CustomProviderProperty value = new CustomProviderProperty("Enter Value", Pelvodor.Localization.Resources.PleaseEnterValue, "91EA9034-CA8E-4C54-98B8-46C3037D5D93", DataModels.Enums.PropertySourceType.FreeText);
            result.Insert(0, value);
            return result;
        }
    }
    /// <summary>
    /// The custom provider property
    /// </summary>
    /// <seealso cref="Pelvodor.UI.WPF.Model.Interfaces.IPropertySourceItem" />
    public class CustomProviderProperty : Interfaces.IPropertySourceItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomProviderProperty" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="displayName">The display name.</param>
        /// <param name="guid">The unique identifier.</param>
        /// <param name="propertySourceType">Type of the property source.</param>
        public CustomProviderProperty(string name, string displayName, string guid, DataModels.Enums.PropertySourceType propertySourceType)
        {
            // The GUID is passed in, so the fixed GUIDs in CustomProviderProperties stay the same
            // between sessions and can be matched against saved entries.
            this.Name = name;
            this.DisplayName = displayName;
            this.GUID = guid;
            this.PropertySourceType = propertySourceType;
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
            return this.DisplayName;
        }
    }
}
