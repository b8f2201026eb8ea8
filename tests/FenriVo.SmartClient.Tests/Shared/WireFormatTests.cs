/*
 * Round-trips models through the JSON and custom XML formatters of MediaTypeConfigurations and
 * checks the exact wire shape. Write wraps a value in ObjectContent using a configuration's
 * RequestFormatter; Read labels a string body with the configuration's accept media type and
 * parses it with its ResponseFormatter. Each test compares the written text or parsed JSON against
 * fixed expectations, then reads a body back into the model.
 */
using System.Net.Http.Formatting;
using System.Text;
using FenriVo.SmartClient.Shared.Logic.Devices;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;
using FenriVo.SmartClient.Shared.Logic.Http.Internal;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FenriVo.SmartClient.Tests.Shared;

// Bodies as FenriVo.SmartClient.Shared's HTTP layer writes and reads them: the formatters of MediaTypeConfigurations.
public sealed class WireFormatTests
{
  /// <summary>
  /// A fixed id lets the expected strings embed it.
  /// </summary>
  private static readonly Guid Id = Guid.Parse("6f1c2a55-0d4e-4b8a-9e3f-2a7b1c9d8e01");

  [Fact]
  public async Task AccountingUpload_CarriesFileTimeAndNumberedServiceDetails()
  {
    // Kind is Utc so subtracting the UTC epoch below gives the same tick count on any machine.
    var printed = new DateTime(2024, 3, 1, 12, 30, 15, DateTimeKind.Utc);
    var request = new AccountingUploadRequest
    {
      PrintedTime = printed,
      JobInfo = { PrinterName = "Office", PrintJobName = "a.pdf", PrintJobId = 42, UserId = Id, UserName = "alice", HostName = "mac", PrinterId = Id.ToString() },
      ServiceDetails = { new() { ServiceCode = 1, Cardinality = 3 }, new() { ServiceCode = 7, Cardinality = 1 } },
    };

    var content = Write(request, MediaTypeConfigurations.JsonMediaTypeConfiguration);
    var json = JObject.Parse(await content.ReadAsStringAsync());

    // A FILETIME: 100 ns ticks since 1601-01-01 UTC, as a number.
    var fileTime = (printed - new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc)).Ticks;
    Assert.Equal(JTokenType.Integer, json["PrintedTime"].Type);
    Assert.Equal(fileTime, json["PrintedTime"].Value<long>());
    // Two service details become a Details count of 2 plus Detail0 and Detail1 in list order,
    // under CDocumentServiceDetails rather than the property's own name.
    Assert.True(JToken.DeepEquals(
      JObject.Parse("""{"Details":2,"Detail0":{"ServiceCode":1,"Cardinality":3},"Detail1":{"ServiceCode":7,"Cardinality":1}}"""),
      json["CDocumentServiceDetails"]));
    // PrintJobId is written as $SpoolerID, and PrinterId as the Guid wrapped in braces.
    Assert.Equal(42, json["JobInfo"]["$SpoolerID"].Value<int>());
    Assert.Equal("{" + Id + "}", json["JobInfo"]["PrinterID"].Value<string>());

    // Reading with the ResponseFormatter must turn the FILETIME number and the numbered details
    // back into the model's DateTime and list.
    var read = await content.ReadAsAsync<AccountingUploadRequest>([MediaTypeConfigurations.JsonMediaTypeConfiguration.ResponseFormatter]);
    Assert.Equal(printed, read.PrintedTime);
    Assert.Equal([(1u, 3u), (7u, 1u)], read.ServiceDetails.Select(d => (d.ServiceCode, d.Cardinality)));
  }

  [Fact]
  public async Task PeersRequest_IsXmlWithoutNamespaces()
  {
    var request = new PeersRequest
    {
      Peer = { Id = Id, UserName = "alice", HostName = "mac" },
      Services = { new Service { Type = "PrintJobInfo", EndPoints = { new EndPoint { Url = "https://mac:8443/rest/1.0/services/jobinformation", UserName = "alice" } } } },
    };

    var content = Write(request, MediaTypeConfigurations.CustomXmlMediaTypeConfiguration);

    // The expected XML has no declaration and no xmlns attributes; the peer's type and entryurl
    // appear without being set on the request, and user and host become parameter elements.
    Assert.Equal(
      $"""<momservices version="1.0"><peer id="{Id}" type="SmartClient" entryurl="rest/1.0">"""
      + """<parameter name="user">alice</parameter><parameter name="host">mac</parameter></peer>"""
      + """<service type="PrintJobInfo"><endpoint url="https://mac:8443/rest/1.0/services/jobinformation">"""
      + """<parameter name="user">alice</parameter></endpoint></service></momservices>""",
      await content.ReadAsStringAsync());
    Assert.Equal("application/xml; charset=utf-8; CustomConverter=SMARTCLIENT", content.Headers.ContentType.ToString());

    // The response is read from attributes alone: groupname fills LocationName, and
    // mgmtserver_enablelocationpopup fills ShowLocationPopup as the string "1".
    var response = await Read<PeersResponse>(
      $"""<peer id="{Id}" groupname="Floor 2" tenantserial="T-1" mgmtserver_forcereregister="0" mgmtserver_enablelocationpopup="1" />""",
      MediaTypeConfigurations.CustomXmlMediaTypeConfiguration);
    Assert.Equal((Id, "Floor 2", "T-1", "1"), (response.Id, response.LocationName, response.TenantSerial, response.ShowLocationPopup));
  }

  [Fact]
  public async Task StrongTypes_TravelAsTheirBareValue()
  {
    // DeviceId is written as a bare Guid string, not as an object holding one.
    var json = await Write(new UniversalOutputQueueForwardPrintJobRequest(new DeviceId(Id), true), MediaTypeConfigurations.JsonMediaTypeConfiguration)
      .ReadAsStringAsync();
    Assert.Equal($$"""{"DeviceId":"{{Id}}","RequireExclusiveReleaseMode":true}""", json);

    var printer = await Read<UniversalOutputQueuePrinter>(
      $$"""{"Id":"{{Id}}","Name":"Office","IpAddress":"127.0.0.1","CpcaMailbox":null}""",
      MediaTypeConfigurations.JsonMediaTypeConfiguration);
    Assert.Equal(new DeviceId(Id), printer.Id);
    Assert.Equal(new DeviceName("Office"), printer.Name);
    Assert.Null(printer.CpcaMailbox); // a wrapped value type: null stays null, not mailbox 0
  }

  private static ObjectContent Write<T>(T value, MediaTypeConfiguration mediaType) => new ObjectContent<T>(value, mediaType.RequestFormatter);

  private static Task<T> Read<T>(string body, MediaTypeConfiguration mediaType)
  {
    // The body is labelled with the accept header's media type so the response formatter agrees to
    // read it.
    var content = new StringContent(body, Encoding.UTF8, mediaType.AcceptHeader.MediaType);
    return content.ReadAsAsync<T>([mediaType.ResponseFormatter]);
  }
}
