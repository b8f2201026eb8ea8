/*
 * Pairs an authorization secret with its authorization URL; both must be set when the object is
 * initialized.
 */
namespace FenriVo.SmartClient.Shared.Logic.Peer;

public sealed class AuthorizationRetrievalInformation
{
    public required AuthorizationSecret Secret
    {
        get;
        init;
    }
    public required AuthorizationUrl AuthorizationUrl
    {
        get;
        init;
    }

}
