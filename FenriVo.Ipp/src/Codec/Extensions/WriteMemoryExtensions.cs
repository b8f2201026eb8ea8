/*
 * Small byte helpers for the codec: writing whole arrays or collections to streams, cutting
 * sub-ranges, and wrapping arrays as read-only collections.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace FenriVo.Ipp.Codec.Extensions;

public static class WriteMemoryExtensions
{
    public static void Write(this MemoryStream memoryStream, byte[] span)
    {
        memoryStream.Write(span.ToArray(), 0, span.Length);
    }

    public static Task WriteAsync(this Stream stream, ReadOnlyCollection<byte> memory)
    {
        return WriteAsync(stream, memory.ToArray());
    }

    public static Task WriteAsync(this Stream stream, byte[] arr)
    {
        return stream.WriteAsync(arr, 0, arr.Length);
    }

    public static byte[] Slice(this byte[] value, int start, int length)
    {
        // Skip and Take never throw on out-of-range arguments: a start past the end or a length
        // beyond it yields a shorter or empty array, so callers check lengths first.
        return value.AsEnumerable().Skip(start).Take(length)
            .ToArray();
    }

    public static byte[] Slice(this ReadOnlyCollection<byte> value, int start, int length)
    {
        return value.AsEnumerable().Skip(start).Take(length)
            .ToArray();
    }

    public static ReadOnlyCollection<byte> AsReadOnly(this byte[] arr)
    {
        return new ReadOnlyCollection<byte>(arr);
    }
}
