/*
 * Code-behind for the tablet sidecar page, a XAML-compiled ContentPage whose constructor only
 * loads its markup.
 */
using SydaRel.Infopoint.Mobile.Services.Interfaces;
using SydaRel.Infopoint.Mobile.ViewModels;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Common;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SidecarPageTablet : ContentPage
	{
		public SidecarPageTablet()
		{
			// Builds the controls declared in XAML; named elements stay null until this call
			// returns.
			InitializeComponent();
		}
	}
}
