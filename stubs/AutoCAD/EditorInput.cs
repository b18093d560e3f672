// Stand-in for AutoCAD's editor: the drawing's implied (pick-first) selection.
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.EditorInput
{
    public class Editor
    {
        readonly Document document;
        ObjectId[] selection = new ObjectId[0];

        internal Editor(Document document) { this.document = document; }

        /// <summary>
        /// This stub's result has no Status; in AutoCAD an empty implied selection gives Status
        /// Error as well as a null Value.
        /// </summary>
        public PromptSelectionResult SelectImplied() =>
            new PromptSelectionResult(selection.Length > 0 ? new SelectionSet(selection) : null);

        // Like AutoCAD, changing the selection raises the document's ImpliedSelectionChanged.
        public void SetImpliedSelection(ObjectId[] selectedObjects)
        {
            using (var tr = document.Database.TransactionManager.StartTransaction())
                foreach (var id in selectedObjects) tr.GetObject(id, OpenMode.ForRead); // throws for ids not in the drawing
            selection = (ObjectId[])selectedObjects.Clone();
            document.OnImpliedSelectionChanged();
        }
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(SelectionSet value) { Value = value; }
        public SelectionSet Value { get; }
    }

    public class SelectionSet
    {
        readonly ObjectId[] ids;
        internal SelectionSet(ObjectId[] ids) { this.ids = (ObjectId[])ids.Clone(); }
        public ObjectId[] GetObjectIds() => (ObjectId[])ids.Clone();
    }
}
