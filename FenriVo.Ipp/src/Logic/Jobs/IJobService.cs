using System.Collections.Generic;
using FenriVo.Ipp.Codec.Attributes.Types;
using FenriVo.Ipp.Codec.Attributes.Values;
using FenriVo.Ipp.Logic.Printers;

namespace FenriVo.Ipp.Logic.Jobs
{
    /// <summary>
    /// Job operations above the repository. Creation takes the target printer in addition to the
    /// request values, so the request's defaults and limits can come from that printer.
    /// </summary>
    public interface IJobService
    {
        /// <summary>
        ///     Create a new job.
        /// </summary>
        /// <returns><see cref="IJob"/></returns>
        IJob Create(CharsetValue charset, NaturalLanguageValue naturalLanguage, PrinterUri printerUri, NameWithLanguageValue requestingUserName, NameWithLanguageValue jobName, bool ippAttributeFidelity, IReadOnlyCollection<Finishing> finishingOptions, int numberOfCopies, OrientationRequested orientation, MediaSource mediaSource, DuplexMode duplexMode, PrintQuality printQuality, ColorMode colorMode, PrintScaling scaling, IPrinter printer);

        /// <summary>
        ///     Read all jobs
        /// </summary>
        /// <returns><see cref="List{IJob}"/></returns>
        List<IJob> ReadAll();
        
        /// <summary>
        ///     Read all jobs by printer uri
        /// </summary>
        /// <returns><see cref="List{IJob}"/></returns>
        List<IJob> ReadByPrinterUri(PrinterUri printerUri);

        /// <summary>
        ///     Read job by id
        /// </summary>
        /// <returns><see cref="IJob"/></returns>
        IJob ReadById(JobId id);

        /// <summary>
        ///     Read job by job uri
        /// </summary>
        /// <returns><see cref="IJob"/></returns>
        IJob ReadByJobUri(JobUri jobUri);
    }
}
