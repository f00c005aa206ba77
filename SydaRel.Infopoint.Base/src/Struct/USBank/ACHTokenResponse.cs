/*
 * Reads a token response: the token type, the access token and its expiry, which is kept as a
 * string rather than parsed as a number.
 */
namespace SydaRel.Infopoint.Base.Struct.USBank
{
    using Newtonsoft.Json;

    public class ACHTokenResponse
    {
        [JsonProperty("tokenType")]
        public string TokenType { get; set; }

        [JsonProperty("expiresIn")]
        public string ExpiresIn { get; set; }

        [JsonProperty("accessToken")]
        public string AccessToken { get; set; }
    }   
}
