/*
 * Describes this client as a peer for XML serialization: fixed type, id and entryurl attributes
 * plus a list of parameter elements. Each typed property maps to one named parameter, reading it
 * back through the KeyedList indexer and writing through Set, which replaces any entry of the same
 * name. Location spans two parameters that are set or removed together.
 */
using System.Net;

using JetBrains.Annotations;
using FenriVo.SmartClient.Data.Configuration;
using FenriVo.SmartClient.Logic.Implementation;
using FenriVo.Utility.Contracts;

using System;
using System.Xml.Serialization;
using FenriVo.SmartClient.Infrastructure.System;

namespace FenriVo.SmartClient.Data.Remote.Model
{
	[PublicAPI]
	public sealed class Peer
	{
		private const string InstallerIdParameterName = "installerid";
		private const string PackageVersionParameterName = "packageversion";
		private const string ProductVersionParameterName = "productversion";
		private const string SystemIdParameterName = "systemid";
		private const string UserNameParameterName = "user";
		private const string LocalIPAddressParameterName = "ip";
		private const string DomainNameParameterName = "dnsname";
		private const string HostNameParameterName = "host";
		private const string LocationOverrideParameterName = "manualgroupoverwrite";
		private const string LocationLookupEnforcedParameterName = "location-lookup-enforced";
		
		/// <summary>
		/// With these defaults, a new Peer serializes type SmartClient and entryurl rest/1.0
		/// without further setup.
		/// </summary>
		[XmlAttribute("type")]
		public string Type { get; set; } = "SmartClient";
		
		[XmlAttribute("id")]
		public Guid Id { get; set; }
		
		[XmlAttribute("entryurl")]
		public string EntryUrl { get; set; } = "rest/1.0";
		
		[XmlElement("parameter")]
		public KeyedList<string, Parameter> Parameters { get; set; } = new KeyedList<string, Parameter>();
		
		[XmlIgnore]
		public SmartClientInstallerId InstallerId
		{
			// The null-conditional lookup makes a missing installerid read as null instead of
			// failing; PackageVersion, ProductVersion and SystemId follow the same pattern.
			get => this.Parameters[InstallerIdParameterName]?.Value.IfNotNull(SmartClientInstallerId.Parse);
			set => value.IfNotNull(
				theValue => this.Parameters.Set(
					new Parameter
					{
						Name = InstallerIdParameterName,
						Value = theValue.ToDigitString()
					}));
		}
		
		[XmlIgnore]
		public SmartClientPackageVersion PackageVersion
		{
			get => this.Parameters[PackageVersionParameterName]?.Value
							.IfNotNull(value => new SmartClientPackageVersion(value));
			set => value.IfNotNull(theValue => this.Parameters.Set(
				new Parameter
				{
					Name = PackageVersionParameterName,
					Value = theValue.Value
				}));
		}
		
		[XmlIgnore]
		public ProductVersion ProductVersion
		{
			get => this.Parameters[ProductVersionParameterName]?.Value
							.IfNotNull(value => new ProductVersion(value));
			set => value.IfNotNull(theValue => this.Parameters.Set(
				new Parameter
				{
					Name = ProductVersionParameterName,
					Value = theValue.Value
				}));
		}
		
		[XmlIgnore]
		public SystemUniqueId SystemId
		{
			// Passes the raw text, or null when systemid is absent, to TryParse.
			get => StrongGuid<SystemUniqueId>
						.TryParse(this.Parameters[SystemIdParameterName]?.Value);
			set => value.IfNotNull(theValue => this.Parameters.Set(
				new Parameter
				{
					Name = SystemIdParameterName,
					Value = theValue.ToDigitString()
				}));
		}
		
		[XmlIgnore]
		public string UserName
		{
			// Unlike the versioned properties, these getters dereference the lookup directly, so
			// the parameter must be present before reading.
			get => this.Parameters[UserNameParameterName].Value;
			set => this.Parameters.Set(new Parameter
			{
				Name = UserNameParameterName,
				Value = value
			});
		}
		
		[XmlIgnore]
		public IPAddress LocalIPAddress
		{
			// The ip parameter holds a single address in text form, parsed back with
			// IPAddress.Parse.
			get => IPAddress.Parse(this.Parameters[LocalIPAddressParameterName].Value);
			set => this.Parameters.Set(new Parameter
			{
				Name = LocalIPAddressParameterName,
				Value = value.ToString()
			});
		}
		
		[XmlIgnore]
		public string DomainName
		{
			get => this.Parameters[DomainNameParameterName].Value;
			set => this.Parameters.Set(new Parameter
			{
				Name = DomainNameParameterName,
				Value = value
			});
		}
		
		[XmlIgnore]
		public string HostName
		{
			get => this.Parameters[HostNameParameterName].Value;
			set => this.Parameters.Set(new Parameter
			{
				Name = HostNameParameterName,
				Value = value
			});
		}
		
		[XmlIgnore]
		public PeerLocation Location
		{
			// Order matters: the enforced-lookup flag wins over a stored override, and only its
			// presence is checked, not its stored text.
			get
			{
				if(this.Parameters[LocationLookupEnforcedParameterName] != null)
				{
					return PeerLocation.ResetLocation();
				}

				if(this.Parameters[LocationOverrideParameterName] != null)
				{
					return PeerLocation.WithLocationId(this.Parameters[LocationOverrideParameterName].Value);
				}

				return PeerLocation.WithoutLocationId();
			}
			set
			{
				// Each of the two parameters is set or removed independently, so one setter call
				// fully replaces the previous location state.
				if(value.ForceLocationLookup)
				{
					this.Parameters.Set(
						new Parameter
						{
							Name = LocationLookupEnforcedParameterName,
							Value = "true"
						});
				}
				else
				{
					this.Parameters.Unset(
						new Parameter
						{
							Name = LocationLookupEnforcedParameterName,
							Value = "true"
						});
				}

				// If a value both forces lookup and carries an id, both parameters are stored, yet
				// reading returns ResetLocation because the flag is checked first.
				if(value.HasLocationId)
				{
					this.Parameters.Set(
						new Parameter
						{
							Name = LocationOverrideParameterName,
							Value = value.LocationId
						});
				}
				else
				{
					// Unset matches by name only, so the Value given here has no effect.
					this.Parameters.Unset(
						new Parameter
						{
							Name = LocationOverrideParameterName,
							Value = value.LocationId
						});
				}
			}
		}
	}
}
