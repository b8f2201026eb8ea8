/*
 * Sends and receives text over a stream as UTF-8. WriteString encodes, writes and flushes,
 * discarding write failures. ReadString gathers reads until the peer stops sending, the gathered
 * text parses as JSON, or cancellation is requested, and throws if cancelled.
 */
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.InterProcessCommunication.Shared.Sockets;

internal static class StreamExtensions
{
    public static void WriteString(this Stream stream, string content)
    {
        stream.ThrowIfNull(nameof(stream));
        content.ThrowIfNull(nameof(content));

        // Failures while writing or flushing are swallowed, so callers get no signal that nothing
        // was sent.
        try
        {
            var byteArray = Encoding.UTF8.GetBytes(content);
            stream.Write(byteArray, 0, byteArray.Length);
            stream.Flush();
        }
        catch
        {
            // maybe already aborted
        }
    }

    private const int ReadBufferSize = 2048;

    public static string ReadString(this Stream stream, CancellationToken cancellationToken)
    {
        stream.ThrowIfNull(nameof(stream));

        using var content = new MemoryStream();
        var isEnding = false;

        // A message ends with the peer's end of sending or with a complete JSON document, whatever
        // the size of the reads that carry it.
        while (!isEnding && !cancellationToken.IsCancellationRequested)
        {
            var buffer = new byte[ReadBufferSize];
            var amountRead = stream.Read(buffer, 0, ReadBufferSize);

            content.Write(buffer, 0, amountRead);
            // The whole gathered content is decoded on each pass, so a document such as {"a":1}
            // that arrives in reads of 4 and 3 bytes ends the loop after the second.
            isEnding = amountRead == 0 || IsCompleteJson(Encoding.UTF8.GetString(content.GetBuffer(), 0, (int)content.Length));
        }

        // Cancellation seen between reads throws here instead of returning partial content.
        cancellationToken.ThrowIfCancellationRequested();

        return Encoding.UTF8.GetString(content.ToArray());
    }

    private static bool IsCompleteJson(string content)
    {
        try
        {
            JToken.Parse(content);
            return true;
        }
        catch (JsonReaderException)
        {
            // Text that does not parse yet counts as incomplete, so reading continues.
            return false;
        }
    }
}
