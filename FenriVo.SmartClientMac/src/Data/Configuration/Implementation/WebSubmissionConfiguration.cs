/*
 * Reads the shared web submission settings from websubmission.conf: a URL, whether to upload CPS,
 * and whether to use the handshake protocol. The public constructor loads the file and rejects it
 * if the URL is blank. CreateNew starts an empty instance that saves itself to the file whenever
 * Update is called.
 */
using Newtonsoft.Json;
using FenriVo.SmartClient.Data.Configuration.Abstraction;
using FenriVo.Utility.Contracts;
using System;
using System.IO;

namespace FenriVo.SmartClientMac.Data.Configuration.Implementation
{
    internal class WebSubmissionConfiguration : Configuration, IWebSubmissionConfiguration, IWebSubmissionConfigurationUpdater
    {
        [JsonProperty("Url")]
        public string Url { get; private set; }

        [JsonProperty("UploadCps")]
        public bool UploadCps { get; private set; }

        [JsonProperty("UseHandshakeProtocol")]
        public bool UseHandshakeProtocol { get; private set; }

        /// <summary>
        /// The file is loaded by the private constructor first. Only after that does the blank-URL
        /// check run, raising InvalidDataException with the file path.
        /// </summary>
        public WebSubmissionConfiguration(ISystemConfiguration systemConfiguration) : this(systemConfiguration, false)
        {
            if (String.IsNullOrWhiteSpace(Url))
            {
                throw new InvalidDataException(String.Format("Web Submission configuration file '{0}' is invalid.", systemConfiguration.WebSubmissionConfigurationPath));
            }
        }
        /// <summary>
        /// Only the create path attaches Save to ConfigurationChanged. The load path only reads the
        /// file.
        /// </summary>
        private WebSubmissionConfiguration(ISystemConfiguration systemConfiguration, bool create) : base(FilePermission.ReadAllWriteOwner)
        {
            if (create)
            {
                systemConfiguration.WebSubmissionConfigurationFolder.Create();
                ConfigurationChanged += (sender, args) => Save(systemConfiguration.WebSubmissionConfigurationPath);
            }
            else
            {
                Load(systemConfiguration.WebSubmissionConfigurationPath);
            }
        }

        /// <summary>
        /// The folder is created, and DirectoryInfo.Create does nothing if it already exists. No
        /// file is written until the first Update.
        /// </summary>
        public static WebSubmissionConfiguration CreateNew(ISystemConfiguration systemConfiguration)
        {
            return new WebSubmissionConfiguration(systemConfiguration, true);
        }
        /// <summary>
        /// The URL must not be blank, or ArgumentException is thrown. All three values are replaced
        /// together before one change notification.
        /// </summary>
        public void Update(string url, bool uploadCps, bool useHandshakeProtocol)
        {
            Contract.Requires<ArgumentException>(!String.IsNullOrWhiteSpace(url));

            Url = url;
            UploadCps = uploadCps;
            UseHandshakeProtocol = useHandshakeProtocol;

            NotifyConfigurationChanged();
        }
    }
}
