using SydaRel.Infopoint.Base.Extent;
using SydaRel.Infopoint.Base.State;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Utils;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SydaRel.Infopoint.Mobile.Utils.BenefitSetupSearchService;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class AMCBenefitSetupPage : ContentPage
    {
    }
}
