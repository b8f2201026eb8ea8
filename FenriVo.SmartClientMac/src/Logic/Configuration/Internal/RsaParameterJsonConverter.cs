/*
 * Converts RSAParameters to and from a JSON object with one property per key component, each held
 * as a byte array in Newtonsoft.Json's default byte[] form, base64 text. Reading loads the whole
 * object first and then pulls each of the eight named properties on its own, so property order in
 * the JSON does not matter and absent ones become null. Writing always emits all eight names in a
 * fixed order, so null components appear as JSON null.
 */
using System.Security.Cryptography;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FenriVo.SmartClientMac.Logic.Configuration.Internal
{
	internal sealed class RsaParameterJsonConverter : JsonConverter
	{
		private const string ParameterNameD        = "D";
		private const string ParameterNameDP       = "DP";
		private const string ParameterNameDQ       = "DQ";
		private const string ParameterNameExponent = "Exponent";
		private const string ParameterNameInverseQ = "InverseQ";
		private const string ParameterNameModulus  = "Modulus";
		private const string ParameterNameP        = "P";
		private const string ParameterNameQ        = "Q";

		public RsaParameterJsonConverter()
		{
		}

		/// <summary>
		/// Matches only the exact RSAParameters type; a nullable RSAParameters? is a different Type
		/// and is not handled by this converter.
		/// </summary>
		public override bool CanConvert(System.Type objectType)
			=> typeof(RSAParameters).Equals(objectType);

		public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
		{
			var jsonObject = JObject.Load(reader);

			// A public-only object such as {"Modulus": ..., "Exponent": ...} yields parameters
			// whose D, DP, DQ, InverseQ, P and Q are null.
			return new RSAParameters {
				D        = ReadParameter(jsonObject, serializer, ParameterNameD),
				DP       = ReadParameter(jsonObject, serializer, ParameterNameDP),
				DQ       = ReadParameter(jsonObject, serializer, ParameterNameDQ),
				Exponent = ReadParameter(jsonObject, serializer, ParameterNameExponent),
				InverseQ = ReadParameter(jsonObject, serializer, ParameterNameInverseQ),
				Modulus  = ReadParameter(jsonObject, serializer, ParameterNameModulus),
				P        = ReadParameter(jsonObject, serializer, ParameterNameP),
				Q        = ReadParameter(jsonObject, serializer, ParameterNameQ)
			};
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			var rsaParameter = (RSAParameters) value;
			writer.WriteStartObject();
			WriteParameter(writer, serializer, ParameterNameD,        rsaParameter.D);
			WriteParameter(writer, serializer, ParameterNameDP,       rsaParameter.DP);
			WriteParameter(writer, serializer, ParameterNameDQ,       rsaParameter.DQ);
			WriteParameter(writer, serializer, ParameterNameExponent, rsaParameter.Exponent);
			WriteParameter(writer, serializer, ParameterNameInverseQ, rsaParameter.InverseQ);
			WriteParameter(writer, serializer, ParameterNameModulus,  rsaParameter.Modulus);
			WriteParameter(writer, serializer, ParameterNameP,        rsaParameter.P);
			WriteParameter(writer, serializer, ParameterNameQ,        rsaParameter.Q);
			writer.WriteEndObject();
		}

		private static byte[] ReadParameter(JObject jsonObject, JsonSerializer serializer, string name)
		{
			// GetValue matches the name exactly and case-sensitively; a missing property returns
			// null here, while an explicit JSON null goes on to the serializer, which also yields
			// null.
			var value = jsonObject.GetValue(name);
			if (value == null) {
				return null;
			}

			return serializer.Deserialize<byte[]>(value.CreateReader());
		}

		private static void WriteParameter(JsonWriter writer, JsonSerializer serializer, string name, byte[] value)
		{
			writer.WritePropertyName(name);
			serializer.Serialize(writer, value);
		}
	}
}
