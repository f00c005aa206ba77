/*
 * Code-behind for a Xamarin.Forms content view that builds its contents from paired XAML markup.
 */
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    public partial class CustomerTemplate : ContentView
    {
        public CustomerTemplate()
        {
            InitializeComponent();
        }
    }
}
