namespace FenriVo.SmartClient.Infrastructure.System
{
    using JetBrains.Annotations;

    /// <summary>
    /// Helper interface for type tagging simple type by using composition
    /// </summary>
    [PublicAPI("Helper for implementing value wrappers using composition instead of inheritance")]
    public interface IStrongType<out TValue>
    {
        /// <summary>
        /// Gets the contained value
        /// </summary>
        TValue Value { get; }
    }
}
