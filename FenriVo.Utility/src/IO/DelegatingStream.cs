/*
 * Wraps a stream and passes each overridden member straight to it, so a subclass overrides only
 * what it changes. Members not overridden here, such as span-based Read and Write or ReadByte,
 * fall back to Stream's base versions. Those call the byte-array overrides and so still reach the
 * inner stream.
 */
namespace FenriVo.Utility.IO;

using FenriVo.Utility.System;

/// <summary>
/// Forwards every member to the inner stream; subclasses override what they change.
/// </summary>
public abstract class DelegatingStream : Stream
{
    protected DelegatingStream(Stream innerStream) => this.InnerStream = innerStream.ThrowIfNull(nameof(innerStream));

    protected Stream InnerStream { get; }

    public override bool CanRead => this.InnerStream.CanRead;
    public override bool CanSeek => this.InnerStream.CanSeek;
    public override bool CanWrite => this.InnerStream.CanWrite;
    public override bool CanTimeout => this.InnerStream.CanTimeout;
    public override long Length => this.InnerStream.Length;
    public override long Position { get => this.InnerStream.Position; set => this.InnerStream.Position = value; }
    public override int ReadTimeout { get => this.InnerStream.ReadTimeout; set => this.InnerStream.ReadTimeout = value; }
    public override int WriteTimeout { get => this.InnerStream.WriteTimeout; set => this.InnerStream.WriteTimeout = value; }

    public override void Flush() => this.InnerStream.Flush();
    public override Task FlushAsync(CancellationToken cancellationToken) => this.InnerStream.FlushAsync(cancellationToken);
    /// <summary>
    /// Returns whatever the inner stream returns, including fewer bytes than count, or 0 at the end
    /// of the stream.
    /// </summary>
    public override int Read(byte[] buffer, int offset, int count) => this.InnerStream.Read(buffer, offset, count);
    public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) => this.InnerStream.ReadAsync(buffer, offset, count, cancellationToken);
    public override ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default) => this.InnerStream.ReadAsync(buffer, cancellationToken);
    public override long Seek(long offset, SeekOrigin origin) => this.InnerStream.Seek(offset, origin);
    public override void SetLength(long value) => this.InnerStream.SetLength(value);
    public override void Write(byte[] buffer, int offset, int count) => this.InnerStream.Write(buffer, offset, count);
    public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) => this.InnerStream.WriteAsync(buffer, offset, count, cancellationToken);
    public override ValueTask WriteAsync(ReadOnlyMemory<byte> buffer, CancellationToken cancellationToken = default) => this.InnerStream.WriteAsync(buffer, cancellationToken);
    /// <summary>
    /// Goes to the inner stream directly, not through this class's ReadAsync, so a subclass that
    /// changes reading must override this method as well.
    /// </summary>
    public override Task CopyToAsync(Stream destination, int bufferSize, CancellationToken cancellationToken) => this.InnerStream.CopyToAsync(destination, bufferSize, cancellationToken);
    /// <summary>
    /// Stream.Dispose calls Close, so disposing the wrapper closes the inner stream. Because base
    /// Close is not called, the wrapper's own Dispose(bool) is never reached this way.
    /// </summary>
    public override void Close() => this.InnerStream.Close();
}
