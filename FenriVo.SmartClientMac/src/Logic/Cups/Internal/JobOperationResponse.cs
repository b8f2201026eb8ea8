/*
 * Serialization wrapper that gives the response its top-level JobOperation key. The parameterless
 * constructor lets the serializer create it when reading.
 */
namespace FenriVo.SmartClientMac.Logic.Cups.Internal;

internal sealed class JobOperationResponse
{
	public JobOperationResponse()
	{ }

	public JobOperationResponse(CupsJobOperation jobOperation)
	{
		JobOperation = jobOperation;
	}

	public CupsJobOperation JobOperation { get; set; }
}
