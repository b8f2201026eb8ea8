/*
 * Single-flag JSON reply. The private init accessor lets only deserialization set IsEnabled.
 */
using Newtonsoft.Json;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public sealed class BudgetEnabledResponse
{
	[JsonProperty("IsEnabled")]
	public bool IsEnabled { get; private init; }


	[JsonConstructor]
	private
	BudgetEnabledResponse()
	{}
}
