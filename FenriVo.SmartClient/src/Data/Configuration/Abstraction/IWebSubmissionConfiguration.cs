namespace FenriVo.SmartClient.Data.Configuration.Abstraction
{
    using JetBrains.Annotations;

    /// <summary>
    /// Central interface for accessing WebSubmission specific global configuration values.
    /// </summary>
    [PublicAPI("This is a central interface for TDP-controlling code to access all WebSubmission specific global configuration values.")]
    public interface IWebSubmissionConfiguration
    {
        /// <summary>Gets the url of the WebSubmission server.</summary>
        string Url { get; }

        /// <summary>Gets a value indicating whether the CPS file available via ...\rest\1.0\settings is uploaded via the CPS file system or not.</summary>
        bool UploadCps { get; }

        /// <summary>Gets a value indicating whether the integrated handshake protocol (between UniFLOW Online WebSubmission and SMARTClient via CPCAM) is used or not.</summary>
        bool UseHandshakeProtocol { get; }
    }

    /// <summary>
    /// Central interface for updating global configuration values.
    /// </summary>
    [PublicAPI("This is a central interface for TDP-controlling code to update the global WebSubmission specific global configuration values of SMARTClient.")]
    public interface IWebSubmissionConfigurationUpdater
    {
        /// <summary>
        /// Update all global WebSubmission specific global configuration values.
        /// </summary>
        /// <param name="url">WebSubmission server url</param>
        /// <param name="uploadCps">Should the CPS file, available via ...\rest\1.0\settings be uploaded via the CPS file system?</param>
        /// <param name="useHandshakeProtocol">Should the handshake protocol between UniFLOW Online WebSubmission and SMARTClient via CPCAM be used?</param>
        void Update(string url, bool uploadCps, bool useHandshakeProtocol);
    }
}
