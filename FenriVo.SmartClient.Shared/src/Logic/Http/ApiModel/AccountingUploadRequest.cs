using System;
using System.Collections.Generic;
using FenriVo.SmartClient.Shared.Infrastructure.Json.Converters;
using FenriVo.SmartClient.Shared.Logic.Http.Internal;
using Newtonsoft.Json;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public sealed class AccountingUploadRequest
{
	/// <summary>
	/// Serialized as a file time number rather than an ISO date string.
	/// </summary>
	[JsonProperty("PrintedTime")]
	[JsonConverter(typeof(DateTimeToFileTimeJsonConverter))]
	public DateTime PrintedTime { get; set; }

	[JsonProperty("JobInfo")]
	public AccountingPrintJobInfo JobInfo { get; set; } = new();

	[JsonProperty("CDocumentServiceDetails")]
	[JsonConverter(typeof(DocumentServiceDetailListJsonConverter))]  // Workaround: SmartClient and Android both use system json parsers (which obviously don't comply to the spec).
	public List<DocumentServiceDetail> ServiceDetails { get; set; } = new();
}
