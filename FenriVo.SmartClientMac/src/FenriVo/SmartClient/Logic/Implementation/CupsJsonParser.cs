/*
 * Converts between the socket's JSON text and the request and response types, keeping no state.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace FenriVo.SmartClient.Logic.Implementation
{
    internal sealed class CupsJsonParser
    {
        public CupsJsonParser()
        {

        }

        /// <summary>
        /// The name of the first top-level property selects the type, matched ignoring case, so
        /// {"jobinformation":{...}} gives JobInformation; text that is not a JSON object with at
        /// least one property throws.
        /// </summary>
        public CupsRequestType GetRequestType(string strRequest)
        {
            JObject jRequest = JObject.Parse(strRequest);
            string request = jRequest.First.Path;
            CupsRequestType type = CupsRequestType.Undefined;

            Enum.TryParse(request, true, out type);

            return type;
        }

        public CupsJobInformation HandleJobInformationRequest(string strRequest)
        {
            JobInformationRequest request = new JobInformationRequest();
            request = JsonConvert.DeserializeObject<JobInformationRequest>(strRequest);

            return request.JobInformation;                       
        }

        public string SerializeResponse(CupsJobOperation jobOperation)
        {
            JobOperationResponse jobOpResponse = new JobOperationResponse(jobOperation);
            string response = JsonConvert.SerializeObject(jobOpResponse);

            return response;        
        }
    }
}
