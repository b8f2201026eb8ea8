/*
 * Describes one medium by its dimensions, margins, source and type string.
 */
namespace FenriVo.Ipp.Logic.Media
{
    public interface IMedia
    {
        IMediaDimensions Dimensions { get; }
        IMediaMargins Margins { get; }
        IMediaSource Source { get; }
        string Type { get; }
    }
}
