/*
 * Holds a single options string that is read from or written to an XML attribute.
 */
using System.Xml.Serialization;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public sealed class FinishingOptions
{
	[XmlAttribute("options")]
	public string? Options { get; set; }
}
