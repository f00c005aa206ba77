/*
 * Page that loads its compiled XAML and, each time it appears, looks up IMarkAviableTapTarget
 * through GetServices and, when one is returned, invokes it with the page as sender.
 */
using SydaRel.Infopoint.Mobile.Controls;
using SydaRel.Infopoint.Mobile.Services;
using SydaRel.Infopoint.Mobile.Views.Controls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MerchandisingPage : ContentPage
    {
        public MerchandisingPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs after base.OnAppearing; the null-conditional call skips the notification when
            // no service is returned.
            this.GetServices<IMarkAviableTapTarget>()?.Invoke(this, EventArgs.Empty);
        }
    }
}
