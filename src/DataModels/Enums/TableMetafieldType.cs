namespace Pelvodor.DataModels.Enums;

/// <summary>
/// Defines the data type of a metafield.
/// </summary>
public enum TableMetafieldType
{
    /// <summary>
    /// Standard textfield.
    /// </summary>
    Textfield,

    /// <summary>
    /// Link to online resource or local folder.
    /// </summary>
    Url,

    /// <summary>
    /// Image available in document folder.
    /// </summary>
    Image,

    /// <summary>
    /// Not implemented.
    /// </summary>
    /// <remarks>Map data, e.g. for lease contracts and reference systems (including unit of measure).</remarks>
    Map
}
