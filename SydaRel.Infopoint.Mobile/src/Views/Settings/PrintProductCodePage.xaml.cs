/*
 * Code-behind for the barcode print page; it loads the XAML and keeps its binding context cast to
 * PrintProductCodeViewModel.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
	public partial class PrintProductCodePage : ContentPage
	{
        private PrintProductCodeViewModel _vm;
		public PrintProductCodePage()
		{
			InitializeComponent();
			_vm =(PrintProductCodeViewModel)this.BindingContext;
        }
    }
}
