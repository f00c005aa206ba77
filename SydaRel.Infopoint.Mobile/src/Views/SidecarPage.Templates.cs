namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class SidecarPage
    {
        /// <summary>
        /// The cart row's loader takes the page as the parent its resource lookups start from.
        /// </summary>
        private sealed partial class CartRowTemplate
        {
            internal object[] parentValues;
        }
    }
}
