using Xamarin.Forms;
using ZXing;
using ZXing.Mobile;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Base.Models;
using SydaRel.Infopoint.Mobile.Services;
using System.Runtime.CompilerServices;
using SydaRel.Infopoint.Mobile.CustomControls;

using SQLiteNetExtensions;
using static ZXing.Net.Mobile.Forms.ZXingScannerView;

using SydaRel.Infopoint.Mobile.CustomControls.CheckOut;
using SydaRel.Infopoint.Mobile.CustomControls.PopUps;
using SydaRel.Infopoint.Base.Models.Enums;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base.Models.Branches.Contracts;
using Xamarin.CommunityToolkit.UI.Views;
using SydaRel.Infopoint.Mobile.Controls.Models;
using SydaRel.Infopoint.Mobile.Services.Sync;
using SydaRel.Infopoint.Mobile.Views.CheckOut;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class CheckOutPageTablet : ContentPage
    {
    }
}
