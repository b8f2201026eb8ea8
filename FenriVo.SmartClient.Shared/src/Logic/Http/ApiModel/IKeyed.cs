/*
 * Exposes a reference-type key. TKey is covariant, so an IKeyed<string> converts to an
 * IKeyed<object>.
 */
namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public interface IKeyed<out TKey>
    where TKey : class
{
    TKey Key { get; }
}
