namespace FenriVo.SmartClient.Logic.Abstraction
{
    using System.Threading;
    using System.Threading.Tasks;
    using JetBrains.Annotations;

    /// <summary>
    /// Specifies print job accounting management
    /// </summary>
    [PublicAPI("Allows managing accounting uploads for print jobs.")]
    public interface IAccountingUploadManager
    {
        /// <summary>
        /// Add uploadinformation for the given print job.
        /// </summary>
        Task AddAsync(IPrintJobInfo printJobInfo, CancellationToken cancellationToken);
    }
}
