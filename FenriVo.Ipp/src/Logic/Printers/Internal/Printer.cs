/*
 * Describes a single fixed printer: its names, URI, supported and default job options, trays and
 * location are all constant values. They are set once at construction or returned by
 * expression-bodied getters. PrinterService keeps one instance and compares lookups against its
 * PrinterUri, so changing that URI changes which requests find this printer. UpSince is copied
 * once from RequestProcessorFactory.StartupTime when the instance is built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FenriVo.Ipp.Codec.Attributes;
using FenriVo.Ipp.Codec.Attributes.Types;

namespace FenriVo.Ipp.Logic.Printers.Internal
{
    internal sealed class Printer : IPrinter
    {
        public string PrinterName => "SmartClient Printer";

        public string FirmwareName => "SmartClient Printer";

        /// <summary>
        /// Auto-property initializers run once per instance; members written with =&gt; are
        /// evaluated again on every read.
        /// </summary>
        public PrinterUri PrinterUri { get; } = new PrinterUri(new Uri("http://localhost:8631/ipp"));

        public DateTime UpSince { get; } = RequestProcessorFactory.StartupTime;

        public IReadOnlyCollection<string> SupportedFormats { get; } = new List<string>() { "application/pdf" };

        /// <summary>
        /// Lists only A4, although MediaService can also return an A5 entry.
        /// </summary>
        public IReadOnlyCollection<string> SupportedMedia { get; } = new List<string> { "iso_a4_210x297mm" };

        public Version FirmwareVersion { get; } = new Version(1, 0, 0, 0);

        public string Model => "SmartClient Printer";

        public int PagesPerMinute { get; } = 45;

        public bool IsMonochrome { get; } = false;

        /// <summary>
        /// Upper bound advertised for copies; nothing in this class checks it against a job's
        /// NumberOfCopies.
        /// </summary>
        public int MaxNumberOfCopies { get; } = 99;

        /// <summary>
        /// Source names are plain strings here, separate from the MediaSource type used for the
        /// defaults below.
        /// </summary>
        public IReadOnlyCollection<string> MediaSources { get; } =
            new List<string>
                { "auto", "tray-1", "tray-2", "tray-3", "tray-4", "tray-5", "by-pass-tray" };

        public IReadOnlyCollection<Finishing> SupportedFinishings { get; } =
            new[]
                { Finishing.None, Finishing.Staple, Finishing.StapleTopLeft, Finishing.StapleTopRight, Finishing.StapleBottomLeft, Finishing.StapleBottomRight, Finishing.StapleDualLeft, Finishing.StapleDualTop, Finishing.SaddleStitch, Finishing.Punch, Finishing.PunchDualLeft, Finishing.PunchTripleLeft, Finishing.PunchQuadLeft };

        public IReadOnlyCollection<Finishing> DefaultFinishings { get; } = new[] { Finishing.None };

        public IReadOnlyCollection<string> SupportedMultipleDocumentHandlingModes { get; } =
            new[] { "separate-documents-collated-copies", "separate-documents-uncollated-copies" };

        /// <summary>
        /// Maps each tray name to a semicolon-separated key=value description string, with each
        /// entry ending in a semicolon; the strings are passed as text and not parsed here.
        /// </summary>
        public IReadOnlyDictionary<string, string> InputTrays { get; } =
            new Dictionary<string, string>
            {
                { "Drawer0", "type=other;mediafeed=29700;mediaxfeed=21000;maxcapacity=550;level=0;status=9;name=Drawer0;" },
                { "Drawer1", "type=sheetFeedAutoRemovableTray;mediafeed=29700;mediaxfeed=21000;maxcapacity=550;level=0;status=3;name=Drawer1;" }
            };

        public Uri Geolocation { get; } = new Uri("geo:45.000000,10.000000");
        public string Location { get; } = "Here";

        public Uri MoreInfoUri { get; } = new Uri("http://somehostname.tld/somewhere/something");

        public IReadOnlyDictionary<string, string> OutputTrays { get; } =
            new Dictionary<string, string>
            {
                {
                    "Drawer1",
                    "type=sheetFeedAutoRemovableTray;mediafeed=29700;mediaxfeed=21000;maxcapacity=550;level=0;status=9;name=Drawer 1;remaining=-3;stackingorder=firstToLast;pagedelivery=faceDown;"
                }
            };

        public Resolution Resolution { get; } = new Resolution(300, 300, ResolutionUnit.DotsPerInch);

        /// <summary>
        /// Builds a new Uri on each read from a Guid written in the D format with invariant
        /// culture.
        /// </summary>
        public Uri Uuid => new Uri("urn:uuid:" + Guid.Empty.ToString("D", CultureInfo.InvariantCulture));

        public IReadOnlyCollection<DuplexMode> SupportedDuplexModes { get; } =
            new List<DuplexMode> { DuplexMode.OneSided, DuplexMode.LongEdge, DuplexMode.ShortEdge };

        /// <summary>
        /// Takes the first item in the list, so OneSided; reordering SupportedDuplexModes changes
        /// this default.
        /// </summary>
        public DuplexMode DefaultDuplexMode => this.SupportedDuplexModes.First();

        public OrientationRequested DefaultOrientation => OrientationRequested.Landscape;

        public MediaSource DefaultMediaSource => MediaSource.Auto;

        public PrintQuality DefaultPrintQuality => PrintQuality.Normal;

        public ColorMode DefaultColorMode => ColorMode.Auto;

        public PrintScaling DefaultScaling => PrintScaling.Auto;

        public bool MultipleDocumentsSupported => false;
    }
}
