/*
 * Pairs a MetafieldEntry with a settable value of any type.
 */
namespace Pelvodor.UI.WPF.Model.Interfaces
{
    public interface IMetafieldEntryViewModel
    {
        MetafieldEntry MetafieldEntry { get; set; }

        object Value { get; set; }
    }
}
