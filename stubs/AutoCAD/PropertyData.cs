// Stand-in for AutoCAD Architecture/Civil 3D property data: property set definitions, their property
// definitions and the property sets attached to drawing objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Aec.PropertyData
{
    /// <summary>
    /// The stub's DataType has only Text; the AEC enum also has numeric and true/false types, among
    /// others.
    /// </summary>
    public enum DataType { Text }
}

namespace Autodesk.Aec.PropertyData.DatabaseServices
{
    using SetDefinition = PropertySetDefinition;

    // A property data format lives in the drawing; the stand-in formats nothing, so it holds no settings.
    internal sealed class PropertyDataFormat : DBObject { }

    public class DictionaryPropertyDataFormat
    {
        readonly Database database;
        public DictionaryPropertyDataFormat(Database database) { this.database = database; }

        public ObjectId GetAt(string name)
        {
            ObjectId id;
            if (name == null || !database.PropertyDataFormats.TryGetValue(name, out id)) throw new ArgumentException("No property data format named \"" + name + "\".");
            return id;
        }
    }

    public class DictionaryPropertySetDefinitions
    {
        readonly Database database;
        public DictionaryPropertySetDefinitions(Database database) { this.database = database; }

        public bool Has(string name, Transaction tr) => name != null && database.PropertySetDefinitions.ContainsKey(name);

        public void AddNewRecord(string name, PropertySetDefinition definition)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("A property set definition needs a name.");
            if (database.PropertySetDefinitions.ContainsKey(name)) throw new ArgumentException("A property set definition named \"" + name + "\" exists already.");
            database.PropertySetDefinitions.Add(name, database.Add(definition));
        }

        public ObjectId GetAt(string name)
        {
            ObjectId id;
            if (name == null || !database.PropertySetDefinitions.TryGetValue(name, out id)) throw new ArgumentException("No property set definition named \"" + name + "\".");
            return id;
        }

        // Host: the names of the definitions in the drawing.
        public StringCollection NamesInUse
        {
            get { var names = new StringCollection(); names.AddRange(database.PropertySetDefinitions.Keys.ToArray()); return names; }
        }
    }

    public class PropertySetDefinition : DBObject
    {
        readonly StringCollection appliesTo = new StringCollection();

        public string Description { get; set; } = "";
        public string AlternateName { get; set; } = "";
        public bool IsLocked { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsWriteable { get; set; } = true;
        public PropertyDefinitionCollection Definitions { get; } = new PropertyDefinitionCollection();

        // A new definition holds the standard settings already.
        public void SetToStandard(Database db) { }

        public void SubSetDatabaseDefaults(Database db)
        {
            foreach (var definition in Definitions) definition.SubSetDatabaseDefaults(db);
        }

        // An empty filter applies to every class. Style-based definitions are not told apart.
        public void SetAppliesToFilter(StringCollection classNames, bool appliesToStyles)
        {
            appliesTo.Clear();
            foreach (string name in classNames) appliesTo.Add(name);
        }

        internal bool AppliesTo(string rxClassName) => appliesTo.Count == 0 || appliesTo.Contains(rxClassName);

        // Nothing displays properties here, so the order only needs a property of this set.
        public void SetDisplayOrder(PropertyDefinition definition, int order)
        {
            if (!Definitions.Contains(definition)) throw new ArgumentException("The property is not in this property set definition.");
        }
    }

    public class PropertyDefinitionCollection : IEnumerable<PropertyDefinition>
    {
        readonly List<PropertyDefinition> items = new List<PropertyDefinition>();

        internal PropertyDefinitionCollection() { }

        // Adding gives the property its id within the set.
        public void Add(PropertyDefinition definition)
        {
            if (string.IsNullOrEmpty(definition.Name)) throw new ArgumentException("A property needs a name.");
            if (items.Any(d => d.Name == definition.Name)) throw new ArgumentException("A property named \"" + definition.Name + "\" exists already.");
            definition.Id = items.Count == 0 ? 1 : items.Max(d => d.Id) + 1;
            items.Add(definition);
        }

        internal bool Contains(PropertyDefinition definition) => items.Contains(definition);
        internal PropertyDefinition Find(int id) => items.FirstOrDefault(d => d.Id == id);
        internal PropertyDefinition Find(string name) => items.FirstOrDefault(d => d.Name == name);

        public IEnumerator<PropertyDefinition> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class PropertyDefinition
    {
        readonly Dictionary<string, string> automaticData = new Dictionary<string, string>();

        public int Id { get; internal set; }
        public string Name { get; set; }
        public string Description { get; set; } = "";
        public bool IsVisible { get; set; } = true;
        public bool IsReadOnly { get; set; }
        public ObjectId FormatId { get; set; }
        public DataType DataType { get; set; } = DataType.Text;

        // A new definition holds the standard settings already.
        public void SetToStandard(Database db) { }

        // The drawing's default is its "Standard" format.
        public void SubSetDatabaseDefaults(Database db)
        {
            if (FormatId == ObjectId.Null) FormatId = new DictionaryPropertyDataFormat(db).GetAt("Standard");
        }

        // Makes the property automatic: for objects of that class its value is their source property.
        public void SetAutomaticData(string rxClassName, string sourceName)
        {
            if (!PropertyDataServices.FindAutomaticSourceNames(rxClassName, null).Contains(sourceName))
                throw new ArgumentException(rxClassName + " has no automatic source \"" + sourceName + "\".");
            automaticData[rxClassName] = sourceName;
        }

        // Host: the automatic sources set, by RX class name.
        public IReadOnlyDictionary<string, string> AutomaticData => automaticData;

        internal bool IsAutomatic => automaticData.Count > 0;
    }

    // The formula text is kept, not evaluated.
    public class PropertyDefinitionFormula : PropertyDefinition
    {
        string formula = "";

        public ReadOnlyCollection<FormulaDataItem> DataItems { get; } = new ReadOnlyCollection<FormulaDataItem>(new[] { new FormulaDataItem() });

        public void SetFormulaString(string formula) { this.formula = formula; }

        public string GetFormulaString() => formula; // host
    }

    // The formula's result and its format.
    public class FormulaDataItem
    {
        internal FormulaDataItem() { }
        public ObjectId FormatId { get; set; }
    }

    public static class PropertyDataServices
    {
        public static ObjectId GetPropertySet(DBObject obj, ObjectId propertySetDefinitionId)
        {
            foreach (var id in obj.PropertySetIds)
                if (((PropertySet)obj.Database.GetObject(id)).PropertySetDefinition == propertySetDefinitionId) return id;
            throw new InvalidOperationException("No property set of definition " + propertySetDefinitionId + " is attached to object " + obj.ObjectId + ".");
        }

        public static void AddPropertySet(DBObject obj, ObjectId propertySetDefinitionId)
        {
            var db = obj.Database ?? throw new InvalidOperationException("The object is not in a drawing.");
            var definition = db.GetObject(propertySetDefinitionId) as SetDefinition ?? throw new ArgumentException("Object " + propertySetDefinitionId + " is not a property set definition.");
            var className = obj.GetRXClass().Name;
            if (!definition.AppliesTo(className)) throw new InvalidOperationException("The property set definition does not apply to " + className + ".");
            if (obj.PropertySetIds.Any(id => ((PropertySet)db.GetObject(id)).PropertySetDefinition == propertySetDefinitionId))
                throw new InvalidOperationException("A property set of that definition is attached already.");
            obj.PropertySetIds.Add(db.Add(new PropertySet(propertySetDefinitionId, obj.ObjectId)));
        }

        // The public readable properties of the class's type whose values are plain: strings, numbers, booleans.
        public static StringCollection FindAutomaticSourceNames(string rxClassName, Database db)
        {
            var rxClass = RXClass.Find(rxClassName) ?? throw new ArgumentException("Unknown RX class: " + rxClassName);
            var names = new StringCollection();
            foreach (var property in rxClass.Type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (property.GetGetMethod() != null && property.GetIndexParameters().Length == 0 && IsPlain(property.PropertyType))
                    names.Add(property.Name);
            return names;
        }

        // Host: the property sets attached to an object.
        public static ObjectId[] GetPropertySets(DBObject obj) => obj.PropertySetIds.ToArray();

        static bool IsPlain(Type type)
        {
            var code = Type.GetTypeCode(type);
            return !type.IsEnum && (code == TypeCode.String || code == TypeCode.Boolean || (code >= TypeCode.SByte && code <= TypeCode.Decimal));
        }
    }

    // The values of one object's properties; the definition's properties are looked up at each use.
    public class PropertySet : DBObject
    {
        readonly Dictionary<int, object> values = new Dictionary<int, object>();
        readonly ObjectId ownerId;

        internal PropertySet(ObjectId propertySetDefinitionId, ObjectId ownerId)
        {
            PropertySetDefinition = propertySetDefinitionId;
            this.ownerId = ownerId;
        }

        public ObjectId PropertySetDefinition { get; } // host

        public int PropertyNameToId(string name) =>
            (Definitions().Find(name) ?? throw new ArgumentException("No property named \"" + name + "\" in the property set.")).Id;

        public void SetAt(int id, object value)
        {
            var definition = Find(id);
            if (definition.IsAutomatic || definition is PropertyDefinitionFormula)
                throw new InvalidOperationException("Property \"" + definition.Name + "\" is computed and cannot be set.");
            values[id] = value;
        }

        // Host: a stored value (null if never set), or an automatic property's value read from the object.
        public object GetAt(int id)
        {
            var definition = Find(id);
            // Reading a formula property throws in this stub, whereas AEC returns the formula's
            // computed value.
            if (definition is PropertyDefinitionFormula) throw new NotSupportedException("Formulas are not evaluated.");
            if (definition.IsAutomatic)
            {
                var owner = Database.GetObject(ownerId);
                string source;
                if (!definition.AutomaticData.TryGetValue(owner.GetRXClass().Name, out source)) return null;
                return owner.GetType().GetProperty(source).GetValue(owner, null);
            }
            object value;
            // A value never set reads as null in this stub; in AEC a new property set starts from
            // each property's default value.
            return values.TryGetValue(id, out value) ? value : null;
        }

        PropertyDefinitionCollection Definitions() => ((SetDefinition)Database.GetObject(PropertySetDefinition)).Definitions;

        PropertyDefinition Find(int id) => Definitions().Find(id) ?? throw new ArgumentException("No property with id " + id + " in the property set.");
    }
}
