/*
 * Reads the reply to deleting an ACH transaction, whose transactionDetails object reports the
 * transaction's id and resulting status as strings.
 */
namespace SydaRel.Infopoint.Base.Struct.USBank
{
    using Newtonsoft.Json;

    public class ACHTransactionDeleteResponse
    {
        [JsonProperty("transactionDetails")]
        public TransactionDeleteDetails TransactionDetails { get; set; }
    }

    public class TransactionDeleteDetails
    {
        [JsonProperty("transactionId")]
        public string TransactionId { get; set; }

        [JsonProperty("transactionStatus")]
        public string TransactionStatus { get; set; }
    }
}
