/*
 * Reads per-machine logging settings from a JSON file that all users can read; it only loads and
 * never subscribes to saving.
 */
using Newtonsoft.Json;
using FenriVo.SmartClient.Shared.Logic.Configuration;

namespace FenriVo.SmartClientMac.Logic.Configuration.Internal
{
    /// <summary>
    /// The class represents local peer configuration in the version for Mac.
    /// </summary>
    internal sealed class LocalConfiguration : FileBasedConfiguration, ILocalConfiguration
    {
        private LoggingConfiguration logging;

        public LocalConfiguration(ISystemConfiguration systemConfiguration)
            : base(FilePermission.ReadAllWriteOwner)
        {
            // Set before loading, so an absent file or Logging section still leaves a non-null
            // object; the setter's cast means only LoggingConfiguration instances can be assigned.
            Logging = new LoggingConfiguration();

            LoadWithFallback(systemConfiguration.LocalConfigurationPath);
        }

        [JsonProperty(nameof(Logging))]
        public ILoggingConfiguration Logging
        {
            get => logging;
            set => logging = (LoggingConfiguration)value;
        }
    }
}
