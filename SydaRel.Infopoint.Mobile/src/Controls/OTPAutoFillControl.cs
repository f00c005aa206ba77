using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Controls
{
    /// <summary>
    /// The hidden view the one-time-password popup places to read the code from the SMS the
    /// device receives; the phone reads it through its own renderer, so the shared view holds
    /// nothing.
    /// </summary>
    public class OTPAutoFillControl : View
    {
    }
}
