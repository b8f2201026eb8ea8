/*
 * Json.NET converter that stores ulong values as hexadecimal strings. Writing emits 0x followed by
 * 16 upper-case digits; reading accepts the prefix in any letter case, or no prefix at all, and
 * parses the rest as hex.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;

namespace FenriVo.SmartClient.Logic
{
    internal sealed class HexadecimalULongJsonConverter : JsonConverter
    {
        private const string HexadecimalPrefix = "0x";

        public override bool CanConvert(Type objectType)
        {
            return typeof(ulong).Equals(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string value = serializer.Deserialize<string>(reader);
            if (value.StartsWith(HexadecimalPrefix, StringComparison.OrdinalIgnoreCase))
            {
                value = value.Substring(HexadecimalPrefix.Length);
            }

            // AllowHexSpecifier does not accept a 0x prefix, so the prefix is stripped above; for
            // example "0x00000000000000FF" reads as 255.
            return ulong.Parse(value, NumberStyles.AllowHexSpecifier);
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // X16 pads to 16 digits, so 255 is written as "0x00000000000000FF".
            serializer.Serialize(writer, string.Format("0x{0:X16}", (ulong)value));
        }
    }
}
