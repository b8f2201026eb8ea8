/*
 * Holds the default and verbose NLog levels, which private string properties serialize as level
 * names under the keys Default and Verbose. When read back, a value may be either a level name or
 * an ordinal number.
 */
using Newtonsoft.Json;
using NLog;
using FenriVo.SmartClient.Shared.Logic.Configuration;

namespace FenriVo.SmartClientMac.Logic.Configuration.Internal
{
    public class LoggingConfiguration : ILoggingConfiguration
    {
        [JsonConstructor]
        public LoggingConfiguration()
        {
        }

        [JsonIgnore]
        public LogLevel Default { get; private set; }

        [JsonIgnore]
        public LogLevel Verbose { get; private set; }

        /// <summary>
        /// A null name is left out when writing, and a missing key sets the level to null when
        /// reading.
        /// </summary>
        [JsonProperty(nameof(Default), DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        private string SerializedDefault
        {
            get => Default?.Name;
            set => Default = value == null ? null : ParseLogLevel(value);
        }

        [JsonProperty(nameof(Verbose), DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        private string SerializedVerbose
        {
            get => Verbose.Name;
            set => Verbose = value == null ? null : ParseLogLevel(value);
        }

        /// <summary>
        /// Used where no file provides levels: Warn for the default level and Trace for the verbose
        /// level.
        /// </summary>
        public static LoggingConfiguration CreateDefault()
        {
            return new LoggingConfiguration
            {
                Default = LogLevel.Warn,
                Verbose = LogLevel.Trace
            };
        }

        private static LogLevel ParseLogLevel(string value)
        {
            // For example, "2" parses as an integer and is taken as an ordinal, while "Info" is
            // looked up by name.
            return int.TryParse(value, out var ordinal) ? LogLevel.FromOrdinal(ordinal) : LogLevel.FromString(value);
        }
    }
}
