/*
 * Registers the PELVODORICS AutoCAD command, which shows the classifier palette and builds it on
 * first use.
 */
using Autodesk.AutoCAD.Runtime;
using Pelvodor.Application.Pallettes;

namespace Pelvodor.Application.Commands;

public class PelvodorPaletteCommand
{
    /// <summary>
    /// Opens the classifier palette.
    /// </summary>
    [CommandMethod("PELVODORICS")]
    public static void PelvodorPalette()
    {
        PelvodorClassifierPalette.Activate();
    }
}
