/*
 * Hosts the tablet tabs and sets up the customer, campaign or message view model each time its tab
 * is selected.
 */
using System;
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
	public partial class MainPageTablet : TabbedPage
	{
		public MainPageTablet()
		{
			InitializeComponent();

			// Turns off swiping between tabs on Android.
			Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage.SetIsSwipePagingEnabled(this, false);

			CurrentPageChanged += MainPage_CurrentPageChanged;
		}

		void MainPage_CurrentPageChanged(object sender, EventArgs e)
		{
			var tabbedPage = sender as TabbedPage;
			var page = tabbedPage.CurrentPage;

			// Setup runs on every switch to these tabs, not once; other pages get none.
			if (page is CustomersPageTablet)
				(page.BindingContext as CustomersPageViewModel).Init();

			if (page is CampaignsPageTablet)
				(page.BindingContext as CampaignsPageViewModel).Init();

			if (page is MessagesPageTablet)
				(page.BindingContext as MessagesPageViewModel).Initialize();
		}
	}
}
