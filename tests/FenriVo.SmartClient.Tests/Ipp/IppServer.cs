using FenriVo.Ipp.Codec;
using FenriVo.Ipp.Codec.Attributes;
using FenriVo.Ipp.Codec.Codec;
using FenriVo.Ipp.Logic;
using FenriVo.Ipp.Logic.Jobs;
using Attribute = FenriVo.Ipp.Codec.Attributes.Attribute;

namespace FenriVo.SmartClient.Tests.Ipp;

/// <summary>
/// Serves one IPP request the way the app's /ipp endpoint joins 009: encode, decode, pick the
/// processor, process, encode the response, decode it as a client would.
/// </summary>
internal sealed class IppServer : ISubmissionService, IDisposable
{
  public static readonly Uri PrinterUri = new("http://localhost:8631/ipp");

  private readonly DirectoryInfo spoolFolder = Directory.CreateTempSubdirectory("ipp-test-");

  public List<(IJob Job, byte[] Document)> Submitted { get; } = [];

  public static Attribute[] OperationAttributes(params Attribute[] more) =>
    [Attribute.Charset("utf-8"), Attribute.NaturalLanguage("en"), Attribute.PrinterUri(PrinterUri), .. more];

  public Document Document(string content)
  {
    var file = new FileInfo(Path.Combine(this.spoolFolder.FullName, "input.pdf"));
    File.WriteAllText(file.FullName, content);
    return new Document(file);
  }

  public async Task<IppRequest> DecodeAsync(IppRequest request)
  {
    using var wire = new MemoryStream();
    await new IppEncoder(wire).EncodeRequestAsync(request);
    wire.Position = 0;
    return await new IppDecoder(wire, this.spoolFolder).DecodeRequestAsync();
  }

  public async Task<IppResponse> ServeAsync(IppRequest request)
  {
    var decoded = await this.DecodeAsync(request);
    var response = await RequestProcessorFactory.GetProcessor(decoded, this).ProcessRequestAsync(decoded);
    using var wire = new MemoryStream();
    await new IppEncoder(wire).EncodeResponseAsync(response);
    wire.Position = 0;
    return await new IppDecoder(wire, null).DecodeResponseAsync();
  }

  // The submission side of the app, reduced to recording what it was handed.
  public Task SubmitAsync(IJob job)
  {
    this.Submitted.Add((job, File.ReadAllBytes(job.Document.File.FullName)));
    return Task.CompletedTask;
  }

  public void Dispose() => this.spoolFolder.Delete(true);
}
