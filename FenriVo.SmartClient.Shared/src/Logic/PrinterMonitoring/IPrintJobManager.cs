using System;
using System.Collections.Generic;
using System.IO;

namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;

/// <summary>
/// Disposable; disposing ends tracking of the managed jobs.
/// </summary>
public interface IPrintJobManager : IDisposable
{
    /// <summary>
    /// Adds the imported job to the list and triggers analysis.
    /// Afterwards, it waits until the job's status is "Held for authentication".
    /// </summary>
    /// <param name="printJob">The printed job</param>
    /// <param name="spoolFilePath">Optional parameter for the analysis of the job</param>
    /// <returns></returns>
    public PrintJobOperation Add(IPrintJob printJob, FileInfo spoolFilePath);

    /// <summary>
    /// Tries to return the information about the print job, considering its Global ID.
    /// </summary>
    /// <param name="globalId"></param>
    /// <returns>The IPrintJobInfo or null. </returns>
    public IPrintJobInfo TryGetInfo(GlobalPrintJobId globalId);

    /// <summary>
    /// Enumerates all print job infos.
    /// </summary>
    /// <returns></returns>
    public IReadOnlyCollection<IPrintJobInfo> EnumerateInfos();

    /// <summary>
    /// Authenticates a print job considering the globalId and the output IP address.
    /// </summary>
    /// <param name="globalId">The globalID of the print job.</param>
    /// <param name="outputIpAddress">The IP Address of the device where the print job should be authenticated.</param>
    /// <returns></returns>
    public void Print(GlobalPrintJobId globalId, string outputIpAddress);

    /// <summary>
    /// Deletes a print job from the list of print jobs.
    /// </summary>
    /// <param name="globalId">The global Id of print job which is going to be deleted.</param>
    public void Delete(GlobalPrintJobId globalId);
}
