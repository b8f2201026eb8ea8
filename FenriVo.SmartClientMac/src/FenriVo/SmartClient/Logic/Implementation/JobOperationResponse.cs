/*
 * Envelope serialised as the reply, so the JSON reads {"JobOperation":{"Operation":"..."}}; the
 * empty constructor serves deserialisation.
 */
using JetBrains.Annotations;

namespace FenriVo.SmartClient.Logic.Implementation
{
    internal sealed class JobOperationResponse
    {
        [UsedImplicitly]
        public JobOperationResponse()
        {
        }

        public JobOperationResponse(CupsJobOperation jobOperation)
        {
            JobOperation = jobOperation;
        }

        public CupsJobOperation JobOperation { get; set; }
    }
}
