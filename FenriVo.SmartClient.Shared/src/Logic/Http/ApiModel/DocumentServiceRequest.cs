namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

/// <summary>
/// The document service details as the service reads them: their count under Details, then one
/// entry each under Detail0, Detail1, and so on (see DocumentServiceDetailListJsonConverter).
/// </summary>
public sealed class DocumentServiceRequest
{
    public uint Details { get; set; }
}
