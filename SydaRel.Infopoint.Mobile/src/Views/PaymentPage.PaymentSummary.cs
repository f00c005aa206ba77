/*
 * Builds the payment summary part of the checkout popup as one vertical StackLayout whose controls
 * are all created in code and tied to the page's view model by string-path bindings. Each binding
 * path is resolved against whatever BindingContext the returned layout inherits from where it is
 * placed, so a renamed view model property leaves its control empty or at its default without an
 * error. Visibility of the tax and fees sections is switched by boolean view model properties, so
 * the layout itself holds no state.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
	/// <summary>
	/// Checkout Payment Page
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PaymentPage : PopupPage
	{
		private View CreatePaymentSummary()
		{
			// SelectedItem binds two-way by default on a Picker, so choosing a label writes
			// SelectedInvoiceLabel back; the picker is hidden unless MultipleLabelAvailable is
			// true.
			var invoiceLabelPicker = new Picker();
			invoiceLabelPicker.SetBinding(Picker.ItemsSourceProperty, "InvoiceLabels");
			invoiceLabelPicker.SetBinding(Picker.SelectedItemProperty, "SelectedInvoiceLabel");
			invoiceLabelPicker.SetBinding(VisualElement.IsVisibleProperty, "MultipleLabelAvailable");

			var customerNameLabel = new Label();
			// The nested path reads UserName from the Pass object and updates when either part
			// raises change notifications.
			customerNameLabel.SetBinding(Label.TextProperty, "Pass.UserName");

			// These buttons get only a Command, so each one's enabled state follows that command's
			// CanExecute.
			var cancelButton = new Button();
			cancelButton.SetBinding(Button.CommandProperty, "CommandCancel");

			var toggleOffersButton = new Button();
			toggleOffersButton.SetBinding(Button.CommandProperty, "CommandToggleOfferVisibility");

			var tipButton = new Button();
			tipButton.SetBinding(Button.CommandProperty, "CommandTip");

			var compButton = new Button();
			compButton.SetBinding(Button.CommandProperty, "CommandComp");

			var offersView = new CollectionView();
			offersView.SetBinding(VisualElement.IsVisibleProperty, "ShowOffers");
			offersView.SetBinding(ItemsView.ItemsSourceProperty, "Offers");
			// The method group is passed as the factory delegate, so LoadDataTemplate on this
			// single OfferRowTemplate instance is called to build each offer row.
			offersView.ItemTemplate = new DataTemplate(new OfferRowTemplate().LoadDataTemplate);

			var serviceStaffHeader = new Label();
			serviceStaffHeader.SetBinding(VisualElement.IsVisibleProperty, "ShowServiceStaffHeader");

			var serviceItemsView = new CollectionView();
			serviceItemsView.SetBinding(ItemsView.ItemsSourceProperty, "ServiceItems");
			serviceItemsView.ItemTemplate = CreateServiceItemTemplate();

			var subTotalLabel = new Label();
			subTotalLabel.SetBinding(Label.TextProperty, "SubTotal");

			var taxRow = new StackLayout { Orientation = StackOrientation.Horizontal };
			// The tax row, fees row and fees footer all hang on IsUSBusiness, while the amount
			// rows below do not.
			taxRow.SetBinding(VisualElement.IsVisibleProperty, "IsUSBusiness");

			var taxIncludedLabel = new Label();
			taxIncludedLabel.SetBinding(VisualElement.IsVisibleProperty, "TaxIncluded");

			var taxTitleLabel = new Label();
			taxTitleLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowGST");

			var gstTitleLabel = new Label();
			gstTitleLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowGST");

			// Shown only when ShowGST is false, so exactly one of the single Tax amount and the
			// CGST/SGST pair is shown.
			var taxAmountRow = new StackLayout { Orientation = StackOrientation.Horizontal };
			// When ShowGST turns false again, the trigger's setter is undone and IsVisible returns
			// to its default of true.
			taxAmountRow.Triggers.Add(new DataTrigger(typeof(StackLayout))
			{
				Binding = new Binding("ShowGST"),
				Value = true,
				Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
			});

			var taxLabel = new Label();
			taxLabel.SetBinding(Label.TextProperty, "Tax");

			var gstRow = new StackLayout { Orientation = StackOrientation.Horizontal };
			gstRow.SetBinding(VisualElement.IsVisibleProperty, "ShowGST");

			var cgstLabel = new Label();
			cgstLabel.SetBinding(Label.TextProperty, "CGST");

			var sgstLabel = new Label();
			sgstLabel.SetBinding(Label.TextProperty, "SGST");

			var tipLabel = new Label();
			tipLabel.SetBinding(Label.TextProperty, "Tip");

			var feesRow = new StackLayout { Orientation = StackOrientation.Horizontal };
			feesRow.SetBinding(VisualElement.IsVisibleProperty, "IsUSBusiness");

			var feesIncludedLabel = new Label();
			feesIncludedLabel.SetBinding(VisualElement.IsVisibleProperty, "FeesIncluded");

			var feesLabel = new Label();
			feesLabel.SetBinding(Label.TextProperty, "Fees");

			var feesFooter = new StackLayout();
			feesFooter.SetBinding(VisualElement.IsVisibleProperty, "IsUSBusiness");

			// The rows are created empty and filled here; children show left to right in the order
			// they are added.
			taxRow.Children.Add(taxIncludedLabel);
			taxRow.Children.Add(taxTitleLabel);
			taxRow.Children.Add(gstTitleLabel);
			taxAmountRow.Children.Add(taxLabel);
			gstRow.Children.Add(cgstLabel);
			gstRow.Children.Add(sgstLabel);
			feesRow.Children.Add(feesIncludedLabel);
			feesRow.Children.Add(feesLabel);

			// The order of this list is the on-screen top-to-bottom order.
			return new StackLayout
			{
				Children =
				{
					invoiceLabelPicker,
					customerNameLabel,
					cancelButton,
					toggleOffersButton,
					tipButton,
					compButton,
					offersView,
					serviceStaffHeader,
					serviceItemsView,
					subTotalLabel,
					taxRow,
					taxAmountRow,
					gstRow,
					tipLabel,
					feesRow,
					feesFooter
				}
			};
		}
	}
}
