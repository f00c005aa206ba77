using System.Net;
using System.Text.RegularExpressions;
using SydaRel.Infopoint.Mobile.Interfaces;
using SydaRel.Infopoint.Phone;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Start
{
    /// <summary>
    /// The platform's print dialog on the stand-in phone: it prints a line saying what the web view
    /// holds, as the page that would go to the printer: its address, or its text with its images'
    /// addresses.
    /// </summary>
    public class PrintService : IPrintService
    {
        public void Print(WebView viewToPrint)
        {
            string page;
            switch (viewToPrint?.Source)
            {
                case UrlWebViewSource url:
                    page = url.Url;
                    break;
                case HtmlWebViewSource html:
                    page = $"a page of {html.Html?.Length ?? 0} characters: {PageText(html.Html)}";
                    break;
                default:
                    page = "an empty page";
                    break;
            }

            StandInPhone.Current?.Print($"[print] {page}");
        }

        /// <summary>
        /// What the page shows: its text, and each image as [image address].
        /// </summary>
        private static string PageText(string html)
        {
            var text = Regex.Replace(html ?? string.Empty, "<img[^>]*src=\"([^\"]*)\"[^>]*>", " [image $1] ", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", " ");

            return Regex.Replace(WebUtility.HtmlDecode(text), @"\s+", " ").Trim();
        }
    }
}
