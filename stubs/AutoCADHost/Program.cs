// Stand-in for AutoCAD's own program: opens a drawing, loads Pelvodor.dll as AutoCAD loads a plug-in,
// and runs the commands typed at its command line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Acad = Autodesk.AutoCAD.ApplicationServices.Core.Application;

/// <summary>
/// Takes AutoCAD's place as a console program: it opens Drawing1.dwg, loads Pelvodor.dll from its
/// own folder, initialises each IExtensionApplication in it, then reads command lines until QUIT or
/// end of input, running after each line whatever SendStringToExecute queued. Unlike AutoCAD, which
/// prompts for a command's input, the built-in NEW, PLINE, SELECT, LIST and CLOSE take their
/// arguments on the same line, and PLINE takes a length instead of points.
/// </summary>
static class Program
{
    static readonly List<IExtensionApplication> applications = new List<IExtensionApplication>();
    static readonly Dictionary<string, MethodInfo> pluginCommands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
    static readonly Dictionary<Type, object> commandObjects = new Dictionary<Type, object>();
    static int drawingCount;

    static void Main()
    {
        Acad.DocumentManager.Add(NewDrawingName());
        LoadPlugin(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Pelvodor.dll"));
        while (true)
        {
            Console.Write("Command: ");
            var line = Console.ReadLine();
            if (line == null) { Console.WriteLine(); break; }
            if (Console.IsInputRedirected) Console.WriteLine(line);
            if (!Run(line) || !RunQueued()) break;
        }
        foreach (var application in applications) application.Terminate();
    }

    static string NewDrawingName() => "Drawing" + ++drawingCount + ".dwg";

    static void LoadPlugin(string path)
    {
        var assembly = Assembly.LoadFrom(path);
        Type[] types;
        try { types = assembly.GetTypes(); }
        catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); } // Mono lacks WPF
        var applicationTypes = new List<Type>();
        foreach (var type in types)
        {
            try // under Mono, types built on WPF cannot be loaded
            {
                if (type.IsClass && !type.IsAbstract && typeof(IExtensionApplication).IsAssignableFrom(type)) applicationTypes.Add(type);
                // The attribute's flags, such as Modal or UsePickSet, have no effect here, whereas
                // AutoCAD honours them.
                foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    foreach (CommandMethodAttribute command in method.GetCustomAttributes(typeof(CommandMethodAttribute), false))
                        pluginCommands[command.GlobalName] = method;
            }
            catch (System.Exception e) when (e is TypeLoadException || e is FileNotFoundException) { }
        }
        foreach (var type in applicationTypes)
        {
            try
            {
                var application = (IExtensionApplication)Activator.CreateInstance(type);
                application.Initialize();
                applications.Add(application);
            }
            catch (System.Exception e)
            {
                Console.WriteLine("Cannot load " + type.FullName + ": " + (e.InnerException ?? e).Message);
            }
        }
    }

    // Runs what SendStringToExecute queued in the active drawing; false on QUIT.
    static bool RunQueued()
    {
        Document doc;
        while ((doc = Acad.DocumentManager.MdiActiveDocument) != null && doc.QueuedInput.Count > 0)
        {
            var text = doc.QueuedInput.Dequeue().TrimEnd();
            Console.WriteLine("Command: " + text);
            if (!Run(text)) return false;
        }
        return true;
    }

    // Runs one command line; false on QUIT.
    static bool Run(string line)
    {
        var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        var name = words[0].ToUpperInvariant();
        var args = words.Skip(1).ToArray();
        if (name == "QUIT") return false;

        MethodInfo method;
        if (pluginCommands.TryGetValue(name, out method))
        {
            try
            {
                object target = null;
                // One instance per declaring type serves every drawing, whereas AutoCAD creates a
                // separate instance of the class for each document in which an instance command
                // method runs.
                if (!method.IsStatic && !commandObjects.TryGetValue(method.DeclaringType, out target))
                    commandObjects.Add(method.DeclaringType, target = Activator.CreateInstance(method.DeclaringType));
                method.Invoke(target, null);
            }
            catch (System.Exception e)
            {
                Acad.ShowAlertDialog((e.InnerException ?? e).Message);
            }
            return true;
        }

        var docs = Acad.DocumentManager;
        var doc = docs.MdiActiveDocument;
        try
        {
            switch (name)
            {
                case "NEW":
                    Console.WriteLine(docs.Add(args.Length > 0 ? args[0] : NewDrawingName()).Name + " opened.");
                    return true;
                case "PLINE":
                case "SELECT":
                case "LIST":
                case "CLOSE":
                    if (doc == null) { Console.WriteLine("No drawing is open."); return true; }
                    break;
                default:
                    Console.WriteLine("Unknown command \"" + name + "\".");
                    return true;
            }
            switch (name)
            {
                case "PLINE":
                    double length;
                    if (args.Length != 1 || !double.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out length))
                        throw new ArgumentException("Usage: PLINE <length>");
                    var id = doc.Database.AddEntity(new Polyline(length));
                    Console.WriteLine("Polyline " + id + " drawn, length " + length.ToString(CultureInfo.InvariantCulture) + ".");
                    break;
                case "SELECT":
                    var entities = doc.Database.Entities.ToList();
                    var ids = args.Length == 1 && args[0].Equals("ALL", StringComparison.OrdinalIgnoreCase)
                        ? entities.Select(e => e.ObjectId).ToArray()
                        : args.Select(a => FindEntity(entities, a)).ToArray();
                    doc.Editor.SetImpliedSelection(ids);
                    Console.WriteLine(ids.Length + " object(s) selected.");
                    break;
                case "LIST":
                    List(doc);
                    break;
                case "CLOSE":
                    doc.CloseAndDiscard();
                    Console.WriteLine(doc.Name + " closed." + (docs.MdiActiveDocument != null ? " " + docs.MdiActiveDocument.Name + " is active." : " No drawing is open."));
                    break;
            }
        }
        catch (System.Exception e)
        {
            Console.WriteLine(e.Message);
        }
        return true;
    }

    static ObjectId FindEntity(List<Entity> entities, string text)
    {
        long value;
        var entity = long.TryParse(text.Trim('(', ')'), out value) ? entities.FirstOrDefault(e => e.ObjectId.Value == value) : null;
        if (entity == null) throw new ArgumentException("No object " + text + " in the drawing.");
        return entity.ObjectId;
    }

    // The drawing's property set definitions, then its objects with their property sets.
    static void List(Document doc)
    {
        var db = doc.Database;
        var definitions = new DictionaryPropertySetDefinitions(db);
        var definitionNames = new Dictionary<ObjectId, string>();
        using (var tr = db.TransactionManager.StartTransaction())
        {
            Console.WriteLine(doc.Name + ":");
            foreach (string name in definitions.NamesInUse)
            {
                var definitionId = definitions.GetAt(name);
                definitionNames[definitionId] = name;
                var definition = (PropertySetDefinition)tr.GetObject(definitionId, OpenMode.ForRead);
                Console.WriteLine("  Property set definition " + name);
                foreach (var property in definition.Definitions)
                {
                    var formula = property as PropertyDefinitionFormula;
                    var source = formula != null ? "  formula: " + formula.GetFormulaString()
                        : property.AutomaticData.Count > 0 ? "  automatic: " + string.Join(", ", property.AutomaticData.Select(p => p.Key + "." + p.Value))
                        : "";
                    Console.WriteLine("    " + property.Name + source);
                }
            }
            foreach (var entity in db.Entities)
            {
                var polyline = entity as Polyline;
                Console.WriteLine("  " + entity.GetRXClass().Name + " " + entity.ObjectId + ", layer " + entity.Layer
                    + (polyline != null ? ", length " + polyline.Length.ToString(CultureInfo.InvariantCulture) : ""));
                foreach (var setId in PropertyDataServices.GetPropertySets(entity))
                {
                    var set = (PropertySet)tr.GetObject(setId, OpenMode.ForRead);
                    var definition = (PropertySetDefinition)tr.GetObject(set.PropertySetDefinition, OpenMode.ForRead);
                    Console.WriteLine("    Property set " + definitionNames[set.PropertySetDefinition]);
                    foreach (var property in definition.Definitions)
                    {
                        var formula = property as PropertyDefinitionFormula;
                        var value = formula != null ? "= " + formula.GetFormulaString() : Convert.ToString(set.GetAt(property.Id), CultureInfo.InvariantCulture);
                        Console.WriteLine("      " + property.Name + ": " + value);
                    }
                }
            }
        }
    }
}
