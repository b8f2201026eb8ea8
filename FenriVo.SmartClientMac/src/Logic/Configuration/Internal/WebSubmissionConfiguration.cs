/*
 * Holds the web submission URL and two upload flags in a file that everyone may read but only its
 * owner may write. The public constructor loads the existing file and rejects it when the URL is
 * blank. CreateNew instead creates the folder, skips loading and subscribes a handler that saves
 * on every change. Update checks the URL, sets all three values and raises the change
 * notification, so only instances made by CreateNew write the file.
 */
using System.IO;
using Newtonsoft.Json;
using FenriVo.SmartClient.Shared.Logic;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.Utility.Contracts;

namespace FenriVo.SmartClientMac.Logic.Configuration.Internal;

internal class WebSubmissionConfiguration : FileBasedConfiguration, IWebSubmissionConfiguration,
    IWebSubmissionConfigurationUpdater
{
    public WebSubmissionConfiguration(ISystemConfiguration systemConfiguration) : this(systemConfiguration, false)
    {
        // Runs after the chained constructor has loaded the file, so a missing or incomplete file
        // shows up here as a blank Url.
        if (string.IsNullOrWhiteSpace(Url))
        {
            throw new InvalidDataException($"Web Submission configuration file '{systemConfiguration.WebSubmissionConfigurationPath}' is invalid.");
        }
    }

    private WebSubmissionConfiguration(ISystemConfiguration systemConfiguration, bool create) : base(FilePermission.ReadAllWriteOwner)
    {
        if (create)
        {
            systemConfiguration.WebSubmissionConfigurationFolder.Create();
            ConfigurationChanged += (_, _) =>
            {
                SaveWithFallback(systemConfiguration.WebSubmissionConfigurationPath);
            };
        }
        else
        {
            LoadWithFallback(systemConfiguration.WebSubmissionConfigurationPath);
        }
    }

    [JsonProperty("Url")]
    public string Url { get; private set; } = null!;

    [JsonProperty("UploadCps")]
    public bool UploadCps { get; private set; }

    [JsonProperty("UseHandshakeProtocol")]
    public bool UseHandshakeProtocol { get; private set; }


    public static WebSubmissionConfiguration CreateNew(ISystemConfiguration systemConfiguration)
    {
        return new WebSubmissionConfiguration(systemConfiguration, true);
    }

    public void Update(string url, bool uploadCps, bool useHandshakeProtocol)
    {
        // A null, empty or whitespace URL is rejected before any value changes.
        Contract.Requires<ArgumentException>(!string.IsNullOrWhiteSpace(url));

        Url = url;
        UploadCps = uploadCps;
        UseHandshakeProtocol = useHandshakeProtocol;
        NotifyConfigurationChanged();
    }
}
