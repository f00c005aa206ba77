namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class PaymentPage
    {
        /// <summary>
        /// The basket row's loader takes the page as the parent its resource lookups start from.
        /// </summary>
        private sealed partial class BasketRowTemplate
        {
            internal object[] parentValues;
        }
    }
}
