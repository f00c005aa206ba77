using SydaRel.Infopoint.Mobile.Interfaces;
using SydaRel.Infopoint.Phone;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Start
{
    /// <summary>
    /// The platform's print dialog on the stand-in phone: it prints what the web view holds (its
    /// address, or the text of its page), as the page that would go to the printer.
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
                    page = Xamarin.Essentials.WebPageText.FromHtml(html.Html);
                    break;
                default:
                    page = "an empty page";
                    break;
            }

            StandInPhone.Current?.Print($"[print] {page}");
        }
    }
}
