/*
 * Sends a print job to a printer's mailbox by wrapping it in a CPCA envelope. It first asks the
 * peer authorization service for the current user id. It then builds CPCA job information from the
 * job, user and optional mailbox, and has the CPCA service package it with the document into a
 * temp file. That file is posted over HTTP to the printer's IP address on port 9100, and it is
 * disposed afterwards whether the send succeeds or not.
 */
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Shared.Logic.Devices;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;
using FenriVo.Utility.IO;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.MailboxJobSubmission
{
    internal sealed class MailboxJobSubmissionService : IMailboxJobSubmissionService
    {
        private readonly ICpcaService cpcaService;
        private readonly IPeerAuthorizationService peerAuthorizationService;
        private readonly IDeviceServer deviceServer;

        public MailboxJobSubmissionService(
            ICpcaService cpcaService,
            IPeerAuthorizationService peerAuthorizationService,
            IDeviceServer deviceServer)
        {
            cpcaService.ThrowIfNull();
            deviceServer.ThrowIfNull();

            this.cpcaService = cpcaService;
            this.peerAuthorizationService = peerAuthorizationService;
            this.deviceServer = deviceServer;
        }

        public async Task SubmitAsync(IJob job, IPdfMailboxPrinter printer, CancellationToken cancellationToken)
        {
            job.ThrowIfNull();
            printer.ThrowIfNull();

            var userId = await peerAuthorizationService.GetUserIdAsync(cancellationToken);
            // The envelope is created before the try block, so if creation throws there is nothing
            // yet to dispose.
            var cpcaEnvelope = await CreateCpcaEnvelopeAsync(job, userId, printer.CpcaMailbox);
            try
            {
                var uri = new UriBuilder()
                {
                    Scheme = "http",
                    Host = printer.IpAddress.Value.ToString(),
                    Port = 9100
                }.Uri;
                await deviceServer.SendMailboxRequestAsync(uri, cpcaEnvelope, cancellationToken);
            }
            finally
            {
                // Releases the envelope's temp file after the send, including when the send throws
                // or is cancelled.
                cpcaEnvelope?.Dispose();
            }
        }

        private async Task<TempFile> CreateCpcaEnvelopeAsync(IJob job, Guid userId, DeviceCpcaMailbox? mailbox)
        {
            // When no mailbox is configured, null is passed on and the job information carries no
            // mailbox value.
            var jobInformation = job.CreateCpcaJobInformation(userId, mailbox?.Value);
            // The document stream stays open until the awaited envelope creation has finished
            // reading it, and is disposed when the method returns.
            await using var readStream = job.Document.File.OpenRead();
            return await cpcaService.CreateCpcaEnvelopeAsync(jobInformation, readStream);
        }
    }
}
