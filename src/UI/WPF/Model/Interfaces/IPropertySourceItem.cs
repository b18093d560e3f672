/*
 * A property source with a name, display name, GUID string and PropertySourceType kind.
 */
using Pelvodor.DataModels.Enums;

namespace Pelvodor.UI.WPF.Model.Interfaces;

public interface IPropertySourceItem
{
    string Name { get; set; }

    string DisplayName { get; set; }

    string GUID { get; set; }

    PropertySourceType PropertySourceType { get; set; }
}
