// Stand-in for AutoCAD's drawing database: objects, their ids and transactions, all in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Aec.PropertyData.DatabaseServices;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite }

    public struct ObjectId : IEquatable<ObjectId>
    {
        static long lastValue;

        ObjectId(long value) { Value = value; }

        // Ids are unique in the session, across drawings.
        internal static ObjectId New() => new ObjectId(++lastValue);

        public static ObjectId Null => default(ObjectId);

        public long Value { get; } // host: the number shown in brackets

        public bool Equals(ObjectId other) => Value == other.Value;
        public override bool Equals(object obj) => obj is ObjectId && Equals((ObjectId)obj);
        public override int GetHashCode() => Value.GetHashCode();
        public static bool operator ==(ObjectId a, ObjectId b) => a.Value == b.Value;
        public static bool operator !=(ObjectId a, ObjectId b) => a.Value != b.Value;
        public override string ToString() => "(" + Value + ")";
    }

    public class Database
    {
        readonly Dictionary<ObjectId, DBObject> objects = new Dictionary<ObjectId, DBObject>();
        internal readonly Dictionary<string, ObjectId> PropertySetDefinitions = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);
        internal readonly Dictionary<string, ObjectId> PropertyDataFormats = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        internal Database()
        {
            TransactionManager = new TransactionManager(this);
            // A new drawing starts from a template that holds these formats.
            foreach (var name in new[] { "Standard", "2 Decimal" })
                PropertyDataFormats.Add(name, Add(new PropertyDataFormat()));
        }

        public TransactionManager TransactionManager { get; }

        // Host: puts an entity into the drawing.
        public ObjectId AddEntity(Entity entity) => Add(entity);

        // Host: the drawing's entities, oldest first.
        public IEnumerable<Entity> Entities => objects.Values.OfType<Entity>().OrderBy(e => e.ObjectId.Value).ToList();

        internal ObjectId Add(DBObject obj)
        {
            if (obj.Database != null) throw new InvalidOperationException("The object is already in a database.");
            obj.ObjectId = ObjectId.New();
            obj.Database = this;
            objects.Add(obj.ObjectId, obj);
            return obj.ObjectId;
        }

        internal DBObject GetObject(ObjectId id)
        {
            if (id == ObjectId.Null) throw new ArgumentException("Null object id.");
            DBObject obj;
            if (!objects.TryGetValue(id, out obj)) throw new ArgumentException("Object " + id + " is not in this drawing.");
            return obj;
        }
    }

    public class TransactionManager
    {
        readonly Database database;
        internal TransactionManager(Database database) { this.database = database; }
        public Transaction StartTransaction() => new Transaction(database);
    }

    // Changes apply at once: there is nothing to roll back, so a transaction that is not committed keeps them.
    public class Transaction : IDisposable
    {
        readonly Database database;

        internal Transaction(Database database) { this.database = database; }

        public DBObject GetObject(ObjectId id, OpenMode mode) => database.GetObject(id);

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add && obj.Database != database) throw new InvalidOperationException("The object must be added to this drawing first.");
        }

        public void Commit() { }

        public void Dispose() { }
    }

    public abstract class DBObject
    {
        public ObjectId ObjectId { get; internal set; }
        internal Database Database { get; set; }
        internal readonly List<ObjectId> PropertySetIds = new List<ObjectId>();

        // Open modes are not kept: an object opened for read may be changed already.
        public void UpgradeOpen() { }

        public RXClass GetRXClass() => RXClass.GetClass(GetType());
    }

    public abstract class Entity : DBObject
    {
        public string Layer { get; set; } = "0";
    }

    public class Polyline : Entity
    {
        // Host: a straight polyline of the given length.
        public Polyline(double length)
        {
            Length = length;
        }

        public double Length { get; }
    }
}
