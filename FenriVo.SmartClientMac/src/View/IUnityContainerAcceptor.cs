using Unity;

namespace FenriVo.SmartClientMac.View;

/// <summary>
/// Represents an object that can accept an Unity container.
/// </summary>
public interface IUnityContainerAcceptor
{
    /// <summary>
    /// Accepts the specified Unity container.
    /// </summary>
    /// <param name="container">The Unity container to accept.</param>
    void Accept(IUnityContainer container);
}
