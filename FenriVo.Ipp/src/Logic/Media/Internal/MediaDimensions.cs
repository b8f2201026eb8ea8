/*
 * Mutable size pair X and Y, filled in by MediaService's initializers.
 */
namespace FenriVo.Ipp.Logic.Media.Internal
{
    internal sealed class MediaDimensions : IMediaDimensions
    {
        public int X { get; set; }
        public int Y { get; set; }
    }
}
