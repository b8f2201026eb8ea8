/*
 * Gives a medium's four margins as one integer per edge.
 */
namespace FenriVo.Ipp.Logic.Media
{
    public interface IMediaMargins
    {
        int Bottom { get; }
        int Left { get; }
        int Right { get; }
        int Top { get; }
    }
}
