/*
 * One named XML parameter: the name attribute is its key and the element text its value.
 */
using System.Xml.Serialization;

namespace FenriVo.SmartClient.Data.Remote.Model
{
	public sealed class Parameter: IKeyed<string>
	{
		[XmlIgnore]
		public string Key => this.Name;
		
		[XmlAttribute("name")]
		public string Name { get; set; }
		
		[XmlText]
		public string Value { get; set; }
	}
}
