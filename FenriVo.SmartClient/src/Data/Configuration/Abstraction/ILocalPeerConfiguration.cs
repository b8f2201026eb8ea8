namespace FenriVo.SmartClient.Data.Configuration.Abstraction
{
    using JetBrains.Annotations;

    /// <summary>
    /// Central interface for accessing local peer configuration values.
    /// </summary>
    [PublicAPI("This is a central interface for TDP-controlling code to access all local peer configuration values.")]
    public interface ILocalPeerConfiguration
    {
        /// <summary>Gets an object of the IAuthorizationConfiguration interface that holds local peer configuration information pertaining to user accounts.</summary>
        IAuthorizationConfiguration Authorization { get; }

        /// <summary>Gets an object of the IRegistrationConfiguration interface that holds local peer configuration information pertaining to peer registration.</summary>
        IRegistrationConfiguration Registration { get; }

        /// <summary>Gets an object of the IPrinterMonitoringConfiguration interface that holds local peer configuration information pertaining to printer monitoring.</summary>
        IPrinterMonitoringConfiguration PrinterMonitoring { get; }

        /// <summary>Gets an object of the IDiagnosticsConfiguration interface that holds local peer configuration information pertaining to diagnostics.</summary>
        IDiagnosticsConfiguration Diagnostics { get; }
    }
}
