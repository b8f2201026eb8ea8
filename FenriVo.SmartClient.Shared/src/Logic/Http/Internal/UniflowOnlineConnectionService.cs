/*
 * Holds a single on/off flag, on by default, that Enable and Disable switch. The registration
 * server checks this flag before it builds any request URI.
 */
using FenriVo.SmartClient.Shared.Logic.Http;


namespace FenriVo.SmartClient.Shared.Logic.Http.Internal;

public sealed class UniflowOnlineConnectionService: IUniflowOnlineConnectionService
{
	public bool IsEnabled { get; private set; } = true;

	public void Disable()
	{
		this.IsEnabled = false;
	}

	public void Enable()
	{
		this.IsEnabled = true;
	}
}
