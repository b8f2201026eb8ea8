/*
 * One named XML parameter element. The name comes from the attribute and the value from the
 * element text, and the name serves as the KeyedList key.
 */
using System.Xml.Serialization;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public sealed class Parameter: IKeyed<string>
{
	[XmlIgnore]
	public string Key => Name!;

	[XmlAttribute("name")]
	public string? Name { get; set; }

	[XmlText]
	public string? Value { get; set; }
}
