using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    [XamlFilePath("Views\\Base\\CampaignsTemplate.xaml")]
    public partial class CampaignsTemplate : global::Xamarin.Forms.ContentView
    {
    }
}
