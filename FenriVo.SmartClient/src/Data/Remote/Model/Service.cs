/*
 * Groups endpoints under one service type, which is its key; endpoints are looked up by URL
 * through KeyedList.
 */
using System.Xml.Serialization;

using JetBrains.Annotations;

namespace FenriVo.SmartClient.Data.Remote.Model
{
	[PublicAPI]
	public sealed class Service: IKeyed<string>
	{
		[XmlElement("endpoint")]
		public KeyedList<string, EndPoint> EndPoints { get; set; } = new KeyedList<string, EndPoint>();
		
		[XmlIgnore]
		public string Key => this.Type;
		
		[XmlAttribute("type")]
		public string Type { get; set; }
	}
}
