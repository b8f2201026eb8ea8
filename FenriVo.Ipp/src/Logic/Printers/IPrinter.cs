/*
 * Exposes a printer's read-only description: its identity, firmware, location links, capabilities
 * and defaults. Most capabilities come in pairs, a supported collection beside a single default.
 * The enum types used for those defaults are the same ones job creation takes, so a job request
 * and the printer describe options in the same terms.
 */
using System;
using System.Collections.Generic;
using FenriVo.Ipp.Codec.Attributes.Types;

namespace FenriVo.Ipp.Logic.Printers
{
    public interface IPrinter
    {
        string PrinterName { get; }
        string FirmwareName { get; }
        PrinterUri PrinterUri { get; }
        DateTime UpSince { get; }
        IReadOnlyCollection<string> SupportedFormats { get; }
        IReadOnlyCollection<string> SupportedMedia { get; }
        Version FirmwareVersion { get; }
        string Model { get; }
        int PagesPerMinute { get; }
        bool IsMonochrome { get; }
        int MaxNumberOfCopies { get; }
        /// <summary>
        /// Sources are plain strings here, while DefaultMediaSource is a MediaSource value, so
        /// matching one against the other needs a conversion.
        /// </summary>
        IReadOnlyCollection<string> MediaSources { get; }
        IReadOnlyCollection<Finishing> SupportedFinishings { get; }
        IReadOnlyCollection<Finishing> DefaultFinishings { get; }
        IReadOnlyCollection<string> SupportedMultipleDocumentHandlingModes { get; }
        IReadOnlyDictionary<string, string> InputTrays { get; }
        Uri Geolocation { get; }
        string Location { get; }
        Uri MoreInfoUri { get; }
        IReadOnlyDictionary<string, string> OutputTrays { get; }
        Resolution Resolution { get; }
        /// <summary>
        /// The identifier is held as a Uri rather than a Guid.
        /// </summary>
        Uri Uuid { get; }
        IReadOnlyCollection<DuplexMode> SupportedDuplexModes { get; }
        DuplexMode DefaultDuplexMode { get; }
        OrientationRequested DefaultOrientation { get; }
        MediaSource DefaultMediaSource { get; }
        PrintQuality DefaultPrintQuality { get; }
        ColorMode DefaultColorMode { get; }
        PrintScaling DefaultScaling { get; }
        bool MultipleDocumentsSupported { get; }
    }
}
