/*
 * Keeps one static AutoCAD palette set that hosts the WPF classifier view. On its first call,
 * Activate builds the palette: a MainView bound to a new MainViewModel, wrapped in an ElementHost
 * and stored under the key ICS. On later calls it refreshes that view model instead, and in both
 * cases it then shows the palette. The static event handlers reach the same view model through the
 * ICS entry: selection changes push the ObjectIds of the current implied selection, and document
 * activation triggers a refresh. Those handlers and the refresh need Initialize to have run first.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;
using Pelvodor.DataModels.Interfaces;
using Pelvodor.UI.WPF.View;
using Pelvodor.UI.WPF.ViewModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms.Integration;

namespace Pelvodor.Application.Pallettes
{
    /// <summary>
    /// Combines AutoCAD Pallette API and WPF to create a classification editor palette.
    /// </summary>
    public class PelvodorClassifierPalette
    {
        /// <summary>
        /// Set to true only at the end of Initialize, so Activate builds the palette set just once.
        /// </summary>
        public static bool IsInitialized { get; internal set; } = false;
        /// <summary>
        /// Keyed by component name; AddComponent uses Dictionary.Add, which throws on a repeated
        /// name.
        /// </summary>
        public static Dictionary<string, IPaletteSetComponent> Components { get; private set; } = new Dictionary<string, IPaletteSetComponent>();
        private static PaletteSet PaletteSet { get; set; }

        public static void Activate()
        {
            // Initialize
            if (!IsInitialized) { Initialize(); }

            // Refresh main view
            else { RefreshMainView(); }

            // Show palette
            PaletteSet.Visible = true;
        }

        public static void Hide()
        {
            // The null check covers calls made before the palette set has been created.
            if (PaletteSet != null) { PaletteSet.Visible = false; }
        }

        public static void On_Doc_ImpliedSelectionChanged(object sender, EventArgs e)
        {
            var ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            var currentSelectedObjectIds = new List<Autodesk.AutoCAD.DatabaseServices.ObjectId>();
            PromptSelectionResult result = ed.SelectImplied();
            // With nothing selected, Value is null, so an empty list is forwarded as the
            // selection.
            if (result.Value != null)
            {
                currentSelectedObjectIds = result.Value.GetObjectIds().ToList();
            }

            // Forward current selection to main view model
            MainViewModel mainViewModel = Components["ICS"].Content.DataContext as MainViewModel;
            mainViewModel.SelectedObjects = currentSelectedObjectIds;
        }

        public static void On_DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            RefreshMainView();
        }

        /// <summary>
        /// Initializes palette set.
        /// </summary>
        private static void Initialize()
        {
            // Basic set
            var name = "PELVODOR ICS";
            // A fixed GUID gives the palette set the same identity each time it is created.
            var guid = new Guid("27F37BFF-57DF-4021-8CFB-46403768015D");
            PaletteSet = new PaletteSet(name, guid);
            PaletteSet.MinimumSize = new Size(260, 300);
            PaletteSet.EnableTransparency(true);
            PaletteSet.KeepFocus = true;

            // Main view
            var mainView = new MainView();
            var mainViewModel = new MainViewModel();
            mainView.DataContext = mainViewModel;
            // ICS is the key that every later lookup in Components uses.
            AddComponent(mainView, "ICS");

            IsInitialized = true;
        }

        /// <summary>
        /// Adds component to palette set.
        /// </summary>
        private static void AddComponent(IPaletteSetComponent component, string name)
        {
            // ElementHost lets the WPF control sit inside the Windows Forms based palette set and
            // fill it.
            ElementHost host = new ElementHost
            {
                AutoSize = true,
                Dock = System.Windows.Forms.DockStyle.Fill,
                Child = component as System.Windows.UIElement
            };

            PaletteSet.Add(name, host);

            Components.Add(name, component);
        }

        /// <summary>
        /// Update main view for view model changes.
        /// </summary>
        private static void RefreshMainView()
        {
            // Throws if Initialize has not run, since the ICS entry is absent until then.
            var mainView = Components["ICS"].Content.DataContext as MainViewModel;
            mainView.Refresh();
        }
    }
}
