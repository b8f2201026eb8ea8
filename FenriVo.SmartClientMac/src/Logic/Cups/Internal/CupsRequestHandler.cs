/*
 * Answers a CUPS request but acts only on job information requests. It looks up the named printer
 * and job, hands the spool file in a shared folder to the print job manager, and serializes the
 * returned operation as the response. Every other case returns null.
 */
using System;
using System.IO;

using FenriVo.SmartClient.InterProcessCommunication.Shared.Models;
using FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;

namespace FenriVo.SmartClientMac.Logic.Cups.Internal;

internal sealed class CupsRequestHandler : ICupsRequestHandler
{
	private readonly IPrintJobManager printJobManager;
	private readonly IPrintSystem printSystem;

	public CupsRequestHandler(IPrintJobManager printJobManager, IPrintSystem printSystem)
	{
		this.printJobManager = printJobManager;
		this.printSystem = printSystem;
	}

	public ResponseString? HandleRequest(RequestString strRequest)
	{
		var parser = new CupsJsonParser();

		if (parser.GetRequestType(strRequest) == CupsRequestType.JobInformation)
		{
			var jobInformation = parser.HandleJobInformationRequest(strRequest);

			if (jobInformation is not null)
			{
				var jobFolder = Path.GetFullPath("/Users/Shared/.smartclient");
				var jobPath = Path.GetFullPath(Path.Combine(jobFolder, jobInformation.Filename));

				// The resolved path must lie below the job folder. A filename such as "../x" or an
				// absolute path resolves outside it and returns null. Appending the separator
				// stops a sibling folder whose name starts with the same text from passing the
				// prefix test.
				if (!jobPath.StartsWith(Path.TrimEndingDirectorySeparator(jobFolder) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
				{
					return null;
				}

				// Both objects are disposed when the block exits, which is after the response has
				// been built.
				using var printer = printSystem.GetPrinter(jobInformation.PrinterName);
				using var job = printer.GetJob(jobInformation.JobID);

				FileInfo jobFile = new(jobPath);

				var jobOperation = printJobManager.Add(job, jobFile);

				return parser.SerializeResponse(new CupsJobOperation(jobOperation));
			}
		}

		return null;
	}
}
