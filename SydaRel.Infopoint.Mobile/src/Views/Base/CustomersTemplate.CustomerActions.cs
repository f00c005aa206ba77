/*
 * Builds, in code, a vertical column of tappable action frames for one customer, wrapped in a
 * transparent rounded frame. Each frame's tap command comes from the nearest ancestor whose
 * binding context is a CustomersPageViewModel. The tapped customer is passed as the command
 * parameter, taken from the nearest CustomerViewModel context. Icons are font glyphs whose font
 * family is a dynamic resource, plus one image file.
 */
using Xamarin.Forms;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.ViewModels;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
	public partial class CustomersTemplate : ContentView
	{
		private const string IconFontResourceKey = "IconizeShapesFontFamily";

		private static object LoadCustomerActionsTemplate()
		{
			var actions = new StackLayout
			{
				Margin = new Thickness(0d),
				Padding = new Thickness(0d),
				Spacing = 5d,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};

			// With no visibility path, this action is shown for every customer.
			actions.Children.Add(CreateActionFrame("CommandVisits", null, CreateIconImage("\uF133")));
			actions.Children.Add(CreateActionFrame("CommandEdit", "CanEdit", CreateIconImage("\uF2BF")));
			actions.Children.Add(CreateActionFrame("CommandDelete", "CanDelete", CreateIconImage("\uF37F")));

			var amcImage = new Image
			{
				Aspect = Aspect.AspectFit,
				Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("AMC.png"),
				HeightRequest = 18d,
				WidthRequest = 18d
			};
			actions.Children.Add(CreateActionFrame("CommandViewCustomerAMCPlan", "HasAMCPlans", amcImage));

			var container = new Frame
			{
				Margin = new Thickness(0d, 5d),
				Padding = new Thickness(10d),
				BackgroundColor = Color.Transparent,
				CornerRadius = 4f,
				Content = actions
			};
			return container;
		}

		private static Frame CreateActionFrame(string commandPath, string visibilityPath, View content)
		{
			var frame = new Frame
			{
				Margin = new Thickness(0d),
				Padding = new Thickness(15d),
				BackgroundColor = new Color(1d, 1d, 1d, 1d),
				BorderColor = Color.Transparent,
				CornerRadius = 4f,
				HasShadow = false,
				WidthRequest = 18d,
				HeightRequest = 18d
			};

			// A null path adds no binding, so IsVisible keeps its default of true; otherwise the
			// path resolves against the frame's inherited binding context.
			if (visibilityPath != null)
				frame.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath));

			var tap = new TapGestureRecognizer();
			// The row's own context is the customer, so the command is looked up by walking up to
			// the page-level view model.
			tap.SetBinding(TapGestureRecognizer.CommandProperty,
				new Binding(commandPath, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CustomersPageViewModel))));
			// The "." path binds to the found CustomerViewModel itself, so the command receives
			// that customer.
			tap.SetBinding(TapGestureRecognizer.CommandParameterProperty,
				new Binding(".", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CustomerViewModel))));
			frame.GestureRecognizers.Add(tap);

			frame.Content = content;
			return frame;
		}

		private static Image CreateIconImage(string glyph)
		{
			var icon = new FontImageSource
			{
				Size = 18d,
				Glyph = glyph,
				Color = new Color(0d, 0d, 0d, 1d)
			};
			// The font family is looked up by key from resource dictionaries rather than fixed
			// here.
			icon.SetDynamicResource(FontImageSource.FontFamilyProperty, IconFontResourceKey);

			return new Image { Source = icon };
		}
	}
}
