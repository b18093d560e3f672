/*
 * Runs parts of the plug-in against the AutoCAD stubs, one drawing per test: xUnit creates a new
 * instance for each test, so the field opens a fresh Test.dwg and Dispose closes it. The tests
 * cover loading, creating the SteelBeam definition, writing class values, autonumbers, automatic
 * data and copied values into the Pelvodor property set, the automatic properties of a selection,
 * and the property name picker. They share the Plug-in state collection, so they do not run in
 * parallel with the other tests in it.
 */
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Pelvodor.Application;
using Pelvodor.Application.Commands;
using Pelvodor.Application.Start;
using Pelvodor.DataModels.Pelvodor;
using Pelvodor.DataModels.PelvodorAPI;
using Pelvodor.UI.WPF.Model;
using Pelvodor.UI.WPF.ViewModel;
using Pelvodor.Utils.AutoCAD;
using Pelvodor.Utils.Civil3D;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using AcadApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Pelvodor.Tests
{
    [Collection("Plug-in state")]
    public class DrawingTests : IDisposable
    {
        private readonly Document _document = AcadApplication.DocumentManager.Add("Test.dwg");

        public void Dispose()
        {
            // Closes only while this drawing is still active, so a drawing the test already
            // closed, as the loading test does, is not closed twice.
            if (AcadApplication.DocumentManager.MdiActiveDocument == _document) { _document.CloseAndDiscard(); }
        }

        private ObjectId[] Draw(params double[] lengths)
        {
            // One polyline per length, with ids in the order given.
            return lengths.Select(l => _document.Database.AddEntity(new Polyline(l))).ToArray();
        }

        private static PropertySet SetOf(Database db, ObjectId id)
        {
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var obj = tr.GetObject(id, OpenMode.ForRead);
                // Fails unless exactly one property set is attached, so attaching twice must not
                // add a second one.
                var setId = Assert.Single(PropertyDataServices.GetPropertySets(obj));
                return (PropertySet)tr.GetObject(setId, OpenMode.ForRead);
            }
        }

        private static object ValueOf(PropertySet set, string name) => set.GetAt(set.PropertyNameToId(name));

        /// <summary>
        /// Reads the field that backs the ImpliedSelectionChanged event through reflection; it is
        /// null when no handler is subscribed.
        /// </summary>
        private static Delegate SelectionHandlers(Document document) =>
            (Delegate)typeof(Document).GetField(nameof(Document.ImpliedSelectionChanged), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(document);

        [Fact]
        public void LoadingCreatesTheFoldersAndWiresTheDocumentEvents()
        {
            new PelvodorInitialize().Initialize();
            Assert.True(Directory.Exists(Paths.ConfigurationsFolder));
            Assert.True(Directory.Exists(Paths.MetafieldConfigurationsFolder));

            // Every drawing opened later is watched for selection changes until it closes.
            var other = AcadApplication.DocumentManager.Add("Other.dwg");
            // A drawing opened after loading already has a selection handler, and after it closes
            // none is left, so the plug-in unsubscribes when a drawing closes.
            Assert.NotNull(SelectionHandlers(other));
            // Before the palette exists, a selection change or an activation does nothing.
            other.Editor.SetImpliedSelection(new[] { other.Database.AddEntity(new Polyline(10)) });
            other.CloseAndDiscard();
            Assert.Null(SelectionHandlers(other));

            // Closing the last drawing hides the palette, which need not exist.
            _document.CloseAndDiscard();
        }

        [Fact]
        public void TestPropCreatesSteelBeamOnce()
        {
            // A fresh drawing has no Pelvodor definition, so no property names are found.
            Assert.Empty(AutoCADUtils.GetAvailablePropertyDefNames(DataModel.PropertySetDefinitionName));

            new TestAddPropertySet().CreatePropertySet();
            // The second call must change nothing: each name is listed once.
            new TestAddPropertySet().CreatePropertySet();

            Assert.Equal(new[] { "Prefix", "Name", "Style", "Length2", "WeightPerMetre", "Length" }, AutoCADUtils.GetAvailablePropertyDefNames("SteelBeam"));
            var length2 = AutoCADUtils.GetPropertyDefinition("Length2", "SteelBeam");
            // Length2 is filled from a polyline's own length, and Length is derived from it by the
            // formula, so a Length2 of 4500 gives 4.5.
            Assert.Equal("Length", length2.AutomaticData["AcDbPolyline"]);
            var formula = (PropertyDefinitionFormula)AutoCADUtils.GetPropertyDefinition("Length", "SteelBeam");
            Assert.Equal("RESULT = [Length2]/1000", formula.GetFormulaString());
        }

        [Fact]
        public void SetValueWritesTheClassIntoThePelvodorPropertySet()
        {
            var ids = Draw(4500, 1200);
            string name = DataModel.PropertySetDefinitionName;

            // In the order of MainViewModel.ExecuteSetValueCommand.
            for (int run = 0; run < 2; run++)
            {
                if (!AutoCADUtils.PropertySetDefExists(name)) { DataModel.InitializePropertySetDefinition(); }
                AutoCADUtils.AttachPropertySet(ids, name);
            }
            // Regular properties: the pattern property numbered per object from its autonumber.
            foreach (var propertyName in new[] { "Code", "Title", "Code" })
            {
                if (!AutoCADUtils.PropertyDefExists(propertyName, name))
                {
                    AutoCADUtils.AddPropertyDefToPropertySetDef(DataModel.CreatePropertyDefinition(propertyName), name);
                }
            }
            var property = new PelvodorProperty { ValuePattern = "{0} {1}/{2}", Autonumber = 7, Class = new Class { FullCode = "A.1", Title = "Wall" } };
            // Unknown has no definition and is skipped. The expected values show the number filled
            // in per object from the autonumber: the first object gets 7 and the second 8, so Code
            // reads A.1 Wall/7 then A.1 Wall/8, and Title, given just {0}, reads 7 then 8.
            AutoCADUtils.SetPropertyDefValue(ids, new Dictionary<string, string> { ["Unknown"] = "x", ["Code"] = property.Value, ["Title"] = "{0}" }, name, property.Autonumber);
            // Autofill and copy: a provider value, and a copy of the objects' own length.
            AutoCADUtils.AddPropertyDefToPropertySetDef(DataModel.CreatePropertyDefinition("System"), name);
            AutoCADUtils.AddPropertyDefToPropertySetDef(DataModel.CreatePlainPropertyDefinition("Length"), name);
            // Maps each class name of the drawn objects to Length as the source to copy.
            var sources = AutoCADUtils.GetRXClassNames(ids).ToDictionary(c => c, c => "Length");
            AutoCADUtils.AddAutomaticPropertyData("Length", name, sources);
            // A second call names a source that does not exist; the Length values asserted below
            // still read 4500 and 1200.
            AutoCADUtils.AddAutomaticPropertyData("Length", name, sources.ToDictionary(s => s.Key, s => "NoSuchSource"));
            // System gets the provider value 5 on both objects, and Unknown is skipped again.
            AutoCADUtils.SetPropertyDefValue(ids, new Dictionary<string, object> { ["System"] = "5", ["Unknown"] = 1 }, name);
            AutoCADUtils.RefreshSelectionSet();

            var names = new[] { "Code", "Title", "System", "Length" };
            // Definitions keep the order they were added in, with Code only once.
            Assert.Equal(names, AutoCADUtils.GetAvailablePropertyDefNames(name));
            var first = SetOf(_document.Database, ids[0]);
            var second = SetOf(_document.Database, ids[1]);
            Assert.Equal(new object[] { "A.1 Wall/7", "7", "5", 4500.0 }, names.Select(n => ValueOf(first, n)));
            Assert.Equal(new object[] { "A.1 Wall/8", "8", "5", 1200.0 }, names.Select(n => ValueOf(second, n)));
        }

        [Fact]
        public void SelectionOffersTheAutomaticPropertiesOfItsObjectsOnce()
        {
            var properties = Civil3DUtils.GetObjectAutomaticProperties(Draw(10, 20));
            // Both polylines offer Layer and Length, and each is listed once; the names are sorted
            // because their order is not asserted.
            Assert.Equal(new[] { "Layer", "Length" }, properties.Select(p => p.Name).OrderBy(n => n));
        }

        [Fact]
        public void PropertyNamePickerNeedsAClassAndGivesItsText()
        {
            var vm = new PelvodorPropertyNamesViewModel(new[] { new Class { FullCode = "P.1", Title = "Material" } });
            // OK stays disabled until a class is selected; the chosen class shows as its code in
            // brackets followed by its title.
            Assert.False(vm.OKCommand.CanExecute(null));
            vm.SelectedClass = vm.Classes[0];
            Assert.True(vm.OKCommand.CanExecute(null));
            vm.OKCommand.Execute(null);
            Assert.True(vm.DialogResult);
            Assert.Equal("[P.1] Material", vm.SelectedClass.ToString());
        }
    }
}
