/*
 * Builds this page's visual tree by parsing its XAML at runtime.
 */
using Xamarin.Forms.Xaml;

using SydaRel.Infopoint.Mobile.ViewModels;

namespace SydaRel.Infopoint.Mobile.Views
{
    /// <summary>
    ///     <para>
    ///         Visit Details Page
    ///     </para>
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VisitDetailsPage : Xamarin.Forms.ContentPage
    {

        #region Init

        private void __InitComponentRuntime()
        {
            // Passing the page's own type tells Xamarin.Forms which XAML to read; the elements it
            // defines are then created on this existing instance.
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(VisitDetailsPage));
        }

        #endregion

    }

}
