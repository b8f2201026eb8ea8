/*
 * Sends a job to the server's secure print queue in two requests. The first creates the secure
 * print job from the job's name, copy count, file size, media size, PDF flag and a JSON string of
 * finishing options. The second uploads the document file under the returned job id as content
 * keyed by the file name. The finishing options come from static mapping methods that translate
 * IPP attribute values into the server's codes, each falling back to a default when nothing
 * matches. Errors are not rethrown: HandleException logs them and shows the user an alert whose
 * text depends on the exception type.
 */
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Data.Configuration.Abstraction;
using FenriVo.SmartClient.Data.Remote.Abstraction;
using FenriVo.SmartClient.Data.Remote.Model;
using FenriVo.SmartClient.Infrastructure.System;
using FenriVo.SmartClient.Logic.Abstraction;
using FenriVo.SmartClient.Logic.Abstraction.SubmissionHandlers;
using FenriVo.SmartClient.Logic.Immutable;
using FenriVo.SmartClient.Logic.Implementation.Finishing;
using FenriVo.SmartClient.ViewModel.Abstraction;
using NLog;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace FenriVo.SmartClient.Logic.Implementation.SubmissionHandlers
{
    internal sealed class SecurePrintJobSubmissionHandler : ISubmissionHandler
    {
        private readonly IUniflowOnlineAuthenticatedServer uniflowOnlineServer;
        private readonly IPeerAuthorizationService peerAuthorizationService;
        private readonly IDialogs dialogs;
        private readonly CancellationToken cancellationToken;
        private readonly IUniversalOutputQueueIppConfiguration universalOutputQueueIppConfiguration;
        private readonly ILogger logger;

        public SecurePrintJobSubmissionHandler(
            IUniflowOnlineAuthenticatedServer uniflowOnlineServer,
            IPeerAuthorizationService peerAuthorizationService,
            IDialogs dialogs,
            CancellationToken cancellationToken,
            IUniversalOutputQueueIppConfiguration universalOutputQueueIppConfiguration,
            ILogger logger
        )
        {
            uniflowOnlineServer.ThrowIfNull(nameof(uniflowOnlineServer));
            peerAuthorizationService.ThrowIfNull(nameof(peerAuthorizationService));
            dialogs.ThrowIfNull(nameof(dialogs));
            // Construction fails with OperationCanceledException if the token is already
            // cancelled, while the other arguments are only checked for null.
            cancellationToken.ThrowIfCancellationRequested();
            universalOutputQueueIppConfiguration.ThrowIfNull(nameof(universalOutputQueueIppConfiguration));
            logger.ThrowIfNull(nameof(logger));

            this.uniflowOnlineServer = uniflowOnlineServer;
            this.peerAuthorizationService = peerAuthorizationService;
            this.dialogs = dialogs;
            this.cancellationToken = cancellationToken;
            this.universalOutputQueueIppConfiguration = universalOutputQueueIppConfiguration;
            this.logger = logger;
        }

        public async Task SubmitAsync(IJob job)
        {
            try
            {
                // This request has to succeed first, because the id it returns addresses the spool
                // file upload below. When MediaSize is null, a null media name is sent.
                var jobId = await uniflowOnlineServer.SendUniversalOutputQueueCreateSecurePrintJobRequestAsync(
                    new UniversalOutputQueueCreateSecurePrintJobRequest(
                        job.JobName.Value.WithoutLanguage,
                        job.NumberOfCopies,
                        job.Document.File.Length,
                        job.MediaSize?.Name,
                        job.Document.Format == DocumentFormat.Pdf,
                        MapToFinishingOptions(job)
                        ),
                    cancellationToken
                    );

                var stream = job.Document.File.OpenRead();
                // The key is the file name escaped with Uri.EscapeDataString, so "my report.pdf"
                // is sent as "my%20report.pdf", and the value streams the file contents.
                var uploadParams = new Dictionary<string, HttpContent>
                {
                    { Uri.EscapeDataString(Path.GetFileName(job.Document.File.FullName)), new StreamContent(stream) }
                };

                await uniflowOnlineServer.SendUniversalOutputQueueUploadSpoolFileRequestAsync(
                    jobId,
                    new UniversalOutputQueueUploadSpoolFileRequest(uploadParams),
                    cancellationToken
                    );
            }
            catch (Exception exception)
            {
                // A failure in either request ends here, so the returned task completes normally
                // and the caller sees no exception; the user learns of the failure only through
                // the dialog.
                HandleException(exception, job);
            }
        }

        /// <summary>
        /// The checks run in order. A RemoteServerException shows its HTTP status code and reason
        /// phrase, and a TaskCanceledException, raised by an HttpClient timeout or by the
        /// cancellation token, shows the timeout text. An HttpRequestException shows the network
        /// text, and anything else, including an OperationCanceledException that is not a
        /// TaskCanceledException, shows the generic text.
        /// </summary>
        private void HandleException(Exception exception, IJob job)
        {
            logger.Error(exception, $"An error occurred while submitting a job. Job Name: \"{job.JobName}\", size: {job.Document.File.Length} bytes.");

            if (exception is RemoteServerException remoteServerException)
            {
                dialogs.ShowAlert(Resources.UniFlowOnlineSubmissionService.Title, string.Format(Resources.UniFlowOnlineSubmissionService.ServerError, job.JobName.Value.WithoutLanguage, remoteServerException.Response.StatusCode, remoteServerException.Response.ReasonPhrase));
            }
            else if (exception is TaskCanceledException)
            {
                dialogs.ShowAlert(Resources.UniFlowOnlineSubmissionService.Title, string.Format(Resources.UniFlowOnlineSubmissionService.TimeoutError, job.JobName.Value.WithoutLanguage));
            }
            else if (exception is HttpRequestException)
            {
                dialogs.ShowAlert(Resources.UniFlowOnlineSubmissionService.Title, string.Format(Resources.UniFlowOnlineSubmissionService.NetworkError, job.JobName.Value.WithoutLanguage));
            }
            else
            {
                dialogs.ShowAlert(Resources.UniFlowOnlineSubmissionService.Title, string.Format(Resources.UniFlowOnlineSubmissionService.GenericError, job.JobName.Value.WithoutLanguage));
            }
        }

        /// <summary>
        /// Builds the finishing options string sent with the create request. A null
        /// FinishingOptions list is replaced by an empty one, so hole punch and staple map to
        /// NoHolePunch and NoStapling rather than failing. EcoStaple is always Default, and every
        /// property receives a non-null value, as the model's DisallowNull marks require.
        /// </summary>
        private static string MapToFinishingOptions(IJob job)
        {
            var apiModel = new FinishingOptionsApiModel
            {
                CopyCount = (uint)job.NumberOfCopies,
                Color = MapColorMode(job.ColorMode),
                Duplex = MapDuplexMode(job.DuplexMode),
                HolePunch = MapHolePunch(job.FinishingOptions ?? new List<Ipp.Codec.Attributes.Types.Finishing>()),
                Staple = MapStaple(job.FinishingOptions ?? new List<Ipp.Codec.Attributes.Types.Finishing>()),
                EcoStaple = EcoStapleFinishingOption.Default,
                MediaSource = MapMediaSource(job.MediaSource),
            };

            return JsonConvert.SerializeObject(apiModel);
        }

        /// <summary>
        /// Tests the codes from most to fewest holes and returns the first match, so a job listing
        /// both PunchDualLeft and PunchQuadLeft gets FourHolePunch. Only the left-edge variants and
        /// generic Punch are recognised: generic Punch maps to ProfessionalPunch and any other
        /// punch value to NoHolePunch. The method never returns null despite its nullable type.
        /// </summary>
        private static HolePunchFinishingCode? MapHolePunch(IReadOnlyCollection<FenriVo.Ipp.Codec.Attributes.Types.Finishing> jobFinishingOptions)
        {
            if (jobFinishingOptions.Contains(Ipp.Codec.Attributes.Types.Finishing.PunchQuadLeft))
            {
                return HolePunchFinishingCode.FourHolePunch;
            }
            else if (jobFinishingOptions.Contains(Ipp.Codec.Attributes.Types.Finishing.PunchTripleLeft))
            {
                return HolePunchFinishingCode.ThreeHolePunch;
            }
            else if (jobFinishingOptions.Contains(Ipp.Codec.Attributes.Types.Finishing.PunchDualLeft))
            {
                return HolePunchFinishingCode.TwoHolePunch;
            }
            else if (jobFinishingOptions.Contains(Ipp.Codec.Attributes.Types.Finishing.Punch))
            {
                return HolePunchFinishingCode.ProfessionalPunch;
            }
            else
            {
                return HolePunchFinishingCode.NoHolePunch;
            }
        }

        /// <summary>
        /// Returns the first match in a fixed order: corner positions, then saddle stitch, then
        /// dual staples, then generic Staple. Generic Staple maps to StaplingLeftUpper, the same
        /// code as StapleTopLeft, but it is checked last so that a specific position wins. For
        /// example, a list holding Staple and StapleBottomRight gives StaplingRightLower, and
        /// staple values not listed here give NoStapling.
        /// </summary>
        private static StapleFinishingCode? MapStaple(IReadOnlyCollection<FenriVo.Ipp.Codec.Attributes.Types.Finishing> jobFinishingOptions)
        {
            if (jobFinishingOptions.Contains(Ipp.Codec.Attributes.Types.Finishing.StapleTopLeft))
            {
                return StapleFinishingCode.StaplingLeftUpper;
            }
            else if (jobFinishingOptions.Contains(Ipp.Codec.Attributes.Types.Finishing.StapleBottomLeft))
            {
                return StapleFinishingCode.StaplingLeftLower;
            }
            else if (jobFinishingOptions.Contains(Ipp.Codec.Attributes.Types.Finishing.StapleTopRight))
            {
                return StapleFinishingCode.StaplingRightUpper;
            }
            else if (jobFinishingOptions.Contains(Ipp.Codec.Attributes.Types.Finishing.StapleBottomRight))
            {
                return StapleFinishingCode.StaplingRightLower;
            }
            else if (jobFinishingOptions.Contains(Ipp.Codec.Attributes.Types.Finishing.SaddleStitch))
            {
                return StapleFinishingCode.SaddleStitch;
            }
            else if (jobFinishingOptions.Contains(Ipp.Codec.Attributes.Types.Finishing.StapleDualLeft))
            {
                return StapleFinishingCode.StaplingDoubleLeft;
            }
            else if (jobFinishingOptions.Contains(Ipp.Codec.Attributes.Types.Finishing.StapleDualTop))
            {
                return StapleFinishingCode.StaplingDoubleTop;
            }
            else if (jobFinishingOptions.Contains(Ipp.Codec.Attributes.Types.Finishing.Staple))
            {
                return StapleFinishingCode.StaplingLeftUpper;
            }
            else
            {
                return StapleFinishingCode.NoStapling;
            }
        }

        /// <summary>
        /// Maps trays one to five one-to-one and the bypass tray to MultiPurposeTray; every other
        /// source becomes Auto.
        /// </summary>
        private static MediaSourceOption MapMediaSource(Ipp.Codec.Attributes.Types.MediaSource source)
        {
            if (source == Ipp.Codec.Attributes.Types.MediaSource.Tray1)
            {
                return MediaSourceOption.Tray1;
            }
            else if (source == Ipp.Codec.Attributes.Types.MediaSource.Tray2)
            {
                return MediaSourceOption.Tray2;
            }
            else if (source == Ipp.Codec.Attributes.Types.MediaSource.Tray3)
            {
                return MediaSourceOption.Tray3;
            }
            else if (source == Ipp.Codec.Attributes.Types.MediaSource.Tray4)
            {
                return MediaSourceOption.Tray4;
            }
            else if (source == Ipp.Codec.Attributes.Types.MediaSource.Tray5)
            {
                return MediaSourceOption.Tray5;
            }
            else if (source == Ipp.Codec.Attributes.Types.MediaSource.ByPassTray)
            {
                return MediaSourceOption.MultiPurposeTray;
            }
            else
            {
                // Auto
                return MediaSourceOption.Auto;
            }
        }

        /// <summary>
        /// LongEdge and ShortEdge map to the matching duplex codes, and every other mode is sent as
        /// Simplex, so the result is never null.
        /// </summary>
        private static DuplexFinishingCode? MapDuplexMode(FenriVo.Ipp.Codec.Attributes.Types.DuplexMode jobDuplexMode)
        {
            if (jobDuplexMode == FenriVo.Ipp.Codec.Attributes.Types.DuplexMode.LongEdge)
            {
                return DuplexFinishingCode.DuplexLongEdge;
            }
            else if (jobDuplexMode == FenriVo.Ipp.Codec.Attributes.Types.DuplexMode.ShortEdge)
            {
                return DuplexFinishingCode.DuplexShortEdge;
            }
            else
            {
                return DuplexFinishingCode.Simplex;
            }
        }

        /// <summary>
        /// Auto maps to Automatic and Color maps to Color, so the result is never null.
        /// </summary>
        private static ColorFinishingCode? MapColorMode(FenriVo.Ipp.Codec.Attributes.Types.ColorMode jobColorMode)
        {
            if (jobColorMode == FenriVo.Ipp.Codec.Attributes.Types.ColorMode.Auto)
            {
                return ColorFinishingCode.Automatic;
            }
            else if (jobColorMode == FenriVo.Ipp.Codec.Attributes.Types.ColorMode.Color)
            {
                return ColorFinishingCode.Color;
            }
            else
            {
                // or else at any other mode by default
                return ColorFinishingCode.BW;
            }
        }

        /// <summary>
        /// Defines the shape of the JSON built by MapToFinishingOptions. Each JsonProperty name
        /// repeats its property name, so renaming a C# property does not change the JSON key. The
        /// DisallowNull marks forbid a null value for any of them.
        /// </summary>
        private sealed class FinishingOptionsApiModel
        {
            [JsonProperty("CopyCount", Required = Required.DisallowNull)]
            public uint? CopyCount { get; set; }

            [JsonProperty("Staple", Required = Required.DisallowNull)]
            public StapleFinishingCode? Staple { get; set; }

            [JsonProperty("EcoStaple", Required = Required.DisallowNull)]
            public EcoStapleFinishingOption? EcoStaple { get; set; }

            [JsonProperty("Duplex", Required = Required.DisallowNull)]
            public DuplexFinishingCode? Duplex { get; set; }

            [JsonProperty("HolePunch", Required = Required.DisallowNull)]
            public HolePunchFinishingCode? HolePunch { get; set; }

            [JsonProperty("Color", Required = Required.DisallowNull)]
            public ColorFinishingCode? Color { get; set; }

            [JsonProperty("MediaSource", Required = Required.DisallowNull)]
            public MediaSourceOption? MediaSource { get; set; }
        }
    }
}
