/*
 * JSON error body whose "error" value decides whether the client must authenticate again.
 */
using Newtonsoft.Json;

namespace FenriVo.SmartClient.Logic.Implementation
{
    /// <summary>
    /// Model - OIS Error
    /// </summary>
    public class OisError
    {
        private OisError()
        {
        }

        [JsonProperty("error")]
        public string Error { get; private set; }

        [JsonIgnore]
        public bool RequiresReauthentication => Error == "invalid_client" || Error == "invalid_grant";
    }
}
