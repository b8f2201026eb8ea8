/*
 * The web submission URL and two protocol flags, read-only here and set together through the
 * updater.
 */
namespace FenriVo.SmartClient.Shared.Logic.Configuration;

public interface IWebSubmissionConfiguration
{
    string Url { get; }

    bool UploadCps { get; }

    bool UseHandshakeProtocol { get; }
}

public interface IWebSubmissionConfigurationUpdater
{
    void Update(string url, bool uploadCps, bool useHandshakeProtocol);
}
