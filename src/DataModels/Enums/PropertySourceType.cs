using System.Xml.Serialization;

namespace Pelvodor.DataModels.Enums;

/// <summary>
/// Defines type of specified value source within class
/// </summary>
public enum PropertySourceType
{
    /// <summary>
    /// Free Text Value
    /// </summary>
    Dummy,

    /// <summary>
    /// Free Text Value
    /// </summary>
    FreeText,

    /// <summary>
    /// From document/model parameter (static value)
    /// </summary>
    Parameter,

    /// <summary>
    /// From document/model parameter (dynamic value)
    /// </summary>
    HostParameter,

    /// <summary>
    /// From custom source
    /// </summary>
    CustomProvider,

    /// <summary>
    /// From ICS file
    /// </summary>
    IcsTable
}
