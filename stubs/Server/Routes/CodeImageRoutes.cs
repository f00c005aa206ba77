// Stand-in for the app's backend server: the code images it hands out by address (a branch's QR
// code), drawn on request with the served ZXing.Net and sent as PNG.

using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using StandIn.Imaging;
using ZXing;

namespace SydaRel.Infopoint.Server.Routes
{
    /// <summary>
    /// GET /codes/{format}/{text}.png: the text drawn as a code of that ZXing format (QR_CODE,
    /// CODE_128, …), 300 pixels square, black on white.
    /// </summary>
    public sealed class CodeImageRoutes
    {
        private const string CodesPath = "/codes/";

        /// <summary>
        /// The address of the image of this text as a code of this format, on a server at this URL.
        /// </summary>
        public static string ImageAddress(string serverUrl, BarcodeFormat format, string text)
        {
            return serverUrl.TrimEnd('/') + CodesPath + format + "/" + Uri.EscapeDataString(text) + ".png";
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            routes.MapGet(CodesPath + "{format}/{text}.png", Draw);
        }

        private static async Task Draw(HttpContext httpContext)
        {
            var text = Uri.UnescapeDataString(httpContext.Request.RouteValues["text"]?.ToString() ?? string.Empty);
            if (!Enum.TryParse<BarcodeFormat>(httpContext.Request.RouteValues["format"]?.ToString(), out var format) || text.Length == 0)
            {
                httpContext.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }

            var matrix = new MultiFormatWriter().encode(text, format, 300, 300);
            httpContext.Response.ContentType = "image/png";
            await httpContext.Response.Body.WriteAsync(PngImageWriter.WriteCode(matrix));
        }
    }
}
