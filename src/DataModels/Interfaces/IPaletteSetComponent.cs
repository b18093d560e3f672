/*
 * Contract for a palette-hosted view: it exposes its WPF UserControl, switches between light and
 * dark themes, and reports the current theme.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Pelvodor.DataModels.Interfaces;

public interface IPaletteSetComponent
{
    [SuppressMessage("Naming", "CA1716:Bezeichner dürfen nicht mit geschützten Schlüsselwörtern von Visual Basic übereinstimmen", Justification = "This is the desired naming for getting the user control")]
    UserControl Content { get; }

    void SetDarkColorTheme();

    void SetLightColorTheme();

    bool IsLightTheme();
}
