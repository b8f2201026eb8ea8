/*
 * XML shapes for a peer exchange: PeersRequest serializes to a momservices root with a version
 * attribute, one peer element and service elements, while PeersResponse reads the attributes of a
 * peer root element into typed properties.
 */
using System;
using System.Xml.Serialization;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel
{
    [XmlRoot("momservices")]
    public sealed class PeersRequest
    {
        [XmlAttribute("version")]
        public string Version { get; set; } = "1.0";

        [XmlElement("peer")]
        public Peer Peer { get; set; } = new();

        /// <summary>
        /// Entries are keyed by Service.Key, which returns the service's type attribute.
        /// </summary>
        [XmlElement("service")]
        public KeyedList<string, Service> Services { get; set; } = new();

    }

    [XmlRoot("peer")]
    public sealed class PeersResponse
    {
        #region Properties

        [XmlAttribute("id")]
        public Guid Id { get; set; }

        [XmlAttribute("groupname")]
        public string? LocationName { get; set; }

        [XmlAttribute("tenantserial")]
        public string TenantSerial { get; set; }

        [XmlAttribute("mgmtservers")]
        public string? ManagementServers { get; set; }

        /// <summary>
        /// This value and ShowLocationPopup stay as raw attribute text; nothing here converts them
        /// to bool.
        /// </summary>
        [XmlAttribute("mgmtserver_forcereregister")]
        public string? ForceReRegister { get; set; }

        [XmlAttribute("mgmtserver_enablelocationpopup")]
        public string? ShowLocationPopup { get; set; }

        #endregion
    }
}
