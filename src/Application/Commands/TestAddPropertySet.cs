/*
 * Through the TESTPROP command, creates an AEC property set definition named SteelBeam that
 * applies to polylines, unless a definition with that name already exists. A first transaction
 * builds the definition with five properties in the Standard format. One of them, Length2, is
 * hidden, read-only and filled automatically from the polyline's Length. That transaction then
 * commits the definition into the property set definitions dictionary. A second transaction
 * reopens the committed definition by ObjectId and appends a formula property that divides Length2
 * by 1000.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Aec.PropertyData.DatabaseServices;
using System.Collections.Specialized;

namespace Pelvodor.Application.Commands
{
    public class TestAddPropertySet
    {
        [CommandMethod("TESTPROP")]
        public void CreatePropertySet()
        {
            // Serves both as the dictionary key checked for an existing definition and as the
            // definition's AlternateName.
            var propertySetName = "SteelBeam";

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            // Get and set class filters
            string polylineClassName = RXClass.GetClass(typeof(Polyline)).Name;

            // Create proeprty format instances
            DictionaryPropertyDataFormat dpdfDictionary = new DictionaryPropertyDataFormat(db);

            // Create property set definition instance
            PropertySetDefinition psdDefinition = new PropertySetDefinition();

            // The definition object is created outside this transaction, so the second transaction
            // can still reach it through its ObjectId after the commit.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Each definition and property definition gets SetToStandard and then
                // SubSetDatabaseDefaults against the same database before its fields are set.
                psdDefinition.SetToStandard(db);

                psdDefinition.SubSetDatabaseDefaults(db);

                psdDefinition.Description = "Property Set Definition for Steel Beam";

                psdDefinition.AlternateName = propertySetName;

                psdDefinition.IsLocked = false;

                // Include default page of properties
                psdDefinition.IsVisible = true;

                // Set the definition so that it applies to polylines
                psdDefinition.IsWriteable = true;
                StringCollection scClasses = new StringCollection
                {
                    polylineClassName
                };
                // Restricts the definition to the polyline RX class name, the same name later
                // passed to SetAutomaticData for Length2.
                psdDefinition.SetAppliesToFilter(scClasses, false);

                // Add Edit properties
                PropertyDefinition propDef = new PropertyDefinition();

                // Set to standard
                propDef.SetToStandard(db);

                propDef.SubSetDatabaseDefaults(db);

                // Setting property definition name
                propDef.Name = "Prefix";

                // Setting property definition description, default value
                propDef.Description = "Prefix of steel beam";

                // Set property as visible
                propDef.IsVisible = true;

                propDef.IsReadOnly = false;

                // Setting Format
                propDef.FormatId = dpdfDictionary.GetAt("Standard");

                psdDefinition.Definitions.Add(propDef);

                // Display orders run from 1 to 6 across the six properties and fix their order
                // within the set.
                psdDefinition.SetDisplayOrder(propDef, 1);

                propDef = new PropertyDefinition();

                // Set to standard
                propDef.SetToStandard(db);
                propDef.SubSetDatabaseDefaults(db);
                propDef.Name = "Name";
                propDef.Description = "Name of steel beam";
                propDef.IsVisible = true;
                propDef.IsReadOnly = false;
                propDef.FormatId = dpdfDictionary.GetAt("Standard");
                psdDefinition.Definitions.Add(propDef);
                psdDefinition.SetDisplayOrder(propDef, 2);

                propDef = new PropertyDefinition();

                // Set to standard
                propDef.SetToStandard(db);
                propDef.SubSetDatabaseDefaults(db);
                propDef.Name = "Style";
                propDef.Description = "Style of steel beam";
                propDef.IsVisible = true;
                propDef.IsReadOnly = false;
                propDef.FormatId = dpdfDictionary.GetAt("Standard");
                psdDefinition.Definitions.Add(propDef);
                psdDefinition.SetDisplayOrder(propDef, 3);

                // Add prop for length of the line
                propDef = new PropertyDefinition();

                // Set to standard
                propDef.SetToStandard(db);
                propDef.SubSetDatabaseDefaults(db);
                // Length2 is the raw source read by the visible Length formula property; it is
                // hidden and read-only because SetAutomaticData fills it from the polyline's own
                // Length.
                propDef.Name = "Length2";
                propDef.Description = "Length of steel beam";
                propDef.IsVisible = false;

                propDef.IsReadOnly = true;

                // Setting Format
                propDef.FormatId = dpdfDictionary.GetAt("Standard");

                // Set autofill calculation
                propDef.SetAutomaticData(polylineClassName, "Length");

                // Add prop for length of the line
                psdDefinition.Definitions.Add(propDef);
                psdDefinition.SetDisplayOrder(propDef, 4);

                propDef = new PropertyDefinition();

                // Set to standard
                propDef.SetToStandard(db);
                propDef.SubSetDatabaseDefaults(db);
                propDef.Name = "WeightPerMetre";
                propDef.Description = "Weight per metre";
                propDef.IsVisible = true;
                propDef.IsReadOnly = false;
                propDef.FormatId = dpdfDictionary.GetAt("Standard");
                psdDefinition.Definitions.Add(propDef);
                psdDefinition.SetDisplayOrder(propDef, 5);

                // Add definition to dictionary
                DictionaryPropertySetDefinitions dpsd = new DictionaryPropertySetDefinitions(db);

                // If a SteelBeam definition already exists, the method leaves here; the
                // transaction is disposed without a commit, so nothing built above is added and
                // the second transaction never runs.
                if (dpsd.Has(propertySetName, tr))
                {
                    return;
                }

                // Registers the definition under the key, then hands the new object to the
                // transaction so the commit makes it database-resident with a valid ObjectId.
                dpsd.AddNewRecord(propertySetName, psdDefinition);
                tr.AddNewlyCreatedDBObject(psdDefinition, true);
                tr.Commit();
            }


            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Reopens the definition for write; its ObjectId is usable here only because the
                // first transaction committed.
                psdDefinition = tr.GetObject(psdDefinition.ObjectId, OpenMode.ForWrite) as PropertySetDefinition;

                // A formula property computes its value from other properties of the same set,
                // here Length2.
                PropertyDefinitionFormula lengthPropDef = new PropertyDefinitionFormula();

                // Set to standard
                lengthPropDef.SetToStandard(db);
                lengthPropDef.SubSetDatabaseDefaults(db);
                lengthPropDef.Name = "Length";
                lengthPropDef.Description = "RESULT = [Length2]/1000";
                lengthPropDef.IsVisible = true;

                psdDefinition.Definitions.Add(lengthPropDef);
                psdDefinition.SetDisplayOrder(lengthPropDef, 6);

                // The formula names Length2 in brackets, so a polyline 2500 long yields 2.5, which
                // is then shown through the 2 Decimal format.
                lengthPropDef.SetFormulaString("RESULT = [Length2]/1000");

                // Setting Format
                lengthPropDef.DataItems[0].FormatId = dpdfDictionary.GetAt("2 Decimal");
                // Both the formula's first data item and the property itself take the 2 Decimal
                // format from the same format dictionary that supplied Standard.
                lengthPropDef.FormatId = dpdfDictionary.GetAt("2 Decimal");

                tr.Commit();
            }
        }
    }
}
