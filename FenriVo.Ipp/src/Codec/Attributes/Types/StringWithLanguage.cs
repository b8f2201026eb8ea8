/*
 * Pairs two strings, stored as given, and prints them quoted and separated by a slash, so ("a",
 * "b") prints as 'a'/'b'.
 */
namespace FenriVo.Ipp.Codec.Attributes.Types
{
    public sealed class StringWithLanguage
    {
        public StringWithLanguage(string natural, string withoutLanguage)
        {
            Natural = natural;
            WithoutLanguage = withoutLanguage;
        }

        public string Natural { get; }

        public string WithoutLanguage { get; }

        public override string ToString() => $"'{Natural}'/'{WithoutLanguage}'";
    }
}
