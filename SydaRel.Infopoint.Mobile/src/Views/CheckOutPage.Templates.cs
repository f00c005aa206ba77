namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class CheckOutPage
    {
        /// <summary>
        /// The class tile's loader takes the page as the parent its resource lookups start from.
        /// </summary>
        private sealed partial class ClassTileTemplate
        {
            internal object[] parentValues;
        }
    }
}
