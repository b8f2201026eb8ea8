/*
 * Distinguishes an undefined CUPS response from a job operation response.
 */
namespace FenriVo.SmartClientMac.Logic.Cups.Internal;

internal enum CupsResponseType
{
    Undefined,
    JobOperation
}
