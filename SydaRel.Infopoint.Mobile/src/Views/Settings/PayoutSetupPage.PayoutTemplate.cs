/*
 * Builds, in code, the visual tree for the payout-details form and returns it as one framed view.
 * LoadPayoutTemplate stacks six sections in an auto-sized grid. Every field is wired by a binding
 * path with no explicit source, so values resolve against whatever BindingContext the returned
 * frame inherits from its host. Two pairs of sections share bound properties and switch on a
 * single flag, so only one of each pair shows at a time. Translate supplies localized titles, and
 * GetNegateBoolConverter supplies the converter that flips those flags.
 */
using System.Linq.Expressions;
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views.Controls;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayoutSetupPage : ContentPage
    {
		#region  ----- Payout Template -----

		/// <summary>
		/// Creates a new markup extension on each call and asks it directly for its value with a
		/// null service provider, then casts the result to string; the key is passed through
		/// unchanged.
		/// </summary>
		private static string Translate(string key)
		{
			return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
		}

		/// <summary>
		/// Looks on the page first and then on the application, so a page-level resource with the
		/// same key wins over the application-wide one.
		/// </summary>
		private IValueConverter GetNegateBoolConverter()
		{
			// The null check on Resources guards the TryGetValue call; with no page dictionary or
			// no such key, control falls through to the application resources.
			if (Resources != null && Resources.TryGetValue("NegateBoolConverter", out var converter))
				return (IValueConverter)converter;
			// The cast assumes the stored object implements IValueConverter.
			return (IValueConverter)Application.Current.Resources["NegateBoolConverter"];
		}

		/// <summary>
		/// Returns a new, unattached tree on each call; the caller must place it where a
		/// BindingContext with the bound properties is inherited, or the bindings below stay
		/// unresolved.
		/// </summary>
		private View LoadPayoutTemplate()
		{
			var negateBoolConverter = GetNegateBoolConverter();

			var frame = new Frame
			{
				Margin = new Thickness(0),
				Padding = new Thickness(10, 5),
				BackgroundColor = Color.Transparent,
				CornerRadius = 5f,
				HasShadow = false
			};

			// Giving the frame its own name scope lets the picker registered below be looked up as
			// "PayoutPicker" within this tree.
			var nameScope = new NameScope();
			NameScope.SetNameScope(frame, nameScope);

			var content = new Grid
			{
				Padding = new Thickness(20),
				RowSpacing = 0
			};
			// One auto-height row per section, in order: payout type, account name, email, the
			// bordered bank-code block, the routing block and the account-number row (rows 0 to
			// 5). Adding a section means adding a row here and shifting the Grid.Row values below.
			content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			// Payout type
			var payoutPicker = new PickerEntry();
			((INameScope)nameScope).RegisterName("PayoutPicker", payoutPicker);
			// Fills StyleId only when it is still unset, so an identifier already on the control
			// is kept.
			if (payoutPicker.StyleId == null)
				payoutPicker.StyleId = "PayoutPicker";
			payoutPicker.Title = Translate("StringPayoutType");
			payoutPicker.SetValue(Grid.RowProperty, 0);
			payoutPicker.SetValue(View.MarginProperty, new Thickness(5, 5, 5, 0));
			// The choices come from PayoutTypeList and the selection is two-sided through
			// PayoutType, both on the inherited BindingContext.
			payoutPicker.SetBinding(PickerEntry.ItemsSourceProperty, new Binding("PayoutTypeList"));
			payoutPicker.SetBinding(PickerEntry.SelectedItemProperty, new Binding("PayoutType"));
			content.Children.Add(payoutPicker);

			// Account name
			var accountNameEntry = new TextEntry();
			accountNameEntry.Title = Translate("StringAccountName");
			accountNameEntry.SetValue(Grid.RowProperty, 1);
			accountNameEntry.SetValue(View.MarginProperty, new Thickness(0, 20, 0, 0));
			accountNameEntry.SetValue(TextEntry.IsValueRequiredProperty, true);
			accountNameEntry.SetValue(TextEntry.KeyboardProperty, Keyboard.Text);
			accountNameEntry.SetValue(TextEntry.MaxLengthProperty, 100);
			accountNameEntry.SetBinding(TextEntry.TextProperty, new Binding("PayoutAccountName"));
			accountNameEntry.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
			content.Children.Add(accountNameEntry);

			// Email
			var emailEntry = new TextEntry();
			emailEntry.Title = Translate("StringEmail");
			emailEntry.SetValue(Grid.RowProperty, 2);
			emailEntry.SetValue(View.MarginProperty, new Thickness(0, 20, 0, 0));
			emailEntry.SetValue(TextEntry.KeyboardProperty, Keyboard.Email);
			emailEntry.SetBinding(TextEntry.TextProperty, new Binding("EmailId"));
			emailEntry.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
			content.Children.Add(emailEntry);

			// IFSC code and bank details
			var ifscFrame = new Frame
			{
				Margin = new Thickness(5, 20, 0, 0),
				Padding = new Thickness(10),
				BorderColor = Color.Gray,
				BackgroundColor = Color.Transparent,
				CornerRadius = 5f,
				HasShadow = false
			};
			ifscFrame.SetValue(Grid.RowProperty, 3);
			// Shown only when ShowRoutingNumber is false, through the negating converter. The
			// routing block in row 4 binds the same flag without the converter, so for a true or
			// false value exactly one of the two blocks is visible.
			ifscFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowRoutingNumber", converter: negateBoolConverter));

			// Three rows inside the block: the code entry, the bank and branch labels side by
			// side, then the bank address.
			var ifscGrid = new Grid { RowSpacing = 15 };
			ifscGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			ifscGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			ifscGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			var ifscEntry = new TextEntry();
			ifscEntry.SetValue(TextEntry.TitleProperty, "IFSC Code");
			ifscEntry.SetValue(TextEntry.FrameMarginProperty, new Thickness(0));
			ifscEntry.SetValue(TextEntry.IsValueRequiredProperty, true);
			ifscEntry.SetValue(TextEntry.KeyboardProperty, Keyboard.Text);
			ifscEntry.SetValue(TextEntry.MaxLengthProperty, 11);
			// Bound to PayoutAccountFICode, the same property as the routing-number entry in row
			// 4, so whichever block is visible edits the one stored value, and text already
			// entered carries over when the flag changes.
			ifscEntry.SetBinding(TextEntry.TextProperty, new Binding("PayoutAccountFICode"));
			ifscEntry.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
			ifscGrid.Children.Add(ifscEntry);

			// The two column definitions default to equal star widths; the bank name takes column
			// 0 by default and the branch name is put in column 1.
			var bankGrid = new Grid { Margin = new Thickness(5, 0) };
			bankGrid.SetValue(Grid.RowProperty, 1);
			bankGrid.ColumnDefinitions.Add(new ColumnDefinition());
			bankGrid.ColumnDefinitions.Add(new ColumnDefinition());

			var bankNameLabel = new LabelText();
			bankNameLabel.Title = Translate("StringBankName");
			bankNameLabel.SetValue(LabelText.ValueFontSizeProperty, 12d);
			// Bank, branch and address are displayed through LabelText here, while the routing
			// block offers an editable entry for the same PayoutAccountBankName.
			bankNameLabel.SetBinding(LabelText.ValueProperty, new Binding("PayoutAccountBankName"));
			bankGrid.Children.Add(bankNameLabel);

			var branchNameLabel = new LabelText();
			branchNameLabel.Title = Translate("StringBranchName");
			branchNameLabel.SetValue(Grid.ColumnProperty, 1);
			branchNameLabel.SetValue(LabelText.ValueFontSizeProperty, 12d);
			branchNameLabel.SetBinding(LabelText.ValueProperty, new Binding("PayoutAccountBankBranchName"));
			bankGrid.Children.Add(branchNameLabel);

			ifscGrid.Children.Add(bankGrid);

			var bankAddressLabel = new LabelText();
			bankAddressLabel.Title = Translate("StringBankAddress");
			bankAddressLabel.SetValue(Grid.RowProperty, 2);
			bankAddressLabel.SetValue(View.MarginProperty, new Thickness(5, 0));
			bankAddressLabel.SetValue(LabelText.ValueFontSizeProperty, 12d);
			bankAddressLabel.SetBinding(LabelText.ValueProperty, new Binding("PayoutAccountBankBranchAddress"));
			ifscGrid.Children.Add(bankAddressLabel);

			ifscFrame.Content = ifscGrid;
			content.Children.Add(ifscFrame);

			// Routing number and bank name
			var routingLayout = new StackLayout();
			routingLayout.SetValue(Grid.RowProperty, 4);
			routingLayout.SetValue(View.MarginProperty, new Thickness(0, 20, 0, 0));
			routingLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowRoutingNumber"));

			var routingNumberEntry = new TextEntry();
			routingNumberEntry.SetValue(TextEntry.TitleProperty, "Routing Number");
			routingNumberEntry.SetValue(TextEntry.FrameMarginProperty, new Thickness(0));
			routingNumberEntry.SetValue(TextEntry.IsValueRequiredProperty, true);
			routingNumberEntry.SetValue(TextEntry.KeyboardProperty, Keyboard.Numeric);
			routingNumberEntry.SetValue(TextEntry.MaxLengthProperty, 9);
			routingNumberEntry.SetBinding(TextEntry.TextProperty, new Binding("PayoutAccountFICode"));
			routingNumberEntry.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
			routingLayout.Children.Add(routingNumberEntry);

			var bankNameEntry = new TextEntry();
			bankNameEntry.SetValue(TextEntry.TitleProperty, "Bank Name");
			bankNameEntry.SetValue(View.MarginProperty, new Thickness(0, 15, 0, 0));
			bankNameEntry.SetValue(TextEntry.FrameMarginProperty, new Thickness(0));
			bankNameEntry.SetValue(TextEntry.IsValueRequiredProperty, true);
			bankNameEntry.SetValue(TextEntry.KeyboardProperty, Keyboard.Text);
			// Edits PayoutAccountBankName, the value the bank-name label in the other block only
			// displays.
			bankNameEntry.SetBinding(TextEntry.TextProperty, new Binding("PayoutAccountBankName"));
			bankNameEntry.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
			routingLayout.Children.Add(bankNameEntry);

			content.Children.Add(routingLayout);

			// Account number and confirmation
			var accountNumberGrid = new Grid();
			accountNumberGrid.SetValue(Grid.RowProperty, 5);
			accountNumberGrid.SetValue(View.MarginProperty, new Thickness(0, 20, 0, 0));
			// Two equal columns: column 0 holds two overlapping account-number entries with
			// opposite visibility, and column 1 holds the confirmation entry.
			accountNumberGrid.ColumnDefinitions.Add(new ColumnDefinition());
			accountNumberGrid.ColumnDefinitions.Add(new ColumnDefinition());

			var accountNumberEntry = new TextEntry();
			accountNumberEntry.Title = Translate("StringAccountNumber");
			// Focus follows the negated HideAccountNumber one way. For example, flipping
			// HideAccountNumber from true to false makes this entry visible and sets IsTextFocused
			// to true in the same change, so the real field both appears and takes focus.
			accountNumberEntry.SetBinding(TextEntry.IsTextFocusedProperty, new Binding("HideAccountNumber", BindingMode.OneWay, negateBoolConverter));
			accountNumberEntry.SetValue(TextEntry.IsValueRequiredProperty, true);
			accountNumberEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("HideAccountNumber", converter: negateBoolConverter));
			accountNumberEntry.SetValue(TextEntry.KeyboardProperty, Keyboard.Numeric);
			accountNumberEntry.SetValue(TextEntry.MaxLengthProperty, 22);
			accountNumberEntry.SetBinding(TextEntry.TextProperty, new Binding("PayoutAccountNumber"));
			accountNumberEntry.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
			accountNumberGrid.Children.Add(accountNumberEntry);

			var maskedAccountNumberEntry = new TextEntry();
			maskedAccountNumberEntry.Title = Translate("StringAccountNumber");
			// OneWayToSource pushes this entry's focus state into AccountNumberFocused, so the
			// bound object learns when the masked field gains or loses focus; nothing flows back
			// into the control.
			maskedAccountNumberEntry.SetBinding(TextEntry.IsTextFocusedProperty, new Binding("AccountNumberFocused", BindingMode.OneWayToSource));
			maskedAccountNumberEntry.SetValue(TextEntry.IsValueRequiredProperty, true);
			maskedAccountNumberEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("HideAccountNumber"));
			maskedAccountNumberEntry.SetValue(TextEntry.KeyboardProperty, Keyboard.Numeric);
			maskedAccountNumberEntry.SetValue(TextEntry.MaxLengthProperty, 22);
			// Set directly, not bound, to 22 asterisks to match the 22-character limit, so this
			// field never reflects PayoutAccountNumber.
			maskedAccountNumberEntry.SetValue(TextEntry.TextProperty, "**********************");
			maskedAccountNumberEntry.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
			accountNumberGrid.Children.Add(maskedAccountNumberEntry);

			var confirmAccountNumberEntry = new TextEntry();
			confirmAccountNumberEntry.Title = Translate("StringReenterAccountNumber");
			confirmAccountNumberEntry.SetValue(Grid.ColumnProperty, 1);
			// No comparison with PayoutAccountNumber happens in this view; the message shown is
			// whatever AccountNumberError holds.
			confirmAccountNumberEntry.SetBinding(TextEntry.ErrorProperty, new Binding("AccountNumberError"));
			confirmAccountNumberEntry.SetValue(TextEntry.IsValueRequiredProperty, true);
			confirmAccountNumberEntry.SetValue(TextEntry.KeyboardProperty, Keyboard.Numeric);
			confirmAccountNumberEntry.SetValue(TextEntry.MaxLengthProperty, 22);
			confirmAccountNumberEntry.SetBinding(TextEntry.TextProperty, new Binding("AccountNumberConfirm"));
			confirmAccountNumberEntry.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
			accountNumberGrid.Children.Add(confirmAccountNumberEntry);

			content.Children.Add(accountNumberGrid);

			// The frame, not the inner grid, is returned, so the name scope set on it encloses
			// every control built above.
			frame.Content = content;
			return frame;
		}

		#endregion
	}
}
