namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class TexerPageTablet
    {
        /// <summary>
        /// The scaled height of the page's content at the last size allocation.
        /// </summary>
        private double hsizzz;
    }
}
