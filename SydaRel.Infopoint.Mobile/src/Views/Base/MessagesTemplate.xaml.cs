/*
 * Reusable Xamarin.Forms view whose layout and bindings come from its XAML markup; the code-behind
 * adds no behavior.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SydaRel.Infopoint.Mobile.ViewModels;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    public partial class MessagesTemplate : ContentView
    {
        #region Constructor
        public MessagesTemplate()
        {
            // Loads the XAML-defined content; without this call the view renders empty.
            InitializeComponent();
        }
        #endregion
    }
}
