/*
 * Builds the page from its XAML and tells the bound view model each time the page appears.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
	public partial class BranchSetupPage : ContentPage
	{
		public BranchSetupPage()
		{
			InitializeComponent();
			
		}

		protected override void OnAppearing()
		{
			// If the binding context is not a BranchSetupPageViewModel, the cast gives null and
			// nothing happens.
			var vm = this.BindingContext as BranchSetupPageViewModel;
			if (vm != null)
				vm.OnAppearing();
		}
	}
}
