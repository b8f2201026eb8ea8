/*
 * A switch for the connection: IsEnabled, together with Enable and Disable.
 */
namespace FenriVo.SmartClient.Shared.Logic.Http;

public interface IUniflowOnlineConnectionService
{
    bool IsEnabled { get; }
    
    void Enable();
    void Disable();
}
