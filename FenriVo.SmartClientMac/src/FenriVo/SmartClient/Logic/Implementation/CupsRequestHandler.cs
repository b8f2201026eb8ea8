/*
 * Answers a JobInformation request by registering the named CUPS job with the print job manager
 * and returning the resulting operation as JSON. Any other request type, a missing JobInformation
 * or a file path outside the shared folder yields null.
 */
using System;
using System.IO;
using JetBrains.Annotations;
using FenriVo.SmartClient.Logic.Abstraction;

namespace FenriVo.SmartClient.Logic.Implementation
{
    internal sealed class CupsRequestHandler : ICupsRequestHandler
    {
        [NotNull]
        private readonly IPrintJobManager printJobManager;

        [NotNull]
        private readonly IPrintSystem printSystem;

        public CupsRequestHandler(IPrintJobManager printJobManager, IPrintSystem printSystem)
        {
            this.printJobManager = printJobManager;
            this.printSystem = printSystem;
        }

        public string HandleRequest(string strRequest)
        {
            CupsJsonParser parser = new CupsJsonParser();
            CupsRequestType type = parser.GetRequestType(strRequest);

            if (type == CupsRequestType.JobInformation)
            {
                CupsJobInformation jobInformation = parser.HandleJobInformationRequest(strRequest);

                if (jobInformation != null)
                {
                    string jobFilePath = GetJobFilePath(jobInformation.Filename);
                    if (jobFilePath == null)
                    {
                        return null;
                    }

                    // Printer and job handles are disposed once the manager has returned its
                    // operation.
                    using (IPrinter printer = printSystem.GetPrinter(jobInformation.PrinterName))
                    {
                        using (IPrintJob printJob = printer.GetJob(jobInformation.JobID))
                        {
                            PrintJobOperation printJobOp = printJobManager.Add(printJob,
                                new FileInfo(jobFilePath));

                            return parser.SerializeResponse(new CupsJobOperation(printJobOp));
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Resolves filename under /Users/Shared/.smartclient and returns null if the normalised
        /// result leaves that folder. Example: "job.pdf" gives
        /// "/Users/Shared/.smartclient/job.pdf"; "../job.pdf" normalises to
        /// "/Users/Shared/job.pdf", and an absolute "/tmp/job.pdf" replaces the base in
        /// Path.Combine, so both fail the prefix check.
        /// </summary>
        private static string GetJobFilePath(string filename)
        {
            // The trailing separator stops a sibling such as "/Users/Shared/.smartclientX" from
            // passing the prefix test.
            string baseFolder = Path.GetFullPath("/Users/Shared/.smartclient")
                .TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine("/Users/Shared/.smartclient", filename));

            return fullPath.StartsWith(baseFolder, StringComparison.Ordinal) ? fullPath : null;
        }
    }
}
