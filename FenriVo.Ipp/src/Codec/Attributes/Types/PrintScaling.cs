/*
 * Wraps a scaling keyword string and offers five predefined values. The constructor is public, so
 * any other string can also be wrapped, and no table here marks which strings are the listed ones.
 */
namespace FenriVo.Ipp.Codec.Attributes.Types
{
    public sealed class PrintScaling : StrongEquatableType<string>
    {
        public static readonly PrintScaling Auto = new PrintScaling("auto");
        public static readonly PrintScaling AutoFit = new PrintScaling("auto-fit");
        public static readonly PrintScaling Fit = new PrintScaling("fit");
        public static readonly PrintScaling Fill = new PrintScaling("fill");
        public static readonly PrintScaling None = new PrintScaling("none");

        public PrintScaling(string keyword)
            : base(keyword)
        {
        }
    }
}
