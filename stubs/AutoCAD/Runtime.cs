// Stand-in for AutoCAD's runtime: plug-in entry points, command registration and runtime classes.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }

    // The runtime class of a .NET type, named "AcDb" + the type's name.
    public class RXClass
    {
        static readonly Dictionary<Type, RXClass> classes = new Dictionary<Type, RXClass>();

        RXClass(Type type) { Type = type; Name = "AcDb" + type.Name; }

        public static RXClass GetClass(Type type)
        {
            RXClass rxClass;
            if (!classes.TryGetValue(type, out rxClass)) classes.Add(type, rxClass = new RXClass(type));
            return rxClass;
        }

        public string Name { get; }
        internal Type Type { get; }

        // The class of that name among the types asked for so far; null if none.
        internal static RXClass Find(string name) => classes.Values.FirstOrDefault(c => c.Name == name);
    }
}
