/*
 * Wraps a PDF stream into a CPCA job: WrapAsync writes intro packets describing the job, binder
 * and document settings, then the payload split into Send packets, then closing packets that carry
 * the payload length. Every packet takes its block number from the blockNumber field, which starts
 * at 1 and is never reset, so numbering continues from one wrapped job to the next on the same
 * instance.
 */
using FenriVo.SmartClient.Logic.Abstraction;
using FenriVo.SmartClient.Logic.Implementation.Cpca;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace FenriVo.SmartClient.Logic.Implementation
{
    public class CpcaService : ICpcaService
    {
        /// <summary>
        /// Next block number to assign; shared by the intro, payload and outro writers.
        /// </summary>
        private ushort blockNumber = 1;

        public async Task WrapAsync(ICpcaJobInformation jobInfo, Stream input, Stream output)
        {
            // The order is required: block numbers rise across the three steps, and the outro
            // needs the length returned by the payload step.
            await WriteIntroAsync(jobInfo, output);
            var payloadLength = await WriteDocument(input, output);
            await WriteOutroAsync(output, payloadLength);
        }

        private async Task WriteIntroAsync(ICpcaJobInformation jobInfo, Stream output)
        {
            var packets = new List<Packet>
            {
                new JobStart2(jobInfo.Username, jobInfo.Jobname),
                SetJob.StartEndImpressionMode(),
                new BinderStart(),
                SetBinder.BinderTypeBody(),
            };
            // Collate is added for stapling, punching or more than one copy; for example,
            // CopyCount 2 with no finishing still adds it.
            bool binderOptionsRequired = jobInfo.Stapling != Immutable.Cpca.Stapling.None || jobInfo.HolePunch != Immutable.Cpca.HolePunch.None || jobInfo.CopyCount > 1;
            if (binderOptionsRequired)
            {
                packets.Add(SetBinder.Collate());
            }
            bool stapling = jobInfo.Stapling != Immutable.Cpca.Stapling.None;
            bool punching = jobInfo.HolePunch != Immutable.Cpca.HolePunch.None;
            if (stapling || punching)
            {
                packets.Add(SetBinder.FinishingOptions(jobInfo.Stapling, jobInfo.HolePunch));
            }
            // The hole count is sent only when punching is requested.
            if (punching)
            {
                packets.Add(SetBinder.HoleCount(jobInfo.HolePunch));
            }
            packets.Add(SetBinder.MediumCriterionDefault());
            packets.Add(SetBinder.Copies(jobInfo.CopyCount));
            packets.Add(new DocumentStart());
            packets.Add(SetDocument.FormatPdf());
            packets.Add(SetDocument.Color(jobInfo.ForceMonochrome));
            packets.Add(SetDocument.MediumDefault());

            // For duplex, the binding edge is taken from the chosen mode; DuplexMode.None sends
            // neither packet.
            var duplexMode = jobInfo.DuplexMode;
            if (duplexMode != Immutable.Cpca.DuplexMode.None)
            {
                packets.Add(SetDocument.Duplex());
                packets.Add(SetDocument.BindingEdge(duplexMode));
            }

            packets.Add(ExecuteMethod.PaperSizeAuto());
            packets.Add(ExecuteMethod.FitToMediaSizeOff());
            foreach (var packet in packets)
            {
                // Each intro packet gets its own consecutive block number.
                packet.SetBlockNumber(blockNumber);
                ++blockNumber;
                var bytes = packet.GetBytes();
                await output.WriteAsync(bytes, 0, bytes.Length);
            }
        }

        private async Task<uint> WriteDocument(Stream input, Stream output)
        {
            const int bufferSize = 1024;
            var buffer = new byte[bufferSize];

            // The whole input length is read up front, so the stream must report its Length.
            var length = (int)input.Length;
            int totalRead = 0;
            // One more chunk than full buffers: 2500 bytes gives chunks of 1024, 1024 and 452;
            // 2048 gives 1024, 1024 and an empty final chunk; empty input gives a single empty
            // final chunk.
            var chunks = (length / bufferSize) + 1;
            var remaining = length;
            for (var chunk = 0; chunk < chunks; ++chunk)
            {
                var thisChunk = System.Math.Min(remaining, bufferSize);
                remaining -= thisChunk;
                // The packet for the last chunk is flagged final, so the printer learns where
                // the data ends.
                var packet = new Send((ushort)thisChunk, chunk == chunks - 1);
                // All Send packets of one document share the same block number; it is advanced
                // once, after the loop.
                packet.SetBlockNumber(blockNumber);
                var bytes = packet.GetBytes();
                await output.WriteAsync(bytes, 0, bytes.Length);

                // The bytes actually read are summed so the total can be checked against the
                // length after the loop.
                totalRead += await input.ReadAsync(buffer, 0, thisChunk);
                await output.WriteAsync(buffer, 0, thisChunk);
            }
            if (totalRead != length)
            {
                // *** If we didn't get the correct size, there is trouble.
                throw new IOException(string.Format("stream handling failed. {0}: {1}, {2}: {3}", nameof(totalRead), totalRead, nameof(length), length));
            }
            ++blockNumber;
            // This length becomes the octet count sent in the outro.
            return (uint)length;
        }

        private async Task WriteOutroAsync(Stream output, uint payloadLength)
        {
            // Closes the document, then the binder, reports the payload size, and ends the job,
            // each packet taking the next block number.
            var packets = new List<Packet>
            {
                new DocumentEnd(),
                new BinderEnd(),
                SetJob.Octets(payloadLength),
                new JobEnd(),
            };

            foreach (var packet in packets)
            {
                packet.SetBlockNumber(blockNumber);
                ++blockNumber;
                var bytes = packet.GetBytes();
                await output.WriteAsync(bytes, 0, bytes.Length);
            }
        }
    }
}
