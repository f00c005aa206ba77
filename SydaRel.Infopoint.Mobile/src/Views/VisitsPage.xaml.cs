/*
 * Code-behind for a compiled XAML content page whose constructor first builds the controls
 * declared in markup, then runs SetItemTemplates.
 */
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Models;
using SydaRel.Infopoint.Mobile.ViewModels;
using Plugin.Media.Abstractions;
using Prism.Navigation;
using Prism.Navigation.TabbedPages;
using SignaturePad.Forms;
using System.Timers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamForms.Controls;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VisitsPage : ContentPage
    {
        public VisitsPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so any XAML-named elements it touches already exist
            // instead of being null.
            SetItemTemplates();
        }
    }
}
