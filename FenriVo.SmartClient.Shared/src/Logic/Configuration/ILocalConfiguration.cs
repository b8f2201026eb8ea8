namespace FenriVo.SmartClient.Shared.Logic.Configuration
{
    using JetBrains.Annotations;

    /// <summary>
    /// Central interface for accessing local configuration values.
    /// </summary>
    [PublicAPI("This is a central interface for TDP-controlling code to access all local configuration values.")]
    public interface ILocalConfiguration
    {
        /// <summary>Gets an object V of the interface ILoggingConfiguration; is used to configure the SMARTClient logging system. See IGlobalConfiguration.Logging for an explanation.</summary>
        ILoggingConfiguration Logging { get; }
    }
}
