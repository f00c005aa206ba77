/*
 * Builds a list row template whose cell holds a text entry that edits each item's Description in
 * both directions.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CheckOutPageTablet : ContentPage
	{
		public CheckOutPageTablet() {}

		private static DataTemplate CreateSelectProductTemplate()
		{
			return new DataTemplate(() =>
			{
				var descriptionEntry = new Entry();
				descriptionEntry.SetBinding(Entry.TextProperty, nameof(SelectProductViewModel.Description), BindingMode.TwoWay);
				// The "." path binds to the row's whole binding context, so the return command
				// receives the item itself rather than the typed text.
				descriptionEntry.SetBinding(Entry.ReturnCommandParameterProperty, ".");
				return new ViewCell { View = descriptionEntry };
			});
		}
	}
}
