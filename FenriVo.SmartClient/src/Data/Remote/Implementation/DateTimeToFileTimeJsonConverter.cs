/*
 * Writes DateTime values to JSON as a Windows file time, which counts 100-nanosecond ticks since
 * the start of 1601 UTC, and reads them back the same way. On the wire the value is therefore a
 * plain JSON integer, not a date string.
 */
using System;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;
using Newtonsoft.Json;

namespace FenriVo.SmartClient.Data.Remote.Implementation
{
    /// <summary>
    /// In comparison to UniFlow the JSON format differs to not invalidate previously uploaded log entries.
    /// </summary>
    public sealed class DateTimeToFileTimeJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(DateTime).Equals(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The number is read as a long and converted as UTC, so the result always has Kind
            // Utc.
            return DateTime.FromFileTimeUtc(serializer.Deserialize<long>(reader));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var dateTime = (DateTime)value;
            // Dates before 1601 cannot be expressed as a file time, so ToFileTimeUtc throws for
            // them.
            serializer.Serialize(writer, dateTime.ToFileTimeUtc());
        }
    }
}
