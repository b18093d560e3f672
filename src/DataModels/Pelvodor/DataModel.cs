using Autodesk.Aec.PropertyData;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices;
using Pelvodor.Utils.AutoCAD;

namespace Pelvodor.DataModels.Pelvodor
{
    /// <summary>
    /// Модель данных АРМ Pelvodor
    /// </summary>
    public class DataModel
    {
        /// <summary>
        /// Имя набора свойств
        /// </summary>
        public static string PropertySetDefinitionName { get; } = "PELVODOR";

        /// <summary>
        /// Инициализация определения свойств в базу данных
        /// </summary>
        public static void InitializePropertySetDefinition()
        {
            // A new definition object is built on every call and handed to CreatePropertySetDef as
            // is.
            AutoCADUtils.CreatePropertySetDef(CreatePropertySetDefinition());
        }

        /// <summary>
        /// Создание определения набора свойств
        /// </summary>
        /// <returns>Определение набора свойств</returns>
        public static PropertySetDefinition CreatePropertySetDefinition()
        {
            // Only the set-level flags are filled in here. The returned definition has no
            // properties and is not yet in any database. It is unlocked and writable so the codes
            // can be edited on objects.
            PropertySetDefinition propertySetDefinition = new PropertySetDefinition();
            propertySetDefinition.Description = "WELVAZA Data";
            propertySetDefinition.AlternateName = PropertySetDefinitionName;
            propertySetDefinition.IsLocked = false;
            propertySetDefinition.IsVisible = true;
            propertySetDefinition.IsWriteable = true;

            return propertySetDefinition;
        }

        /// <summary>
        /// Создание определения свойства
        /// </summary>
        /// <param name="propertyName">Имя свойства</param>
        /// <returns>Определение свойства</returns>
        public static PropertyDefinition CreatePropertyDefinition(string propertyName)
        {
            // Text type, visible and editable, so any classification code string can be stored and
            // changed.
            PropertyDefinition property = new PropertyDefinition();
            property.Name = propertyName;
            property.IsVisible = true;
            property.IsReadOnly = false;
            property.DataType = Autodesk.Aec.PropertyData.DataType.Text;

            return property;
        }

        /// <summary>
        /// Создание определения свойства
        /// </summary>
        /// <param name="propertyName">Имя свойства</param>
        /// <returns>Определение свойства</returns>
        public static PropertyDefinition CreatePlainPropertyDefinition(string propertyName)
        {
            // Only the name is set. Visibility, access and data type stay at the API defaults.
            PropertyDefinition property = new PropertyDefinition();
            property.Name = propertyName;

            return property;
        }
    }
}
