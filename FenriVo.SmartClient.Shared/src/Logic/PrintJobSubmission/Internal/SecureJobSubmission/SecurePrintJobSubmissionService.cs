/*
 * Submits print jobs to a remote print service in two ways. SubmitAsync sends one multipart
 * request for the authenticated peer user, with an empty metadata part, the PDF document and the
 * finishing options as JSON. SubmitPublicPrintJobAsync runs three calls in order. A submission
 * request returns a submission id plus an upload URL and headers, the document is then uploaded to
 * blob storage with those, and a ready request sends the finishing options and job name. Remote
 * server errors in that flow become domain exceptions. Mapping helpers turn the job's IPP
 * attributes into API finishing codes, each taking the first match in a fixed order.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using FenriVo.Ipp.Codec.Attributes.Types;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Shared.Infrastructure.Json.Converters;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;
using FenriVo.SmartClient.Shared.Logic.Http.Internal;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Finishings;
using FenriVo.Utility.System;
using System.Net;
using System.Text;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.SecureJobSubmission
{
    internal class SecurePrintJobSubmissionService
        : ISecurePrintJobSubmissionService
    {
        private readonly IPeerAuthorizationService peerAuthorizationService;
        private readonly IUniflowOnlineAuthenticatedServer uniflowOnlineServer;
        private readonly IBlobStorageServer blobStorageServer;
        /// <summary>
        /// Used only for the finishings part; StringEnumConverter writes enum values as their names
        /// instead of numbers.
        /// </summary>
        private readonly JsonSerializerSettings jsonSerializerSettings;

        public SecurePrintJobSubmissionService(
            IPeerAuthorizationService peerAuthorizationService,
            IUniflowOnlineAuthenticatedServer uniflowOnlineServer,
            IBlobStorageServer blobStorageServer)
        {
            peerAuthorizationService.ThrowIfNull();
            uniflowOnlineServer.ThrowIfNull();
            blobStorageServer.ThrowIfNull();

            this.peerAuthorizationService = peerAuthorizationService;
            this.uniflowOnlineServer = uniflowOnlineServer;
            this.blobStorageServer = blobStorageServer;

            jsonSerializerSettings = new JsonSerializerSettings
            {
                Converters =
                {
                    new StrongTypeJsonConverter(),
                    new StringEnumConverter()
                }
            };
        }

        public async Task SubmitAsync(IJob job, CancellationToken cancellationToken)
        {
            job.ThrowIfNull();

            // StreamContent reads this stream only when the request is sent, so it must stay open
            // until the send below completes; await using disposes it after that.
            await using var stream = job.Document.File.Open(FileMode.Open);

            // generate document parts
            var parts = new Dictionary<string, HttpContent>
            {
                { "metadata", new StringContent("{}", Encoding.UTF8, "application/json").AddHeader("Content-Disposition", "form-data; name=\"metadata\"") },
                { "filecontent", new StreamContent(stream).AddHeader("Content-Type", "application/pdf").AddHeader("Content-Disposition", $"form-data; name=\"filecontent\"; filename=\"{Uri.EscapeDataString(job.JobName.Value.WithoutLanguage)}\"") },
                { "finishings", new StringContent(JsonConvert.SerializeObject(MapToFinishingOptions(job), jsonSerializerSettings), Encoding.UTF8, "application/json").AddHeader("Content-Disposition", "form-data; name=\"finishings\"") }
            };

            // send request
            var userId = await peerAuthorizationService.GetUserIdAsync(cancellationToken);
            // Sends the metadata, filecontent and finishings parts in one request. The filename is
            // the job name without its language tag, percent-escaped, so "Q3 report" becomes
            // "Q3%20report".
            await uniflowOnlineServer.SendUniFlowOnlineJobSubmissionRequestAsync(userId, parts, cancellationToken);
        }

        public async Task SubmitPublicPrintJobAsync(IJob job, PublicPrintJobUserIdentifier userIdentifier, CancellationToken cancellationToken)
        {
            job.ThrowIfNull();
            userIdentifier.ThrowIfNull();
            // Fails fast on cancellation before any network call is made.
            cancellationToken.ThrowIfCancellationRequested();

            // Assigned only inside the following try; every catch path rethrows, so it is always
            // set when the upload step runs.
            PublicPrintJobResponse publicPrintJob;

            // submission request
            try
            {
                publicPrintJob = await uniflowOnlineServer.SendPublicPrintJobRequestAsync(
                    new PublicPrintJobRequest { UserIdentifier = userIdentifier },
                    cancellationToken);
            }
            catch (RemoteServerException ex)
            {
                // A 403 means the user is not licensed and a 404 means the identifier could not be
                // resolved. Any other status becomes a general submission failure.
                switch (ex.Response.StatusCode)
                {
                    case HttpStatusCode.Forbidden:
                        throw new UserNotLicensedException();
                    case HttpStatusCode.NotFound:
                        throw new UserIdentifierNotResolvedException();
                    default:
                        throw new PrintJobSubmissionFailedException();
                }
            }

            // upload document
            try
            {
                // Uses the upload URL and header values returned by the submission request. Only
                // RemoteServerException is translated here, and other exceptions propagate
                // unchanged.
                await blobStorageServer.UploadPublicPrintJobAsync(
                    publicPrintJob.SubmissionUploadRequest.Url,
                    publicPrintJob.SubmissionUploadRequest.Headers.Values,
                    job.Document.File,
                    cancellationToken);
            }
            catch (RemoteServerException)
            {
                throw new PrintJobSubmissionFailedException();
            }

            // ready request
            try
            {
                // Marks the uploaded submission, identified by its SubmissionId, as ready, and
                // sends the finishing options and plain job name along with it.
                await uniflowOnlineServer.SendPublicPrintJobReadyRequestAsync(
                    publicPrintJob.SubmissionId,
                    new PublicPrintJobReadyRequest
                    {
                        FinishingOptions = MapToFinishingOptions(job),
                        JobName = job.JobName.Value.WithoutLanguage
                    },
                    cancellationToken);
            }
            catch (RemoteServerException ex) when (ex.Response.StatusCode == HttpStatusCode.RequestEntityTooLarge)
            {
                // The filtered clause comes before the general one, so 413 responses are reported
                // as too large rather than as a general failure.
                throw new PrintJobTooLargeException();
            }
            catch (RemoteServerException)
            {
                throw new PrintJobSubmissionFailedException();
            }
        }

        #region Mapping

        /// <summary>
        /// A null FinishingOptions is treated as empty, so punch and staple fall through to their
        /// "none" codes. EcoStaple is always sent as its default value.
        /// </summary>
        private FinishingOptionsApiModel MapToFinishingOptions(IJob job)
        {
            return new FinishingOptionsApiModel
            {
                CopyCount = (uint)job.NumberOfCopies,
                Color = MapColorMode(job.ColorMode),
                Duplex = MapDuplexMode(job.DuplexMode),
                HolePunch = MapHolePunch(job.FinishingOptions ?? []),
                Staple = MapStaple(job.FinishingOptions ?? []),
                EcoStaple = EcoStapleFinishingOption.Default,
                MediaSource = MapMediaSource(job.MediaSource)
            };
        }

        /// <summary>
        /// Checks run from most specific to generic, and the first match wins. A job with both
        /// Punch and PunchDualLeft gets TwoHolePunch, and NoHolePunch is returned when nothing
        /// matches, so the result is never null.
        /// </summary>
        private static HolePunchFinishingCode? MapHolePunch(IReadOnlyCollection<Finishing> jobFinishingOptions)
        {
            if (jobFinishingOptions.Contains(Finishing.PunchQuadLeft))
            {
                return HolePunchFinishingCode.FourHolePunch;
            }

            if (jobFinishingOptions.Contains(Finishing.PunchTripleLeft))
            {
                return HolePunchFinishingCode.ThreeHolePunch;
            }

            if (jobFinishingOptions.Contains(Finishing.PunchDualLeft))
            {
                return HolePunchFinishingCode.TwoHolePunch;
            }

            if (jobFinishingOptions.Contains(Finishing.Punch))
            {
                return HolePunchFinishingCode.ProfessionalPunch;
            }

            return HolePunchFinishingCode.NoHolePunch;
        }

        /// <summary>
        /// The eight staple finishings are checked in a fixed order. Generic Staple gives the same
        /// left-upper code as StapleTopLeft but is checked last, so {Staple, StapleBottomRight}
        /// yields StaplingRightLower. An empty set yields NoStapling.
        /// </summary>
        private static StapleFinishingCode? MapStaple(IReadOnlyCollection<Finishing> jobFinishingOptions)
        {
            if (jobFinishingOptions.Contains(Finishing.StapleTopLeft))
            {
                return StapleFinishingCode.StaplingLeftUpper;
            }

            if (jobFinishingOptions.Contains(Finishing.StapleBottomLeft))
            {
                return StapleFinishingCode.StaplingLeftLower;
            }

            if (jobFinishingOptions.Contains(Finishing.StapleTopRight))
            {
                return StapleFinishingCode.StaplingRightUpper;
            }

            if (jobFinishingOptions.Contains(Finishing.StapleBottomRight))
            {
                return StapleFinishingCode.StaplingRightLower;
            }

            if (jobFinishingOptions.Contains(Finishing.SaddleStitch))
            {
                return StapleFinishingCode.SaddleStitch;
            }

            if (jobFinishingOptions.Contains(Finishing.StapleDualLeft))
            {
                return StapleFinishingCode.StaplingDoubleLeft;
            }

            if (jobFinishingOptions.Contains(Finishing.StapleDualTop))
            {
                return StapleFinishingCode.StaplingDoubleTop;
            }

            if (jobFinishingOptions.Contains(Finishing.Staple))
            {
                return StapleFinishingCode.StaplingLeftUpper;
            }


            return StapleFinishingCode.NoStapling;
        }

        /// <summary>
        /// Only Tray1 to Tray5 and ByPassTray are mapped, and ByPassTray becomes MultiPurposeTray.
        /// Any other source falls back to Auto.
        /// </summary>
        private static MediaSourceOption MapMediaSource(MediaSource source)
        {
            if (source == MediaSource.Tray1)
            {
                return MediaSourceOption.Tray1;
            }

            if (source == MediaSource.Tray2)
            {
                return MediaSourceOption.Tray2;
            }

            if (source == MediaSource.Tray3)
            {
                return MediaSourceOption.Tray3;
            }

            if (source == MediaSource.Tray4)
            {
                return MediaSourceOption.Tray4;
            }

            if (source == MediaSource.Tray5)
            {
                return MediaSourceOption.Tray5;
            }

            if (source == MediaSource.ByPassTray)
            {
                return MediaSourceOption.MultiPurposeTray;
            }

            return MediaSourceOption.Auto;
        }

        /// <summary>
        /// Any value other than LongEdge or ShortEdge is sent as Simplex.
        /// </summary>
        private static DuplexFinishingCode? MapDuplexMode(DuplexMode jobDuplexMode)
        {
            if (jobDuplexMode == DuplexMode.LongEdge)
            {
                return DuplexFinishingCode.DuplexLongEdge;
            }

            if (jobDuplexMode == DuplexMode.ShortEdge)
            {
                return DuplexFinishingCode.DuplexShortEdge;
            }

            return DuplexFinishingCode.Simplex;
        }

        /// <summary>
        /// Only Auto and Color map to non-monochrome codes. Any other mode is sent as BW.
        /// </summary>
        private static ColorFinishingCode? MapColorMode(ColorMode jobColorMode)
        {
            if (jobColorMode == ColorMode.Auto)
            {
                return ColorFinishingCode.Automatic;
            }

            if (jobColorMode == ColorMode.Color)
            {
                return ColorFinishingCode.Color;
            }
            return ColorFinishingCode.BW;
        }

        #endregion
    }

    /// <summary>
    /// Thrown when the public print job request answers 404. Without a message, a default text is
    /// used.
    /// </summary>
    public class UserIdentifierNotResolvedException : Exception
    {
        public UserIdentifierNotResolvedException() : this(null) { }
        public UserIdentifierNotResolvedException(string? message) : this(message, null) { }
        public UserIdentifierNotResolvedException(string? message, Exception? innerException)
            : base(message ?? $"The user identifier could not be resolved.", innerException)
        { }
    }

    /// <summary>
    /// Thrown when the public print job request answers 403. Without a message, a default text is
    /// used.
    /// </summary>
    public class UserNotLicensedException : Exception
    {
        public UserNotLicensedException() : this(null) { }
        public UserNotLicensedException(string? message) : this(message, null) { }
        public UserNotLicensedException(string? message, Exception? innerException)
            : base(message ?? $"The user is not licensed.", innerException)
        { }
    }
}
