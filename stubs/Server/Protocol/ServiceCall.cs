// Stand-in for the app's backend server: one incoming call in the app's envelope
// (ServiceRequest<T> from 002's Base.cs) and the reply (ServiceResponse<T>).

using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Server.Protocol
{
    /// <summary>
    /// The envelope of a call, read tolerantly: Operation travels as its MethodOperations name and
    /// is kept as text, so names this build of 002 lacks still arrive.
    /// </summary>
    public sealed class ServiceCall
    {
        public ServiceCall(string path, JObject envelope, string sessionUserId, string preLoginSubject, string sessionToken = null)
        {
            Path = path;
            Envelope = envelope;
            SessionUserId = sessionUserId;
            PreLoginSubject = preLoginSubject;
            SessionToken = sessionToken;
        }

        public string Path { get; }

        /// <summary>
        /// The whole request as sent.
        /// </summary>
        public JObject Envelope { get; }

        /// <summary>
        /// The user a valid session token names; null when the call came with the app's
        /// pre-login token.
        /// </summary>
        public string SessionUserId { get; }

        /// <summary>
        /// The session token the call came with (one per logged-in device).
        /// </summary>
        public string SessionToken { get; }

        /// <summary>
        /// The subject of the app's pre-login token, when the call came with one.
        /// </summary>
        public string PreLoginSubject { get; }

        public string Operation => Text("Operation");

        public string BusinessId => Text("BusinessId");

        public string BranchId => Text("BranchId");

        /// <summary>
        /// The sidecar id the device is set up with (empty on other devices).
        /// </summary>
        public string SidecarId => Text("SidecarId");

        public string AppVersion => Text("AppVersion");

        public string QueryId => Text("QueryId");

        public List<string> QueryParameters => (Envelope["QueryParameters"] as JArray)?.Select(t => t.Type == JTokenType.Null ? null : t.ToString()).ToList() ?? new List<string>();

        public JToken Data => Envelope["Data"];

        /// <summary>
        /// Data as a 002 type (members that don't fit are left at their defaults).
        /// </summary>
        public T DataAs<T>()
        {
            return Json.ToTyped<T>(Data);
        }

        private string Text(string name)
        {
            var token = Envelope[name];
            return token == null || token.Type == JTokenType.Null ? string.Empty : token.ToString();
        }
    }

    /// <summary>
    /// What a route answers: the ServiceResponse fields. Data is any JSON the app reads as the
    /// call's result type.
    /// </summary>
    public sealed class ServiceReply
    {
        public JToken Data { get; set; }

        public bool Error { get; set; }

        public string ErrorMessage { get; set; }

        public AppConfig AppConfiguration { get; set; }

        /// <summary>
        /// The caller's messages the session has not had yet (see Mailbox), or null.
        /// </summary>
        public List<MessageData> Messages { get; set; }

        public static ServiceReply Ok(object data)
        {
            return new ServiceReply { Data = data as JToken ?? Json.FromTyped(data) };
        }

        /// <summary>
        /// A refusal: the app shows the message in an alert and still reads Data.
        /// </summary>
        public static ServiceReply Refuse(string message, object data = null)
        {
            return new ServiceReply { Error = true, ErrorMessage = message, Data = data as JToken ?? Json.FromTyped(data) };
        }

        /// <summary>
        /// The reply as 002's ServiceResponse, written as JSON.
        /// </summary>
        public string ToJson()
        {
            var response = new ServiceResponse<JToken>
            {
                Data = Data ?? JValue.CreateNull(),
                Error = Error,
                ErrorMessage = ErrorMessage,
                AppConfiguration = AppConfiguration,
                Messages = Messages == null ? null : new Dictionary<string, List<MessageData>> { ["Messages"] = Messages }
            };

            return Json.Write(response);
        }
    }
}
