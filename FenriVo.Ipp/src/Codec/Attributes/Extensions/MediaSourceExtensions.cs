/*
 * Converts a media source to an attribute value: keyword sources become a KeywordValue and all
 * others a NameWithoutLanguageValue, both built from the same Value.
 */
namespace FenriVo.Ipp.Codec.Attributes.Extensions
{
    public static class MediaSourceExtensions
    {
        public static AttributeValue ToAttributeValue(this Types.MediaSource mediaSource)
        {
            return mediaSource.IsKeyword ? (AttributeValue) new Values.KeywordValue(mediaSource.Value) : new Values.NameWithoutLanguageValue(mediaSource.Value);
        }
    }
}
