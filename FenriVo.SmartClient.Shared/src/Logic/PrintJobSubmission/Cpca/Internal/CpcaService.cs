/*
 * Wraps a document stream in a CPCA envelope and writes it to a new temporary file. The envelope
 * has three parts: header packets that describe the job, binder and document settings; the
 * payload, cut into chunks of at most 1024 bytes, each led by a Send header; and closing packets.
 * Block numbers come from one counter that WrapAsync resets and the three write steps advance in
 * turn, so those steps must run in that order. The payload length counted while copying goes into
 * the closing Octets packet.
 */
using FenriVo.Utility.IO;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;

/// <summary>
/// Implementation of <see cref="ICpcaService"/>.
/// </summary>
public class CpcaService : ICpcaService
{
    /// <summary>
    /// Block number of the next packet; every envelope counts from 1 again.
    /// </summary>
    private ushort blockNumber = 1;

    /// <inheritdoc cref="ICpcaService.CreateCpcaEnvelopeAsync(ICpcaJobInformation, Stream)" />
    public async Task<TempFile> CreateCpcaEnvelopeAsync(ICpcaJobInformation jobInfo, Stream inputStream)
    {
        jobInfo.ThrowIfNull(nameof(jobInfo));
        inputStream.ThrowIfNull(nameof(inputStream));

        var result = new TempFile();

        // The write stream is disposed when this method returns, before the caller receives the
        // temp file, so the file is complete and closed by then.
        await using var writeStream = result.Info.OpenWrite();
        await WrapAsync(jobInfo, inputStream, writeStream);

        return result;
    }

    #region private Methods

    private async Task WrapAsync(ICpcaJobInformation jobInfo, Stream input, Stream output)
    {
        blockNumber = 1;
        // WriteDocument and WriteOutroAsync continue from wherever the intro leaves the counter,
        // so the order of these three calls fixes every block number.
        await WriteIntroAsync(jobInfo, output);
        var octets = await this.WriteDocument(input, output);
        await WriteOutroAsync(output, octets);
    }

    private async Task WriteIntroAsync(ICpcaJobInformation jobInfo, Stream output)
    {
        List<Packet> packets =
        [
            new JobStart2(jobInfo.Username, jobInfo.Jobname, jobInfo.BoxNumber),
            SetJob.StartEndImpressionMode(),
            new BinderStart(),
            SetBinder.BinderTypeBody()
        ];

        // HolePunch.None is null, so these checks test whether a hole punch setting was given at
        // all. Collation is asked for when there is any finishing or more than one copy; for
        // example, two copies with no stapling or punching add Collate alone.
        if (jobInfo.Stapling != Stapling.None || jobInfo.HolePunch != HolePunch.None || jobInfo.CopyCount > 1)
        {
            packets.Add(SetBinder.Collate());
        }

        if (jobInfo.Stapling != Stapling.None || jobInfo.HolePunch != HolePunch.None)
        {
            packets.Add(SetBinder.FinishingOptions(jobInfo.Stapling, jobInfo.HolePunch));
        }

        if (jobInfo.HolePunch != HolePunch.None)
        {
            packets.Add(SetBinder.HoleCount(jobInfo.HolePunch));
        }

        packets.Add(SetBinder.MediumCriterionDefault());
        packets.Add(SetBinder.Copies(jobInfo.CopyCount));
        packets.Add(new DocumentStart());
        packets.Add(SetDocument.FormatPdf());
        packets.Add(SetDocument.Color(jobInfo.ForceMonochrome));
        packets.Add(SetDocument.MediumDefault());

        if (jobInfo.DuplexMode != DuplexMode.None)
        {
            packets.Add(SetDocument.Duplex());
            packets.Add(SetDocument.BindingEdge(jobInfo.DuplexMode));
        }

        packets.Add(ExecuteMethod.PaperSizeAuto());
        packets.Add(ExecuteMethod.FitToMediaSizeOff());

        // Each packet gets the next number in the order it appears in the list of packets.
        foreach (var e in packets)
        {
            e.SetBlockNumber(blockNumber);
            blockNumber++;

            var bytes = e.GetBytes();
            await output.WriteAsync(bytes, 0, bytes.Length);
        }
    }

    private async Task<uint> WriteDocument(Stream input, Stream output)
    {
        // The stream's Length is read up front, so the input has to support it.
        var length = (int)input.Length;

        var totalRead = 0;
        // There is always one more chunk than there are full 1024-byte blocks: 2500 bytes give
        // chunks of 1024, 1024 and 452; 2048 bytes give 1024, 1024 and a last empty chunk; an
        // empty input gives a single empty chunk marked last.
        var chunks = (length / 1024) + 1;
        var remaining = length;
        var buffer = new byte[1024];

        for (var iChunk = 0; iChunk < chunks; iChunk++)
        {
            var thisChunk = Math.Min(remaining, 1024);
            remaining -= thisChunk;

            Send chunkHeader = new Send((ushort)thisChunk, iChunk == chunks - 1);
            // Every Send header in this loop carries the same block number; the counter moves on
            // only once, after the whole payload.
            chunkHeader.SetBlockNumber(blockNumber);
            var bytes = chunkHeader.GetBytes();
            await output.WriteAsync(bytes, 0, bytes.Length);

            // A single read may return fewer bytes than asked for, so reading repeats until the
            // chunk is full or the input ends. A short input makes the check below throw.
            var chunkRead = 0;
            while (chunkRead < thisChunk)
            {
                var n = await input.ReadAsync(buffer, chunkRead, thisChunk - chunkRead);
                if (n == 0)
                {
                    break;
                }

                chunkRead += n;
            }

            totalRead += chunkRead;
            await output.WriteAsync(buffer, 0, thisChunk);
        }

        if (totalRead != length)
        {
            throw new IOException($"stream handling failed. {nameof(totalRead)}: {totalRead}, {nameof(length)}: {length}");
        }

        blockNumber++;
        // The returned count covers the payload alone, without Send headers, and is the value
        // SetJob.Octets reports in the outro.
        return (uint)length;
    }

    private async Task WriteOutroAsync(Stream output, uint payloadLength)
    {
        // These packets end the document, the binder and the job, in the reverse order to the one
        // the intro opened them in.
        foreach (var e in new Packet[]
        {
            new DocumentEnd(),
            new BinderEnd(),
            SetJob.Octets(payloadLength),
            new JobEnd()
        })
        {
            e.SetBlockNumber(blockNumber);
            blockNumber++;

            var bytes = e.GetBytes();
            await output.WriteAsync(bytes, 0, bytes.Length);
        }
    }

    #endregion
}
