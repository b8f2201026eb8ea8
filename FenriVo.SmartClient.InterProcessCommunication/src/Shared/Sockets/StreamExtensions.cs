/*
 * Exchanges plain UTF-8 strings over a stream with no length prefix or delimiter. The writer sends
 * the bytes in one write, and the reader takes a short read as the end of the message.
 */
using System.Text;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.InterProcessCommunication.Shared.Sockets;

internal static class StreamExtensions
{
    public static void WriteString(this Stream stream, string content)
    {
        stream.ThrowIfNull(nameof(stream));
        content.ThrowIfNull(nameof(content));

        // Any write error is swallowed and the method returns normally.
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

        var content = string.Empty;
        var isEnding = false;

        while (!isEnding && !cancellationToken.IsCancellationRequested)
        {
            var buffer = new byte[ReadBufferSize];
            var amountRead = stream.Read(buffer, 0, ReadBufferSize);

            // A read that fills all 2048 bytes means more may follow. Example: 5000 bytes read as
            // 2048, 2048 and 904 ends on the third chunk.
            if (amountRead < ReadBufferSize)
            {
                content += Encoding.UTF8.GetString(buffer, 0, amountRead);
                isEnding = true;
            }
            else
            {
                content += Encoding.UTF8.GetString(buffer);
            }
        }

        cancellationToken.ThrowIfCancellationRequested();

        return content;
    }
}
