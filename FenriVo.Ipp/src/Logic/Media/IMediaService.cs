/*
 * Resolves a name to an IMedia description through a single lookup.
 */
namespace FenriVo.Ipp.Logic.Media
{
    public interface IMediaService
    {
        IMedia Find(string name);
    }
}
