/*
 * Constructs the page and loads its layout from the XAML half of this partial class.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using SydaRel.XF.BaseLibrary.Controls;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusinessSetupPage : ContentPage
    {
        public BusinessSetupPage()
        {
            // Named XAML elements stay null until this call returns.
            InitializeComponent();
        }
    }
}
