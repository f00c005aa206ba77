using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Library.Requests;

using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Base.ModelClasses;
using SydaRel.Infopoint.Mobile.Views;
using SydaRel.Infopoint.Mobile.Models;

using Acr.UserDialogs;
using SydaRel.Infopoint.Base.Models;
using DevExpress.XamarinForms.Scheduler;
using Plugin.Media.Abstractions;
using Plugin.Media;
using ZXing.Net.Mobile.Forms;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using DevExpress.XamarinForms.Scheduler.Internal;
using RestSharp;
using RestSharp.Authenticators;
using Newtonsoft.Json.Linq;
using Button = Xamarin.Forms.Button;
using Xamarin.Auth;

namespace SydaRel.Infopoint.Mobile.Views {
    [ DesignTimeVisible( false ) ]
    public partial class VisitDetailsPage : ContentPage
    {

    }

}
