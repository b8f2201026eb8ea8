/*
 * Deserialization wrapper whose single JobInformation property matches the top-level key that
 * GetRequestType reads.
 */
using FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;

namespace FenriVo.SmartClientMac.Logic.Cups.Internal;

internal sealed class JobInformationRequest
{
	public JobInformationRequest()
	{ }

	public CupsJobInformation JobInformation { get; set; }
}
