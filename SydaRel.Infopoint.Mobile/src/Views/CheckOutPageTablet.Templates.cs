namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class CheckOutPageTablet
    {
        /// <summary>
        /// The cart row's loader takes the page as the parent its resource lookups start from.
        /// </summary>
        private sealed partial class CartRowTemplate
        {
            internal object[] parentValues;
        }

        /// <summary>
        /// The product tile's loader, likewise.
        /// </summary>
        private sealed partial class ProductTileTemplate
        {
            internal object[] parentValues;
        }
    }
}
