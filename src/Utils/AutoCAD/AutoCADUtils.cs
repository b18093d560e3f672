/*
 * Wraps work on the active drawing's property set definitions, the property sets attached to
 * objects, the editor's implied selection and the ribbon. Each database method takes the current
 * MdiActiveDocument and its database, locks the document, and opens a transaction. It then looks
 * up a property set definition by name in DictionaryPropertySetDefinitions before reading or
 * changing it. A typical sequence is: check for or create a set definition, add property
 * definitions to it, attach it to objects with AttachPropertySet, then write values, which assumes
 * the set is already attached. Methods that never call Commit let their transaction end aborted
 * when it is disposed.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Aec.PropertyData;
using Autodesk.Aec.PropertyData.DatabaseServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Autodesk.Windows;
namespace Pelvodor.Utils.AutoCAD
{
    /// <summary>
    /// Holds no state of its own; every call works on whichever document is active at the moment of
    /// the call, so results can differ if the user switches drawings between calls.
    /// </summary>
    public class AutoCADUtils
    {
        /// <summary>
        /// Returns true only when the active drawing's set definition dictionary has a record named
        /// propertySetName. Nothing is committed, so the transaction is aborted on dispose and the
        /// lookup leaves the drawing unchanged.
        /// </summary>
        public static bool PropertySetDefExists(string propertySetName)
        {
            var db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument()) //LOCK THE DOCUMENT SO WE CAN COMMIT CHANGES TO THE DB
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    DictionaryPropertySetDefinitions propSetDefDict = new DictionaryPropertySetDefinitions(db);
                    if (propSetDefDict.Has(propertySetName, tr))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Registers a definition that is not yet in the database. It is stored under its
        /// AlternateName rather than its Name, so later lookups by name in this class must use that
        /// same string. The numbered steps keep this order: database defaults are applied before
        /// the record is added, and the transaction learns of the new object before Commit.
        /// </summary>
        public static void CreatePropertySetDef(PropertySetDefinition propertySetDefinition)
        {
            var db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument()) //LOCK THE DOCUMENT SO WE CAN COMMIT CHANGES TO THE DB
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    DictionaryPropertySetDefinitions propSetDefDict = new DictionaryPropertySetDefinitions(db);
                    propertySetDefinition.SetToStandard(db); // Step 1) Initialize the given PropertySetDefinition object 
                    propertySetDefinition.SubSetDatabaseDefaults(db); // Step2) initiliaze sub set
                    propSetDefDict.AddNewRecord(propertySetDefinition.AlternateName, propertySetDefinition); // Step 3) Add to Dictionary
                    tr.AddNewlyCreatedDBObject(propertySetDefinition, true); // Step 4) inform the database so the PropertySetDef object can be linked to AutoCAD internals
                    tr.Commit();
                }
            }
        }
        /// <summary>
        /// Delegates to GetPropertyDefinition, so it reports false when no property of that name
        /// exists and behaves like that method when the set definition lookup itself fails.
        /// </summary>
        public static bool PropertyDefExists(string propertyDefinitionName, string propertySetDefName)
        {
            var propertyDefinition = GetPropertyDefinition(propertyDefinitionName, propertySetDefName);
            return propertyDefinition != null;
        }
        /// <summary>
        /// Walks the definitions of the named set and returns the first whose Name equals
        /// propertyDefinitionName by ordinal, case-sensitive comparison; returns null when none
        /// matches. The set is opened for write, but nothing is committed, so no change made
        /// through it is kept.
        /// </summary>
        public static PropertyDefinition GetPropertyDefinition(string propertyDefinitionName, string propertySetDefName)
        {
            var db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument()) //LOCK THE DOCUMENT SO WE CAN COMMIT CHANGES TO THE DB
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    DictionaryPropertySetDefinitions propSetDefDict = new DictionaryPropertySetDefinitions(db);
                    var propSetDefObjectId = propSetDefDict.GetAt(propertySetDefName);
                    var propSetDef = tr.GetObject(propSetDefObjectId, OpenMode.ForWrite) as PropertySetDefinition;
                    foreach (PropertyDefinition propertyDefinition in propSetDef.Definitions)
                    {
                        if (propertyDefinition.Name == propertyDefinitionName)
                        {
                            return propertyDefinition;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Appends a new property definition to an existing set definition; when the lookup gives
        /// ObjectId.Null the call does nothing. The definition receives standard and database
        /// defaults before it is added, and the change is kept only through the Commit below.
        /// </summary>
        public static void AddPropertyDefToPropertySetDef(PropertyDefinition propertyDefinition, string propertySetDefName)
        {
            var db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            DictionaryPropertySetDefinitions propSetDefDict = new DictionaryPropertySetDefinitions(db);
            var existingPropSetDef = propSetDefDict.GetAt(propertySetDefName);
            if (existingPropSetDef != ObjectId.Null)
            {
                using (doc.LockDocument()) //LOCK THE DOCUMENT SO WE CAN COMMIT CHANGES TO THE DB
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        // Step 1) Initialize the given PropertyDefinition object 
                        propertyDefinition.SetToStandard(db);
                        propertyDefinition.SubSetDatabaseDefaults(db);
                        // Opened for write because Definitions.Add modifies the set definition
                        // itself.
                        var propSetDef = tr.GetObject(existingPropSetDef, OpenMode.ForWrite) as PropertySetDefinition;
                        propSetDef.Definitions.Add(propertyDefinition);
                        tr.Commit();
                    }
                }
            }
        }
        /// <summary>
        /// Attaches the named set to each object that does not carry it yet, so calling it twice on
        /// the same objects does not add a second copy. Objects are opened for read and upgraded
        /// only when an attach is needed.
        /// </summary>
        public static void AttachPropertySet(IEnumerable<ObjectId> objectIds, string propertySetDefName)
        {
            var db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument()) //LOCK THE DOCUMENT SO WE CAN COMMIT CHANGES TO THE DB
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    DictionaryPropertySetDefinitions propSetDefDict = new DictionaryPropertySetDefinitions(db);
                    var propSetDefObjectId = propSetDefDict.GetAt(propertySetDefName);
                    foreach (ObjectId id in objectIds)
                    {
                        var obj = tr.GetObject(id, OpenMode.ForRead);
                        ObjectId attachedPropertySetDef = ObjectId.Null;
                        // Any exception from GetPropertySet leaves the id as ObjectId.Null, so a
                        // failed lookup is treated the same as "not attached" and leads to an
                        // attach.
                        try
                        {
                            attachedPropertySetDef = PropertyDataServices.GetPropertySet(obj, propSetDefObjectId);
                        }
                        catch { }
                        if (attachedPropertySetDef == ObjectId.Null)
                        {
                            // The object was opened ForRead; AddPropertySet changes it, so it has
                            // to be promoted to write first.
                            obj.UpgradeOpen();
                            PropertyDataServices.AddPropertySet(obj, propSetDefObjectId);
                        }

                    }
                    tr.Commit();
                }
            }
        }
        /// <summary>
        /// Writes each name/value pair into the named set on every object. A pair whose name cannot
        /// be resolved or whose value SetAt rejects is skipped, and the remaining pairs are still
        /// written. GetPropertySet here is not guarded, so every object must already carry the set,
        /// for example through AttachPropertySet.
        /// </summary>
        public static void SetPropertyDefValue(IEnumerable<ObjectId> objectIds, Dictionary<string,object> values, string propertySetDefName)
        {
            var db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument()) //LOCK THE DOCUMENT SO WE CAN COMMIT CHANGES TO THE DB
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    DictionaryPropertySetDefinitions propSetDefDict = new DictionaryPropertySetDefinitions(db);
                    var propSetDefObjectId = propSetDefDict.GetAt(propertySetDefName);
                    foreach (ObjectId id in objectIds)
                    {
                        var obj = tr.GetObject(id, OpenMode.ForRead);
                        var attachedPropertySetDef = PropertyDataServices.GetPropertySet(obj, propSetDefObjectId);
                        var ps = tr.GetObject(attachedPropertySetDef, OpenMode.ForWrite) as PropertySet;
                        foreach (KeyValuePair<string, object> pair in values)
                        {
                            try
                            {
                                int propId = ps.PropertyNameToId(pair.Key);
                                ps.SetAt(propId, pair.Value);
                            }
                            catch
                            {
                                //FAILED WHILE SETTING PROPERTY, PROBABLY BECAUSE THE PROPERTY HAS NOT BEEN CREATED ON THE PROPERTY SET DEF
                            }

                        }
                    }
                    tr.Commit();
                }
            }
        }
        /// <summary>
        /// Like the other overload, but each value is a composite format string whose {0} receives
        /// a running number. Example: values {"Tag": "P-{0}"}, autoNumberStart 5 and three objects
        /// give P-5, P-6 and P-7 in the enumeration order of objectIds.
        /// </summary>
        public static void SetPropertyDefValue(IEnumerable<ObjectId> objectIds, Dictionary<string, string> values, string propertySetDefName, int autoNumberStart)
        {
            var db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument()) //LOCK THE DOCUMENT SO WE CAN COMMIT CHANGES TO THE DB
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    DictionaryPropertySetDefinitions propSetDefDict = new DictionaryPropertySetDefinitions(db);
                    var propSetDefObjectId = propSetDefDict.GetAt(propertySetDefName);
                    foreach (ObjectId id in objectIds)
                    {
                        var obj = tr.GetObject(id, OpenMode.ForRead);
                        var attachedPropertySetDef = PropertyDataServices.GetPropertySet(obj, propSetDefObjectId);
                        var ps = tr.GetObject(attachedPropertySetDef, OpenMode.ForWrite) as PropertySet;
                        foreach (KeyValuePair<string, string> pair in values)
                        {
                            try
                            {
                                int propId = ps.PropertyNameToId(pair.Key);
                                // A format string that needs more than one argument throws a
                                // FormatException here, which the catch turns into a skipped
                                // property.
                                string valString = string.Format(pair.Value, autoNumberStart);
                                ps.SetAt(propId, valString);
                            }
                            catch
                            {
                                //FAILED WHILE SETTING PROPERTY, PROBABLY BECAUSE THE PROPERTY HAS NOT BEEN CREATED ON THE PROPERTY SET DEF
                            }

                        }
                        // Incremented once per object, after all its pairs, so every property of
                        // one object shares the same number.
                        autoNumberStart++;
                    }
                    tr.Commit();
                }
            }
        }
        /// <summary>
        /// Returns the property names of the named set definition, or an empty list when it cannot
        /// be found; the list is never null.
        /// </summary>
        public static List<string> GetAvailablePropertyDefNames(string propertySetDefName)
        {
            List<string> propertyDefinitionsNames = new List<string>();
            var db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument()) //LOCK THE DOCUMENT SO WE CAN COMMIT CHANGES TO THE DB
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    DictionaryPropertySetDefinitions propSetDefDict = new DictionaryPropertySetDefinitions(db);
                    var propSetDefObjectId = ObjectId.Null;
                    try
                    {
                        propSetDefObjectId = propSetDefDict.GetAt(propertySetDefName);
                    }
                    catch
                    {
                        //THE PROPERTY SET DEF DOES NOT EXIST
                    }
                    // Still Null when GetAt threw, so a missing set definition falls through to
                    // the empty list.
                    if (propSetDefObjectId != ObjectId.Null)
                    {
                        // Only names are read; nothing is committed, so opening for write changes
                        // nothing.
                        var propSetDef = tr.GetObject(propSetDefObjectId, OpenMode.ForWrite) as PropertySetDefinition;
                        propertyDefinitionsNames = propSetDef.Definitions.Cast<PropertyDefinition>().Select(p => p.Name).ToList();
                    }
                }
            }
            return propertyDefinitionsNames;        
        }
        /// <summary>
        /// Re-applies the current pickfirst selection through MakeSelection. When nothing is
        /// preselected, Value is null and the selection is left as it is.
        /// </summary>
        public static void RefreshSelectionSet()
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            using (doc.LockDocument())
            {
                //KEEP THE IMPLIED SELECTION
                PromptSelectionResult pSelectionResult = editor.SelectImplied();
                if (pSelectionResult.Value != null)
                {
                    var ids = pSelectionResult.Value.GetObjectIds();
                    //CHANGE THE SELECTION IN THE BACKGROUND
                    AutoCADUtils.MakeSelection(ids);
                }

            }
        }
        public static void EmptySelectionSet()
        {
            var editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())
            {
                ObjectId[] ids = new ObjectId[0];
                // An empty id array clears the implied selection.
                editor.SetImpliedSelection(ids);
            }
        }
        /// <summary>
        /// Replaces the editor's implied selection with exactly the given ids; an empty array
        /// clears it.
        /// </summary>
        public static void MakeSelection(ObjectId[] ids)
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())
            {
                var editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                editor.SetImpliedSelection(ids);
            }
        }
        /// <summary>
        /// Returns the distinct RX class names of the given objects in first-seen order. Example:
        /// two lines and a circle give two names, the line's first. Duplicates are filtered with a
        /// linear Contains check on the result list.
        /// </summary>
        public static List<string> GetRXClassNames(IEnumerable<ObjectId> objectIds)
        {
            var db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            List<string> result = new List<string>();
           
            using (doc.LockDocument()) //LOCK THE DOCUMENT SO WE CAN COMMIT CHANGES TO THE DB
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    DictionaryPropertySetDefinitions propSetDefDict = new DictionaryPropertySetDefinitions(db);
                    
                    foreach (ObjectId id in objectIds)
                    {
                        var obj = tr.GetObject(id, OpenMode.ForRead);
                        var rxClassName = obj.GetRXClass().Name;
                        if (result.Contains(rxClassName) == false)
                        {
                            result.Add(rxClassName);
                        }
                    }
                    tr.Commit();
                }
            }
            return result;
        }
        /// <summary>
        /// Sends each key/value pair to SetAutomaticData on every property definition in the named
        /// set whose Name equals propertyDefinitionName. Pairs are applied one by one, a pair that
        /// throws is skipped without stopping the rest, and the Commit keeps whatever succeeded.
        /// </summary>
        public static void AddAutomaticPropertyData(string propertyDefinitionName, string propertySetDefName, Dictionary<string, string> propertyPairs)
        {
            var db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument()) //LOCK THE DOCUMENT SO WE CAN COMMIT CHANGES TO THE DB
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    DictionaryPropertySetDefinitions propSetDefDict = new DictionaryPropertySetDefinitions(db);
                    var propSetDefObjectId = propSetDefDict.GetAt(propertySetDefName);
                    var propSetDef = tr.GetObject(propSetDefObjectId, OpenMode.ForWrite) as PropertySetDefinition;
                    foreach (PropertyDefinition propertyDefinition in propSetDef.Definitions)
                    {
                        if (propertyDefinition.Name == propertyDefinitionName)
                        {
                            foreach (var pair in propertyPairs)
                            {
                                try
                                {
                                    propertyDefinition.SetAutomaticData(pair.Key, pair.Value);
                                }
                                catch
                                {
                                    //SOME AUTOMAIC VALUES CANNOT BE SET
                                }
                            }

                        }
                    }
                    tr.Commit();
                }
            }
        }
        /// <summary>
        /// Builds a panel, adds it to ribbonTab and attaches a new source whose Name and Title are
        /// both panelName and whose Id is panelSourceId. The caller fills the returned source with
        /// items; the panel shows whatever is added to it afterwards.
        /// </summary>
        public static RibbonPanelSource CreateNewRibbonPanelAndPanelSource(RibbonTab ribbonTab, string panelName, string panelSourceId)
        {
            //Create the panel and assign it into a RibbonPanelSource
            RibbonPanel subpanel1 = new RibbonPanel();
            ribbonTab.Panels.Add(subpanel1);
            RibbonPanelSource subpanel1Source = new RibbonPanelSource();
            subpanel1.Source = subpanel1Source;
            subpanel1Source.Name = panelName;
            subpanel1Source.Title = panelName;
            subpanel1Source.Id = panelSourceId;
            return subpanel1Source;
        }
    }
}
