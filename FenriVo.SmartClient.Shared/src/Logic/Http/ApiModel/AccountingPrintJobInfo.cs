/*
 * Describes one print job as a JSON object. Every field maps straight to a JSON name except
 * PrinterID, which is held internally as a Guid and exposed as a string.
 */
using System;
using FenriVo.SmartClient.Shared.Infrastructure.Json.Converters;
using Newtonsoft.Json;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public sealed class AccountingPrintJobInfo
{
	[JsonProperty("PrinterName")]
	public string PrinterName { get; set; }

	[JsonProperty("JobName")]
	public string PrintJobName { get; set; }

	[JsonProperty("$SpoolerID")]
	public uint PrintJobId { get; set; }

	[JsonProperty("UserID")]
	public Guid UserId { get; set; }

	[JsonProperty("UserName")]
	public string UserName { get; set; }

	[JsonProperty("HostName")]
	public string HostName { get; set; }

	[JsonProperty("PrinterID", NullValueHandling = NullValueHandling.Ignore)]
	public string PrinterId
	{
		get
		{
			// An empty Guid gives null, and NullValueHandling.Ignore then leaves PrinterID out of
			// the JSON. Any other value is written in the "B" format, which is the braced and
			// hyphenated form.
			if (!this.backingPrinterId.Equals(Guid.Empty))
			{
				return this.backingPrinterId.ToString("B");
			}

			return null;
		}
		// Guid.Parse throws on null or on text that is not a Guid, so an incoming PrinterID must
		// be well formed.
		set => this.backingPrinterId = Guid.Parse(value);
	}

	private Guid backingPrinterId = Guid.Empty;
}
