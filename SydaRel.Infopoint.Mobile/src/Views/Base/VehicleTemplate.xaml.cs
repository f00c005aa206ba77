/*
 * Reusable Xamarin.Forms view whose layout comes from its XAML, compiled at build time.
 */
using SydaRel.Infopoint.Mobile.Converters;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleTemplate : ContentView
    {
        /// <summary>
        /// InitializeComponent builds the XAML-declared content; without it the view renders empty.
        /// </summary>
        public VehicleTemplate() => InitializeComponent();
    }
}
