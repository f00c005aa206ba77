// Stand-in for the app's backend server: JSON reading and writing as the app's ServiceClient
// expects it (Newtonsoft defaults: PascalCase, nulls included, round-trip dates).

using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SydaRel.Infopoint.Server.Protocol
{
    /// <summary>
    /// One serializer for everything the server reads and writes. Reading is tolerant: a value
    /// that does not fit its property (for instance an enum name that 002 does not have yet) is
    /// skipped and the property keeps its default, instead of failing the whole request.
    /// </summary>
    public static class Json
    {
        public static readonly JsonSerializerSettings Settings = CreateSettings();

        public static readonly JsonSerializer Serializer = JsonSerializer.Create(Settings);

        /// <summary>
        /// The token as a 002 type, or default when the token is null.
        /// </summary>
        public static T ToTyped<T>(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
            {
                return default;
            }

            return token.ToObject<T>(Serializer);
        }

        /// <summary>
        /// A 002 object as a JSON tree, written the way the app reads it.
        /// </summary>
        public static JToken FromTyped(object value)
        {
            return value == null ? JValue.CreateNull() : JToken.FromObject(value, Serializer);
        }

        public static string Write(object value)
        {
            return JsonConvert.SerializeObject(value, Formatting.None, Settings);
        }

        public static JToken Parse(string text)
        {
            using var reader = new JsonTextReader(new System.IO.StringReader(text)) { DateParseHandling = DateParseHandling.None };
            return JToken.ReadFrom(reader);
        }

        /// <summary>
        /// A date held in a document or a query parameter, in UTC. A text without an offset is
        /// read as the server's local time (the app and this server run on the same machine).
        /// </summary>
        public static DateTime? ReadDate(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return null;
            }

            if (token.Type == JTokenType.Date)
            {
                return ToUtc(token.Value<DateTime>());
            }

            return ParseDate(token.Value<string>());
        }

        public static DateTime? ParseDate(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            if (DateTime.TryParse(text, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out var value))
            {
                return ToUtc(value);
            }

            return null;
        }

        public static DateTime ToUtc(DateTime value)
        {
            if (value == DateTime.MinValue || value == DateTime.MaxValue)
            {
                return DateTime.SpecifyKind(value, DateTimeKind.Utc);
            }

            return value.Kind == DateTimeKind.Utc ? value : value.ToUniversalTime();
        }

        private static JsonSerializerSettings CreateSettings()
        {
            var settings = new JsonSerializerSettings
            {
                DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind,
                DateParseHandling = DateParseHandling.None
            };
            settings.Error = (sender, arguments) =>
            {
                // Only the member that failed is dropped; the rest of the object is read.
                if (arguments.ErrorContext.Member != null)
                {
                    arguments.ErrorContext.Handled = true;
                }
            };

            return settings;
        }
    }
}
