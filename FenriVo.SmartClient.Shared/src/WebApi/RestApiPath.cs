/*
 * Defines route constants: three service routes are built on the versioned base at compile time,
 * and the IPP route sits outside it.
 */
namespace FenriVo.SmartClient.Shared.WebApi;

internal static class RestApiPath
{
    private const string Base = "/rest/1.0";

    public const string JobInformation = $"{Base}/services/jobinformation";
    public const string SpoolStorage = $"{Base}/services/spoolstorage";
    public const string JobProcessing = $"{Base}/services/jobprocessing";
    public const string Ipp = "/ipp";
}
