/*
 * Code-behind for the branch list page; it loads the XAML and keeps its binding context cast to
 * PayoutBranchesPageViewModel.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
	public partial class PayoutBranchesPage : ContentPage
	{
        private PayoutBranchesPageViewModel _vm;
        public PayoutBranchesPage()
		{
			InitializeComponent();
			_vm =(PayoutBranchesPageViewModel)this.BindingContext;
        }
    }
}
