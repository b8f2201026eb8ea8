/*
 * Converts a List<DocumentServiceDetail> to and from a flat JSON object that holds the item count
 * under "Details" and each item under "Detail" plus its zero-based index, because
 * nameof(...)[..^1] drops the trailing "s". WriteJson produces that shape and ReadJson rebuilds
 * the same key names to read it back, so both sides must keep one naming rule. For two items the
 * object is {"Details":2,"Detail0":{...},"Detail1":{...}}.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;
using FenriVo.Utility.Linq;

namespace FenriVo.SmartClient.Shared.Logic.Http.Internal;

/// <summary>
/// Deserializing the input of request for document service detail.
/// </summary>
public sealed class DocumentServiceDetailListJsonConverter : JsonConverter
{
    /// <summary>
    /// The default constructor.
    /// </summary>
    public DocumentServiceDetailListJsonConverter()
    {
    }

    /// <inheritdoc/>
    public override Boolean CanConvert(Type objectType)
    {
        // Only this exact list type matches, so arrays, derived lists or collection interfaces are
        // left to other converters.
        return objectType == typeof(List<DocumentServiceDetail>);
    }

    /// <inheritdoc/>
    public override Object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        // Items are appended to the list passed in as existingValue rather than to a new one, so
        // any items it already holds are kept.
        List<DocumentServiceDetail> details = (List<DocumentServiceDetail>)existingValue!;

        JObject jsonObject = JObject.Load(reader);

        UInt32 count = jsonObject[nameof(DocumentServiceRequest.Details)]!.Value<UInt32>();

        foreach (UInt32 index in EnumerableExt.Interval(0U, count))
        {
            String propertyName = $"{nameof(DocumentServiceRequest.Details)[..^1]}{index}";

            // Each indexed key has to be present, and its token is read with the same serializer
            // and settings as the outer call.
            DocumentServiceDetail? detail = serializer.Deserialize<DocumentServiceDetail>(jsonObject[propertyName]!.CreateReader());

            details.Add(detail!);
        }

        return details;
    }

    /// <inheritdoc/>
    public override void WriteJson(JsonWriter writer, Object? value, JsonSerializer serializer)
    {
        List<DocumentServiceDetail> details = (List<DocumentServiceDetail>)value!;

        writer.WriteStartObject();

        writer.WritePropertyName(nameof(DocumentServiceRequest.Details));
        serializer.Serialize(writer, details.Count);

        UInt32 index = 0U;

        foreach (DocumentServiceDetail detail in details)
        {
            String propertyName = $"{nameof(DocumentServiceRequest.Details)[..^1]}{index}";
            index++;

            writer.WritePropertyName(propertyName);
            serializer.Serialize(writer, detail);
        }

        writer.WriteEndObject();
    }
}
