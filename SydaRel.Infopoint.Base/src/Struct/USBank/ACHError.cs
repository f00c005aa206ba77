/*
 * Maps an ACH error response body. It has a top-level errors array, and each entry gives a code,
 * message and help text plus details that name an attribute and the reason it failed. JsonProperty
 * ties each property to its camel-case JSON name.
 */
using Microsoft.WindowsAzure.Storage.Table;
using Newtonsoft.Json;

namespace SydaRel.Infopoint.Base.Struct.USBank
{
    public class ACHError
    {
        [JsonProperty("errors")]
		public ACHErrorInfo[] Errors { get; set; }
	}

    public class ACHErrorInfo
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("help")]
        public string Help { get; set; }

        [JsonProperty("details")]
        public ACHErrorDetail[] Details { get; set; }
    }

    public class ACHErrorDetail
    {
        [JsonProperty("attributeName")]
        public string AttributeName { get; set; }

        [JsonProperty("reason")]
        public string Reason { get; set; }
    }
}
