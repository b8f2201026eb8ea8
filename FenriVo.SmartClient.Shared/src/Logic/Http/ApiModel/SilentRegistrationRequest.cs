using Newtonsoft.Json;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel
{
    public sealed class SilentRegistrationRequest
    {
        /// <summary>
        /// Values are stored as given with no null or format checks.
        /// </summary>
        public SilentRegistrationRequest(string username, string modulus, string exponent, string fqdn, string ip)
        {
            Username = username;
            Modulus = modulus;
            Exponent = exponent;
            FQDN = fqdn;
            IP = ip;
        }

        /// <summary>
        /// Gets the username of the registering user.
        /// </summary>
        [JsonProperty("Username")]
        public string? Username
        {
            get;
        }

        /// <summary>
        /// Gets the modulus of the eMail encryption certificate that is passed as a base64-encoded string.
        /// </summary>
        [JsonProperty("Modulus")]
        public string? Modulus
        {
            get;
        }

        /// <summary>
        /// Gets the exponent of the eMail encryption certificate that is passed as a base64-encoded string.
        /// </summary>
        [JsonProperty("Exponent")]
        public string? Exponent
        {
            get;
        }

        /// <summary>
        /// Gets the fully qualified dns name of the registering host.
        /// </summary>
        [JsonProperty("FQDN")]
        public string? FQDN
        {
            get;
        }

        /// <summary>
        /// Gets the ip of the registering host.
        /// </summary>
        [JsonProperty("IP")]
        public string? IP
        {
            get;
        }

        /// <summary>
        /// Gets the operating system of the registering host.
        /// </summary>
        [JsonProperty("OperatingSystem")]
        public string OperatingSystem
        {
            // Computed, not stored, so it cannot be set through the constructor.
            get
            {
                return "Mac";
            }
        }
    }
}
