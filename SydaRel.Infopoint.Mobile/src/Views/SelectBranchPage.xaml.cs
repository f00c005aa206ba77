/*
 * Code-behind for a popup page whose XAML is compiled at build time; it adds no behaviour beyond
 * loading that markup.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectBranchPage : PopupPage
    {
        /// <summary>
        /// InitializeComponent builds the controls declared in the page's XAML.
        /// </summary>
        public SelectBranchPage() => InitializeComponent();
    }
}
