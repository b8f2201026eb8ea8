using System.Xml.Serialization;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

[XmlRoot("error")]
public sealed class Error
{
	[XmlAttribute("message")]
	public string? Message { get; set; }

	/// <summary>
	/// The HTTP status of a problem+json answer.
	/// </summary>
	[XmlIgnore]
	public int? Status { get; set; }

	/// <summary>
	/// The problem type of a problem+json answer, e.g. InvalidLicense.
	/// </summary>
	[XmlIgnore]
	public string? Type { get; set; }
}
