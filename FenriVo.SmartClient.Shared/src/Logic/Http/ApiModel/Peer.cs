/*
 * XML description of this client as a peer. Id, type and entry URL are attributes, and every other
 * value lives in a name/value parameter list that the XmlIgnore properties read and write under
 * fixed names. Installer id, package version, product version and system id read back as null when
 * their parameter is absent. The user, address, domain and host getters need their parameter to be
 * present. Location is spread over two parameters: a flag that forces a lookup and an explicit
 * location id.
 */
using System;
using System.Net;
using System.Xml.Serialization;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Peer.Internal;
using static FenriVo.Utility.System.ObjectExtensions;
using static FenriVo.Utility.System.StrongGuid<
	FenriVo.SmartClient.Shared.Logic.Configuration.SystemUniqueId>;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public sealed class Peer
{
	[XmlAttribute("id")]
	public Guid Id { get; set; }

	/// <summary>
	/// These defaults apply to a peer built in code. XML deserialization overwrites them when the
	/// attributes are present.
	/// </summary>
	[XmlAttribute("type")]
	public string Type { get; set; } = "SmartClient";

	[XmlAttribute("entryurl")]
	public string? EntryUrl { get; set; } = "rest/1.0";

	[XmlIgnore]
	public SmartClientInstallerId? InstallerId
	{
		// The ?. operator yields null when the parameter is absent. Otherwise the stored text is
		// parsed with StrongGuid's Parse and written back as its digit string.
		get => this.Parameters[InstallerIdParameterName]?.Value.IfNotNull<string, SmartClientInstallerId>(
			FenriVo.Utility.System.StrongGuid<SmartClientInstallerId>.Parse);
		set
			=> value.IfNotNull(theValue => this.Parameters.Set(new()
			{
				Name = InstallerIdParameterName,
				Value = theValue.ToDigitString()
			}));
	}

	[XmlIgnore]
	public SmartClientPackageVersion PackageVersion
	{
		// Reading the version wraps the stored text, and writing it stores the version's Value
		// text under "packageversion".
		get => this.Parameters[PackageVersionParameterName]?.Value.IfNotNull(parameterValue => new SmartClientPackageVersion(parameterValue));
		set
			=> value.IfNotNull(theValue => this.Parameters.Set(new()
			{
				Name = PackageVersionParameterName,
				Value = theValue.Value
			}));
	}

	[XmlIgnore]
	public ProductVersion ProductVersion
	{
		get => this.Parameters[ProductVersionParameterName]?.Value.IfNotNull(parameterValue => new ProductVersion(parameterValue));
		set
			=> value.IfNotNull(theValue => this.Parameters.Set(new()
			{
				Name = ProductVersionParameterName,
				Value = theValue.Value
			}));
	}

	[XmlIgnore]
	public SystemUniqueId SystemId
	{
		// TryParse comes from the static import of StrongGuid<SystemUniqueId>. It receives null
		// when the systemid parameter is absent.
		get => TryParse(this.Parameters[SystemIdParameterName]?.Value);
		set
			=> value.IfNotNull(theValue => this.Parameters.Set(new()
			{
				Name = SystemIdParameterName,
				Value = theValue.ToDigitString()
			}));
	}

	[XmlIgnore]
	public string UserName
	{
		get => this.Parameters[UserNameParameterName].Value;
		set
			=> this.Parameters.Set(new()
			{
				Name = UserNameParameterName,
				Value = value
			});
	}

	[XmlIgnore]
	public IPAddress LocalIPAddress
	{
		// IPAddress.Parse throws on text that is not an address. The setter stores the address's
		// ToString form, such as 192.168.1.20.
		get => IPAddress.Parse(this.Parameters[LocalIPAddressParameterName].Value);
		set
			=> this.Parameters.Set(new()
			{
				Name = LocalIPAddressParameterName,
				Value = value.ToString()
			});
	}

	/// <summary>
	/// Backing store for every XmlIgnore property. Each property looks up its entry by one of the
	/// constant names below.
	/// </summary>
	[XmlElement("parameter")]
	public KeyedList<string, Parameter> Parameters { get; set; } = new();

	[XmlIgnore]
	public string DomainName
	{
		get => this.Parameters[DomainNameParameterName].Value;
		set
			=> this.Parameters.Set(new()
			{
				Name = DomainNameParameterName,
				Value = value
			});
	}

	[XmlIgnore]
	public string HostName
	{
		get => this.Parameters[HostNameParameterName].Value;
		set
			=> this.Parameters.Set(new()
			{
				Name = HostNameParameterName,
				Value = value
			});
	}

	[XmlIgnore]
	public PeerLocation Location
	{
		get {
			// The forced-lookup flag wins. If it is present, a reset location is returned even
			// when an override id is stored as well. Only whether the flag exists matters, not its
			// text.
			if (this.Parameters[LocationLookupEnforcedParameterName] != null)
			{
				return PeerLocation.ResetLocation();
			}

			var locationOverrideParameter = this.Parameters[LocationOverrideParameterName];

			// Without the flag, a missing override gives a location with no id. A present override
			// passes its text on as the location id.
			if (locationOverrideParameter == null)
			{
				return PeerLocation.WithoutLocationId();
			}

			return PeerLocation.WithLocationId(locationOverrideParameter.Value);
		}

		set
		{
			if (value.ForceLocationLookup)
			{
				this.Parameters.Set(new Parameter {
					Name = LocationLookupEnforcedParameterName,
					Value = "true"
				});
			}
			else
			{
				// Unset matches on name alone, so the Value given here plays no part in the
				// removal.
				this.Parameters.Unset(new Parameter {
					Name = LocationLookupEnforcedParameterName,
					Value = "true"
				});
			}

			// The override is written or removed independently of the flag. A location that forces
			// a lookup and also has an id stores both parameters, and the getter then returns the
			// reset location.
			if (value.HasLocationId)
			{
				this.Parameters.Set(new Parameter {
					Name = LocationOverrideParameterName,
					Value = value.LocationId
				});

				return;
			}

			this.Parameters.Unset(new Parameter {
				Name = LocationOverrideParameterName,
				Value = value.LocationId
			});
		}
	}


	/// <summary>
	/// These are the names used in the XML name attribute. Changing one stops the getters from
	/// finding values that were stored under the old name.
	/// </summary>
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
}
