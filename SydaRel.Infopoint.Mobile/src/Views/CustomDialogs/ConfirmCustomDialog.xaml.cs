/*
 * A Grid view whose content comes from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.CustomDialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmCustomDialog : Grid
    {
        public ConfirmCustomDialog()
        {
            // Without this call the grid stays empty.
            InitializeComponent();
        }
    }
}
