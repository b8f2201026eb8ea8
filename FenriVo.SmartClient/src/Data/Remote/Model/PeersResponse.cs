/*
 * Maps the peer XML reply: the peer id, its location name and management-server settings, the
 * latter kept as raw attribute strings.
 */
using System.Xml.Serialization;

using JetBrains.Annotations;

namespace FenriVo.SmartClient.Data.Remote.Model
{
	[PublicAPI]
	[XmlRoot("peer")]
	public sealed class PeersResponse
	{
		[XmlAttribute("id")]
		public System.Guid Id { get; set; }
		
		[XmlAttribute("groupname")]
		public string LocationName { get; set; }

		[XmlAttribute("mgmtservers")]
		public string ManagementServers { get; set; }
		
		[XmlAttribute("mgmtserver_forcereregister")]
		public string ForceReRegister { get; set; }
	
		[XmlAttribute("mgmtserver_enablelocationpopup")]
		public string ShowLocationPopup { get; set; }
	}
}
