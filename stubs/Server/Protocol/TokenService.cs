// Stand-in for the app's backend server: the Bearer tokens. The app builds a short-lived token
// before login (HS256 with its appsettings "Secret"); the server issues its own session token at
// login, signed with a key that only the server holds (kept in the data file).

using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace SydaRel.Infopoint.Server.Protocol
{
    /// <summary>
    /// Checks the pre-login tokens the app builds and issues and checks the session tokens that
    /// login hands out. Both are compact JWTs: header {"alg":"HS256","typ":"JWT"}, payload
    /// {"sub":…, "exp": unix seconds}, base64url without padding, HMAC-SHA256 signature.
    /// </summary>
    public sealed class TokenService
    {
        /// <summary>
        /// How long a session token issued at login stays valid.
        /// </summary>
        public static readonly TimeSpan SessionLifetime = TimeSpan.FromDays(30);

        private readonly byte[] _appSecret;
        private readonly byte[] _sessionKey;

        public TokenService(string appSecret, byte[] sessionKey)
        {
            _appSecret = Encoding.UTF8.GetBytes(appSecret);
            _sessionKey = sessionKey;
        }

        /// <summary>
        /// The subject of a valid, unexpired token the app built with its secret, else null.
        /// </summary>
        public string ValidatePreLoginToken(string token)
        {
            return Validate(token, _appSecret, out var payload) ? payload.Value<string>("sub") : null;
        }

        /// <summary>
        /// The user id of a valid, unexpired session token issued by this server, else null.
        /// </summary>
        public string ValidateSessionToken(string token)
        {
            if (!Validate(token, _sessionKey, out var payload))
            {
                return null;
            }

            return payload.Value<string>("use") == "session" ? payload.Value<string>("sub") : null;
        }

        /// <summary>
        /// A new session token for the user, valid for <see cref="SessionLifetime"/>.
        /// </summary>
        public string IssueSessionToken(string userId)
        {
            var payload = new JObject
            {
                ["sub"] = userId,
                ["use"] = "session",
                ["jti"] = Guid.NewGuid().ToString("N"),
                ["exp"] = DateTimeOffset.UtcNow.Add(SessionLifetime).ToUnixTimeSeconds()
            };

            return Build(payload, _sessionKey);
        }

        private static string Build(JObject payload, byte[] key)
        {
            var header = Base64UrlEncode(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
            var body = Base64UrlEncode(Encoding.UTF8.GetBytes(payload.ToString(Newtonsoft.Json.Formatting.None)));
            var signature = Base64UrlEncode(Sign(header + "." + body, key));

            return header + "." + body + "." + signature;
        }

        private static bool Validate(string token, byte[] key, out JObject payload)
        {
            payload = null;

            if (string.IsNullOrWhiteSpace(token))
            {
                return false;
            }

            var parts = token.Split('.');
            if (parts.Length != 3)
            {
                return false;
            }

            try
            {
                var header = JObject.Parse(Encoding.UTF8.GetString(Base64UrlDecode(parts[0])));
                if (header.Value<string>("alg") != "HS256")
                {
                    return false;
                }

                var expected = Sign(parts[0] + "." + parts[1], key);
                var given = Base64UrlDecode(parts[2]);
                if (!CryptographicOperations.FixedTimeEquals(expected, given))
                {
                    return false;
                }

                payload = JObject.Parse(Encoding.UTF8.GetString(Base64UrlDecode(parts[1])));
                var expiry = payload["exp"];
                if (expiry == null || expiry.Type != JTokenType.Integer && expiry.Type != JTokenType.Float)
                {
                    return false;
                }

                return (long)expiry.Value<double>() > DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            }
            catch (Exception exception) when (exception is FormatException || exception is Newtonsoft.Json.JsonException)
            {
                return false;
            }
        }

        private static byte[] Sign(string text, byte[] key)
        {
            using var hmac = new HMACSHA256(key);
            return hmac.ComputeHash(Encoding.UTF8.GetBytes(text));
        }

        private static string Base64UrlEncode(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static byte[] Base64UrlDecode(string text)
        {
            var base64 = text.Replace('-', '+').Replace('_', '/');
            switch (base64.Length % 4)
            {
                case 2:
                    base64 += "==";
                    break;
                case 3:
                    base64 += "=";
                    break;
                case 1:
                    throw new FormatException("Not base64url.");
            }

            return Convert.FromBase64String(base64);
        }
    }
}
