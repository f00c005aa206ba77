/*
 * Reads the reply to an ACH transaction request through a transactionResponse wrapper. The wrapper
 * holds the client ids, the transaction id and status, notes and comments, company and recipient
 * identity, the transaction details, and return and change-notification text. ClientDetails and
 * TransactionDetails are also used by ACHTransferRequest, so changing a JSON name here changes the
 * outgoing request body too.
 */
namespace SydaRel.Infopoint.Base.Struct.USBank
{
    using Newtonsoft.Json;

    public class ACHTransactionResponse
    {
        [JsonProperty("transactionResponse")]
        public TransactionResponse TransactionResponse { get; set; }
    }

    public class TransactionResponse
    {
        [JsonProperty("clientDetails")]
        public ClientDetails ClientDetails { get; set; }

        /// <summary>
        /// The JSON name here is transactionID with a capital ID, unlike the transactionId in the
        /// delete reply.
        /// </summary>
        [JsonProperty("transactionID")]
        public string TransactionId { get; set; }

        [JsonProperty("transactionStatus")]
        public string TransactionStatus { get; set; }

        [JsonProperty("companyNotes")]
        public string CompanyNotes { get; set; }

        [JsonProperty("commentsForRecipients")]
        public string CommentsForRecipients { get; set; }

        [JsonProperty("companyID")]
        public string CompanyId { get; set; }

        [JsonProperty("recipientName")]
        public string RecipientName { get; set; }

        [JsonProperty("recipientIdentificationNumber")]
        public string RecipientIdentificationNumber { get; set; }

        [JsonProperty("transactionDetails")]
        public TransactionDetails TransactionDetails { get; set; }

        [JsonProperty("achReturn")]
        public string AchReturn{ get; set; }

        [JsonProperty("notificationsOfChange")]
        public string NotificationsOfChange { get; set; }
    }

    public class ClientDetails
    {
        [JsonProperty("clientID")]
        public string ClientId { get; set; }

        [JsonProperty("clientRequestID")]
        public string ClientRequestId { get; set; }
    }

    /// <summary>
    /// Date and amount stay strings, so any formatting or parsing happens outside this class, while
    /// the authorization and test flags are real booleans.
    /// </summary>
    public class TransactionDetails
    {
        [JsonProperty("transactionType")]
        public string TransactionType { get; set; }

        [JsonProperty("standardEntryClassCode")]
        public string StandardEntryClassCode { get; set; }

        [JsonProperty("isWebAuthorized")]
        public bool IsWebAuthorized { get; set; }

        [JsonProperty("isPhoneAuthorized")]
        public bool IsPhoneAuthorized { get; set; }

        [JsonProperty("effectiveDate")]
        public string EffectiveDate { get; set; }

        [JsonProperty("amount")]
        public string Amount { get; set; }

        [JsonProperty("isTestTransaction")]
        public bool IsTestTransaction { get; set; }
    }
}
