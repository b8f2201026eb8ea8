using Newtonsoft.Json;

namespace FenriVo.SmartClient.Data.Remote.Model
{
	/// <summary>
	/// A response representing a JSON object with no recognized properties.
	/// </summary>
	public sealed class EmptyResponse
	{
		[JsonConstructor]
		private EmptyResponse() {}
	}
}
