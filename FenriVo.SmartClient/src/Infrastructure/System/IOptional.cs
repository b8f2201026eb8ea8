namespace FenriVo.SmartClient.Infrastructure.System
{
    using JetBrains.Annotations;

    /// <summary>
    /// Addition to System.Nullable(T) that simplifies null checking without extra type parameter
    /// </summary>
    [PublicAPI("Helper for accessing simple values that may or may not exist")]
    public interface IOptional
    {
        /// <summary>
        /// Gets a value indicating whether this instance has value
        /// </summary>
        bool HasValue { get; }
    }
}
