/*
 * App id and RSA key pair, held as strings, for local web submission.
 */
namespace FenriVo.SmartClient.Shared.Logic.Configuration;

public interface ILocalWebSubmissionConfiguration
{
    string AppId { get; }

    string RsaPrivateKey { get; }

    string RsaPublicKey { get; }
}
