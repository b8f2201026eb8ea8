using System.Text;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;
using Xunit;

namespace FenriVo.SmartClient.Tests.Shared;

public sealed class CpcaEnvelopeTests
{
  // 42 bytes: the job name attribute keeps 32 of them, the name detail attribute all 42.
  private const string JobName = "Quarterly figures 2024 - final version.pdf";

  private static readonly ICpcaJobInformation MailboxJobWithFinishings = new CpcaJobInformation(
    "alice", JobName, boxNumber: 7, forceMonochrome: true, copyCount: 2,
    DuplexMode.ShortEdge, Stapling.TopLeft, new HolePunch(HoleType.Triple, HolePosition.Left));

  [Fact]
  public async Task JobWithFinishings_IsWrappedPacketByPacket()
  {
    var document = Enumerable.Range(0, 1500).Select(i => (byte)i).ToArray();

    var packets = Split(await EnvelopeAsync(new CpcaService(), MailboxJobWithFinishings, document));

    string Text(string s) => Hex(Encoding.ASCII.GetBytes(s));
    var name = Text(JobName);
    (int Op, int Flags, string Parameter)[] expected =
    [
      (107, 0, "00 06" // six attributes, each id, size, data
        + " 00 F0 00 01 03" // execution mode: store (a box number is set)
        + " 01 30 00 0D 03 00 01 00 00 00 00 00 07 00 00 00 00" // box 7 in source 2
        + " 00 06 00 08 03 F2 05 " + Text("alice") // owner, code set 1010
        + " 00 04 00 23 03 F2 20 " + name[..(32 * 3 - 1)] // job name cut to 32 bytes
        + " 01 17 00 2D 03 F2 2A " + name // name detail in full
        + " 00 0D 00 01 04"), // start immediately
      (18, 0, "08 FE 02"), // start/end impression mode
      (20, 0, "00 00 00 00"), // binder start
      (21, 0, "08 B3 02"), // binder type body
      (21, 0, "07 D8 0B"), // collate
      (21, 0, "07 DA 02 0C 66 00 CA 05 FF 00 D3"), // staple top left, punch left
      (21, 0, "09 58 01 03 FF 04 01 00 00 00 00 00 00 00 00"), // triple holes
      (21, 0, "08 A5 FE FE FF FE 00 00 00 00 00 00 00 00 00"), // medium criterion default
      (21, 0, "07 D7 00 02"), // two copies
      (23, 0, "00 00 00 00"), // document start
      (24, 0, "00 2E 80 00 00"), // PDF
      (24, 0, "08 38 02"), // monochrome
      (24, 0, "07 ED FE FE FF FE 00 00 00 00 00 00 00 00 03"), // medium default
      (24, 0, "07 DF 04"), // duplex
      (24, 0, "07 E0 03"), // short-edge binding
      (29, 4, "00 00 00 00 00 8F 00 80 0D " + Text("PAPERSIZEAUTO") + " 02 " + Text("ON")),
      (29, 4, "00 00 00 00 00 8F 00 80 0E " + Text("FITTOMEDIASIZE") + " 03 " + Text("OFF")),
      (26, 2, "01 " + Hex(document[..1024])), // raw data, more follows
      (26, 0, "01 " + Hex(document[1024..])), // raw data, last
      (25, 0, ""), // document end
      (22, 0, ""), // binder end
      (18, 0, "07 D6 00 00 05 DC"), // octets: 1500
      (19, 0, "00"), // job end
    ];
    int[] blocks = [.. Enumerable.Range(1, 17), 18, 18, 19, 20, 21, 22];

    Assert.Equal(expected, packets.Select(p => (p.Op, p.Flags, Hex(p.Parameter))).ToArray());
    Assert.Equal(blocks, packets.Select(p => p.Block).ToArray());
  }

  [Fact]
  public async Task SecondJobOfTheSameService_StartsAgainAtBlockOne()
  {
    var service = new CpcaService();
    var first = await EnvelopeAsync(service, MailboxJobWithFinishings, [1, 2, 3]);
    var second = await EnvelopeAsync(service, MailboxJobWithFinishings, [1, 2, 3]);

    Assert.Equal(Hex(first), Hex(second));
  }

  [Fact]
  public async Task LongNameAndWholeChunksReadInPieces_KeepTheEnvelopeWellFormed()
  {
    // The name detail's length is one byte, so a 300-byte name is cut to 255; a document of whole
    // 1024-byte chunks ends with one empty chunk, the only one flagged last.
    var job = new CpcaJobInformation("alice", new string('n', 300), boxNumber: null, forceMonochrome: false, copyCount: 1, DuplexMode.None, Stapling.None, HolePunch.None);
    var document = Enumerable.Range(0, 2048).Select(i => (byte)i).ToArray();

    using var envelope = await new CpcaService().CreateCpcaEnvelopeAsync(job, new TrickleStream(document));
    var packets = Split(await File.ReadAllBytesAsync(envelope.FullName));

    Assert.Contains(" 01 17 01 02 03 F2 FF " + Hex(Encoding.ASCII.GetBytes(new string('n', 255))) + " ", Hex(packets[0].Parameter) + " ");
    Assert.Equal(
      [(2, "01 " + Hex(document[..1024])), (2, "01 " + Hex(document[1024..])), (0, "01")],
      packets.Where(p => p.Op == 26).Select(p => (p.Flags, Hex(p.Parameter))).ToArray());
  }

  /// <summary>Hands out at most 100 bytes a read, as network and pipe streams may.</summary>
  private sealed class TrickleStream(byte[] bytes) : MemoryStream(bytes)
  {
    public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
      => base.ReadAsync(buffer, offset, Math.Min(count, 100), cancellationToken);
  }

  private static async Task<byte[]> EnvelopeAsync(CpcaService service, ICpcaJobInformation job, byte[] document)
  {
    using var envelope = await service.CreateCpcaEnvelopeAsync(job, new MemoryStream(document));
    return await File.ReadAllBytesAsync(envelope.FullName);
  }

  // Header: CD CA, version 10, flags, operation (2), block (2), parameter length (2), 10 zero bytes.
  private static List<(int Op, int Flags, int Block, byte[] Parameter)> Split(byte[] envelope)
  {
    var packets = new List<(int, int, int, byte[])>();
    for (var at = 0; at < envelope.Length;)
    {
      Assert.Equal("CD CA 10", Hex(envelope[at..(at + 3)]));
      Assert.Equal(new byte[10], envelope[(at + 10)..(at + 20)]);
      int Word(int offset) => (envelope[at + offset] << 8) | envelope[at + offset + 1];
      var length = Word(8);
      packets.Add((Word(4), envelope[at + 3], Word(6), envelope[(at + 20)..(at + 20 + length)]));
      at += 20 + length;
    }

    return packets;
  }

  private static string Hex(byte[] bytes) => BitConverter.ToString(bytes).Replace('-', ' ');
}
