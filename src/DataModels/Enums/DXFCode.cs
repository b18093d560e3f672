using System.Xml.Serialization;

namespace Pelvodor.DataModels.Enums;

/// <summary>
/// Defines DXF group codes of extended data value types.
/// </summary>
public enum DXFCode
{
    /// <summary>
    /// Undefined type.
    /// </summary>
    [XmlEnum("0")]
    None = 0,
    /// <summary>
    /// Unicode String Type.
    /// </summary>
    [XmlEnum("1000")]
    String = 1000,
    /// <summary>
    /// Unicode Integer 16 Type
    /// </summary>
    [XmlEnum("1070")]
    Integer16 = 1070,
    /// <summary>
    /// Unicode Integer 32 Type.
    /// </summary>
    [XmlEnum("1071")]
    Integer32 = 1071,
    /// <summary>
    /// Double Type.
    /// </summary>
    [XmlEnum("1040")]
    Double = 1040,
    /// <summary>
    /// Handle Sting Type.
    /// </summary>
    [XmlEnum("1005")]
    Handle = 1005
}
