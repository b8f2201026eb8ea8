using FenriVo.SmartClient.Data.Configuration.Abstraction;
using FenriVo.SmartClientMac.Logic.Implementation;

namespace FenriVo.SmartClientMac.Data.Configuration.Implementation.Shell
{
	public sealed partial class ShellUniversalOutputQueueIppConfiguration : IUniversalOutputQueueIppConfiguration
	{
		/// <summary>
		/// Parameterless constructor.
		/// </summary>
		public ShellUniversalOutputQueueIppConfiguration()
		{
		}
	}
}
