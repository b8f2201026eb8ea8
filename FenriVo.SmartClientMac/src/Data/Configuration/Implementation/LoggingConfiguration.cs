/*
 * Holds two NLog levels, a default level and a verbose level. In JSON they are stored as strings,
 * through private properties, because the LogLevel objects themselves are marked to be ignored. A
 * stored string may be a level name or an ordinal number. CreateDefault gives Warn and Trace,
 * while the plain constructor leaves both levels null.
 */
using Newtonsoft.Json;

using FenriVo.SmartClient.Data.Configuration.Abstraction;

using NLog;

namespace FenriVo.SmartClientMac.Data.Configuration.Implementation
{
    public class LoggingConfiguration : ILoggingConfiguration
    {
        [JsonIgnore]
        public LogLevel Default { get; private set; }

        [JsonIgnore]
        public LogLevel Verbose { get; private set; }

        /// <summary>
        /// IgnoreAndPopulate leaves a null level out when writing. When reading, a missing member
        /// is treated as its default, null, and that maps to a null level.
        /// </summary>
        [JsonProperty("Default", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        private string SerializedDefault
        {
            get
            {
                return Default?.Name;
            }
            set
            {
                Default = value == null ? null : ParseLogLevel(value);
            }
        }

        [JsonProperty("Verbose", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        private string SerializedVerbose
        {
            get
            {
                return Verbose.Name;
            }
            set
            {
                Verbose = value == null ? null : ParseLogLevel(value);
            }
        }

        [JsonConstructor]
        public LoggingConfiguration()
        {
        }

        public static LoggingConfiguration CreateDefault()
        {
            return new LoggingConfiguration
            {
                Default = LogLevel.Warn,
                Verbose = LogLevel.Trace
            };
        }

        /// <summary>
        /// A numeric string is read as an NLog ordinal, so "3" becomes Warn. Any other string is
        /// looked up by name, for example "Info".
        /// </summary>
        private static LogLevel ParseLogLevel(string value)
        {
            int intValue;
            return int.TryParse(value, out intValue) ? LogLevel.FromOrdinal(intValue) : LogLevel.FromString(value);
        }
    }
}
