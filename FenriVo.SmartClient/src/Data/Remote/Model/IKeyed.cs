namespace FenriVo.SmartClient.Data.Remote.Model
{
    using JetBrains.Annotations;

    /// <summary>
    /// Object that has keys
    /// </summary>
    [PublicAPI("Object that has keys")]
    public interface IKeyed<TKey>
    {
        /// <summary> Gets the key </summary>
        TKey Key { get; }
    }
}
