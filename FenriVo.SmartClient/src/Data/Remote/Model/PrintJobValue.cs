/*
 * One named job value; Key has no setter, so XmlSerializer leaves it out.
 */
using System.Xml.Serialization;

namespace FenriVo.SmartClient.Data.Remote.Model
{
	public sealed class PrintJobValue: IKeyed<string>
	{
		public string Key => this.Name;
		
		[XmlAttribute("name")]
		public string Name { get; set; }
		
		[XmlText]
		public string Value { get; set; }
	}
}
