/*
 * Renders the operating-system user name of the running process into each log line, registered
 * under "scusername".
 */
using System;
using System.Text;
using NLog;
using NLog.Config;
using NLog.LayoutRenderers;

namespace FenriVo.SmartClient.Shared.Infrastructure.Logging;

[LayoutRenderer("scusername")]
[ThreadAgnostic]
public class SmartClientUserNameLayoutRenderer : LayoutRenderer
{
    protected override void Append(StringBuilder builder, LogEventInfo logEvent)
    {
        builder.Append(Environment.UserName);
    }
}
