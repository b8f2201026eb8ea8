/*
 * Holds finishing choices as one raw string in the options attribute.
 */
using System.Xml.Serialization;

namespace FenriVo.SmartClient.Data.Remote.Model
{
	public sealed class FinishingOptions
	{		
		[XmlAttribute("options")]
		public string Options { get; set; }
	}
}
