/*
 * Holds print jobs that arrive on monitored printers until they are printed, accounted or deleted.
 * Add moves each new spool file into a local folder under a generated global id and starts a
 * background task. That task analyzes the file through the native library, writes a JSON info file
 * and, for accounting-only printers, uploads accounting and releases the job. Print and Delete
 * only queue an output printer or set a flag in the shared info dictionary; a loop started by the
 * constructor acts on them and prunes infos whose job is gone. Disposal cancels the loop and waits
 * for all tasks.
 */
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using NLog;
using FenriVo.SmartClient.Shared.Infrastructure.Json.Converters;
using FenriVo.SmartClient.Shared.Infrastructure.Native;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Events;
using FenriVo.Utility.Linq;
using FenriVo.Utility.System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using IO = System.IO;

namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring.Internal
{
    internal sealed class PrintJobManager : ManagedResource, IPrintJobManager
    {
        /// <summary>
        /// Seconds the processing loop waits between passes over the infos.
        /// </summary>
        private const int PrintJobMaintenanceInterval = 5;
        /// <summary>
        /// Seconds of accumulated waiting between synchronizations: Synchronize runs once six
        /// 5-second waits (30 seconds) have added up, and then the counter starts again at zero.
        /// </summary>
        private const int PrintJobSynchronizationInterval = 30;
        private readonly IPrinterMonitoringManager printerMonitoringManager;
        private readonly IAccountingUploadManager uploadManager;
        private readonly IPrintSystem printSystem;
        private readonly ISystemConfiguration systemConfiguration;
        private readonly ILogger logger;
        private readonly JsonSerializerSettings jsonSerializerSettings;
        /// <summary>
        /// Running creation tasks, keyed by native job id. Add uses this to hold a job that arrives
        /// again while it is still being analyzed, and disposal waits on the tasks left in it.
        /// </summary>
        private readonly ConcurrentDictionary<PrintJobId, Task> creationTasks = new();
        /// <summary>
        /// Infos keyed by global id. Add, the creation tasks, the processing loop, the monitoring
        /// handler and the public queries all use it, and they run on different threads.
        /// </summary>
        private readonly ConcurrentDictionary<GlobalPrintJobId, PrintJobInfo> infos = new();
        /// <summary>
        /// Cancelled once in DisposeManaged: it ends the loop's delay, stops running raw prints and
        /// keeps Task.Run work that has not yet started from starting.
        /// </summary>
        private readonly CancellationTokenSource cancellation = new();
        /// <summary>
        /// Set once by StartProcessing; DisposeManaged waits on it.
        /// </summary>
        private Task processingTask;

        public PrintJobManager(
            IPrinterMonitoringManager printerMonitoringManager,
            IAccountingUploadManager uploadManager,
            IPrintSystem printSystem,
            ISystemConfiguration systemConfiguration,
            ILogger logger)
        {
            printerMonitoringManager.ThrowIfNull(nameof(printerMonitoringManager));
            uploadManager.ThrowIfNull(nameof(uploadManager));
            printSystem.ThrowIfNull(nameof(printSystem));
            systemConfiguration.ThrowIfNull(nameof(systemConfiguration));
            logger.ThrowIfNull(nameof(logger));
            this.printerMonitoringManager = printerMonitoringManager;
            this.uploadManager = uploadManager;
            this.printSystem = printSystem;
            this.systemConfiguration = systemConfiguration;
            this.logger = logger;
            // The same converters are used to write info files, to restore them and to read the
            // native analysis result, so all three agree on strong types and enum names.
            jsonSerializerSettings = new JsonSerializerSettings
            {
                Converters = { new StrongTypeJsonConverter(), new StringEnumConverter() }
            };

            // Order matters: the folder must exist before Restore enumerates it, infos are
            // restored before the loop starts reading them, and the handler is subscribed last.
            logger.Info("Starting print job manager...");
            systemConfiguration.LocalPrintJobFolder.Create();
            Restore();
            // Every active job on a monitored printer is released here, before any new arrival is
            // handled.
            RestartPrintJobs(printSystem);
            StartProcessing();
            printerMonitoringManager.MonitoringChanged += PrinterMonitoringChanged;
        }
        public PrintJobOperation Add(IPrintJob printJob, IO.FileInfo spoolFilePath)
        {
            printJob.ThrowIfNull(nameof(printJob));
            spoolFilePath.ThrowIfNull(nameof(spoolFilePath));
            try
            {
                // Already available information?
                var printerName = printJob.UsingPrinter(printer => printer.DescriptiveName);
                // The monitoring kind is read once here and passed to the creation task, which
                // uses it to decide whether to account and release.
                var monitoringKind = printJob.UsingPrinter(printer => printerMonitoringManager.GetMonitoringKind(printer));
                logger.Info($"Print job {printJob.Id} has arrived on printer '{printerName}'.");
                // Infos are keyed by global id, so finding the one for a native id means scanning
                // all values.
                var info = infos.Values.FirstOrDefault(i => printJob.Id.Equals(i.Id));

                // Pass through print job?
                if (!printJob.IsActive || monitoringKind == PrinterMonitoringKind.NoMonitoring || monitoringKind == PrinterMonitoringKind.AccountingOnly && info != null)
                {
                    logger.Info($"Print job {printJob.Id} will be released.");
                    if (info != null)
                        DeleteInfo(info); // in case of accounting only mode with recently rebooted and giving local agent application
                    return PrintJobOperation.Release;
                }

                // Secure print job already processed?
                if (info != null)
                {
                    logger.Debug($"Secure print job {printJob.Id} must still be held.");
                    return PrintJobOperation.Hold;
                }

                // Arrived just twice?
                if (creationTasks.ContainsKey(printJob.Id))
                {
                    logger.Error($"Print job {printJob.Id} arrived twice... ignored.");
                    return PrintJobOperation.Hold;
                }

                // Global id is transient only
                logger.Debug($"Arrived print job {printJob.Id} will be analyzed.");
                var globalId = GlobalPrintJobId.Generate();
                // FileInfo.MoveTo repoints spoolFilePath to the new location, so the task and the
                // finally block below both act on the local copy.
                var localSpoolFilePath = GetLocalSpoolFilePath(globalId);
                spoolFilePath.MoveTo(localSpoolFilePath.FullName);

                // Create information asynchronously
                if (!creationTasks.TryAdd(printJob.Id, CreateInfoAsync(globalId, printJob.Clone(), spoolFilePath, monitoringKind)))
                    throw new InvalidOperationException($"Failed to create managed print job {printJob.Id}.");
                spoolFilePath = null; // ownership transferred to CreateInfoAsync

                // Handled invisibly
                return PrintJobOperation.Hold;
            }
            finally
            {
                // The spool file is deleted on the release and hold paths and on any exception; it
                // is kept only when the job has been handed to a creation task.
                spoolFilePath?.Delete();
            }
        }
        public IPrintJobInfo? TryGetInfo(GlobalPrintJobId globalId)
        {
            globalId.ThrowIfNull(nameof(globalId));
            // Infos flagged for deletion count as absent, so Print and Delete reject them too.
            return infos.TryGetValue(globalId, out var info) && !info.ShallBeDeleted ? info : null;
        }
        public IReadOnlyCollection<IPrintJobInfo> EnumerateInfos()
        {
            // Returns a snapshot list, so later changes to the dictionary do not affect the
            // caller.
            return infos.Values.Where(info => !info.ShallBeDeleted).ToList();
        }
        /// <summary>
        /// Only queues the output printer; the loop sends the file within one maintenance interval.
        /// Each call queues another print, and each successful print adds another accounting
        /// upload.
        /// </summary>
        public void Print(GlobalPrintJobId globalId, string outputPrinter)
        {
            var info = TryGetInfo(globalId) as PrintJobInfo;
            if (info == null || !info.HasSpoolFile)
                throw new InvalidOperationException($"Spool file for print job '{globalId}' is not available.");
            info.OutputPrinters.Enqueue(outputPrinter);
            logger.Debug($"Marked print job '{globalId}' ({info.SpoolFilePath}) to be printed to '{outputPrinter}'.");
        }
        public void Delete(GlobalPrintJobId globalId)
        {
            var info = TryGetInfo(globalId) as PrintJobInfo;
            if (info == null) 
                throw new InvalidOperationException($"Cannot find information about print job '{globalId}'.");
            // Only flags the info. The loop first sends any queued prints and then deletes the
            // info, its files and the native job, unless a print failed, which clears the flag.
            info.ShallBeDeleted = true;
            logger.Debug($"Marked print job '{globalId}' ({info.SpoolFilePath}) to be deleted.");
        }
        protected override void DisposeManaged()
        {
            logger.Info("Stopping print job manager...");
            // Unsubscribing first stops the handler from touching jobs while the tasks wind down.
            printerMonitoringManager.MonitoringChanged -= PrinterMonitoringChanged;
            cancellation.Cancel();
            // Waits for every creation task still in the dictionary and for the processing loop,
            // which ends by catching the cancellation.
            Task.WaitAll(creationTasks.Values.Concat(processingTask).ToArray());
            logger.Info("Stopped print job manager.");
        }
        private static void RestartPrintJobs(IPrintSystem printSystem)
        {
            // The printer list and each job list are disposed after use.
            using (var printers = printSystem.GetPrinters())
                foreach (var printer in printers.Where(p => p.IsMonitored))
                    RestartPrintJobs(printer);
        }
        private static void RestartPrintJobs(IPrinter printer)
        {
            using (var printJobs = printer.GetActiveJobs())
                foreach (var printJob in printJobs)
                    printJob.Release();
        }
        #region PrintJob
        [DllImport(PrintSystem.DllFileName, CharSet = CharSet.Unicode)]
        private static extern IntPtr SpoolFile_Analyze(string path);
        /// <summary>
        /// The native analyzer returns a JSON string, which Wrapper.UnwrapString turns into a
        /// managed string; it is then deserialized with the shared settings.
        /// </summary>
        private AnalysisResult AnalyzeSpoolFile(IO.FileInfo path)
        {
            // Call native code to analyze spool file
            var rawJson = Wrapper.UnwrapString(() => SpoolFile_Analyze(path.FullName));
            return JsonConvert.DeserializeObject<AnalysisResult>(rawJson, jsonSerializerSettings);
        }
        private void Restore()
        {
            // Each info file is deserialized with the same converters used to write it; TryAdd
            // keeps the first entry if two files share a global id. An empty or unreadable file
            // (left by a crash while writing) is skipped.
            foreach (var file in systemConfiguration.LocalPrintJobFolder.EnumerateFiles($"*.{systemConfiguration.PrintJobInfoExtension}"))
            {
                try
                {
                    // Only JSON errors are caught below; other exceptions, such as I/O errors,
                    // leave Restore and the constructor.
                    using var reader = new JsonTextReader(file.OpenText());
                    var info = JsonSerializer.Create(jsonSerializerSettings).Deserialize<PrintJobInfo>(reader);
                    if (info != null)
                        infos.TryAdd(info.GlobalId, info);
                }
                catch (JsonException exception)
                {
                    logger.Error(exception, $"Failed to restore print job info '{file.Name}': {exception.Message}");
                }
            }
        }
        private void Synchronize()
        {
            try
            {
                var rawPrinters = printSystem.GetPrinters();
                // Only the first printer for each key is kept, so ToDictionary does not throw when
                // two printers share a description or name; each printer is compared with the
                // earlier ones.
                var printersByDescriptiveName = rawPrinters.Where(rp => rp == rawPrinters.First(p => GetPrinterKey(p) == GetPrinterKey(rp))).ToDictionary(p => GetPrinterKey(p), p => p);
                // An info's PrinterName, which is its printer's descriptive name at creation, is
                // matched against these keys; if no key matches, all infos with that name become
                // orphans.
                var infosByPrinterName = infos.Values.GroupBy(k => k.PrinterName).ToDictionary(g => g.Key, g => g.ToList());
                var orphanInfos = new List<PrintJobInfo>();
                foreach (var (printerName, printerInfos) in infosByPrinterName)
                {
                    if (!printersByDescriptiveName.ContainsKey(printerName))
                    {
                        orphanInfos.AddRange(printerInfos);
                        continue;
                    }
                    var printer = printersByDescriptiveName[printerName];
                    var printJobs = printer.GetAllJobs().ToDictionary(j => j.Id, j => j);
                    // Infos whose native job no longer exists on the printer, or whose job was
                    // cancelled, are orphans too.
                    orphanInfos.AddRange(printerInfos.Where(jobInfo => !printJobs.ContainsKey(jobInfo.Id) || printJobs[jobInfo.Id].Status == PrintJobStatus.Cancelled));
                }
                if (orphanInfos.Any())
                    orphanInfos.ForEach(jobInfo => DeleteInfo(jobInfo));
            }
            catch (Exception exception)
            {
                // A failure only skips this round; the next round runs after another 30 seconds.
                logger.Error(exception, "Failed to synchronize print jobs: " + exception.Message);
                logger.Debug($"Details: {exception}");
            }
        }
        #endregion
        #region Events
        private void PrinterMonitoringChanged(IPrinterMonitoringManager sender, PrinterMonitoringChangeEventArgs args) 
        {
            // Only the start and stop of monitoring are handled; other changes are ignored.
            switch (args.MonitoringChange)
            {
                case PrinterMonitoringChange.MonitoringStarted: // now monitored
                    logger.Debug("Restarting print jobs of managed printer '" + args.Printer.DescriptiveName + "'...");
                    // All active jobs of the newly monitored printer are released.
                    RestartPrintJobs(args.Printer);
                    break;
                case PrinterMonitoringChange.MonitoringStopped: // no longer monitored
                    logger.Debug("Allowing print jobs of not managed printer '" + args.Printer.DescriptiveName + "' to be printed...");
                    // Every info with a native id is looked up, across all printers, and its job
                    // is released only if it is on this printer; the infos themselves stay.
                    foreach (var info in infos.Values.Where(i => i.Id != null))
                        using (var job = printSystem.GetPrintJob(info.Id))
                            if (job.GetPrinter().Equals(args.Printer))
                                job.Release();
                    break;
            }
        }
        #endregion
        #region Create
        private Task CreateInfoAsync(GlobalPrintJobId globalId, IPrintJob printJob, IO.FileInfo spoolFilePath, PrinterMonitoringKind monitoringKind)
        {
            // Runs on the thread pool; if cancellation has already been requested, the delegate
            // never starts.
            return Task.Run(async () =>
            {
                try
                {
                    logger.Debug($"Creating information about print job {printJob.Id}...");
                    // CreateInfo writes the info file before the info is added here, so a restart
                    // can restore it even while accounting is still pending.
                    var info = CreateInfo(globalId, printJob, spoolFilePath);
                    if (!infos.TryAdd(globalId, info))
                        throw new InvalidOperationException("Failed to add information to internal dictionary.");
                    // The info stays after an accounting-only job is released. If the job arrives
                    // in Add again, the accounting-only branch there releases it and deletes this
                    // info.
                    if (monitoringKind == PrinterMonitoringKind.AccountingOnly)
                    {
                        await AccountAsync(info);
                        logger.Info($"Releasing print job {printJob.Id}...");
                        printJob.Release();
                    }
                    creationTasks.TryRemove(info.Id, out _);
                    logger.Debug($"Successfully created information about print job {printJob.Id}.");
                }
                catch (Exception exception)
                {
                    // Failures are logged and swallowed, so the task itself completes normally.
                    logger.Error(exception, $"Failed to create information about print job '{printJob.Id}'.");
                    logger.Debug($"Details: {exception}");
                }
                finally
                {
                    // Whether creation succeeded or failed, the job clone from Add is disposed
                    // here.
                    printJob.Dispose();
                }
            }, cancellation.Token);
        }
        private PrintJobInfo CreateInfo(GlobalPrintJobId globalId, IPrintJob printJob, IO.FileInfo spoolFilePath)
        {
            var infoFile = GetInfoFilePath(globalId);
            try
            {
                // AnalyzeSpoolFile runs the native analyzer on the local spool copy; the info
                // stores its result along with the spool path.
                var info = new PrintJobInfo
                {
                    GlobalId = globalId,
                    Id = printJob.Id,
                    Name = printJob.Title,
                    Time = printJob.CreationTime,
                    PrinterName = printJob.UsingPrinter(printer => printer.DescriptiveName),
                    AnalysisResult = AnalyzeSpoolFile(spoolFilePath),
                    SpoolFilePath = spoolFilePath
                };
                // The info file is named after the global id, the same name that Restore reads
                // back.
                using (var writer = infoFile.CreateText())
                    writer.Write(JsonConvert.SerializeObject(info, jsonSerializerSettings));
                return info;
            }
            catch (Exception exception)
            {
                logger.Info(exception, $"Discarding print job since print job '{globalId}' information cannot be created/stored...");
                // FileInfo.Delete does nothing for a missing file, so this cleanup works whether
                // or not the info file was written; rethrowing lets CreateInfoAsync log the
                // failure.
                infoFile.Delete();
                spoolFilePath.Delete();
                throw;
            }
        }
        #endregion
        #region Process
        private void StartProcessing()
        {
            processingTask = Task.Run(async () =>
            {
                try
                {
                    logger.Info("Starting print job processing...");
                    var syncCounter = 0;
                    while (true)
                    {
                        // ToArray takes a snapshot, so deletions during the pass do not disturb
                        // the enumeration. Printing comes before the deletion check because a
                        // failed print clears ShallBeDeleted.
                        foreach (var info in infos.Values.Where(j => j.OutputPrinters.Any() || j.ShallBeDeleted).ToArray())
                        {
                            await OutputPrintJob(info);
                            if (info.ShallBeDeleted)
                                DeletePrintJob(info);
                        }
                        if (syncCounter >= PrintJobSynchronizationInterval)
                        {
                            syncCounter = 0;
                            Synchronize();
                        }

                        // On disposal, the cancelled token makes Delay throw
                        // OperationCanceledException, which ends the loop quietly; any other
                        // exception ends the loop for good after a fatal log.
                        await Task.Delay(TimeSpan.FromSeconds(PrintJobMaintenanceInterval), cancellation.Token);
                        syncCounter += PrintJobMaintenanceInterval;
                    }
                }
                catch (OperationCanceledException)
                {
                    // ignore
                }
                catch (Exception exception)
                {
                    logger.Fatal("Print job processing terminated abnormally: " + exception.Message);
                    logger.Debug($"Details: {exception}");
                }
            }, cancellation.Token);
        }
        private async Task OutputPrintJob(PrintJobInfo info)
        {
            string outputPrinter;
            // Drains the whole queue. Each output printer gets one raw print followed by its own
            // accounting upload, so a queue of two printers yields two uploads.
            while (info.OutputPrinters.TryDequeue(out outputPrinter))
            {
                try
                {
                    logger.Debug($"Printing print job '{info.GlobalId}' ({info.SpoolFilePath}) on '{outputPrinter}'...");
                    await printSystem.PrintFileAsync(outputPrinter, info.SpoolFilePath, cancellation.Token);
                    await AccountAsync(info);
                }
                catch (Exception exception) when (!(exception is OperationCanceledException))
                {
                    logger.Error(exception, $"Failed to print and account print job '{info.GlobalId}': {exception.Message}");
                    logger.Debug($"Details: {exception}");
                    info.ShallBeDeleted = false; // skip removal
                }
            }
        }
        private void DeletePrintJob(PrintJobInfo info)
        {
            try
            {
                logger.Debug($"Deleting print job '{info.GlobalId}'...");
                // The info and its files are removed first; if removing the native job then fails,
                // only the log records it.
                DeleteInfo(info);
                if (info.Id != null)
                    using (var job = printSystem.GetPrintJob(info.Id))
                        job.Remove();
            }
            catch (Exception exception) when (!(exception is OperationCanceledException))
            {
                logger.Error(exception, $"Failed to delete print job '{info.GlobalId}': {exception.Message}");
                logger.Debug($"Details: {exception}");
            }
        }
        private Task AccountAsync(PrintJobInfo info)
        {
            logger.Debug($"Accounting print job '{info.GlobalId}'...");
            // Returns the upload task so callers can await it; the info is handed to the upload
            // manager as is.
            return uploadManager.AddAsync(info);
        }
        private void DeleteInfo(PrintJobInfo info)
        {
            // The files are deleted even when another path has already removed the entry.
            infos.TryRemove(info.GlobalId, out _);
            // FileInfo.Delete ignores missing files and SpoolFilePath may be null, so deleting an
            // info twice raises no error here.
            GetInfoFilePath(info.GlobalId).Delete();
            info.SpoolFilePath?.Delete();
        }
        #endregion

        /// <summary>
        /// Info files and spool files share the local folder and use the global id as base name,
        /// differing only by configured extension; for an id G, the info file is
        /// G.&lt;PrintJobInfoExtension&gt;.
        /// </summary>
        private IO.FileInfo GetInfoFilePath(GlobalPrintJobId globalId)
        {
            return new IO.FileInfo(IO.Path.Combine(systemConfiguration.LocalPrintJobFolder.FullName, $"{globalId}.{systemConfiguration.PrintJobInfoExtension}"));
        }
        /// <summary>
        /// Add moves incoming spool files to this path.
        /// </summary>
        private IO.FileInfo GetLocalSpoolFilePath(GlobalPrintJobId globalId)
        {
            return new IO.FileInfo(IO.Path.Combine(systemConfiguration.LocalPrintJobFolder.FullName, $"{globalId}.{systemConfiguration.SpoolFileExtension}"));
        }
        internal static string GetPrinterKey(IPrinter p)
        {
            // Only a null Description falls back to Name; an empty description is still used as
            // the key.
            return p.Description ?? p.Name;
        }
    }
}
