/*
 * An NLog target that keeps rendered log lines in a thread-safe in-memory queue and drops the
 * oldest once LineLimit is exceeded.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using NLog;
using NLog.Targets;

namespace FenriVo.SmartClient.Shared.Infrastructure.Logging;

[Target("LimitedMemory")]
public sealed class LimitedMemoryTarget : TargetWithLayout
{
    private readonly ConcurrentQueue<string> logs;

    public LimitedMemoryTarget()
    {
        logs = new ConcurrentQueue<string>();
        LineLimit = 10000;
    }

    public IEnumerable<string> Logs => logs;

    public int LineLimit { get; set; }

    public static void Register()
    {
        Register<LimitedMemoryTarget>("LimitedMemory");
    }

    protected override void Write(LogEventInfo logEvent)
    {
        var message = Layout.Render(logEvent);
        logs.Enqueue(message);
        // At most one line is dropped per write. With a limit of 10000, the 10001st line removes
        // the first.
        if (logs.Count > LineLimit)
            logs.TryDequeue(out _);
    }
}
