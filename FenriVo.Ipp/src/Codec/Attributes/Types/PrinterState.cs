/*
 * Wraps an integer printer-state code, with named instances for 3, 4 and 5 and a table from those
 * instances to lowercase names. ToString returns the name for a listed code and a hex form of at
 * least four digits otherwise, for example 6 gives 0x0006. The table must stay below the instances
 * it uses as keys.
 */
using System.Collections.Generic;

namespace FenriVo.Ipp.Codec.Attributes.Types
{
    /// <summary>
    /// IPP PrinterState
    /// </summary>
    public sealed class PrinterState : StrongEquatableType<int>
    {
        public static readonly PrinterState Idle = new PrinterState(0x3);
        public static readonly PrinterState Processing = new PrinterState(0x4);
        public static readonly PrinterState Stopped = new PrinterState(0x5);

        private static readonly IReadOnlyDictionary<PrinterState, string> SymbolicValues = new Dictionary<PrinterState, string>()
        {
            [Idle] = "idle",
            [Processing] = "processing",
            [Stopped] = "stopped"
        };

        public PrinterState(int value)
            : base(value)
        {
        }

        public override string ToString() => SymbolicValues.TryGetValue(this, out string name) ? name : $"0x{Value:X4}";
    }
}
