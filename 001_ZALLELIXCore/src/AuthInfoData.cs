/*
 * Describes an authorization state read from JSON: a validity flag, an access token and an
 * expires_in count.
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class AuthInfoData
    {
        [JsonProperty("valid")]
        public Boolean Valid { get; set; }

        [JsonProperty("access_token")]
        public String AccessToken { get; set; }

        [JsonProperty("expires_in")]
        public Int32 ExpiresIn { get; set; }
    }
}
