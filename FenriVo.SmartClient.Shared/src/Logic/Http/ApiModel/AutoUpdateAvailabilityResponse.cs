/*
 * Reply to an update check. The private setters let only Newtonsoft.Json fill it in, and the
 * optional fields are nullable so that a missing value can be told apart from false.
 */
using System;
using Newtonsoft.Json;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public sealed class AutoUpdateAvailabilityResponse
{
	[JsonProperty("IsUpToDate")]
	public bool IsUpToDate { get; private set; }

	[JsonProperty("UpdatePackage", NullValueHandling = NullValueHandling.Ignore)]
	public AutoUpdatePackageAvailabilityResponse? UpdatePackage { get; private set; }

	[JsonProperty("AllowPrivilegeElevation", NullValueHandling = NullValueHandling.Ignore)]
	public bool? AllowPrivilegeElevation { get; private set; }

	[JsonProperty("UpdateSilently", NullValueHandling = NullValueHandling.Ignore)]
	public bool? UpdateSilently { get; private set; }

	/// <summary>
	/// Not nullable, so when the JSON leaves this out the value stays at TimeSpan.Zero.
	/// </summary>
	[JsonProperty("AutomaticUpdateDelay", NullValueHandling = NullValueHandling.Ignore)]
	public TimeSpan AutomaticUpdateDelay { get; private set; }


	[JsonConstructor]
	private
	AutoUpdateAvailabilityResponse()
	{}
}
