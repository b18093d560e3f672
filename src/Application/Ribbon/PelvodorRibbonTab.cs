/*
 * Builds the PELVODOR ribbon tab with one large button that runs the PELVODORICS command.
 * Initialize returns early if a tab with that id is already in the ribbon, so repeated calls add
 * no second tab. Reload removes the existing tab first so that Initialize rebuilds it. The button
 * carries AdskCommandHandler, which sends the button's CommandParameter text to the active
 * document's command line.
 */
using Autodesk.Windows;
using Pelvodor.Localization;
using Pelvodor.Utils.AutoCAD;
using Pelvodor.Utils.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Controls;
using System.Windows.Input;
using static Pelvodor.Properties.Resources;

namespace Pelvodor.Application.Ribbon
{
    /// <summary>
    /// Creates Pelvodor tab in AutoCAD ribbon control.
    /// </summary>
    internal class PelvodorRibbonTab
    {
        #region Private Fields

        /// <summary>
        /// Emptied at the start of each tab build.
        /// </summary>
        private static List<RibbonButton> ThemeSupportedButtons = new List<RibbonButton>();

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Creates Pelvodor ribbon tab.
        /// </summary>
        public static void Initialize()
        {
            // Any failure while building the tab is reported in an AutoCAD alert dialog with the
            // exception message instead of propagating.
            try
            {
                // Get acad ribbon and check if tab already exists
                RibbonControl acRibbon = ComponentManager.Ribbon;
                // The id PELVODOR_TAB is the key for both this check and the lookup in Reload.
                RibbonTab pelvodorTab = acRibbon.FindTab("PELVODOR_TAB");
                if (pelvodorTab != null) { return; }

                // Create new tab
                pelvodorTab = new RibbonTab
                {
                    Id = "PELVODOR_TAB",
                    Name = "PELVODOR",
                    Title = "PELVODOR"
                };

                // Clear supported items for colortheme switching
                ThemeSupportedButtons.Clear();

                // Check current color theme
                bool themeDark = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("COLORTHEME") == 1;

                // Create Place Components Groupbox
                RibbonPanelSource rpsComponents = AutoCADUtils.CreateNewRibbonPanelAndPanelSource(pelvodorTab, "PELVODOR", "Pelvodor_Tools");

                // Add components
                RibbonButton rbIcs = new RibbonButton()
                {
                    Name = "PelvodorICS",
                    Id = "PelvodorICS",
                    Text = Resources.ApplicationName,
                    ShowText = true,
                    Orientation = Orientation.Vertical,
                    Size = RibbonItemSize.Large,
                    LargeImage = Helpers.GetBitmapImage(PelvodorICS_32),
                    ShowImage = true,
                    ToolTip = new RibbonToolTip()
                    {
                        Title = Resources.ToolTipPelvodor
                    },
                    CommandParameter = "PELVODORICS ",
                    CommandHandler = new AdskCommandHandler()
                };

                // Add the button to the panel
                rpsComponents.Items.Add(rbIcs);

                // Add Tab to ribbon tab collection
                acRibbon.Tabs.Add(pelvodorTab);
            }
            catch (System.Exception e)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(e.Message);
            }
        }

        /// <summary>
        /// Reloads Pelvodor ribbon tab.
        /// </summary>
        public static void Reload()
        {
            // Get acad ribbon and check if tab already exists
            var acRibbon = ComponentManager.Ribbon;
            // Reload acts only when the tab exists; when the tab is absent, nothing is built.
            RibbonTab pelvodorTab = acRibbon.FindTab("PELVODOR_TAB");
            if (pelvodorTab != null)
            {
                // Remove tab from ribbon tab collection
                acRibbon.Tabs.Remove(pelvodorTab);

                // Rebuilds the tab, which works because it was removed just before, so the
                // existence check in Initialize no longer returns early.
                Initialize();
            }
        }

        #endregion Public Methods
    }
    /// <summary>
    /// ICommand for ribbon items; it expects the ribbon item itself as the parameter and sends that
    /// item's CommandParameter string as command-line input.
    /// </summary>
    public class AdskCommandHandler : ICommand
    {
        #region Public Methods

        public bool CanExecute(object parameter)
        {
            // Ribbon items using this handler are always enabled.
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // The trailing space in a parameter such as "PELVODORICS " acts as Enter, so the
            // command runs instead of waiting on the command line; parameters of any other type
            // are ignored.
            if (parameter is RibbonButton rbButton)
            {
                // The arguments activate the document, do not wrap up an inactive document, and
                // echo the command.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute((string)rbButton.CommandParameter, true, false, true);
            }
            else if (parameter is RibbonMenuItem rbMenuItem)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute((string)rbMenuItem.CommandParameter, true, false, true);
            }
        }

        #endregion Public Methods
    }
}
