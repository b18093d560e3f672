namespace Pelvodor.DataModels.Enums;

/// <summary>
/// Defines type of value assignment for property <br />
/// This data type is written in xml data of model/document
/// </summary>
public enum PropertyAssignmentType
{
    /// <summary>
    /// Format for auto filling the value. Example: 'id.{id} layer.{layer}'
    /// </summary>
    AutoFillValue,

    /// <summary>
    /// Exact raw copy from value in properties.properties.
    /// </summary>
    CopyValue
}
