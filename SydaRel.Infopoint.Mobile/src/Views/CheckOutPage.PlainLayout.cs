/*
 * Builds the checkout screen in code and wires it to a view model that is not known at compile
 * time. Every control is bound by a property-path string, so each command and property name must
 * match a member on the page's BindingContext, or that binding simply stays empty. The constructor
 * loads the generated component and then builds the layout. OnViewModelSet hands the view model a
 * product-details callback and subscribes to its change notifications. ProductDetails reads the
 * view model's selected product and shows either a warning or a multi-line summary through
 * RunOnUIThread.
 */
using SydaRel.Infopoint.Mobile.Models;
using SydaRel.Infopoint.Mobile.Services.Interfaces;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views.Base;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
	public partial class CheckOutPage : ContentPage
	{
		public CheckOutPage()
		{
			InitializeComponent();
			// Runs after InitializeComponent, so any Content set there is replaced by the stack
			// built here.
			BuildLayout();
		}

		protected async void OnViewModelSet()
		{
			// Set before the null check, so tap-to-hide is turned off even when no view model is
			// present.
			Xamarin.KeyboardHelper.KeyboardHelper.HideKeyboardOnTapEnabled = false;

			if (ViewModel != null)
			{
				// The view model triggers the details dialog through this delegate, while the page
				// keeps the message formatting.
				ViewModel.ProductDetailsAction = ProductDetails;

				// Every property-change notification from the view model is routed to
				// ViewModelPropertyChanged.
				ViewModel.PropertyChanged += ViewModelPropertyChanged;
			}
		}

		void Handle_OnTouch(object sender, TouchEffect.TouchActionEventArgs args)
		{
		}

		#region Layout

		private void BuildLayout()
		{
			var homeButton = new Button { Text = "Home" };
			homeButton.SetBinding(Button.CommandProperty, "CommandGoHome");

			var userNameLabel = new Label();
			userNameLabel.SetBinding(Label.TextProperty, "Pass.UserName");

			var viewInvoiceButton = new Button { Text = "Invoice" };
			// The invoice button appears only while CanViewInvoice is true.
			viewInvoiceButton.SetBinding(VisualElement.IsVisibleProperty, "CanViewInvoice");
			viewInvoiceButton.SetBinding(Button.CommandProperty, "CommandViewInvoice");

			var customProductButton = new Button { Text = "+" };
			customProductButton.SetBinding(VisualElement.IsVisibleProperty, "IsAutomobile");
			customProductButton.SetBinding(Button.CommandProperty, "CommandToggleCustomProductEntry");

			var closeInvoiceButton = new Button { Text = "Close" };
			// The close button and the web view below share IsWebviewVisible, so they appear and
			// disappear together.
			closeInvoiceButton.SetBinding(VisualElement.IsVisibleProperty, "IsWebviewVisible");
			closeInvoiceButton.SetBinding(Button.CommandProperty, "CommandCloseInvoice");

			var invoiceView = new WebView { VerticalOptions = LayoutOptions.FillAndExpand };
			invoiceView.SetBinding(VisualElement.IsVisibleProperty, "IsWebviewVisible");

			var serviceItemsView = new CollectionView();
			serviceItemsView.SetBinding(ItemsView.ItemsSourceProperty, "ServiceItems");

			var clearButton = new Button { Text = "Clear" };
			clearButton.SetBinding(Button.CommandProperty, "CommandClear");

			var paymentButton = new Button { Text = "Payment" };
			paymentButton.SetBinding(Button.CommandProperty, "CommandPayment");
			paymentButton.SetBinding(VisualElement.IsEnabledProperty, "IsPaymentEnabled");

			var totalPriceLabel = new Label();
			// N2 gives group separators and two decimals; for example, 1234.5 shows as "1,234.50"
			// under an en-US culture.
			totalPriceLabel.SetBinding(Label.TextProperty, "TotalPrice", stringFormat: "{0:N2}");

			var taxLabel = new Label();
			taxLabel.SetBinding(Label.TextProperty, "Tax", stringFormat: "{0:N2}");

			var totalLabel = new Label();
			totalLabel.SetBinding(Label.TextProperty, "Total", stringFormat: "{0:N2}");

			// Tax and total are grouped so that a single binding hides both unless IsUsBusiness is
			// true.
			var usTotals = new StackLayout { Children = { taxLabel, totalLabel } };
			usTotals.SetBinding(VisualElement.IsVisibleProperty, "IsUsBusiness");

			var productDetailsButton = new Button { Text = "Detalhes do Produto" };
			productDetailsButton.SetBinding(Button.CommandProperty, "CommandProductDetails");

			var descriptionEntry = new Entry();
			// TwoWay sends typed text back to Description rather than only displaying it.
			descriptionEntry.SetBinding(Entry.TextProperty, "Description", BindingMode.TwoWay);

			var totalAmountEntry = new Entry { Keyboard = Keyboard.Numeric };
			// The numeric keyboard only limits the on-screen keys, and the binding still converts
			// the text to the source property's type.
			totalAmountEntry.SetBinding(Entry.TextProperty, "TotalAmount", BindingMode.TwoWay);

			var scanButton = new Button { Text = "Scan" };
			scanButton.SetBinding(Button.CommandProperty, "CommandScan");

			var lookupButton = new Button { Text = "Lookup" };
			lookupButton.SetBinding(Button.CommandProperty, "CommandLookup");

			var quantityEntry = new Entry { Keyboard = Keyboard.Numeric };
			quantityEntry.SetBinding(Entry.TextProperty, "Quantity", BindingMode.TwoWay);

			var priceEntry = new Entry { Keyboard = Keyboard.Numeric };
			priceEntry.SetBinding(Entry.TextProperty, "Price", BindingMode.TwoWay);

			var classPicker = new Picker();
			classPicker.SetBinding(Picker.ItemsSourceProperty, "ClassList");

			var productsView = new ListView();
			// TwoWay lets a tapped row set SelectedProduct, which ProductDetails later reads.
			productsView.SetBinding(ListView.SelectedItemProperty, "SelectedProduct", BindingMode.TwoWay);
			productsView.SetBinding(ListView.ItemsSourceProperty, "Products");

			// Children are stacked top to bottom in the order listed, with the three nested
			// horizontal stacks forming rows.
			Content = new StackLayout
			{
				Children =
				{
					new StackLayout
					{
						Orientation = StackOrientation.Horizontal,
						Children = { homeButton, userNameLabel, viewInvoiceButton, customProductButton, closeInvoiceButton }
					},
					invoiceView,
					serviceItemsView,
					new StackLayout
					{
						Orientation = StackOrientation.Horizontal,
						Children = { clearButton, paymentButton, totalPriceLabel }
					},
					usTotals,
					productDetailsButton,
					descriptionEntry,
					totalAmountEntry,
					new StackLayout
					{
						Orientation = StackOrientation.Horizontal,
						Children = { scanButton, lookupButton }
					},
					quantityEntry,
					priceEntry,
					classPicker,
					productsView
				}
			};
		}

		#endregion Layout

		#region Receipt / Invoice PRINTER / view

		private Entry Barcode;

		/// <summary>
		/// Loads the page's XAML and then looks up the element named "Barcode", which leaves the
		/// field null when no such element exists.
		/// </summary>
		private void __InitComponentRuntime()
		{
			Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(CheckOutPage));
			Barcode = NameScopeExtensions.FindByName<Entry>(this, "Barcode");
		}

		#endregion Receipt / Invoice PRINTER / view

		#region Product Details

		void ProductDetails()
		{
			// Guard against a missing selection before any of its fields are read for the message.
			if (ViewModel.SelectedProduct == null)
			{
				RunOnUIThread((Action)(async () => await ViewModel.AlertServiceAsync("Produto não selecionado!", "Detalhes do Produto")));

				return;
			}

			// Each field goes on its own line, separated by Environment.NewLine, and a null value
			// is rendered as empty text by the interpolation.
			RunOnUIThread((Action)(async () => await ViewModel.PageDialogService.DisplayAlertAsync("Detalhes do Produto", $"Descrição {ViewModel.SelectedProduct.Description}{Environment.NewLine}Referência {ViewModel.SelectedProduct.ExternalCode}{Environment.NewLine}EAN {ViewModel.SelectedProduct.EAN}{Environment.NewLine}NCM {ViewModel.SelectedProduct.NCM}{Environment.NewLine}Forma Farmaceutica {ViewModel.SelectedProduct.ProductFormaFarmaceutica}{Environment.NewLine}Principio Ativo {ViewModel.SelectedProduct.PrincipioActivo}", "Close")));
		}

		#endregion
	}
}
