/*
 * Defines a Xamarin.Forms content page whose constructor only loads its compiled XAML layout.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Reports;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Commands;

namespace SydaRel.Infopoint.Mobile.Views.Reports
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReportsJobcardPage : ContentPage
	{
		public ReportsJobcardPage ()
		{

            // Controls named in the XAML stay null until this call builds them.
            InitializeComponent ();


        }
    }
}
