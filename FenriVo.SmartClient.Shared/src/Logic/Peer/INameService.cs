/*
 * Names of the local user, host and domain, plus the fully qualified name.
 */
namespace FenriVo.SmartClient.Shared.Logic.Peer;

public interface INameService
{
    string UserName { get; }
    string HostName { get; }
    string DomainName { get; }
    string FQDN { get; }
}
