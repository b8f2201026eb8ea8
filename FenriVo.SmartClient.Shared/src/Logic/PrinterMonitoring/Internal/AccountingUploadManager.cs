/*
 * Turns finished print jobs into accounting requests, stores each one as a JSON file in the
 * configured upload folder and sends the files to the server from a single background task. The
 * constructor creates the folder, queues any matching files already there and then starts the
 * loop. AddAsync writes a new file completely before queuing it, so the loop never sees a file
 * that is still being written. The queue of FileInfo entries is the only state that callers and
 * the loop share. A file is deleted only after the server call returns; on failure it goes back to
 * the end of the queue, and disposal cancels the loop and blocks until it ends.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NLog;
using FenriVo.SmartClient.Shared.Infrastructure.Json.Converters;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.Utility.Contracts;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring.Internal
{
    internal sealed class AccountingUploadManager :
        ManagedResource, IAccountingUploadManager
    {
        /// <summary>
        /// Pause after any failed upload before the loop takes the next file; it applies even when
        /// other files are waiting, so one failure delays all of them.
        /// </summary>
        private static readonly TimeSpan RetryDelay = TimeSpan.FromMinutes(5);

        private readonly ISystemConfiguration systemConfiguration;
        private readonly IUniflowOnlineAuthenticatedServer uniflowOnlineServer;
        private readonly IPeerAuthorizationService peerAuthorizationService;
        private readonly INameService nameService;
        private readonly ILogger logger;

        /// <summary>
        /// Cancelled on disposal; it ends the upload loop, its delays and any server call in
        /// flight, as well as the user-id lookup in AddAsync.
        /// </summary>
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        /// <summary>
        /// Background loop started by the constructor; DisposeManaged waits on it.
        /// </summary>
        private Task uploadTask;
        private readonly JsonSerializerSettings jsonSerializerSettings;

        /// <summary>
        /// Files awaiting upload, in order; Restore, AddAsync and failed attempts fill it and the
        /// loop drains it. It is a concurrent queue because AddAsync runs on caller threads while
        /// the loop dequeues.
        /// </summary>
        private readonly ConcurrentQueue<FileInfo> accountingFiles = new ConcurrentQueue<FileInfo>();

        public AccountingUploadManager(ISystemConfiguration systemConfiguration,
            IUniflowOnlineAuthenticatedServer uniflowOnlineServer,
            IPeerAuthorizationService peerAuthorizationService,
            INameService nameService,
            ILogger logger)
        {
            systemConfiguration.ThrowIfNull(nameof(systemConfiguration));
            uniflowOnlineServer.ThrowIfNull(nameof(uniflowOnlineServer));
            peerAuthorizationService.ThrowIfNull(nameof(peerAuthorizationService));
            nameService.ThrowIfNull(nameof(nameService));
            logger.ThrowIfNull(nameof(logger));

            this.systemConfiguration = systemConfiguration;
            this.uniflowOnlineServer = uniflowOnlineServer;
            this.peerAuthorizationService = peerAuthorizationService;
            this.nameService = nameService;
            this.logger = logger;
            // StrongTypeJsonConverter and StringEnumConverter take effect when the loop
            // deserializes stored requests.
            jsonSerializerSettings = new JsonSerializerSettings()
            {
                Converters =
                {
                    new StrongTypeJsonConverter(),
                    new Newtonsoft.Json.Converters.StringEnumConverter()
                }
            };

            this.logger.Debug("Starting accounting upload manager...");

            // Created before Restore because enumerating a missing directory would throw; Create
            // does nothing when the folder already exists.
            this.systemConfiguration.LocalUploadFolder.Create();
            // Requeues files from an earlier run that were never deleted, that is, never confirmed
            // as uploaded.
            Restore();
            StartUpload();
        }

        public async Task AddAsync(IPrintJobInfo printJobInfo)
        {
            printJobInfo.ThrowIfNull(nameof(printJobInfo));

            logger.Debug($"Preparing accounting upload for print job '{printJobInfo.GlobalId}'...");

            // Requires the concrete PrintJobInfo type; any other IPrintJobInfo implementation
            // throws InvalidCastException here.
            var printJobInfoImplementation = (PrintJobInfo)printJobInfo;
            var userId = await peerAuthorizationService.GetUserIdAsync(cancellation.Token);
            var request = GenerateRequest(printJobInfoImplementation, userId);

            // The file name is the job's GlobalId plus the configured extension, e.g. GlobalId abc
            // and extension json give abc.json; CreateText overwrites an existing file of that
            // name.
            var requestFile = new FileInfo(Path.Combine(systemConfiguration.LocalUploadFolder.FullName, $"{printJobInfo.GlobalId}.{systemConfiguration.AccountingFileExtension}"));
            var requestWriter = requestFile.CreateText();
            try
            {
                await requestWriter.WriteAsync(JsonConvert.SerializeObject(request));
            }
            finally
            {
                if (requestWriter != null)
                {
                    await requestWriter.DisposeAsync();
                }
            }

            // Queued only after the writer is disposed, so the loop cannot open a half-written
            // file.
            accountingFiles.Enqueue(requestFile);
        }

        protected override void DisposeManaged()
        {
            logger.Debug("Stopping accounting upload manager...");

            // Cancel first so the loop leaves its delay or server call; WaitAll then blocks the
            // disposing thread until the task has finished.
            cancellation.Cancel();
            Task.WaitAll(uploadTask);

            logger.Debug("Stopped accounting upload manager.");
        }

        private AccountingUploadRequest GenerateRequest(PrintJobInfo printJobInfo, Guid userId)
        {
            // JobInfo is a nested initializer, so its properties are set on the instance the new
            // request already holds, which must therefore be non-null after construction; Id.Value
            // throws InvalidOperationException when the job has no Id, and a missing DeviceId is
            // sent as the empty Guid string.
            return new AccountingUploadRequest
            {
                PrintedTime = printJobInfo.Time,
                JobInfo =
                {
                    PrinterName = printJobInfo.PrinterName,
                    PrintJobName = printJobInfo.Name,
                    PrintJobId = printJobInfo.Id.Value,
                    UserId = userId,
                    UserName = nameService.UserName,
                    HostName = nameService.HostName,
                    PrinterId = printJobInfo.DeviceId?.ToString() ?? Guid.Empty.ToString()
                },
                ServiceDetails = printJobInfo.AnalysisResult.Result.ServicesUsage.Select(su =>
                    new DocumentServiceDetail { ServiceCode = su.ServiceCode, Cardinality = su.Cardinality }).ToList()
            };
        }

        private void Restore()
        {
            // Matches only files with the configured extension directly in the folder, not in
            // subfolders.
            foreach (var accountingFile in
                systemConfiguration.LocalUploadFolder.EnumerateFiles($"*.{systemConfiguration.AccountingFileExtension}"))
            {
                accountingFiles.Enqueue(accountingFile);
            }
        }

        private void StartUpload()
        {
            // Runs on the thread pool until cancellation and takes one file at a time, so uploads
            // happen strictly one after another.
            uploadTask = Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        // An empty queue is checked again every five seconds, so a newly added
                        // file waits up to that long.
                        if (accountingFiles.TryDequeue(out var requestFile))
                        {
                            try
                            {
                                logger.Debug($"Trying to upload '{requestFile.FullName}'...");

                                var requestReader = new JsonTextReader(requestFile.OpenText());
                                try
                                {
                                    // A new serializer is built for each file from the shared
                                    // settings.
                                    var request =
                                        JsonSerializer.Create(jsonSerializerSettings).Deserialize<AccountingUploadRequest>(requestReader);
                                    var response = await uniflowOnlineServer.SendAccountingDataUploadRequestAsync(request, cancellation.Token);

                                    logger.Debug($"Upload of '{requestFile.FullName}' triggered server-side task '{response.Id}'.");
                                }
                                finally
                                {
                                    if (requestReader != null)
                                    {
                                        ((IDisposable)requestReader).Dispose();
                                    }
                                }

                                // Deleted only after the server has answered; if the send or the
                                // delete throws, the catch below requeues the file, so a file
                                // whose delete failed can be sent again.
                                requestFile.Delete();

                                logger.Debug($"Successfully uploaded '{requestFile.FullName}'.");
                            }
                            catch (Exception exception) when (!(exception is OperationCanceledException && cancellation.IsCancellationRequested))
                            {
                                // The filter lets an OperationCanceledException caused by disposal
                                // escape to the outer catch, which ends the loop quietly; every
                                // other failure, including a cancellation this class did not
                                // request, is logged here and retried.
                                logger.Error(exception, $"Failed to upload '{requestFile.FullName}': {exception.Message}");
                                logger.Debug($"Details: {exception}");

                                // Goes to the back of the queue, so other pending files are tried
                                // before this one again.
                                accountingFiles.Enqueue(requestFile);

                                // If disposal cancels this delay, the resulting exception leaves
                                // the catch and ends the loop.
                                await Task.Delay(RetryDelay, cancellation.Token);
                            }
                        }
                        else
                        {
                            await Task.Delay(TimeSpan.FromSeconds(5), cancellation.Token);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception exception)
                {
                    // Reached only for an exception outside the per-file handler, such as one from
                    // the idle delay; the loop then stops for good and queued files stay on disk.
                    logger.Fatal($"Accounting upload manager terminated abnormally: {exception.Message}");
                    logger.Debug($"Details: {exception}");
                }
            }, cancellation.Token);
        }
    }
}
