/*
 * Platform contract for printing the content shown in a web view.
 */
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Interfaces
{
    public interface IPrintService
    {
        void Print(WebView viewToPrint);
    }
}
