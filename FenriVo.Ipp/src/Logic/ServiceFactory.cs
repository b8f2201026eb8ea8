/*
 * Creates service instances without caching, so every call returns a new object. Only the job
 * service is given state, namely the caller's submission service.
 */
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.Ipp.Logic.Jobs.Internal;
using FenriVo.Ipp.Logic.Media;
using FenriVo.Ipp.Logic.Media.Internal;
using FenriVo.Ipp.Logic.Printers;
using FenriVo.Ipp.Logic.Printers.Internal;

namespace FenriVo.Ipp.Logic
{
    public static class ServiceFactory
    {
        public static IJobService GetJobService(ISubmissionService submissionService)
        {
            return new JobService(submissionService);
        }

        public static IPrinterService GetPrinterService()
        {
            return new PrinterService();
        }

        public static IMediaService GetMediaService()
        {
            return new MediaService();
        }
    }
}
