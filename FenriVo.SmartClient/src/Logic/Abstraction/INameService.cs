namespace FenriVo.SmartClient.Logic.Abstraction
{
    using JetBrains.Annotations;

    /// <summary>
    /// Provides gets name properties of this machine.
    /// </summary>
    [PublicAPI("Allows access to the fully qualified domain name of the current machine.")]
    public interface INameService
    {
        /// <summary>Gets the user' name name.</summary>
        string UserName { get; }

        /// <summary>Gets the host name.</summary>
        string HostName { get; }

        /// <summary>Gets the domain name.</summary>
        string DomainName { get; }

        /// <summary>Gets the fully qualified domain name.</summary>
        string FQDN { get; }
    }
}
