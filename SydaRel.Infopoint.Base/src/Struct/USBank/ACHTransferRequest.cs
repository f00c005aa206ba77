/*
 * Builds the body of an ACH transfer request: a transaction object holding client, requestor and
 * recipient details, the transaction details and communications. Communications carries comments
 * for recipients and remittance records as an array of strings.
 */
namespace SydaRel.Infopoint.Base.Struct.USBank
{
    using Newtonsoft.Json;

    public class ACHTransferRequest
    {
        [JsonProperty("transaction")]
        public Transaction Transaction { get; set; }
    }

    public class Transaction
    {
        [JsonProperty("clientDetails")]
        public ClientDetails ClientDetails { get; set; }

        [JsonProperty("requestorDetails")]
        public RequestorDetails RequestorDetails { get; set; }

        [JsonProperty("recipientDetails")]
        public RecipientDetails RecipientDetails { get; set; }

        [JsonProperty("transactionDetails")]
        public TransactionDetails TransactionDetails { get; set; }

        [JsonProperty("communications")]
        public Communications Communications { get; set; }
    }

    public class Communications
    {
        [JsonProperty("commentsForRecipients")]
        public string CommentsForRecipients { get; set; }

        [JsonProperty("remittanceRecords")]
        public string[] RemittanceRecords { get; set; }
    }
}
