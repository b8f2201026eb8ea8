/*
 * Sign-up configuration read from JSON.
 */
using Newtonsoft.Json;
using System;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel
{
    public class PublicSignUpConfigurationResponse
    {
        [JsonProperty(Required = Required.Always)]
        public required bool IsEnabled { get; init; }

        /// <summary>
        /// AllowNull requires the Uri property to be present but lets it be null, so
        /// PublicSignUpUri can be null despite its type.
        /// </summary>
        [JsonProperty("Uri", Required = Required.AllowNull)]
        public required Uri PublicSignUpUri { get; init; }
    }
}
