/*
 * Wraps an integer document state in StrongEquatableType<int> with six named instances, and
 * renders it by symbolic name when the value matches a known state and in hexadecimal otherwise.
 */
using System.Collections.Generic;

namespace FenriVo.Ipp.Codec.Attributes.Types
{
    public sealed class DocumentState
        : StrongEquatableType<int>
    {
        public DocumentState(int value)
            : base(value)
        {
        }

        public override string ToString()
        {
            string value;
            // Unmatched values print with at least four hex digits; for example, 4 gives "0x0004".
            // X4 pads but never truncates, so larger values print more digits.
            return SymbolicValues.TryGetValue(this, out value) ? value : string.Format("0x{0:X4}", Value);
        }

        public static readonly DocumentState Pending = new DocumentState(3);
        public static readonly DocumentState Processing = new DocumentState(5);
        public static readonly DocumentState ProcessingStopped = new DocumentState(6);
        public static readonly DocumentState Canceled = new DocumentState(7);
        public static readonly DocumentState Aborted = new DocumentState(8);
        public static readonly DocumentState Completed = new DocumentState(9);

        /// <summary>
        /// Must stay below the static instances, because static initializers run in textual order
        /// and the keys would otherwise still be null.
        /// </summary>
        private static readonly IReadOnlyDictionary<DocumentState, string> SymbolicValues = new Dictionary<DocumentState, string>
        {
            { Pending           , "pending" },
            { Processing        , "processing" },
            { ProcessingStopped , "processing-stopped" },
            { Canceled          , "canceled" },
            { Aborted           , "aborted" },
            { Completed         , "completed" },
        };
    }
}
