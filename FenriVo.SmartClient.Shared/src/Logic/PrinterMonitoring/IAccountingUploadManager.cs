using System.Threading.Tasks;

namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;

/// <summary>
/// Queues accounting data for upload.
/// </summary>
public interface IAccountingUploadManager
{
    /// <summary>
    /// Push an IPrintJobInfo to the queue to upload it.
    /// Unless if the accounting upload is disabled for this printer.
    /// </summary>
    /// <param name="printJobInfo">Printered print job or pdf spool job</param>
    /// <returns></returns>
    public Task AddAsync(IPrintJobInfo printJobInfo);
}
