/*
 * Renders the log event's timestamp converted to UTC in the round-trip "o" format; ThreadAgnostic
 * lets NLog render it off the logging thread.
 */
using System.Text;
using NLog;
using NLog.Config;
using NLog.LayoutRenderers;

namespace FenriVo.SmartClient.Shared.Infrastructure.Logging;

[LayoutRenderer("scdate")]
[ThreadAgnostic]
public class SmartClientDateLayoutRenderer : LayoutRenderer
{
    protected override void Append(StringBuilder builder, LogEventInfo logEvent)
    {
        builder.Append(logEvent.TimeStamp.ToUniversalTime().ToString(format: "o"));
    }
}
