/*
 * Checks the IPP rules by passing requests through IppServer. IppServer encodes and decodes each
 * request, picks a processor with RequestProcessorFactory, processes it and decodes the response
 * as a client would. A refused request must not reach submission, so several tests also assert
 * that Submitted stays empty. Each test instance owns its own server and spool folder, which
 * Dispose deletes.
 */
using FenriVo.Ipp.Codec;
using FenriVo.Ipp.Codec.Attributes;
using FenriVo.Ipp.Codec.Attributes.Values;
using FenriVo.Ipp.Codec.Codec;
using FenriVo.Ipp.Logic;
using Xunit;
using Attribute = FenriVo.Ipp.Codec.Attributes.Attribute;

namespace FenriVo.SmartClient.Tests.Ipp;

public sealed class IppRuleTests : IDisposable
{
  /// <summary>
  /// xUnit creates a new class instance for each test, so every test gets its own server and spool
  /// folder.
  /// </summary>
  private readonly IppServer server = new();

  public void Dispose() => this.server.Dispose();

  [Fact]
  public async Task RequestWithoutCharset_IsRefusedAsBadRequest()
  {
    // Only DecodeAsync is used here, because the factory throws for this request instead of
    // returning a processor.
    var request = await this.server.DecodeAsync(new IppRequest(
      OperationId.GetPrinterAttributes, new RequestId(3), [AttributeGroup.Operation(Attribute.NaturalLanguage("en"))]));

    // The refusal is an exception carrying a ready-made response, and that response keeps the
    // request id 3.
    var refusal = Assert.Throws<BadIppRequestException>(() => RequestProcessorFactory.GetProcessor(request, this.server));

    Assert.Equal(StatusCode.ClientErrorBadRequest, refusal.Response.StatusCode);
    Assert.Equal(3, refusal.Response.RequestId.Value);
  }

  // One row per rule RequestProcessorFactory checks before it picks a processor.
  [Theory]
  [InlineData("us-ascii", 1, 1, 11, 1, 1037)] // charset other than utf-8
  [InlineData("utf-8", 2, 0, 11, 1, 1283)]    // IPP version above 1.1
  [InlineData("utf-8", 1, 1, 12, 1, 1281)]    // Hold-Job is not served
  [InlineData("utf-8", 1, 1, 11, 0, 1024)]    // request id must be positive
  public async Task RequestBreakingARule_IsAnsweredWithItsStatusCode(string charset, sbyte major, sbyte minor, short operation, int requestId, short status)
  {
    // Charset, language and printer URI are all present, so each row breaks only the rule named in
    // its comment.
    var request = new IppRequest(
      new VersionNumber(major, minor),
      new OperationId(operation),
      new RequestId(requestId),
      [AttributeGroup.Operation(Attribute.Charset(charset), Attribute.NaturalLanguage("en"), Attribute.PrinterUri(IppServer.PrinterUri))]);

    // ServeAsync returns the response after encoding and decoding it again, so the status code is
    // checked as a client would receive it.
    var response = await this.server.ServeAsync(request);

    Assert.Equal(status, response.StatusCode.Value);
    Assert.Empty(this.server.Submitted);
  }

  [Fact]
  public async Task PrintJob_RefusesWhatThePrinterCannotTake()
  {
    // This helper sends a Print-Job with the standard operation attributes, any extra attributes
    // and a one-character document, so each call changes only the attribute under test.
    Task<IppResponse> PrintAsync(params Attribute[] attributes) => this.server.ServeAsync(new IppRequest(
      OperationId.PrintJob, new RequestId(1), [AttributeGroup.Operation(IppServer.OperationAttributes(attributes))], this.server.Document("x")));

    Assert.Equal(StatusCode.ClientErrorDocumentFormatNotSupported, (await PrintAsync(Attribute.DocumentFormat("application/postscript"))).StatusCode);
    Assert.Equal(StatusCode.ClientErrorCompressionNotSupported, (await PrintAsync(new Attribute(AttributeName.Compression, new KeywordValue("gzip")))).StatusCode);
    // With ipp-attribute-fidelity set to true, a job-priority value gets the request refused
    // rather than having that attribute ignored.
    Assert.Equal(StatusCode.ClientErrorAttributesOrValuesNotSupported, (await PrintAsync(Attribute.IppAttributeFidelity(true), new Attribute(new AttributeName("job-priority"), new IntegerValue(50)))).StatusCode);
    Assert.Empty(this.server.Submitted);
  }

  [Fact]
  public async Task ValidateJobWithFidelity_AcceptsTheAttributesPrintJobTakes()
  {
    // Validate-Job with fidelity and only the standard attributes succeeds, so fidelity on its own
    // is not refused.
    var response = await this.server.ServeAsync(new IppRequest(
      OperationId.ValidateJob, new RequestId(1), [AttributeGroup.Operation(IppServer.OperationAttributes(Attribute.IppAttributeFidelity(true)))]));

    Assert.Equal(StatusCode.SuccessfulOk, response.StatusCode);
  }

  [Fact]
  public async Task TruncatedRequest_FailsToDecode()
  {
    // The stream holds only six bytes, so the decoder must throw IppDecoderException rather than
    // return a partial request.
    using var wire = new MemoryStream([1, 1, 0, 11, 0, 0]);

    await Assert.ThrowsAsync<IppDecoderException>(() => new IppDecoder(wire, null).DecodeRequestAsync());
  }
}
