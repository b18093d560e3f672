using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using Pelvodor.Application.Pallettes;
using Pelvodor.Application.Ribbon;
using Pelvodor.Localization;
using Pelvodor.Utils.AutoCAD;
using System;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Pelvodor.Application.Start
{
    /// <summary>
    /// Initializes Pelvodor application and adds event handlers to AutoCAD document handling. 
    /// </summary>
    public class PelvodorInitialize : IExtensionApplication
    {
        #region Public Methods

        /// <summary>
        /// Runs once when AutoCAD loads the assembly; the palette itself is created lazily by the
        /// PELVODORICS command, so handlers here must tolerate an uninitialized palette.
        /// </summary>
        public void Initialize()
        {
            // Load FontAwesome assembly
            Assembly.LoadFrom(Paths.FontAwesomeLibrary);

            // Try to add event handlers to current document and all new ones
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // A document already open at load time never raises DocumentCreated, so it is
            // subscribed directly here; there may be no active document, hence the null check.
            if (doc != null) { doc.ImpliedSelectionChanged += Doc_ImpliedSelectionChanged; }
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentCreated += DocumentManager_DocumentCreated;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDestroyed += DocumentManager_DocumentToBeDestroyed;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentDestroyed += DocumentManager_DocumentDestroyed;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivated += DocumentManager_DocumentActivated;

            // Create Pelvodor folder structure
            CreatePelvodorFolderStructure();

            #region Pelvodor tab

            // The ribbon may not exist yet when the plug-in loads at startup; in that case tab
            // creation is deferred until the palette set is created.
            if (ComponentManager.Ribbon != null)
            {
                // Create Pelvodor ribbon tab
                PelvodorRibbonTab.Initialize();

                // Re-initialize Pelvodor tab after AutoCAD workspace switch
                Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet.WorkspaceLoaded += Workspace_Loaded;
            }
            else
            {
                // Wait until ribbon is loaded in the next AutoCAD session
                Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSetCreated += RibbonPalleteSetCreatedHandler;
            }

            #endregion Pelvodor tab
        }

        /// <summary>
        /// Activate new documents to send events this app is subscribed to.
        /// </summary>
        private void DocumentManager_DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            // Each document raises its own ImpliedSelectionChanged, so every new document needs
            // its own subscription.
            e.Document.ImpliedSelectionChanged += Doc_ImpliedSelectionChanged;
        }

        private void DocumentManager_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            // Unsubscribes before the document goes away so the handler does not keep a reference
            // to a closed document.
            e.Document.ImpliedSelectionChanged -= Doc_ImpliedSelectionChanged;
        }

        private void DocumentManager_DocumentDestroyed(object sender, DocumentDestroyedEventArgs e)
        {
            // After the last drawing closes there is no active document, and the palette would
            // have nothing to show, so it is hidden.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            if (doc == null) { PelvodorClassifierPalette.Hide(); }
        }

        /// <summary>
        /// Update class table view with last selected object/s.
        /// </summary>
        private void Doc_ImpliedSelectionChanged(object sender, EventArgs e)
        {
            // Exceptions are swallowed so a failure in the palette never propagates into AutoCAD's
            // event dispatch.
            try
            {
                // The palette is only built on first use of PELVODORICS; before that there is no
                // view model to update.
                if (PelvodorClassifierPalette.IsInitialized)
                {
                    PelvodorClassifierPalette.On_Doc_ImpliedSelectionChanged(sender, e);
                }
            }
            catch
            {
            };
        }

        /// <summary>
        /// Observes document activation and update palette accordingly.
        /// </summary>
        private void DocumentManager_DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                // Same guard as for selection changes: nothing to refresh until the palette
                // exists.
                if (PelvodorClassifierPalette.IsInitialized)
                {
                    PelvodorClassifierPalette.On_DocumentActivated(sender, e);
                }
            }
            catch
            {
            };
        }

        /// <summary>
        /// Creates Pelvodor folder structure.
        /// </summary>
        private void CreatePelvodorFolderStructure()
        {

            // The folders are only created when missing; an existing folder keeps whatever
            // permissions it already has.
            if (!Directory.Exists(Paths.ConfigurationsFolder))
            {
                // Create a new DirectorySecurity object.
                DirectorySecurity securityRules = new DirectorySecurity();

                // Add the FileSystemAccessRule to the security settings. 
                var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                // Grants the Everyone group read, write and delete, inherited by subfolders and
                // files, so any Windows user on the machine can write shared configurations.
                securityRules.AddAccessRule(new FileSystemAccessRule(everyone,
                    FileSystemRights.ReadAndExecute | FileSystemRights.Write | FileSystemRights.Delete | FileSystemRights.Synchronize,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow));

                // Create a new directory with the directory sucurity.
                Directory.CreateDirectory(Paths.ConfigurationsFolder, securityRules);
            }

            // Checked separately, so this folder is created even when the configurations folder
            // already exists.
            if (!Directory.Exists(Paths.MetafieldConfigurationsFolder))
            {
                // Create a new DirectorySecurity object.
                DirectorySecurity securityRules = new DirectorySecurity();

                // Add the FileSystemAccessRule to the security settings. 
                var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                securityRules.AddAccessRule(new FileSystemAccessRule(everyone,
                    FileSystemRights.ReadAndExecute | FileSystemRights.Write | FileSystemRights.Delete | FileSystemRights.Synchronize,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow));

                // Create a new directory with the directory sucurity.
                Directory.CreateDirectory(Paths.MetafieldConfigurationsFolder, securityRules);
            }
        }

        /// <summary>
        /// Keeping Pelvodor tab in AutoCAD workspace.
        /// </summary>
        private void Workspace_Loaded(object sender, EventArgs e)
        {
            PelvodorRibbonTab.Initialize();
        }

        /// <summary>
        /// Keeping Pelvodor tab in AutoCAD workspace.
        /// </summary>
        private void RibbonPalleteSetCreatedHandler(object sender, EventArgs e)
        {
            // Load covers the first display of the ribbon; WorkspaceLoaded re-adds the tab when a
            // workspace switch rebuilds the ribbon.
            Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet.Load += RibbonPaletteSet_Loaded;
            Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet.WorkspaceLoaded += Workspace_Loaded;
        }

        /// <summary>
        /// Keeping Pelvodor tab in AutoCAD workspace.
        /// </summary>
        private void RibbonPaletteSet_Loaded(object sender, Autodesk.AutoCAD.Windows.PalettePersistEventArgs e)
        {
            PelvodorRibbonTab.Initialize();
        }

        /// <summary>
        /// Nothing is unsubscribed or disposed on shutdown.
        /// </summary>
        public void Terminate()
        {
        }

        #endregion Public Methods
    }
}
