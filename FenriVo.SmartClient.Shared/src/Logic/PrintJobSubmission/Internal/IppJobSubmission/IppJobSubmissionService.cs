/*
 * Sends a print job straight to an IPP printer through the device server. SubmitAsync first asks
 * the printer for its finishings-default with a Get-Printer-Attributes request and compares that
 * with the job's finishing options. It then builds and sends a Print-Job request carrying the PDF
 * document, leaving the finishings attribute out when the comparison says they match. Both
 * requests go to the address MapIppUri produces, which turns ipp and ipps into http and https,
 * while the printer-uri attribute inside each request keeps the original address. A non-successful
 * response is logged, with any unsupported attributes the printer names, and ends in an
 * IppJobSubmissionUnsupportedFinishingOptionsException.
 */
using System.ComponentModel;
using FenriVo.Ipp.Codec;
using FenriVo.Ipp.Codec.Attributes;
using FenriVo.Ipp.Codec.Attributes.Types;
using FenriVo.Ipp.Codec.Attributes.Values;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Shared.Logic.Devices;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.Utility.System;
using NLog;
using Attribute = FenriVo.Ipp.Codec.Attributes.Attribute;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.IppJobSubmission;

internal sealed class IppJobSubmissionService : IIppJobSubmissionService
{
    /// <summary>
    /// Timeout for the small attribute query; the print job itself, which carries the whole
    /// document, gets ExtendedTimeout of three minutes.
    /// </summary>
    private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10);
    private static readonly TimeSpan ExtendedTimeout = TimeSpan.FromSeconds(180);

    private readonly IDeviceServer deviceServer;
    private readonly ILogger logger;

    public IppJobSubmissionService(IDeviceServer deviceServer, ILogger logger)
    {
        deviceServer.ThrowIfNull();
        logger.ThrowIfNull();

        this.deviceServer = deviceServer;
        this.logger = logger;
    }

    public async Task SubmitAsync(IJob job, IIppPrinter printer, CancellationToken cancellationToken)
    {
        job.ThrowIfNull();
        printer.ThrowIfNull();

        // Runs before the job request is built, since the comparison decides whether finishings is
        // sent; a failed query or a missing attribute stops the submission here.
        Finishing[] finishingDefaults = await GetFinishingDefaultsAsync(printer, cancellationToken);
        bool jobFinishingsEqualDefault = JobFinishingEqualsDefault(job.FinishingOptions, finishingDefaults);
        IppRequest request = ConstructDirectPrintJobRequest(job, printer, jobFinishingsEqualDefault);

        IppResponse response = await deviceServer.SendIppRequestAsync(MapIppUri(printer.IppPrinterUri), request, ExtendedTimeout, cancellationToken);

        if (response.StatusCode.IsSuccessful)
        {
            return;
        }

        logger.Warn($"Sent to printer {printer.IppPrinterUri}, received {response.StatusCode}.");
        // The printer may name the attributes it rejected in an unsupported-attributes group; that
        // group is only logged, and the exception below is thrown whether or not it is present.
        IReadOnlyAttributeGroup? unsupportedAttributeGroup = response.AttributeGroups.FirstOrDefault(group => group.Tag == AttributeGroupTag.UnsupportedAttributes);

        if (unsupportedAttributeGroup != null)
        {
            logger.Warn($"Printer reported unsupported attributes: {string.Join(", ", unsupportedAttributeGroup.Select(unsupportedAttribute => $"{unsupportedAttribute}"))}");
        }

        throw new IppJobSubmissionUnsupportedFinishingOptionsException();
    }

    private Uri MapIppUri(DeviceIppUri ippPrinterUri)
    {
        // Addresses whose text does not start with ipp, such as http ones, are passed through
        // unchanged.
        if (!ippPrinterUri.Value.AbsoluteUri.StartsWith("ipp", StringComparison.OrdinalIgnoreCase))
        {
            return ippPrinterUri.Value;
        }

        var uriBuilder = new UriBuilder(ippPrinterUri.Value);

        if (ippPrinterUri.Value.IsDefaultPort)
        {
            uriBuilder.Port = 631; // This is the IANA "registered port" for IPP. There is no default port for IPP as such.
        }

        // Uri keeps the scheme in lower case, so IPP written in capitals still matches here; a
        // scheme that merely starts with ipp, such as ippx, throws.
        uriBuilder.Scheme = ippPrinterUri.Value.Scheme switch
        {
            "ipp" => "http",
            "ipps" => "https",
            _ => throw new InvalidEnumArgumentException($"Cannot map scheme {ippPrinterUri.Value.Scheme}"),
        };

        return uriBuilder.Uri;
    }

    /// <summary>
    /// Returns true when the job gives no options, or when it gives exactly one option, None, and
    /// the defaults hold that same set. Example: job [None] with defaults [None] gives true and
    /// finishings is omitted; job [None] with defaults [Staple] gives false, so finishings None is
    /// sent explicitly. A job with two or more options always gives false.
    /// </summary>
    private bool JobFinishingEqualsDefault(IReadOnlyCollection<Finishing> jobFinishingOptions, Finishing[] finishingDefaults)
    {
        if (jobFinishingOptions == null)
        {
            return true;
        }

        return jobFinishingOptions.Count == 1 && jobFinishingOptions.First() == Finishing.None
               && finishingDefaults.Length == jobFinishingOptions.Count
               && finishingDefaults.All(finishingOption => jobFinishingOptions.Contains(finishingOption))
               && jobFinishingOptions.All(finishingOption => finishingDefaults.Contains(finishingOption));
    }

    private IppRequest ConstructDirectPrintJobRequest(IJob job, IIppPrinter printer, bool jobFinishingsEqualDefault)
    {
        var operationId = OperationId.PrintJob;
        var requestId = new RequestId(job.Id.Value);
        var attributeGroups = new List<IReadOnlyAttributeGroup>();
        // IPP expects charset and natural language as the first two operation attributes, so their
        // order here matters.
        attributeGroups.Add(AttributeGroup.Operation(
            Attribute.Charset(new CharsetValue("utf-8")),
            Attribute.NaturalLanguage(new NaturalLanguageValue("en")),
            Attribute.PrinterUri(printer.IppPrinterUri.Value),
            Attribute.RequestingUserName(job.RequestingUser.Value.WithoutLanguage),
            Attribute.DocumentFormat("application/pdf")
        ));

        Attribute[] jobAttributes =
        [
            jobFinishingsEqualDefault ? null : Attribute.Finishings(job.FinishingOptions.ToArray()),
            Attribute.PrintColorMode(job.ColorMode),
            Attribute.Sides(job.DuplexMode),
            Attribute.Copies(job.NumberOfCopies),
            Attribute.OrientationRequested(job.Orientation),
            Attribute.PrintScaling(job.Scaling),
            Attribute.PrintQuality(job.PrintQuality),
            new Attribute(AttributeName.MediaCollection, [ new CollectionValueBuilder { { AttributeName.MediaSource, new KeywordValue(job.MediaSource.Value) } } ])
        ];
        attributeGroups.Add(AttributeGroup.Job(jobAttributes.Where(attribute => attribute != null).ToArray()));

        return new IppRequest(operationId, requestId, attributeGroups, job.Document);
    }

    private async Task<Finishing[]> GetFinishingDefaultsAsync(IIppPrinter printer, CancellationToken cancellationToken)
    {
        var operationId = OperationId.GetPrinterAttributes;
        // This query uses a fixed request id of 1 and a fixed user name rather than the job's
        // user.
        var requestId = new RequestId(1);
        var attributeGroups = new List<IReadOnlyAttributeGroup>()
        {
            AttributeGroup.Operation(
                Attribute.Charset(new CharsetValue("utf-8")),
                Attribute.NaturalLanguage(new NaturalLanguageValue("en")),
                Attribute.PrinterUri(printer.IppPrinterUri.Value),
                Attribute.RequestingUserName("smartclient"),
                Attribute.DocumentFormat("application/pdf"),
                new Attribute(AttributeName.RequestedAttributes, [new KeywordValue(AttributeName.FinishingsDefault.Value)])
            )
        };

        var request = new IppRequest(operationId, requestId, attributeGroups);

        IppResponse response = await deviceServer.SendIppRequestAsync(MapIppUri(printer.IppPrinterUri), request, DefaultTimeout, cancellationToken);

        // First throws if the response lacks a printer-attributes group or the finishings-default
        // attribute, which fails the whole submission; each enum value becomes a Finishing.
        return response.AttributeGroups.First(group => group.Tag == AttributeGroupTag.PrinterAttributes)
            .First(attribute => attribute.Name == AttributeName.FinishingsDefault)
            .GetValues<EnumValue>().Select(value => new Finishing(value.Value)).ToArray();
    }
}
