/*
 * Defines the invoice reports page, whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Mobile.ViewModels.Reports;
using SydaRel.Infopoint.Mobile.ViewModels.Base;

namespace SydaRel.Infopoint.Mobile.Views.Reports
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReportsInvoicePage : ContentPage
	{
		public ReportsInvoicePage ()
		{
			// Builds the XAML-defined controls; named elements stay null until this runs.
			InitializeComponent ();
		}
	}
}
