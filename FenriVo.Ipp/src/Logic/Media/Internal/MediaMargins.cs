/*
 * Immutable margins for four sides, given either one by one or as a single value for all sides.
 */
namespace FenriVo.Ipp.Logic.Media.Internal
{
    internal sealed class MediaMargins : IMediaMargins
    {
        /// <summary>
        /// Arguments run bottom, left, right, top; swapped ints still compile, so check the order.
        /// </summary>
        public MediaMargins(int bottom, int left, int right, int top)
        {
            this.Bottom = bottom;
            this.Left = left;
            this.Right = right;
            this.Top = top;
        }

        public MediaMargins(int margin)
        {
            this.Bottom = margin;
            this.Left = margin;
            this.Right = margin;
            this.Top = margin;
        }

        public int Bottom { get; }
        public int Left { get; }
        public int Right { get; }
        public int Top { get; }
    }
}
