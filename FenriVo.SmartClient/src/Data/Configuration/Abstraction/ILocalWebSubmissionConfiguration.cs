namespace FenriVo.SmartClient.Data.Configuration.Abstraction
{
    using JetBrains.Annotations;

    /// <summary>
    /// Central interface for accessing local web submission configuration values.
    /// </summary>
    [PublicAPI("This is a central interface for TDP-controlling code to access all local web submission configuration values.")]
    public interface ILocalWebSubmissionConfiguration
    {
        /// <summary>Gets the WebSubmission server app id.</summary>
        string AppId { get; }

        /// <summary>Gets the Rsa private key.</summary>
        string RsaPrivateKey { get; }

        /// <summary>Gets the Rsa public key.</summary>
        string RsaPublicKey { get; }
    }
}
