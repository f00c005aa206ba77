// Stand-in for the app's backend server: how each route is served. Reads the (gzip) body, checks
// the Bearer token, runs the route, writes the ServiceResponse and logs one line per call.

using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;

namespace SydaRel.Infopoint.Server.Protocol
{
    /// <summary>
    /// Which tokens a route takes.
    /// </summary>
    public enum RouteAccess
    {
        /// <summary>
        /// Only the session token login issued.
        /// </summary>
        Session,

        /// <summary>
        /// The session token, or the token the app builds before login (Utils.BuildToken).
        /// </summary>
        SessionOrApp
    }

    /// <summary>
    /// Maps POST routes that speak the app's envelope.
    /// </summary>
    public static class ServiceEndpoints
    {
        /// <summary>
        /// Serves POST {pattern}: a ServiceRequest in, a ServiceResponse out. A missing or bad
        /// token is 401 (the app's ServiceClient treats that as an expired session and does not
        /// retry); a route that refuses answers 200 with Error and ErrorMessage.
        /// </summary>
        public static void MapService(this IEndpointRouteBuilder routes, ServerContext context, string pattern, RouteAccess access, Func<ServiceCall, ServiceReply> handler)
        {
            routes.MapPost(pattern, async httpContext =>
            {
                var path = httpContext.Request.Path.Value;
                var token = BearerToken(httpContext.Request);
                var sessionUserId = context.Tokens.ValidateSessionToken(token);
                if (sessionUserId != null && context.Store.FindUser(sessionUserId) == null)
                {
                    sessionUserId = null;
                }

                var preLoginSubject = sessionUserId == null && access == RouteAccess.SessionOrApp ? context.Tokens.ValidatePreLoginToken(token) : null;
                if (sessionUserId == null && preLoginSubject == null)
                {
                    context.Log($"{path} -> 401 ({(string.IsNullOrEmpty(token) ? "no token" : "token not accepted")})");
                    httpContext.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    await httpContext.Response.WriteAsync("The session token is missing, invalid or expired.");
                    return;
                }

                JObject envelope;
                try
                {
                    envelope = Json.Parse(await ReadBodyAsync(httpContext.Request)) as JObject;
                }
                catch (Exception exception) when (exception is Newtonsoft.Json.JsonException || exception is InvalidDataException)
                {
                    envelope = null;
                }

                if (envelope == null)
                {
                    context.Log($"{path} -> 400 (body is not a ServiceRequest)");
                    httpContext.Response.StatusCode = StatusCodes.Status400BadRequest;
                    await httpContext.Response.WriteAsync("The body is not a ServiceRequest.");
                    return;
                }

                var call = new ServiceCall(path, envelope, sessionUserId, preLoginSubject, token);
                ServiceReply reply;
                try
                {
                    reply = handler(call) ?? ServiceReply.Ok(null);
                }
                catch (Exception exception)
                {
                    // A refusal rather than a 500: the app would retry a 500 three times.
                    reply = ServiceReply.Refuse("The server could not handle the request: " + exception.Message);
                    Console.Error.WriteLine(exception);
                }

                reply.Messages = sessionUserId == null ? null : context.Mailbox.Take(token, sessionUserId);

                var caller = sessionUserId ?? "(pre-login)";
                var outcome = reply.Error ? "refused: " + reply.ErrorMessage : "ok";
                var query = string.IsNullOrEmpty(call.QueryId) ? string.Empty : $" query={call.QueryId}";
                context.Log($"{path} op={call.Operation}{query} user={caller} business={call.BusinessId} -> {outcome}");

                httpContext.Response.ContentType = "application/json; charset=utf-8";
                await httpContext.Response.WriteAsync(reply.ToJson());
            });
        }

        /// <summary>
        /// The token of the request's "Authorization: Bearer …" header, else an empty string.
        /// </summary>
        public static string BearerToken(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            const string prefix = "Bearer ";
            return header.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? header.Substring(prefix.Length).Trim() : string.Empty;
        }

        /// <summary>
        /// The body as text, un-gzipped when Content-Encoding says gzip or the bytes start with
        /// the gzip magic number.
        /// </summary>
        private static async Task<string> ReadBodyAsync(HttpRequest request)
        {
            using var buffer = new MemoryStream();
            await request.Body.CopyToAsync(buffer);
            var bytes = buffer.ToArray();

            var gzipHeader = request.Headers.ContentEncoding.ToString().Contains("gzip", StringComparison.OrdinalIgnoreCase);
            var gzipMagic = bytes.Length >= 2 && bytes[0] == 0x1f && bytes[1] == 0x8b;
            if (gzipHeader || gzipMagic)
            {
                using var compressed = new MemoryStream(bytes);
                using var gzip = new GZipStream(compressed, CompressionMode.Decompress);
                using var plain = new MemoryStream();
                await gzip.CopyToAsync(plain);
                bytes = plain.ToArray();
            }

            return Encoding.UTF8.GetString(bytes);
        }
    }
}
