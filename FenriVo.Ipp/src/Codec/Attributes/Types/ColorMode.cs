/*
 * Gives color-mode keyword strings a distinct type over StrongEquatableType<string> with four
 * predefined instances; the constructor still accepts any other keyword.
 */
namespace FenriVo.Ipp.Codec.Attributes.Types
{
    public sealed class ColorMode
        : StrongEquatableType<string>
    {
        public ColorMode(string keyword)
            : base(keyword)
        {
        }

        public static readonly ColorMode Auto = new ColorMode("auto");
        public static readonly ColorMode Monochrome = new ColorMode("monochrome");
        public static readonly ColorMode AutoMonochrome = new ColorMode("auto-monochrome");
        public static readonly ColorMode Color = new ColorMode("color");
    }
}
