namespace FenriVo.SmartClient.Logic.Abstraction
{
    using JetBrains.Annotations;
    using FenriVo.SmartClient.Logic.Immutable.Cpca;

    /// <summary>
    /// CPCA job information needed to create a cpca data blob
    /// </summary>
    [PublicAPI("CPCA job information needed to create a cpca data blob")]
    public interface ICpcaJobInformation
    {
        /// <summary>Gets the user ID to associate the print job with</summary>
        string Username { get; }

        /// <summary>Gets the job name</summary>
        string Jobname { get; }

        /// <summary>Gets a value indicating whether colored output should be converted to grayscale mode</summary>
        bool ForceMonochrome { get; }

        /// <summary>Gets the number of copies</summary>
        ushort CopyCount { get; }

        /// <summary>Gets the duplex mode</summary>
        DuplexMode DuplexMode { get; }

        /// <summary>Gets the stapling mode</summary>
        Stapling Stapling { get; }

        /// <summary>Gets the hole punch mode</summary>
        HolePunch HolePunch { get; }
    }
}
