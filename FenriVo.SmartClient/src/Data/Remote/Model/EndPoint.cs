/*
 * Describes one endpoint in XML as a url attribute plus repeated parameter elements. Typed
 * properties read and write named entries in that list, and the URL is the key when endpoints sit
 * in a KeyedList.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;

using JetBrains.Annotations;
using FenriVo.Utility.Contracts;

using System.Xml.Serialization;
using System;

namespace FenriVo.SmartClient.Data.Remote.Model
{
	[PublicAPI]
	public sealed class EndPoint: IKeyed<string>
	{
		private const string UserNameParameterName = "user";
		private const string UserIdParameterName = "uniflowonlineuserid";
		private const string LocalIPAddressesParameterName = "peeripaddresses";
		
		[XmlElement("parameter")]
		public KeyedList<string, Parameter> Parameters { get; set; } = new KeyedList<string, Parameter>();
		
		[XmlIgnore]
		public string Key => this.Url;
		
		[XmlAttribute("url")]
		public string Url { get; set; }
		
		[XmlIgnore]
		public string UserName
		{
			// Reading assumes the user parameter exists, since the indexer returns null for a
			// missing name.
			get => this.Parameters[UserNameParameterName].Value;
			set => this.Parameters.Set(new Parameter
			{
				Name = UserNameParameterName, 
				Value = value
			});
		}
		
		[XmlIgnore]
		public System.Guid? UserId
		{
			get => System.Guid.Parse(this.Parameters[UserIdParameterName].Value);
			set
			{
				// A null id removes the parameter rather than storing an empty value.
				if(!value.HasValue)
				{
					this.Parameters.Unset(new Parameter
					{
						Name = UserIdParameterName, 
						Value = null
					});
					return;
				}

				this.Parameters.Set(new Parameter
				{
					Name = UserIdParameterName,
					Value = value.HasValue ? value.Value.ToString("D") : null
				});
			}
		}
		
		[XmlIgnore]
		public IEnumerable<IPAddress> LocalIPAddresses
		{
			// Parsing is lazy: entries are parsed only when the sequence is enumerated.
			get =>
				this.Parameters[LocalIPAddressesParameterName].Value
					.Split(',')
					.Select(ip => IPAddress.Parse(ip));
				
			// Each address's text form is joined with commas, matching the split in the getter.
			set => this.Parameters.Set(new Parameter
			{
				Name = LocalIPAddressesParameterName,
				Value = string.Join(",", value)
			});
		}
	}
}
