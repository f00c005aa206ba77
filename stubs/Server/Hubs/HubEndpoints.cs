// Stand-in for the app's backend server: the two SignalR hubs the app opens after login
// ({server}/hubs/messaging and {server}/hubs/action), with the login's session token as their
// access token (a sidecar: the token it builds from its pairing).

using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Hubs
{
    /// <summary>
    /// Adds the hubs to a server: SignalR and the shared context as services, a check of the
    /// session token on every /hubs request, and the two hub routes.
    /// </summary>
    public static class HubEndpoints
    {
        public static void AddHubs(IServiceCollection services, ServerContext context)
        {
            services.AddSingleton(context);
            services.AddSignalR();
        }

        /// <summary>
        /// A /hubs request must carry a valid session token (the "access_token" query value the
        /// client sends with WebSockets and server-sent events, else the Bearer header); the hubs
        /// then know the caller as that user (Context.UserIdentifier). Any other request gets 401.
        /// </summary>
        public static void MapHubs(WebApplication application, ServerContext context)
        {
            application.Use(async (httpContext, next) =>
            {
                if (!httpContext.Request.Path.StartsWithSegments("/hubs"))
                {
                    await next();
                    return;
                }

                string token = httpContext.Request.Query["access_token"];
                if (string.IsNullOrEmpty(token))
                {
                    token = ServiceEndpoints.BearerToken(httpContext.Request);
                }

                var userId = context.Tokens.ValidateSessionToken(token);
                if (userId != null && context.Store.FindUser(userId) == null)
                {
                    userId = null;
                }

                // A sidecar connects with the token it builds from its pairing (business, branch and sidecar id).
                var sidecarSubject = userId == null ? context.Tokens.ValidatePreLoginToken(token) : null;
                if (userId == null && sidecarSubject == null)
                {
                    context.Log($"{httpContext.Request.Path} -> 401 (hub connection without a valid session token)");
                    httpContext.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    return;
                }

                userId ??= "sidecar:" + sidecarSubject;

                httpContext.User = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.NameIdentifier, userId), new Claim(ActionHub.SessionClaim, token) }, "session"));
                await next();
            });

            application.MapHub<MessagingHub>("/hubs/messaging");
            application.MapHub<ActionHub>("/hubs/action");
        }
    }
}
