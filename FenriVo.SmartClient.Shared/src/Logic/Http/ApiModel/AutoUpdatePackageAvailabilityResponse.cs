/*
 * Describes one available update package. Required.Always on every property makes deserialization
 * fail when any of them is missing or null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FenriVo.SmartClient.Shared.Infrastructure.Json.Converters;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using Newtonsoft.Json;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public sealed class AutoUpdatePackageAvailabilityResponse
{
	[JsonProperty("InstallerId", Required = Required.Always)]
	public SmartClientInstallerId InstallerId
	{
		// NotNull tells nullable analysis that callers can rely on a value here, and
		// Required.Always enforces that at deserialization.
		[return: NotNull]
		get;
		private set;
	}

	[JsonProperty("PackageVersion", Required = Required.Always)]
	public SmartClientPackageVersion PackageVersion
	{
		[return: NotNull]
		get;
		private set;
	}

	[JsonProperty("Sha256", Required = Required.Always)]
	public string Sha256
	{
		[return: NotNull]
		get;
		private set;
	}

	/// <summary>
	/// The timestamp arrives as a fourteen-digit year-to-second string, and that format is handed
	/// to DateTimeJsonConverter.
	/// </summary>
	[JsonProperty("CreationTimeStamp", Required = Required.Always)]
	[JsonConverter(typeof(DateTimeJsonConverter), "yyyyMMddHHmmss")]
	public DateTime CreationTimeStamp { get; private set; }


	[JsonConstructor]
	private
	AutoUpdatePackageAvailabilityResponse()
	{}
}
