/*
 * Holds an immutable pair of integer bounds, stored exactly as given without comparing them, and
 * prints them as (min:max), for example (1:99).
 */
namespace FenriVo.Ipp.Codec.Attributes.Types
{
    public sealed class RangeOfInteger
    {
        public RangeOfInteger(int minimum, int maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public int Minimum { get; }

        public int Maximum { get; }

        public override string ToString() => $"({Minimum}:{Maximum})";
    }
}
