/*
 * Declares a popup page, built on the Rg.Plugins.Popup base class, whose content comes from XAML.
 */
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;

namespace SydaRel.Infopoint.Mobile.Views
{
    using Rg.Plugins.Popup.Pages;

    using Xamarin.Forms.Xaml;

    public partial class ServiceUrlPage : PopupPage
    {
        /// <summary>
        /// InitializeComponent builds the XAML-declared content.
        /// </summary>
        public ServiceUrlPage() { InitializeComponent(); }
    }
}
