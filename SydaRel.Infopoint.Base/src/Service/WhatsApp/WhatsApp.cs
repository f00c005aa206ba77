/*
 * Shapes the JSON bodies for WhatsApp calls: a login reply with user tokens and their expiry, a
 * contact-check reply with API metadata, and an outgoing template message built from language and
 * parameter components.
 */
using SydaRel.Infopoint.Base.Struct;
using System;
using System.Collections.Generic;

namespace SydaRel.Infopoint.Base.Service.WhatsApp
{
    public class WhatsAppCheckContactResponse
    {
        /// <summary>
        /// Property names are lowercase and snake_case so they match the JSON keys without
        /// attributes.
        /// </summary>
        public List<Contact> contacts { get; set; }
        public Meta meta { get; set; }
    }

    public class Users
    {
        public string token { get; set; }
        /// <summary>
        /// Json.NET parses the expiry value into a DateTime when it reads the login reply.
        /// </summary>
        public DateTime expires_after { get; set; }
    }

    public class Meta
    {
        public string version { get; set; }
        public string api_status { get; set; }
    }

    public class WhatsAppLoginResponse
    {
        public IList<Users> users { get; set; }
        public Meta meta { get; set; }
    }


    public class Language
    {
        public string policy { get; set; }
        public string code { get; set; }
    }

    public class Parameter
    {
        public string type { get; set; }
        public string text { get; set; }
    }

    /// <summary>
    /// A component groups its parameters under one type string, and each parameter pairs a type
    /// with its text.
    /// </summary>
    public class Component
    {
        public string type { get; set; }
        public List<Parameter> parameters { get; set; }
    }

    public class WhatsAppSendMessageRequest
    {
        public string to { get; set; }
        public string type { get; set; }
        public Template template { get; set; }
    }
}
