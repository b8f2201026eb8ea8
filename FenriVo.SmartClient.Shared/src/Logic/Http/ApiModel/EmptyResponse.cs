/*
 * Has no members, so deserializing a JSON object into it reads nothing.
 */
using Newtonsoft.Json;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public sealed class EmptyResponse
{
	[JsonConstructor]
	private
	EmptyResponse()
	{}
}
