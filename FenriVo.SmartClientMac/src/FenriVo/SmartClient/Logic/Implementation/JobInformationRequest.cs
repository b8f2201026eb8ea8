/*
 * Envelope whose JobInformation property receives the incoming request's job details.
 */
namespace FenriVo.SmartClient.Logic.Implementation
{
    internal sealed class JobInformationRequest
    {
        public JobInformationRequest()
        {
        }

        public CupsJobInformation JobInformation { get; set; }
    }
}
