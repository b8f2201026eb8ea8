/*
 * XML-serialized endpoint made of a url attribute plus a list of name/value parameter elements.
 * The XmlIgnore properties are typed views that read and write entries of that list under fixed
 * names. Writing one replaces any existing entry with the same name through KeyedList.Set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Serialization;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public sealed class EndPoint: IKeyed<string>
{
	[XmlAttribute("url")]
	public string? Url { get; set; }

	/// <summary>
	/// The url doubles as the key when endpoints are kept in a KeyedList.
	/// </summary>
	[XmlIgnore]
	public string Key => Url!;

	[XmlIgnore]
	public string UserName
	{
		get => Parameters[UserNameParameterName].Value;
		set
			=> Parameters.Set(new(){
				Name = UserNameParameterName,
				Value = value
			});
	}

	[XmlIgnore]
	public Guid? UserId
	{
		// Guid.Parse throws when the text is not a Guid. The setter removes the entry for null and
		// otherwise stores the hyphenated "D" form.
		get => Guid.Parse(Parameters[UserIdParameterName].Value);
		set
		{
			if (value is null)
			{
				Parameters.Unset(new(){
					Name = UserIdParameterName
				});

				return;
			}

			Parameters.Set(new(){
				Name = UserIdParameterName,
				Value = value?.ToString("D")
			});
		}
	}

	[XmlIgnore]
	public IEnumerable<IPAddress> LocalIPAddresses
	{
		get => Parameters[LocalIPAddressesParameterName].Value.Split(',').Select(ip => IPAddress.Parse(ip));
		set
			=> Parameters.Set(new(){
				Name = LocalIPAddressesParameterName,
				Value = string.Join(",", value)
			});
	}

	/// <summary>
	/// Backing store for every XmlIgnore property above, each serialized as a "parameter" element.
	/// </summary>
	[XmlElement("parameter")]
	public KeyedList<string, Parameter> Parameters { get; set; } = new();


	private const string UserNameParameterName = "user";
	private const string UserIdParameterName = "uniflowonlineuserid";
	private const string LocalIPAddressesParameterName = "peeripaddresses";
}
