using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Controls
{
    /// <summary>
    /// The stack layout the campaign form is laid out in.
    /// </summary>
    public class ExtendedStackLayout : StackLayout
    {
    }
}
