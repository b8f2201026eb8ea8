/*
 * Wraps an integer orientation code, with five named instances for the codes 3 through 7 and a
 * table that gives each of them its lowercase name. ToString prints that name for a listed value
 * and a hex code otherwise. The table sits below the instances because static initializers run in
 * textual order.
 */
using System.Collections.Generic;

namespace FenriVo.Ipp.Codec.Attributes.Types
{
    /// <summary>
    /// IPP OrientationRequested
    /// </summary>
    public sealed class OrientationRequested : StrongEquatableType<int>
    {
        public static readonly OrientationRequested Portrait = new OrientationRequested(0x3);
        public static readonly OrientationRequested Landscape = new OrientationRequested(0x4);
        public static readonly OrientationRequested ReverseLandscape = new OrientationRequested(0x5);
        public static readonly OrientationRequested ReversePortrait = new OrientationRequested(0x6);
        public static readonly OrientationRequested None = new OrientationRequested(0x7);

        private static readonly IReadOnlyDictionary<OrientationRequested, string> SymbolicValues = new Dictionary<OrientationRequested, string>
        {
            [Portrait] = "portrait",
            [Landscape] = "landscape",
            [ReverseLandscape] = "reverse-landscape",
            [ReversePortrait] = "reverse-portrait",
            [None] = "none"
        };

        public OrientationRequested(int value)
            : base(value)
        {
        }

        /// <summary>
        /// Codes not in the table print as 0x followed by at least four uppercase hex digits, so
        /// new OrientationRequested(8) gives 0x0008 and 255 gives 0x00FF.
        /// </summary>
        public override string ToString() => SymbolicValues.TryGetValue(this, out string name) ? name : $"0x{Value:X4}";
    }
}
