/*
 * Wraps a content-optimization keyword string and offers five predefined values. The constructor
 * is private, unlike the one in PrintScaling, so code outside this class can use only the listed
 * instances and cannot wrap other strings.
 */
namespace FenriVo.Ipp.Codec.Attributes.Types
{
    /// <summary>
    /// IPP PrintContentOptimize
    /// </summary>
    public sealed class PrintContentOptimizeMode : StrongEquatableType<string>
    {
        public static readonly PrintContentOptimizeMode Auto = new PrintContentOptimizeMode("auto");
        public static readonly PrintContentOptimizeMode Graphics = new PrintContentOptimizeMode("graphics");
        public static readonly PrintContentOptimizeMode Photo = new PrintContentOptimizeMode("photo");
        public static readonly PrintContentOptimizeMode Text = new PrintContentOptimizeMode("text");
        public static readonly PrintContentOptimizeMode TextAndGraphics = new PrintContentOptimizeMode("text-and-graphics");

        private PrintContentOptimizeMode(string keyword)
            : base(keyword)
        {
        }
    }
}
