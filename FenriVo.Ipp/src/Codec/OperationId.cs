/*
 * A strongly typed IPP operation code: a short wrapped in StrongEquatableType, with named
 * instances for known operations and a table giving their symbolic names. Equality compares only
 * the numeric value, so any OperationId built from a known number matches its named instance and
 * finds its name.
 */
using System.Collections.Generic;

namespace FenriVo.Ipp.Codec;

public sealed class OperationId : StrongEquatableType<short>
{
	public static readonly OperationId PrintJob = new OperationId(2);

	public static readonly OperationId PrintUri = new OperationId(3);

	public static readonly OperationId ValidateJob = new OperationId(4);

	public static readonly OperationId CreateJob = new OperationId(5);

	public static readonly OperationId SendDocument = new OperationId(6);

	public static readonly OperationId SendUri = new OperationId(7);

	public static readonly OperationId CancelJob = new OperationId(8);

	public static readonly OperationId GetJobAttributes = new OperationId(9);

	public static readonly OperationId GetJobs = new OperationId(10);

	public static readonly OperationId GetPrinterAttributes = new OperationId(11);

	public static readonly OperationId HoldJob = new OperationId(12);

	public static readonly OperationId ReleaseJob = new OperationId(13);

	public static readonly OperationId RestartJob = new OperationId(14);

	public static readonly OperationId PausePrinter = new OperationId(16);

	public static readonly OperationId ResumePrinter = new OperationId(17);

	public static readonly OperationId PurgeJobs = new OperationId(18);

	public static readonly OperationId IdentifyPrinter = new OperationId(60);

	public static readonly OperationId AcknowledgeDocument = new OperationId(63);

	public static readonly OperationId AcknowledgeJob = new OperationId(65);

	public static readonly OperationId FetchDocument = new OperationId(66);

	public static readonly OperationId FetchJob = new OperationId(67);

	public static readonly OperationId DeregisterOutputDevice = new OperationId(70);

	public static readonly OperationId UpdateDocumentStatus = new OperationId(71);

	public static readonly OperationId UpdateJobStatus = new OperationId(72);

	public static readonly OperationId UpdateOutputDeviceAttributes = new OperationId(73);

	/// <summary>
	/// In hex this is 0x4002, which is what ToString would print without its table entry.
	/// </summary>
	public static readonly OperationId CupsGetPrinters = new OperationId(16386);

	/// <summary>
	/// Static fields initialize in textual order, so this table must stay below the instances it
	/// uses as keys. Moved above them, the keys would still be null, and Dictionary would throw
	/// during type initialization.
	/// </summary>
	private static readonly IReadOnlyDictionary<OperationId, string> SymbolicValues = new Dictionary<OperationId, string>
	{
		{ PrintJob, "print-job" },
		{ PrintUri, "print-uri" },
		{ ValidateJob, "validate-job" },
		{ CreateJob, "create-job" },
		{ SendDocument, "send-document" },
		{ SendUri, "send-uri" },
		{ CancelJob, "cancel-job" },
		{ GetJobAttributes, "get-job-attributes" },
		{ GetJobs, "get-jobs" },
		{ GetPrinterAttributes, "get-printer-attributes" },
		{ HoldJob, "hold-job" },
		{ ReleaseJob, "release-job" },
		{ RestartJob, "restart-job" },
		{ PausePrinter, "pause-printer" },
		{ ResumePrinter, "resume-printer" },
		{ PurgeJobs, "purge-jobs" },
		{ IdentifyPrinter, "identify-printer" },
		{ AcknowledgeDocument, "acknowledge-document" },
		{ AcknowledgeJob, "acknowledge-job" },
		{ FetchDocument, "fetch-document" },
		{ FetchJob, "fetch-job" },
		{ DeregisterOutputDevice, "deregister-output-device" },
		{ UpdateDocumentStatus, "update-document-status" },
		{ UpdateJobStatus, "update-job-status" },
		{ UpdateOutputDeviceAttributes, "update-output-device-attributes" },
		{ CupsGetPrinters, "cups-get-printers" }
	};

	public OperationId(short value)
		: base(value)
	{
	}

	public override string ToString()
	{
		// The lookup uses value equality, so new OperationId(11) prints get-printer-attributes. A
		// number absent from the table prints as four hex digits: 100 gives 0x0064 and -1 gives
		// 0xFFFF.
		if (SymbolicValues.TryGetValue(this, out var value))
		{
			return value;
		}
		return $"0x{base.Value:X4}";
	}
}
