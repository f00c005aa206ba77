/*
 * A popup page whose layout comes from its XAML markup.
 */
using Rg.Plugins.Popup.Pages;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class QRCodePage : PopupPage
    {
        public QRCodePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returning true marks the back press as handled, so back does not close the popup.
        /// </summary>
        protected override bool OnBackButtonPressed() => true;
    }
}
