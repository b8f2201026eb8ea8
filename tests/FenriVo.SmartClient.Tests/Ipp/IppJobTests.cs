/*
 * Serves IPP requests through the IppServer test host and checks the printer attributes it reports
 * and the job it submits. ServeAsync takes a request and returns the response, while Submitted
 * records each job together with its document bytes. This lets a print request be checked both in
 * the response and in what was submitted.
 */
using System.Text;
using FenriVo.Ipp.Codec;
using FenriVo.Ipp.Codec.Attributes;
using FenriVo.Ipp.Codec.Attributes.Types;
using FenriVo.Ipp.Codec.Attributes.Values;
using Xunit;
using Attribute = FenriVo.Ipp.Codec.Attributes.Attribute;

namespace FenriVo.SmartClient.Tests.Ipp;

public sealed class IppJobTests : IDisposable
{
  /// <summary>
  /// xUnit builds one instance per test, so each test gets a fresh server, which Dispose releases.
  /// </summary>
  private readonly IppServer server = new();

  public void Dispose() => this.server.Dispose();

  [Fact]
  public async Task GetPrinterAttributes_AnswersThePrinterGroup()
  {
    var response = await this.server.ServeAsync(new IppRequest(
      OperationId.GetPrinterAttributes, new RequestId(7), [AttributeGroup.Operation(IppServer.OperationAttributes())]));

    Assert.Equal(StatusCode.SuccessfulOk, response.StatusCode);
    // The response must echo the request id, which is 7 here.
    Assert.Equal(7, response.RequestId.Value);
    var printer = Assert.Single(response.AttributeGroups, group => group.Tag == AttributeGroupTag.PrinterAttributes);
    var names = printer.Select(attribute => attribute.Name.Value).ToList();
    // Single rather than Contains: each of these attributes must appear exactly once in the
    // printer group.
    Assert.Single(names, name => name == "media-source-default");
    Assert.Single(names, name => name == "media-source-supported");
    Assert.Equal("auto", printer.First(a => a.Name.Value == "media-source-default").GetValues<KeywordValue>().Single().Value);
    Assert.Contains("application/pdf", printer.First(a => a.Name.Value == "document-format-supported").GetValues<MimeMediaTypeValue>().Select(v => v.Value));
  }

  [Fact]
  public async Task PrintJobWithoutMediaCol_SubmitsTheDocumentWithThePrinterDefaults()
  {
    // No media-col attribute is sent, so the submitted job must fall back to the printer's default
    // media source, which is auto.
    var request = new IppRequest(
      OperationId.PrintJob,
      new RequestId(1),
      [AttributeGroup.Operation(IppServer.OperationAttributes(Attribute.DocumentFormat("application/pdf"))), AttributeGroup.Job(Attribute.Copies(2))],
      this.server.Document("%PDF-1.4 test"));

    var response = await this.server.ServeAsync(request);

    Assert.Equal(StatusCode.SuccessfulOk, response.StatusCode);
    var (job, document) = Assert.Single(this.server.Submitted);
    Assert.Equal("%PDF-1.4 test", Encoding.ASCII.GetString(document));
    // The copies value of 2 from the job group must reach the job, and the job must be completed
    // by the time ServeAsync returns.
    Assert.Equal(2, job.NumberOfCopies);
    Assert.Equal(MediaSource.Auto, job.MediaSource);
    Assert.Equal(JobState.Completed, job.State);
    var jobGroup = Assert.Single(response.AttributeGroups, group => group.Tag == AttributeGroupTag.JobAttributes);
    // The job-id in the response must match the id of the submitted job.
    Assert.Equal(job.Id.Value, jobGroup.First(a => a.Name == AttributeName.JobId).GetValues<IntegerValue>().Single().Value);
  }
}
