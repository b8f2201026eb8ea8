/*
 * Converts CUPS interprocess JSON to and from typed objects. The request type comes from the first
 * top-level key, job information is read through a wrapper object, and responses are written
 * through another wrapper. StringEnumConverter writes enums by name.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

using FenriVo.SmartClient.InterProcessCommunication.Shared.Models;
using FenriVo.SmartClient.Shared.Infrastructure.Json.Converters;

namespace FenriVo.SmartClientMac.Logic.Cups.Internal;

internal sealed class CupsJsonParser
{
	private readonly JsonSerializerSettings jsonSerializerSettings;

	public CupsJsonParser()
	{
		jsonSerializerSettings = new JsonSerializerSettings
		{
			Converters =
			{
				new StrongTypeJsonConverter(),
				new StringEnumConverter()
			}
		};
	}

	public CupsRequestType GetRequestType(RequestString strRequest)
	{
		// The first property's Path is its key name, so {"JobInformation":{...}} gives
		// "JobInformation", matched ignoring case. A key that names no enum member returns
		// Undefined, and text that is not JSON makes JObject.Parse throw.
		if (!Enum.TryParse<CupsRequestType>(JObject.Parse(strRequest.Value).First!.Path, ignoreCase: true, out var result))
		{
			return CupsRequestType.Undefined;
		}

		return result;
	}

	public CupsJobInformation? HandleJobInformationRequest(RequestString strRequest)
	{
		// A JSON null body gives a null wrapper, and the null-conditional access then returns null
		// instead of throwing.
		return JsonConvert.DeserializeObject<JobInformationRequest>(strRequest.Value, jsonSerializerSettings)?.JobInformation;
	}

	public ResponseString SerializeResponse(CupsJobOperation jobOperation)
	{
		// With default property naming, the output has the form
		// {"JobOperation":{"Operation":"<name>"}}.
		return new ResponseString(JsonConvert.SerializeObject(new JobOperationResponse(jobOperation), jsonSerializerSettings));
	}
}
