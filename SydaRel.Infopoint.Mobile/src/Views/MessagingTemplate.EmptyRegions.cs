using Acr.UserDialogs;
using Prism;
using Prism.Ioc;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Mobile.ViewModels.Base;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagingTemplate : ContentView
    {
        #region -- Public properties --


        #endregion

        #region -- Public methods --

        #endregion

    }
}
