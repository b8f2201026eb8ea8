/*
 * Carries one print job's accounting data as JSON, mapping each property to a fixed JSON name.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace FenriVo.SmartClient.Data.Remote.Model
{
	[PublicAPI]
	public sealed class AccountingPrintJobInfo
	{
		[JsonProperty("PrinterName")]
		public string PrinterName { get; set; }

		[JsonProperty("JobName")]
		public string PrintJobName { get; set; }

		[JsonProperty("$SpoolerID")]
		public uint PrintJobId { get; set; }

		[JsonProperty("UserID")]
		public System.Guid UserId { get; set; }

		[JsonProperty("UserName")]
		public string UserName { get; set; }

		[JsonProperty("HostName")]
		public string HostName { get; set; }

		[JsonProperty("PrinterID",
			      NullValueHandling = NullValueHandling.Ignore)]
		public string PrinterId
		{
			get
			{
				// An empty Guid reads as null, so NullValueHandling.Ignore omits PrinterID;
				// otherwise the braced "B" form is written.
				if (this.backingPrinterId.Equals(System.Guid.Empty))
				{
					return null;
				}

				return this.backingPrinterId.ToString("B");
			}
			set
			{
				// The value must parse as a Guid, and Guid.Parse does not accept null.
				this.backingPrinterId = System.Guid.Parse(value);
			}
		}

		private System.Guid backingPrinterId = System.Guid.Empty;
	}
}
