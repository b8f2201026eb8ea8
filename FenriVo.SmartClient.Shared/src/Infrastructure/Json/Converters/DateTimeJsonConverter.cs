/*
 * Converts nullable DateTime values to and from JSON strings using one format and the serializer's
 * culture. Parsed values always come back as UTC.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Infrastructure.Json.Converters;

public sealed class DateTimeJsonConverter : JsonConverter<DateTime?>
{
    /// <summary>
    /// Strings without an offset are read as UTC and the result is converted to UTC. A time-only
    /// string gets the default date instead of today's date.
    /// </summary>
    const DateTimeStyles ParseStyles
        = DateTimeStyles.NoCurrentDateDefault | DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal;

    private readonly string format;
    private readonly bool parseExact;

    /// <summary>
    /// Uses the round-trip "O" format and lenient parsing, so any string DateTime.Parse accepts is
    /// read.
    /// </summary>
    public DateTimeJsonConverter()
        : this("O", false)
    {
    }

    /// <summary>
    /// Reading must match the given format exactly; ParseExact throws FormatException otherwise.
    /// </summary>
    public DateTimeJsonConverter(string format)
        : this(format, true)
    {
        format.ThrowIfNullOrWhiteSpace();
        this.format = format;
    }

    public DateTimeJsonConverter(string format, bool parseExact)
    {
        format.ThrowIfNullOrWhiteSpace();
        this.format = format;
        this.parseExact = parseExact;
    }

    /// <summary>
    /// A null value serializes a null string, which writes JSON null.
    /// </summary>
    public override void WriteJson(JsonWriter writer, DateTime? value, JsonSerializer serializer) =>
        serializer.Serialize(writer, value?.ToString(format, serializer.Culture));

    public override DateTime? ReadJson(JsonReader reader, Type objectType, DateTime? existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        var value = serializer.Deserialize<string>(reader);
        // JSON null becomes a null DateTime instead of a parse failure.
        if (value is null)
            return null;

        return parseExact
            ? DateTime.ParseExact(value, format, serializer.Culture, ParseStyles)
            : DateTime.Parse(value, serializer.Culture, ParseStyles);
    }
}
