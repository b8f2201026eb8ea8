/*
 * Makes sure NLog has the diagnostic in-memory target that core and client logging share, adding a
 * fallback when the loaded configuration lacks it, and shuts NLog down on cleanup.
 */
using NLog;
using NLog.Conditions;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using FenriVo.SmartClient.Infrastructure.Configuration;
using FenriVo.SmartClient.Infrastructure.Logging;

namespace FenriVo.SmartClientMac.Helpers
{
    public static class Logging
    {
        // Keep names in sync between core logging and client logging of Mac
        public static string DiagnosticLogName = "diagnostic";

        public static void Initialize()
        {
            // The cast throws if a target of another type is registered under the same name.
            LimitedMemoryTarget diagnosticTarget =
                (LimitedMemoryTarget)LogManager.Configuration.FindTargetByName(DiagnosticLogName);
            if (diagnosticTarget == null)
            {
                // fallback logging
                LimitedMemoryTarget target = new LimitedMemoryTarget
                {
                    Name = DiagnosticLogName,
                    Layout =
                        "${longdate:universalTime=True} [${pad:padding=-5:inner=${level:uppercase=true}}|${pad:padding=5:inner=${threadId}}] unknown user (fallback logging): ${message}",
                    LineLimit = 10000
                };

                LogManager.Configuration.AddTarget(target);
                // The fallback receives every level from every logger, and ReconfigExistingLoggers
                // applies the new rule to loggers created before it.
                LogManager.Configuration.AddRuleForAllLevels(target, "*");
                LogManager.ReconfigExistingLoggers();
            }
        }

        public static void Cleanup()
        {
            LogManager.Shutdown();
        }
    }
}
