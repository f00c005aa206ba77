// Stand-in for Xamarin.Essentials: what the stand-in phone's browser and web views show of a page,
// as text. Only pages on this machine load (the phone reaches nothing beyond it).
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Not a Xamarin.Essentials member: the stand-in phone's own page reader, shared by its browser, web views and printer.
    /// </summary>
    public static class WebPageText
    {
        private static readonly HttpClient httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// The text of the page at this address (loopback http only), else a line saying why there is none.
        /// </summary>
        public static async Task<string> LoadAsync(string address)
        {
            if (!Uri.TryCreate(address, UriKind.Absolute, out var uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) || !uri.IsLoopback)
            {
                return "(not loaded: the stand-in phone reaches only this machine)";
            }
            try
            {
                using var response = await httpClient.GetAsync(uri).ConfigureAwait(false);
                var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                return response.IsSuccessStatusCode ? FromHtml(body) : $"({(int)response.StatusCode}) {FromHtml(body)}";
            }
            catch (HttpRequestException exception)
            {
                return "(not loaded: " + exception.Message + ")";
            }
        }

        /// <summary>
        /// The text of the html: one line per heading, paragraph, line break and table row, cells separated by " | ", an image as [image address],
        /// a form field as its value.
        /// </summary>
        public static string FromHtml(string html)
        {
            var text = Regex.Replace(html ?? "", "<(script|style|title)[^>]*>.*?</\\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "</t[dh]>\\s*(?=<t[dh])", " | ", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<img[^>]*src=\"([^\"]*)\"[^>]*>", "[image $1]", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<input[^>]*value=\"([^\"]*)\"[^>]*>", "$1", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<br\\s*/?>|</(p|div|tr|h\\d|li|table)>", "\n", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]+>", ""));
            return string.Join(Environment.NewLine, text.Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0));
        }
    }
}
