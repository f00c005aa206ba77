using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Controls
{
    /// <summary>
    /// The app's web view: the page it shows is what the print service prints.
    /// </summary>
    public class CustomWebView : WebView
    {
    }
}
