namespace FenriVo.SmartClient.Logic.Abstraction
{
    using System.IO;
    using System.Threading.Tasks;
    using JetBrains.Annotations;

    /// <summary>
    /// CPCA service
    /// </summary>
    [PublicAPI("Provides wrapping an arbitrary stream into a CPCA envelope")]
    public interface ICpcaService
    {
        /// <summary>
        /// Wraps the data in a CPCA container.
        /// </summary>
        Task WrapAsync(ICpcaJobInformation jobInfo, Stream input, Stream output);
    }
}
