/*
 * Builds in code the view for one user entry in this popup: a rounded, borderless-shadow frame
 * with the name above a centered, tail-truncated mobile number, both bound to the item's
 * properties, and font sizes looked up from page resources before application resources.
 */
using Prism;
using Prism.Ioc;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
	public partial class SelectUserPage : PopupPage
	{
		/// <summary>
		/// Each call returns a new view tree, so every list item gets its own controls bound to its
		/// own BindingContext.
		/// </summary>
		private View LoadUserItemTemplate()
		{
			var container = new Grid();
			container.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			var frame = new Frame
			{
				Margin = new Thickness(0),
				Padding = new Thickness(5),
				CornerRadius = 5f,
				HasShadow = false
			};
			// Gainsboro border under the light theme, white under dark.
			frame.SetAppThemeColor(Frame.BorderColorProperty, Color.Gainsboro, Color.White);

			var content = new Grid { RowSpacing = 0 };
			content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			var nameLabel = new Label
			{
				FontSize = (double)GetStaticResource("FontSize11"),
				HorizontalTextAlignment = TextAlignment.Start
			};
			nameLabel.SetBinding(Label.TextProperty, nameof(SelectUserViewModel.Name));
			nameLabel.SetAppThemeColor(Label.TextColorProperty, Color.MediumVioletRed, Color.White);
			content.Children.Add(nameLabel);

			var mobileNumberLabel = new Label
			{
				FontSize = (double)GetStaticResource("FontSize9"),
				HorizontalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.TailTruncation,
				TextColor = Color.Gray
			};
			// Row 1 places the number below the name, which stays in row 0.
			Grid.SetRow(mobileNumberLabel, 1);
			mobileNumberLabel.SetBinding(Label.TextProperty, nameof(SelectUserViewModel.MobileNumber));
			content.Children.Add(mobileNumberLabel);

			frame.Content = content;
			container.Children.Add(frame);
			return container;
		}

		private object GetStaticResource(string key)
		{
			// Page resources win; otherwise the application dictionary's indexer is used, which
			// throws when the key is absent there too.
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return value;
			}
			return Application.Current.Resources[key];
		}
	}
}
