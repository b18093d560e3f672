// Stand-in for AutoCAD's palette sets and its ribbon. The host has no windows: a palette set shows
// nothing, and there is no ribbon.
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Autodesk.AutoCAD.Windows
{
    public delegate void PalettePersistEventHandler(object sender, PalettePersistEventArgs e);

    public class PalettePersistEventArgs : EventArgs
    {
        internal PalettePersistEventArgs() { }
    }

    public class PaletteSet
    {
        // The name and id only matter to AutoCAD's window layout.
        public PaletteSet(string name, Guid toolId) { }

        public System.Drawing.Size MinimumSize { get; set; }
        public bool KeepFocus { get; set; }
        public bool Visible { get; set; }

        // There is no window to make transparent.
        public void EnableTransparency(bool value) { }

        // The host has no window to show the palette in.
        public void Add(string name, System.Windows.Forms.Control control) { }

#pragma warning disable CS0067 // raised by AutoCAD's window layout, which the host lacks
        public event PalettePersistEventHandler Load;
#pragma warning restore CS0067
    }
}

namespace Autodesk.AutoCAD.Ribbon
{
    using Autodesk.AutoCAD.Windows;

    public class RibbonPaletteSet : PaletteSet
    {
        internal RibbonPaletteSet(Guid toolId) : base("Ribbon", toolId) { }

#pragma warning disable CS0067 // no workspaces in the host
        public event EventHandler WorkspaceLoaded;
#pragma warning restore CS0067
    }

    public static class RibbonServices
    {
        // AutoCAD creates the ribbon's palette set with its main window; the host has none, so it stays null.
        public static RibbonPaletteSet RibbonPaletteSet { get; }

#pragma warning disable CS0067
        public static event EventHandler RibbonPaletteSetCreated;
#pragma warning restore CS0067
    }
}

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        // Null until a ribbon exists; the host has none.
        public static RibbonControl Ribbon { get; }
    }

    public class RibbonControl
    {
        public Collection<RibbonTab> Tabs { get; } = new Collection<RibbonTab>();
        public RibbonTab FindTab(string id) => Tabs.FirstOrDefault(t => t.Id == id);
    }

    public class RibbonTab
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public Collection<RibbonPanel> Panels { get; } = new Collection<RibbonPanel>();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
    }

    public class RibbonPanelSource
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public string Id { get; set; }
        public Collection<RibbonItem> Items { get; } = new Collection<RibbonItem>();
    }

    public enum RibbonItemSize { Large }

    public class RibbonItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public bool ShowText { get; set; }
        public RibbonItemSize Size { get; set; }
        public System.Windows.Media.ImageSource LargeImage { get; set; }
        public bool ShowImage { get; set; }
        public object ToolTip { get; set; }
    }

    // An item that runs its command handler, with its parameter, when clicked.
    public class RibbonCommandItem : RibbonItem
    {
        public object CommandParameter { get; set; }
        public System.Windows.Input.ICommand CommandHandler { get; set; }
    }

    public class RibbonButton : RibbonCommandItem
    {
        public System.Windows.Controls.Orientation Orientation { get; set; }
    }

    public class RibbonMenuItem : RibbonCommandItem { }

    public class RibbonToolTip
    {
        public string Title { get; set; }
    }
}
