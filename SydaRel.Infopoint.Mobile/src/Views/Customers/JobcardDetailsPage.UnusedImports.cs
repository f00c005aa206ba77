using DevExpress.XamarinForms.Scheduler;
using Prism.Commands;
using Prism.Ioc;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Models;
using SydaRel.Infopoint.Mobile.Models.PeltaRex;
using SydaRel.Infopoint.Mobile.PageModels.Customers;
using SydaRel.Infopoint.Mobile.Services.Session;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.ViewModels.Customers;
using SydaRel.Infopoint.Mobile.Views.Reservations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;
using SydaRel.Infopoint.Mobile.Controls.Popup;
using SydaRel.Infopoint.Mobile.Services.Database;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.Views.Customers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobcardDetailsPage : ContentPage
    {
    }
}
