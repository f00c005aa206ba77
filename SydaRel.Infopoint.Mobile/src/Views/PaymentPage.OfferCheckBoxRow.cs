/*
 * Builds the item template for the payment popup's offer list: each item is a frame stacking
 * labels for an offer's name, type and value above a check box. The frame's background binds to
 * the item's BGColor, and its shadow is shown while Selected is true.
 */
using System;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
	public partial class PaymentPage : Rg.Plugins.Popup.Pages.PopupPage
	{
		// Item layout for the offers, bound to OfferViewModel.
		private static DataTemplate CreateOfferTemplate()
		{
			// The factory runs once per item, so every row gets its own views and trigger, with
			// bindings resolved against that item.
			return new DataTemplate(() =>
			{
				var frame = new Frame();
				frame.SetBinding(VisualElement.BackgroundColorProperty, nameof(OfferViewModel.BGColor));

				// The setter applies only while Selected equals true; otherwise the frame keeps
				// its default shadow.
				var selectedTrigger = new DataTrigger(typeof(Frame))
				{
					Binding = new Binding(nameof(OfferViewModel.Selected)),
					Value = true
				};
				selectedTrigger.Setters.Add(new Setter { Property = Frame.HasShadowProperty, Value = true });
				frame.Triggers.Add(selectedTrigger);

				var nameLabel = new Label();
				nameLabel.SetBinding(Label.TextProperty, nameof(OfferViewModel.Name));

				var typeLabel = new Label();
				typeLabel.SetBinding(Label.TextProperty, nameof(OfferViewModel.Type));

				var valueLabel = new Label();
				valueLabel.SetBinding(Label.TextProperty, nameof(OfferViewModel.Value));

				var selectedCheckBox = new CheckBox();
				// TwoWay writes a user's tick back to Selected, the same value the shadow trigger
				// reads.
				selectedCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(OfferViewModel.Selected), BindingMode.TwoWay);

				var layout = new StackLayout();
				layout.Children.Add(nameLabel);
				layout.Children.Add(typeLabel);
				layout.Children.Add(valueLabel);
				layout.Children.Add(selectedCheckBox);

				frame.Content = layout;
				return frame;
			});
		}
	}
}
