/*
 * Code-behind for a XAML ContentView whose constructor only loads its compiled markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AutoFillItemTemplate : ContentView
    {
        public AutoFillItemTemplate()
        {
            InitializeComponent();
        }
    }
}
