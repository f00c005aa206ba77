/*
 * Whenever the tablet overview page appears, its date control is reset to the current moment.
 */
using System;
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using XamForms.Controls;

namespace SydaRel.Infopoint.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OverviewPageTablet : ContentPage
	{
	    protected override void OnAppearing()
	    {
	        base.OnAppearing();

            // DateTime.Now includes the local time of day, not just the date.
            daterange.SelectedDate = DateTime.Now;
	    }
	}
}
