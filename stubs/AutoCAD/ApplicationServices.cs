// Stand-in for AutoCAD's application services: the application, its open drawings and their events.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        static readonly Dictionary<string, object> systemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            ["COLORTHEME"] = (short)0, // 0 dark, 1 light; AutoCAD keeps it as a short
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static object GetSystemVariable(string name)
        {
            object value;
            if (!systemVariables.TryGetValue(name, out value)) throw new ArgumentException("Unknown system variable: " + name);
            return value;
        }

        // There is no dialog: the alert goes to the console.
        public static void ShowAlertDialog(string message) => Console.WriteLine("[Alert] " + message);
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);
    public delegate void DocumentDestroyedEventHandler(object sender, DocumentDestroyedEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs
    {
        internal DocumentCollectionEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public class DocumentDestroyedEventArgs : EventArgs
    {
        internal DocumentDestroyedEventArgs() { }
    }

    public class DocumentCollection
    {
        readonly List<Document> documents = new List<Document>();

        internal DocumentCollection() { }

        public Document MdiActiveDocument { get; private set; }

        public event DocumentCollectionEventHandler DocumentCreated;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;
        public event DocumentCollectionEventHandler DocumentActivated;
        public event DocumentDestroyedEventHandler DocumentDestroyed;

        // Host: opens a new, empty drawing and makes it the active one.
        public Document Add(string name)
        {
            var document = new Document(this, name);
            documents.Add(document);
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(document));
            Activate(document);
            return document;
        }

        internal void Activate(Document document)
        {
            if (document == MdiActiveDocument) return;
            MdiActiveDocument = document;
            if (document != null) DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(document));
        }

        internal void Close(Document document)
        {
            if (!documents.Contains(document)) throw new InvalidOperationException("The drawing is not open.");
            DocumentToBeDestroyed?.Invoke(this, new DocumentCollectionEventArgs(document));
            documents.Remove(document);
            if (MdiActiveDocument == document) Activate(documents.Count > 0 ? documents[documents.Count - 1] : null);
            DocumentDestroyed?.Invoke(this, new DocumentDestroyedEventArgs());
        }
    }

    public class Document
    {
        readonly DocumentCollection manager;

        internal Document(DocumentCollection manager, string name)
        {
            this.manager = manager;
            Name = name;
            Database = new Database();
            Editor = new Editor(this);
        }

        public string Name { get; } // host
        public Database Database { get; }
        public Editor Editor { get; }

        public event EventHandler ImpliedSelectionChanged;

        // Host: the strings sent by SendStringToExecute, waiting for the host's command line to run them.
        public Queue<string> QueuedInput { get; } = new Queue<string>();

        // The host runs one command at a time on one thread, so the lock guards nothing.
        public DocumentLock LockDocument() => new DocumentLock();

        // The string is run later, when the command line is idle (the host always echoes it).
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            if (activate) manager.Activate(this);
            QueuedInput.Enqueue(command);
        }

        // Host: closes the drawing without saving.
        public void CloseAndDiscard() => manager.Close(this);

        internal void OnImpliedSelectionChanged() => ImpliedSelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    public sealed class DocumentLock : IDisposable
    {
        internal DocumentLock() { }
        public void Dispose() { }
    }
}
