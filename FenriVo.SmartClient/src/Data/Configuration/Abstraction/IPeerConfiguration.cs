namespace FenriVo.SmartClient.Data.Configuration.Abstraction
{
    using System;
    using JetBrains.Annotations;

    /// <summary>
    /// Central interface for accessing peer configuration values.
    /// </summary>
    [PublicAPI("This is a central interface for TDP-controlling code to access all peer configuration values.")]
    public interface IPeerConfiguration
    {
        /// <summary>Gets the length of the Security Device Registration authorization keys.</summary>
        uint AuthorizationKeyLength { get; }

        /// <summary>Gets a value indicating manual authorization.</summary>
        bool ManualAuthorization { get; }

        /// <summary>Gets the credentials renewal period.</summary>
        uint CredentialsRenewalPeriod { get; }

        /// <summary>Gets the credentials renewal time.</summary>
        DateTime CredentialsRenewalTime { get; }

        /// <summary>Gets the UniFLOW Online domain name.</summary>
        string UniFlowOnlineDomainName { get; }
    }

    /// <summary>
    /// Central interface for updating peer configuration values.
    /// </summary>
    [PublicAPI("This is a central interface for TDP-controlling code to update the peer configuration values of SMARTClient.")]
    public interface IPeerConfigurationUpdater
    {
        /// <summary>
        /// Update all peer configuration values.
        /// </summary>
        /// <param name="authorizationKeyLength">The length of the Security Device Registration authorization key.</param>
        /// <param name="manualAuthorization">Is manual authorization active?</param>
        /// <param name="credentialsRenewalPeriod">How frequently is an auth token renewed?</param>
        /// <param name="uniFlowOnlineDomainName">What is the domain name of the UniFLOW Online server this peer is registering for?</param>
        void Update(uint? authorizationKeyLength, bool? manualAuthorization, uint credentialsRenewalPeriod, string uniFlowOnlineDomainName);
    }
}
