using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;
using SydaRel.Infopoint.Mobile.Commands;
using SydaRel.Infopoint.Base.Models;
using DevExpress.XamarinForms.Scheduler;
using SydaRel.Infopoint.Mobile.Views.Content;
using Rg.Plugins.Popup.Pages;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Base.Prism.UseCases;
using Prism.DryIoc;
using Prism.Ioc;
using SydaRel.Infopoint.Base.Requests;
using static SydaRel.Infopoint.Base.Enums.Enumerations;
using SydaRel.Infopoint.Mobile.Services;
using System.Collections.Concurrent;
using SydaRel.Infopoint.Base.Models.Content;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using static SydaRel.Infopoint.Base.Constants;
using SydaRel.Infopoint.Mobile.ViewModels.Base;


namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectUserPage : PopupPage
    {
    }
}
