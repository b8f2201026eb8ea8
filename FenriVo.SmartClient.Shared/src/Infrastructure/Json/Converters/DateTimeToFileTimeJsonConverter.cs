/*
 * Stores a DateTime in JSON as its UTC Windows file time, a 64-bit count of 100-nanosecond
 * intervals. Reading turns that number back into a UTC DateTime.
 */
using System;
using Newtonsoft.Json;

namespace FenriVo.SmartClient.Shared.Infrastructure.Json.Converters;

public sealed class DateTimeToFileTimeJsonConverter : JsonConverter
{
    public override bool CanConvert(Type objectType) => objectType == typeof(DateTime);

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer) => DateTime.FromFileTimeUtc(serializer.Deserialize<long>(reader));

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer) => serializer.Serialize(writer, ((DateTime)value!).ToFileTimeUtc());
}
