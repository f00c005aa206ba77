namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class PaymentPage : Rg.Plugins.Popup.Pages.PopupPage
    {
    }
}
