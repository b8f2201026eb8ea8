using System.Xml;
using System.Xml.Serialization;
using FenriVo.Utility.IO;
using FenriVo.Utility.System;

namespace FenriVo.Utility.Xml;

public static class XmlSerializerExtensions
{
    /// <summary>
    /// Writes the value without the xsi/xsd namespace declarations.
    /// </summary>
    public static void SerializeClean(this XmlSerializer serializer, XmlWriter writer, object? value)
    {
        serializer.ThrowIfNull(nameof(serializer));
        writer.ThrowIfNull(nameof(writer));

        serializer.Serialize(writer, value, new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty }));
    }

    /// <summary>
    /// The value as an XML document without declaration or namespace declarations.
    /// </summary>
    public static string SerializeAsXml(this object value)
    {
        value.ThrowIfNull(nameof(value));

        using var textWriter = new EncodingStringWriter(global::System.Text.Encoding.UTF8);
        using (var writer = XmlWriter.Create(textWriter, new XmlWriterSettings { OmitXmlDeclaration = true }))
            new XmlSerializer(value.GetType()).SerializeClean(writer, value);
        return textWriter.ToString();
    }
}
