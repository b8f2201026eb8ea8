/*
 * Holds one media description as a read-only set of sizes, margins, type, source and feed
 * settings, all fixed at construction, and formats them as a single line of text. Nothing here
 * checks the numbers or rejects null references; the text form simply skips whichever optional
 * parts are null.
 */
using System;
using System.Text;

namespace FenriVo.Ipp.Codec.Attributes.Types
{
    public sealed class MediaCollection
    {
        /// <summary>
        /// Stores each argument unchanged, so negative or zero sizes and margins, and a null source
        /// or direction, are all accepted.
        /// </summary>
        public MediaCollection(
            int dimensionX,
            int dimensionY,
            int marginLeft,
            int marginRight,
            int marginTop,
            int marginBottom,
            MediaType type,
            MediaSource source,
            string sourceFeedDirection,
            OrientationRequested sourceFeedOrientation)
        {
            DimensionX = dimensionX;
            DimensionY = dimensionY;
            MarginLeft = marginLeft;
            MarginRight = marginRight;
            MarginTop = marginTop;
            MarginBottom = marginBottom;
            Type = type;
            Source = source;
            SourceFeedDirection = sourceFeedDirection;
            SourceFeedOrientation = sourceFeedOrientation;
        }

        public int DimensionX { get; }
        public int DimensionY { get; }
        public int MarginLeft { get; }
        public int MarginRight { get; }
        public int MarginTop { get; }
        public int MarginBottom { get; }
        public MediaType Type { get; }
        public MediaSource Source { get; }
        public string SourceFeedDirection { get; }
        public OrientationRequested SourceFeedOrientation { get; }

        /// <summary>
        /// The two sizes and four margins are always written; type, source, direction and
        /// orientation follow only when non-null, each in single quotes. For example, sizes 21000
        /// by 29700, zero margins, source Tray1 and everything else null give "X: 21000, Y: 29700,
        /// L: 0, R: 0, T: 0, B: 0, Source: 'tray-1*'", with the star coming from MediaSource's own
        /// text form.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append($"X: {DimensionX}, Y: {DimensionY}");
            sb.Append($", L: {MarginLeft}");
            sb.Append($", R: {MarginRight}");
            sb.Append($", T: {MarginTop}");
            sb.Append($", B: {MarginBottom}");
            if (Type != null)
            {
                sb.Append($", Type: '{Type}'");
            }
            if (Source != null)
            {
                sb.Append($", Source: '{Source}'");
            }
            if (SourceFeedDirection != null)
            {
                sb.Append($", Direction: '{SourceFeedDirection}'");
            }
            if (SourceFeedOrientation != null)
            {
                sb.Append($", Orientation: '{SourceFeedOrientation}'");
            }
            return sb.ToString();
        }
    }
}
