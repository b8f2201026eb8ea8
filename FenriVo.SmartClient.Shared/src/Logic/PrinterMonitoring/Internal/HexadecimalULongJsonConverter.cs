/*
 * Lets Json.NET read and write ulong values as hexadecimal strings instead of numbers.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring.Internal
{
    internal sealed class HexadecimalULongJsonConverter : JsonConverter
    {
        private const string HexadecimalPrefix = "0x";

        public override bool CanConvert(Type objectType)
        {
            return typeof(ulong) == objectType;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The 0x prefix is optional and matched ignoring case, e.g. "0X1F" and "1F" both give
            // 31; digits beyond the ulong range make Parse throw OverflowException.
            var hexadecimal = serializer.Deserialize<string>(reader);
            if (hexadecimal.StartsWith(HexadecimalPrefix, StringComparison.OrdinalIgnoreCase))
            {
                hexadecimal = hexadecimal.Substring(HexadecimalPrefix.Length);
            }
            return ulong.Parse(hexadecimal, NumberStyles.HexNumber);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Always writes 0x followed by 16 upper-case digits, e.g. 255 becomes
            // "0x00000000000000FF", which ReadJson reads back to the same value.
            serializer.Serialize(writer, $"0x{(ulong)value:X16}");
        }
    }
}
