/*
 * Mutable feed description: tray name, feed direction text and feed orientation.
 */
using FenriVo.Ipp.Codec.Attributes.Types;

namespace FenriVo.Ipp.Logic.Media.Internal
{
    internal sealed class MediaSource : IMediaSource
    {
        public string Name { get; set; }

        public string FeedDirection { get; set; }

        public OrientationRequested FeedOrientation { get; set; }
    }
}
