// Stand-in for the app's backend server: the outside services it would call (SMS, e-mail,
// WhatsApp, push notifications, the card processor). Nothing leaves the machine: each message prints
// one line and is kept in memory so tests can read it; a card charge is declined unless a test's
// own call approves card charges.

using System;
using System.Collections.Generic;
using System.Linq;

namespace SydaRel.Infopoint.Server.Outside
{
    /// <summary>
    /// One message the server "sent".
    /// </summary>
    public sealed class SentMessage
    {
        public SentMessage(string channel, string recipient, string text)
        {
            Channel = channel;
            Recipient = recipient;
            Text = text;
        }

        /// <summary>
        /// "sms" or "email".
        /// </summary>
        public string Channel { get; }

        public string Recipient { get; }

        public string Text { get; }

        /// <summary>
        /// The line printed on the console, e.g. "[sms] to +919876543210: …".
        /// </summary>
        public override string ToString()
        {
            return $"[{Channel}] to {Recipient}: {Text}";
        }
    }

    /// <summary>
    /// Prints and records every outgoing message.
    /// </summary>
    public sealed class OutsideServices
    {
        private readonly object _gate = new object();
        private readonly List<SentMessage> _messages = new List<SentMessage>();

        public IReadOnlyList<SentMessage> Messages
        {
            get
            {
                lock (_gate)
                {
                    return _messages.ToList();
                }
            }
        }

        public void SendSms(string mobileNumber, string text) => Send("sms", mobileNumber, text);

        public void SendEmail(string emailId, string text) => Send("email", emailId, text);

        public void SendWhatsApp(string mobileNumber, string text) => Send("whatsapp", mobileNumber, text);
        public void SendPush(string customerId, string text) => Send("push", customerId, text);

        /// <summary>
        /// Whether the card processor approves a charge; false (declined) unless a test sets it.
        /// </summary>
        public bool ApproveCardCharges { get; set; }

        /// <summary>
        /// Charges a card (amount in minor units) and prints a [card] line; true when approved.
        /// </summary>
        public bool ChargeCard(string nameOnCard, long amount, string currency)
        {
            Console.WriteLine($"[card] {amount / 100m:0.00} {currency} from {nameOnCard}: {(ApproveCardCharges ? "approved" : "declined")}");
            return ApproveCardCharges;
        }

        private void Send(string channel, string recipient, string text)
        {
            var message = new SentMessage(channel, recipient, text);
            lock (_gate)
            {
                _messages.Add(message);
            }

            Console.WriteLine(message.ToString());
        }
    }
}
