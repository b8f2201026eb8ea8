/*
 * Holds the installation-wide peer settings from peer.conf. These are the authorization key
 * length, the credentials renewal period, a manual-authorization flag and the domain name. As with
 * web submission, the public constructor loads the file and requires a domain name. CreateNew
 * gives an instance that writes the file on each Update. Update validates the key length and may
 * keep current values for the two nullable arguments.
 */
using Newtonsoft.Json;

using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.Utility.Contracts;

using System;
using System.IO;

namespace FenriVo.SmartClientMac.Logic.Configuration.Internal
{
    /// <summary>
    /// This contains all settings that are never changed.
    /// They will be generated while installing.
    /// </summary>
    internal sealed class PeerConfiguration : FileBasedConfiguration, IPeerConfiguration, IPeerConfigurationUpdater
    {
        /// <summary>
        /// After loading, a blank domain name makes the whole file invalid and throws
        /// InvalidDataException.
        /// </summary>
        public PeerConfiguration(ISystemConfiguration systemConfiguration) : this(systemConfiguration, false)
        {
            if (String.IsNullOrWhiteSpace(UniFlowOnlineDomainName))
            {
                throw new InvalidDataException(String.Format("Peer configuration file '{0}' is invalid.", systemConfiguration.PeerConfigurationPath));
            }
        }

        [JsonProperty("AuthorizationKeyLength")]
        public uint AuthorizationKeyLength { get; private set; } = 2048;

        [JsonProperty("CredentialsRenewalPeriod")]
        public uint CredentialsRenewalPeriod { get; private set; } = 40320; // 4 weeks = 4 [weeks] * 7 [days/week] * 24 [hours/day] * 60 [minutes/hour]

        /// <summary>
        /// The key length (2048) and renewal period (40320) initializers are assigned before this
        /// body runs, so Load can replace them with stored values.
        /// </summary>
        private PeerConfiguration(ISystemConfiguration systemConfiguration, bool create) : base(FilePermission.ReadAllWriteOwner)
        {
            if (create)
            {
                systemConfiguration.PeerConfigurationFolder.Create();
                ConfigurationChanged += (sender, args) => Save(systemConfiguration.PeerConfigurationPath);
            }
            else
            {
                Load(systemConfiguration.PeerConfigurationPath);
            }
        }

        [JsonProperty("ManualAuthorization")]
        public bool ManualAuthorization { get; private set; }

        /// <summary>
        /// Not stored, and computed again on every read. With a period of 40320 minutes, it is 28
        /// days after the current UTC time.
        /// </summary>
        [JsonIgnore]
        public DateTime CredentialsRenewalTime
        {
            get
            {
                return DateTime.UtcNow.AddMinutes(CredentialsRenewalPeriod);
            }
        }

        [JsonProperty("UniFlowOnlineDomainName")]
        public string UniFlowOnlineDomainName { get; private set; }

        public static PeerConfiguration CreateNew(ISystemConfiguration systemConfiguration)
        {
            return new PeerConfiguration(systemConfiguration, true);
        }

        /// <summary>
        /// A null key length or a null manual flag keeps the current value. The renewal period and
        /// the domain name are always replaced.
        /// </summary>
        public void Update(uint? authorizationKeyLength, bool? manualAuthorization, uint credentialsRenewalPeriod, string uniFlowOnlineDomainName)
        {
            // A given key length must be 1024 to 16384 and a multiple of 8. For example, 3072
            // passes, 1000 is out of range, and 2050 fails the second check because 2050 % 8 = 2.
            Contract.Requires<ArgumentOutOfRangeException>(authorizationKeyLength == null || authorizationKeyLength >= 1024 && authorizationKeyLength <= 16384);
            Contract.Requires<ArgumentException>(authorizationKeyLength == null || authorizationKeyLength % 8 == 0);
            Contract.Requires<ArgumentException>(!String.IsNullOrWhiteSpace(uniFlowOnlineDomainName));

            AuthorizationKeyLength = authorizationKeyLength ?? AuthorizationKeyLength;
            ManualAuthorization = manualAuthorization ?? ManualAuthorization;
            CredentialsRenewalPeriod = credentialsRenewalPeriod;
            UniFlowOnlineDomainName = uniFlowOnlineDomainName;

            NotifyConfigurationChanged();
        }
    }
}
