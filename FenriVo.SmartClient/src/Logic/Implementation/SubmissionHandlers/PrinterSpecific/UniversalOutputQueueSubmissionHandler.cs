/*
 * Submits a job straight to an IPP printer as a Print-Job request through the device server and
 * turns the outcome into a device-selection state. SubmitAsync builds the request, which may first
 * query the printer's finishings defaults, then sends it to the address MapIppUri derives from the
 * printer URI. Both requests use the device server and cancellation token given to the
 * constructor. Success and cancellation give null, a refused request gives
 * SelectedPrinterDoesNotSupportFinishingOptions, and any other failure, including one while
 * building the request, gives SelectedPrinterNotReachable.
 */
namespace FenriVo.SmartClient.Logic.Implementation.SubmissionHandlers.PrinterSpecific
{
    using FenriVo.Ipp.Codec;
    using FenriVo.Ipp.Codec.Attributes;
    using FenriVo.Ipp.Codec.Attributes.Types;
    using FenriVo.Ipp.Codec.Attributes.Values;
    using FenriVo.Ipp.Logic.Abstraction.Jobs;
    using FenriVo.Ipp.Logic.Jobs;
    using FenriVo.SmartClient.Data.Configuration.Abstraction;
    using FenriVo.SmartClient.Data.Remote.Abstraction;
    using FenriVo.SmartClient.Data.Remote.Model;
    using FenriVo.SmartClient.Infrastructure.System;
    using FenriVo.SmartClient.Logic.Abstraction.SubmissionHandlers;
    using FenriVo.SmartClient.Logic.Immutable;
    using NLog;
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Attribute = FenriVo.Ipp.Codec.Attributes.Attribute;

    public class UniversalOutputQueueSubmissionHandler : IPrinterSpecificSubmissionHandler
    {
        private readonly IDeviceServer deviceServer;
        private readonly CancellationToken cancellationToken;
        private readonly ILogger logger;

        /// <summary>
        /// Throws at once if the token is already cancelled; cancellation after construction
        /// surfaces inside SubmitAsync instead.
        /// </summary>
        public UniversalOutputQueueSubmissionHandler(IDeviceServer deviceServer, CancellationToken cancellationToken, ILogger logger)
        {
            deviceServer.ThrowIfNull(nameof(deviceServer));
            cancellationToken.ThrowIfCancellationRequested();
            logger.ThrowIfNull(nameof(logger));

            this.deviceServer = deviceServer;
            this.cancellationToken = cancellationToken;
            this.logger = logger;
        }

        /// <summary>
        /// A null result means nothing further to do, and it comes from both a successful status
        /// and an OperationCanceledException, so callers cannot tell these two apart.
        /// </summary>
        public async Task<DeviceSelectionState?> SubmitAsync(IJob job, IIppPrinter printer)
        {
            job.ThrowIfNull(nameof(job));
            printer.ThrowIfNull(nameof(printer));

            try
            {
                var request = await this.GenerateDirectPrintJobRequestAsync(job, printer);
                var response = await this.deviceServer.SendIppRequestAsync(this.MapIppUri(printer.IppPrinterUri), request, this.cancellationToken);

                if (response.StatusCode.IsSuccessful)
                {
                    return null;
                }
                else
                {
                    this.logger.Warn($"Sent to printer {printer.IppPrinterUri}, received {response.StatusCode}.");

                    var unsupportedAttributesGroups = response.AttributeGroups.FirstOrDefault(group => group.Tag == AttributeGroupTag.UnsupportedAttributes);

                    if (unsupportedAttributesGroups != null)
                    {
                        this.logger.Warn($"Printer reported unsupported attributes: {string.Join(", ", unsupportedAttributesGroups.Select(unsupportedAttribute => unsupportedAttribute.ToString()))}");
                    }

                    return DeviceSelectionState.SelectedPrinterDoesNotSupportFinishingOptions;
                }
            }
            catch (OperationCanceledException)
            {
                return null;
            }
            catch (RemoteServerException ex)
            {
                this.logger.Warn($"Sent to printer {printer.IppPrinterUri}, received {ex.Response.StatusCode}.");

                return DeviceSelectionState.SelectedPrinterDoesNotSupportFinishingOptions;
            }
            catch (Exception ex)
            {
                this.logger.Error(ex, "Error while submission: " + ex.Message);

                return DeviceSelectionState.SelectedPrinterNotReachable;
            }
        }

        private Uri MapIppUri(string ippPrinterUri)
        {
            if (!ippPrinterUri.StartsWith("ipp", StringComparison.OrdinalIgnoreCase))
            {
                return new Uri(ippPrinterUri);
            }

            var uri = new Uri(ippPrinterUri);

            var uriBuilder = new UriBuilder(ippPrinterUri);

            if (uri.IsDefaultPort)
            {
                uriBuilder.Port = 631;
            }

            switch (uri.Scheme)
            {
                case "ipp": uriBuilder.Scheme = "http"; break;
                case "ipps": uriBuilder.Scheme = "https"; break;
                default:
                    throw new System.ComponentModel.InvalidEnumArgumentException($"Cannot map scheme {uri.Scheme}");
            }

            return uriBuilder.Uri;
        }

        /// <summary>
        /// Omits finishings when the job has none. When the job asks only for Finishing.None, the
        /// length check and both containment checks reduce to one test: omit only if the printer's
        /// defaults are exactly { None }. Defaults of { None, Staple } or none at all keep the
        /// explicit None.
        /// </summary>
        private async Task<IppRequest> GenerateDirectPrintJobRequestAsync(IJob job, IIppPrinter printer)
        {
            var omitFinishings = job.FinishingOptions == null;

            if (job.FinishingOptions != null && job.FinishingOptions.Count == 1 && job.FinishingOptions.First() == Finishing.None)
            {
                // The printer's finishing-options-default values to avoid failure because of unsupported attribute values.
                var finishingDefaults = await GetFinishingDefaultsAsync(printer);

                omitFinishings = finishingDefaults.Length == job.FinishingOptions.Count &&
                    finishingDefaults.All(finishingOption => job.FinishingOptions.Contains(finishingOption)) &&
                    job.FinishingOptions.All(finishingOption => finishingDefaults.Contains(finishingOption));
            }

            // The request id reuses the job id, and printer-uri carries the printer's own URI, not
            // the address from MapIppUri; an omitted finishings entry appears as null and the
            // Where filter drops it.
            return new IppRequest(OperationId.PrintJob, new RequestId(job.Id.Value), new[]
            {
                AttributeGroup.Operation(
                    Attribute.Charset(new CharsetValue("utf-8")),
                    Attribute.NaturalLanguage(new NaturalLanguageValue("en")),
                    Attribute.PrinterUri(new Uri(printer.IppPrinterUri)),
                    Attribute.RequestingUserName(job.RequestingUser.Value.WithoutLanguage.ToString(), null),
                    Attribute.DocumentFormat("application/pdf")),
                AttributeGroup.Job(new[]
                    {
                        omitFinishings ? null : Attribute.Finishings(job.FinishingOptions.ToArray()),
                        Attribute.PrintColorMode(job.ColorMode),
                        Attribute.Sides(job.DuplexMode),
                        Attribute.Copies(job.NumberOfCopies),
                        Attribute.OrientationRequested(job.Orientation),
                        Attribute.PrintScaling(job.Scaling),
                        Attribute.PrintQuality(job.PrintQuality),
                        new Attribute(AttributeName.MediaCollection, new AttributeValue[]
                        {
                            new CollectionValueBuilder
                            {
                                { AttributeName.MediaSource, new KeywordValue(job.MediaSource.Value) }
                            }
                        })
                    }.Where(attribute => attribute != null).ToArray())
            }, job.Document);
        }

        /// <summary>
        /// Asks only for finishings-default, using request id 1 and a fixed user name, and turns
        /// each enum value into a Finishing; if the group or attribute is absent, First throws
        /// InvalidOperationException.
        /// </summary>
        private async Task<Finishing[]> GetFinishingDefaultsAsync(IIppPrinter printer)
        {
            var request = new IppRequest(OperationId.GetPrinterAttributes, new RequestId(1), new[]
            {
            AttributeGroup.Operation(
                Attribute.Charset(new CharsetValue("utf-8")),
                Attribute.NaturalLanguage(new NaturalLanguageValue("en")),
                Attribute.PrinterUri(new Uri(printer.IppPrinterUri)),
                Attribute.RequestingUserName("smartclient", null),
                Attribute.DocumentFormat("application/pdf"),
                new Attribute(AttributeName.RequestedAttributes, new AttributeValue[]
                {
                    new KeywordValue(AttributeName.FinishingsDefault.Value)
                }))
            }, null);

            return (await this.deviceServer.SendIppRequestAsync(this.MapIppUri(printer.IppPrinterUri), request, this.cancellationToken))
                .AttributeGroups.First(group => group.Tag == AttributeGroupTag.PrinterAttributes).First(attribute => attribute.Name == AttributeName.FinishingsDefault)
                    .GetValues<EnumValue>().Select(value => new Finishing(value.Value)).ToArray();
        }
    }
}
