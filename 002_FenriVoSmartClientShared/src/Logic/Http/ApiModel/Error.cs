using System.Xml.Serialization;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

[XmlRoot("error")]
public sealed class Error
{
	[XmlAttribute("message")]
	public string? Message { get; set; }
}
