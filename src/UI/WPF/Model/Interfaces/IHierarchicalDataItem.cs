/*
 * An item in a hierarchy that carries its own settable level.
 */
namespace Pelvodor.UI.WPF.Model.Interfaces;

public interface IHierarchicalDataItem
{
    int Level { get; set; }
}
