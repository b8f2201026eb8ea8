/*
 * Supplies user, host and domain names for this peer, taking the full name from configuration when
 * set and from DNS otherwise.
 */
namespace FenriVo.SmartClient.Shared.Logic.Peer.Internal;

using System.Linq;
using System.Net;
using FenriVo.SmartClient.Shared.Logic.Configuration;

internal sealed class NameService : INameService
{
    private readonly IGlobalConfiguration globalConfiguration;

    public NameService(IGlobalConfiguration globalConfiguration)
    {
        this.globalConfiguration = globalConfiguration;
    }

    public string UserName => global::System.Environment.UserName;

    /// <summary>
    /// "pc1.corp.local" gives "pc1"; a dotless name is returned whole.
    /// </summary>
    public string HostName => FQDN.Split('.').First();

    /// <summary>
    /// "pc1.corp.local" gives "corp.local"; a dotless name gives an empty string.
    /// </summary>
    public string DomainName => string.Join(".", FQDN.Split('.').Skip(1));

    public string FQDN
    {
        get
        {
            // Null or empty configuration triggers a DNS lookup on every access.
            if (string.IsNullOrEmpty(this.globalConfiguration.FQDN))
            {
                return Dns.GetHostEntry(Dns.GetHostName()).HostName;
            }

            return this.globalConfiguration.FQDN;
        }
    }
}
