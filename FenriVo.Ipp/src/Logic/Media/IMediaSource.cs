/*
 * Describes a media source by its name, feed direction text and feed orientation.
 */
using FenriVo.Ipp.Codec.Attributes.Types;

namespace FenriVo.Ipp.Logic.Media
{
    public interface IMediaSource
    {
        string Name { get; }
        string FeedDirection { get; }
        OrientationRequested FeedOrientation { get; }
    }
}
