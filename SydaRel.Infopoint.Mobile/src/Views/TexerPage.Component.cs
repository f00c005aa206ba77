namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class TexerPage
    {
        /// <summary>
        /// The scaled height of the page's content at the last size allocation.
        /// </summary>
        private double hsizzz;
    }
}
