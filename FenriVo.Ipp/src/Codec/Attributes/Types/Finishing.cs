/*
 * Gives finishing codes a typed integer wrapper with named instances and turns any instance into
 * text. Each named static instance holds one fixed integer. The private table pairs those same
 * instances with lowercase hyphenated names. ToString looks the instance up in that table and
 * falls back to a hex form of the integer, so any code, named or not, can be built and printed.
 * The table must be initialized after the named instances it refers to, and the declaration order
 * here ensures that.
 */
using System.Collections.Generic;

namespace FenriVo.Ipp.Codec.Attributes.Types
{
    /// <summary>
    /// Sealed, so no subclass can change how codes are named or printed.
    /// </summary>
    public sealed class Finishing : StrongEquatableType<int>
    {
        /// <summary>
        /// Public so that codes not listed below can still be wrapped; nothing limits the range,
        /// and an unlisted value prints in hex rather than failing.
        /// </summary>
        public Finishing(int value) : base(value) { }

        /// <summary>
        /// The named codes run from 3 to 16, then in blocks starting at 20, 50, 60, 70 and 90,
        /// ending at 100. Numbers in the gaps, such as 17 to 19, 36 to 49, 54 to 59, 64 to 69 and
        /// 86 to 89, have no name and no table entry.
        /// </summary>
        public static readonly Finishing None = new Finishing(3);
        public static readonly Finishing Staple = new Finishing(4);
        public static readonly Finishing Punch = new Finishing(5);
        public static readonly Finishing Cover = new Finishing(6);
        public static readonly Finishing Bind = new Finishing(7);
        public static readonly Finishing SaddleStitch = new Finishing(8);
        public static readonly Finishing EdgeStitch = new Finishing(9);
        public static readonly Finishing Fold = new Finishing(10);
        public static readonly Finishing Trim = new Finishing(11);
        public static readonly Finishing Bale = new Finishing(12);
        public static readonly Finishing BookletMarker = new Finishing(13);
        public static readonly Finishing JogOffset = new Finishing(14);
        public static readonly Finishing Coat = new Finishing(15);
        public static readonly Finishing Laminate = new Finishing(16);
        /// <summary>
        /// From here the codes give a position or count for a base operation: staples and edge
        /// stitches at 20 to 35, binding at 50 to 53, trimming at 60 to 63, punching at 70 to 85
        /// and folding at 90 to 100.
        /// </summary>
        public static readonly Finishing StapleTopLeft = new Finishing(20);
        public static readonly Finishing StapleBottomLeft = new Finishing(21);
        public static readonly Finishing StapleTopRight = new Finishing(22);
        public static readonly Finishing StapleBottomRight = new Finishing(23);
        public static readonly Finishing EdgeStitchLeft = new Finishing(24);
        public static readonly Finishing EdgeStitchTop = new Finishing(25);
        public static readonly Finishing EdgeStitchRight = new Finishing(26);
        public static readonly Finishing EdgeStitchBottom = new Finishing(27);
        public static readonly Finishing StapleDualLeft = new Finishing(28);
        public static readonly Finishing StapleDualTop = new Finishing(29);
        public static readonly Finishing StapleDualRight = new Finishing(30);
        public static readonly Finishing StapleDualBottom = new Finishing(31);
        public static readonly Finishing StapleTripleLeft = new Finishing(32);
        public static readonly Finishing StapleTripleTop = new Finishing(33);
        public static readonly Finishing StapleTripleRight = new Finishing(34);
        public static readonly Finishing StapleTripleBottom = new Finishing(35);
        public static readonly Finishing BindLeft = new Finishing(50);
        public static readonly Finishing BindTop = new Finishing(51);
        public static readonly Finishing BindRight = new Finishing(52);
        public static readonly Finishing BindBottom = new Finishing(53);
        public static readonly Finishing TrimAfterPages = new Finishing(60);
        public static readonly Finishing TrimAfterDocuments = new Finishing(61);
        public static readonly Finishing TrimAfterCopies = new Finishing(62);
        public static readonly Finishing TrimAfterJob = new Finishing(63);
        public static readonly Finishing PunchTopLeft = new Finishing(70);
        public static readonly Finishing PunchBottomLeft = new Finishing(71);
        public static readonly Finishing PunchTopRight = new Finishing(72);
        public static readonly Finishing PunchBottomRight = new Finishing(73);
        public static readonly Finishing PunchDualLeft = new Finishing(74);
        public static readonly Finishing PunchDualTop = new Finishing(75);
        public static readonly Finishing PunchDualRight = new Finishing(76);
        public static readonly Finishing PunchDualBottom = new Finishing(77);
        public static readonly Finishing PunchTripleLeft = new Finishing(78);
        public static readonly Finishing PunchTripleTop = new Finishing(79);
        public static readonly Finishing PunchTripleRight = new Finishing(80);
        public static readonly Finishing PunchTripleBottom = new Finishing(81);
        public static readonly Finishing PunchQuadLeft = new Finishing(82);
        public static readonly Finishing PunchQuadTop = new Finishing(83);
        public static readonly Finishing PunchQuadRight = new Finishing(84);
        public static readonly Finishing PunchQuadBottom = new Finishing(85);
        public static readonly Finishing FoldAccordion = new Finishing(90);
        public static readonly Finishing FoldDoubleGate = new Finishing(91);
        public static readonly Finishing FoldGate = new Finishing(92);
        public static readonly Finishing FoldHalf = new Finishing(93);
        public static readonly Finishing FoldHalfZ = new Finishing(94);
        public static readonly Finishing FoldLeftGate = new Finishing(95);
        public static readonly Finishing FoldLetter = new Finishing(96);
        public static readonly Finishing FoldParallel = new Finishing(97);
        public static readonly Finishing FoldPoster = new Finishing(98);
        public static readonly Finishing FoldRightGate = new Finishing(99);
        public static readonly Finishing FoldZ = new Finishing(100);

        /// <summary>
        /// Static field initializers run in textual order, so this table must stay below the named
        /// instances; placed above them, every key would still be null and building the dictionary
        /// would throw when the type is first used. Keys are compared with the base type's Equals
        /// and GetHashCode, and the collection initializer calls Add, so two entries the base type
        /// treats as equal would also throw at that point. Any code added above needs a matching
        /// entry here, or it prints in hex.
        /// </summary>
        private static readonly IReadOnlyDictionary<Finishing, string> SymbolicValues = new Dictionary<Finishing, string>
        {
            { None, "none" },
            { Staple, "staple" },
            { Punch, "punch" },
            { Cover, "cover" },
            { Bind, "bind" },
            { SaddleStitch, "saddle-stitch" },
            { EdgeStitch, "edge-stitch" },
            { Fold, "fold" },
            { Trim, "trim" },
            { Bale, "bale" },
            { BookletMarker, "booklet-marker" },
            { JogOffset, "jog-offset" },
            { Coat, "coat" },
            { Laminate, "laminate" },
            { StapleTopLeft, "staple-top-left" },
            { StapleBottomLeft, "staple-bottom-left" },
            { StapleTopRight, "staple-top-right" },
            { StapleBottomRight, "staple-bottom-right" },
            { EdgeStitchLeft, "edge-stitch-left" },
            { EdgeStitchTop, "edge-stitch-top" },
            { EdgeStitchRight, "edge-stitch-right" },
            { EdgeStitchBottom, "edge-stitch-bottom" },
            { StapleDualLeft, "staple-dual-left" },
            { StapleDualTop, "staple-dual-top" },
            { StapleDualRight, "staple-dual-right" },
            { StapleDualBottom, "staple-dual-bottom" },
            { StapleTripleLeft, "staple-triple-left" },
            { StapleTripleTop, "staple-triple-top" },
            { StapleTripleRight, "staple-triple-right" },
            { StapleTripleBottom, "staple-triple-bottom" },
            { BindLeft, "bind-left" },
            { BindTop, "bind-top" },
            { BindRight, "bind-right" },
            { BindBottom, "bind-bottom" },
            { TrimAfterPages, "trim-after-pages" },
            { TrimAfterDocuments, "trim-after-documents" },
            { TrimAfterCopies, "trim-after-copies" },
            { TrimAfterJob, "trim-after-job" },
            { PunchTopLeft, "punch-top-left" },
            { PunchBottomLeft, "punch-bottom-left" },
            { PunchTopRight, "punch-top-right" },
            { PunchBottomRight, "punch-bottom-right" },
            { PunchDualLeft, "punch-dual-left" },
            { PunchDualTop, "punch-dual-top" },
            { PunchDualRight, "punch-dual-right" },
            { PunchDualBottom, "punch-dual-bottom" },
            { PunchTripleLeft, "punch-triple-left" },
            { PunchTripleTop, "punch-triple-top" },
            { PunchTripleRight, "punch-triple-right" },
            { PunchTripleBottom, "punch-triple-bottom" },
            { PunchQuadLeft, "punch-quad-left" },
            { PunchQuadTop, "punch-quad-top" },
            { PunchQuadRight, "punch-quad-right" },
            { PunchQuadBottom, "punch-quad-bottom" },
            { FoldAccordion, "fold-accordion" },
            { FoldDoubleGate, "fold-double-gate" },
            { FoldGate, "fold-gate" },
            { FoldHalf, "fold-half" },
            { FoldHalfZ, "fold-half-z" },
            { FoldLeftGate, "fold-left-gate" },
            { FoldLetter, "fold-letter" },
            { FoldParallel, "fold-parallel" },
            { FoldPoster, "fold-poster" },
            { FoldRightGate, "fold-right-gate" },
            { FoldZ, "fold-z" }
        };

        /// <summary>
        /// Returns the table name when the base type's equality matches this instance to a key, and
        /// otherwise the integer in upper-case hex padded to at least four digits. For example,
        /// Staple gives "staple", a code of 200 gives "0x00C8" and 18 gives "0x0012". A negative
        /// code such as -1 prints all eight digits of its two's-complement form, "0xFFFFFFFF".
        /// </summary>
        public override string ToString()
            => SymbolicValues.TryGetValue(this, out var value)
                ? value
                : $"0x{Value:X4}";
    }
}
