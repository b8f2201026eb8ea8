/*
 * Describes the XML body of the peers request: a momservices root element with a version
 * attribute, one peer element, and service elements taken from Services.
 */
using System.Xml.Serialization;
using FenriVo.SmartClient.Data.Remote.Model;

namespace FenriVo.SmartClient.Data.Remote.Implementation
{
    [XmlRoot("momservices")]
    public sealed class PeersRequest
    {
        [XmlAttribute("version")]
        public string Version { get; set; } = "1.0";

        [XmlElement("peer")]
        public Peer Peer { get; set; } = new Peer();

        [XmlElement("service")]
        public KeyedList<string, Service> Services { get; set; } = new KeyedList<string, Service>();
    }
}
