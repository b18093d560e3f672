/*
 * Mirrors AEC property definition settings; each member after None occupies its own bit, and its
 * XML name is its decimal value, for example ReadOnly is 1 << 1, written as 2.
 */
using System.Xml.Serialization;

namespace Pelvodor.DataModels.Enums;

/// <summary>
/// Corresponds to AEC property definition settings manager.
/// </summary>
public enum PropertyDefinitionSettings
{
    [XmlEnum("0")]
    None        = 0,
    [XmlEnum("1")]
    Hidden      = 1,
    [XmlEnum("2")]
    ReadOnly    = 1 << 1,
    [XmlEnum("4")]
    Identifier  = 1 << 2,
    [XmlEnum("8")]
    Keyword     = 1 << 3,
    [XmlEnum("16")]
    NotNullable = 1 << 4,
    [XmlEnum("32")]
    Date        = 1 << 5,
    [XmlEnum("64")]
    Time        = 1 << 6,
    [XmlEnum("128")]
    CustomValue = 1 << 7
}
