/*
 * Submits an IPP job to one given IIppPrinter; the nullable DeviceSelectionState result reports
 * either a selection state or none.
 */
using System.Threading.Tasks;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Data.Configuration.Abstraction;
using FenriVo.SmartClient.Logic.Immutable;

namespace FenriVo.SmartClient.Logic.Implementation.SubmissionHandlers.PrinterSpecific
{
    public interface IPrinterSpecificSubmissionHandler
    {
        Task<DeviceSelectionState?> SubmitAsync(IJob job, IIppPrinter printer);
    }
}
