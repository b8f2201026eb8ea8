/*
 * Gives a medium's size as two integer extents, X and Y.
 */
namespace FenriVo.Ipp.Logic.Media
{
    public interface IMediaDimensions
    {
        int X { get; }
        int Y { get; }
    }
}
