/*
 * Types the sides keyword strings over StrongEquatableType<string>, predefining one-sided and both
 * two-sided variants; any other keyword is also accepted.
 */
namespace FenriVo.Ipp.Codec.Attributes.Types
{
    public sealed class DuplexMode
        : StrongEquatableType<string>
    {
        public DuplexMode(string keyword)
            : base(keyword)
        {
        }

        public static readonly DuplexMode OneSided = new DuplexMode("one-sided");
        public static readonly DuplexMode LongEdge = new DuplexMode("two-sided-long-edge");
        public static readonly DuplexMode ShortEdge = new DuplexMode("two-sided-short-edge");
    }
}
