/*
 * Holds an access token, a refresh token and the access token's expiry; IsEmpty is true only when
 * both tokens are null or empty.
 */
using System;

namespace FenriVo.SmartClient.Logic
{
    public sealed class PeerAuthorizationInfo
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public DateTime AccessTokenExpiration { get; set; }


        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(AccessToken) && string.IsNullOrEmpty(RefreshToken);
        }
    }
}
