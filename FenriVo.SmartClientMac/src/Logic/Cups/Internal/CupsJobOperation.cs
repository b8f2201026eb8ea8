/*
 * Serves as the JSON body naming a print job operation. The enum constructor stores the member's
 * name, so the operation travels as text rather than as a number.
 */
using FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;

namespace FenriVo.SmartClientMac.Logic.Cups.Internal;

internal sealed class CupsJobOperation
{
	public CupsJobOperation()
	{ }

	public CupsJobOperation(PrintJobOperation operation)
	{
		Operation = operation.ToString();
	}

	public CupsJobOperation(string operation)
	{
		Operation = operation;
	}

	public string Operation { get; set; }
}
