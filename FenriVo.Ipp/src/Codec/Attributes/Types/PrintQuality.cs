/*
 * Wraps an integer print-quality code, with three named instances for the codes 3, 4 and 5 and a
 * name table that ToString consults. Listed codes print as their name, for example High as high.
 * Any other code wrapped through the public constructor prints in hex, for example 7 as 0x0007.
 */
using System.Collections.Generic;

namespace FenriVo.Ipp.Codec.Attributes.Types
{
    /// <summary>
    /// IPP PrintQuality
    /// </summary>
    public sealed class PrintQuality : StrongEquatableType<int>
    {
        public static readonly PrintQuality Draft = new PrintQuality(0x3);
        public static readonly PrintQuality Normal = new PrintQuality(0x4);
        public static readonly PrintQuality High = new PrintQuality(0x5);

        private static readonly IReadOnlyDictionary<PrintQuality, string> SymbolicValues = new Dictionary<PrintQuality, string>()
        {
            [Draft] = "draft",
            [Normal] = "normal",
            [High] = "high"
        };

        public PrintQuality(int value)
            : base(value)
        {
        }

        public override string ToString() => SymbolicValues.TryGetValue(this, out string name) ? name : $"0x{Value:X4}";
    }
}
