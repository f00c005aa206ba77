/*
 * Builds in code the visual templates for the automobile check-in tab: a rounded frame control
 * template whose background changes with "Checked" and "Unchecked" visual states, and a picture
 * item template that shows each bound image with enlarge and delete taps. The constructor loads
 * the XAML first, so resources declared there exist before item templates are set.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
	public partial class AutomobileCheckInPageTab : ContentPage
	{
		public AutomobileCheckInPageTab()
		{
			InitializeComponent();
			SetItemTemplates();
		}

		/// <summary>
		/// The frame's "CheckedStates" group swaps only the background: a fixed color when Checked,
		/// and Color.Default when Unchecked. The ContentPresenter inside a 100-wide grid shows the
		/// templated control's own content.
		/// </summary>
		private static ControlTemplate CreateCheckableFrameTemplate()
		{
			return new ControlTemplate(() =>
			{
				var frame = new Frame
				{
					Padding = new Thickness(1),
					CornerRadius = 15f,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.End,
					HasShadow = false
				};

				var checkedStates = new VisualStateGroup { Name = "CheckedStates" };

				var checkedState = new VisualState { Name = "Checked" };
				checkedState.Setters.Add(new Setter
				{
					Property = VisualElement.BackgroundColorProperty,
					Value = Color.FromHex("#2B79E1")
				});
				checkedStates.States.Add(checkedState);

				var uncheckedState = new VisualState { Name = "Unchecked" };
				uncheckedState.Setters.Add(new Setter
				{
					Property = VisualElement.BackgroundColorProperty,
					Value = Color.Default
				});
				checkedStates.States.Add(uncheckedState);

				VisualStateManager.GetVisualStateGroups(frame).Add(checkedStates);

				var grid = new Grid
				{
					Margin = new Thickness(4),
					WidthRequest = 100,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};
				grid.Children.Add(new ContentPresenter());

				frame.Content = grid;
				return frame;
			});
		}

		/// <summary>
		/// Each item's binding context is the picture itself, so "." binds it both as the image
		/// source and as the command parameter. Both taps look up the nearest ancestor whose
		/// BindingContext is an AutomobileCheckInPageViewModel and call its commands, so removing
		/// that view model from the ancestors leaves both taps unbound.
		/// </summary>
		private DataTemplate CreatePictureItemTemplate()
		{
			return new DataTemplate(() =>
			{
				var frame = new Frame
				{
					HasShadow = true,
					CornerRadius = 5f,
					Padding = new Thickness(0),
					IsClippedToBounds = true,
					Margin = new Thickness(5)
				};

				var grid = new Grid();
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				var image = new Image
				{
					Aspect = Aspect.AspectFit,
					HeightRequest = 100,
					WidthRequest = 100
				};
				image.SetBinding(Image.SourceProperty, ".");

				var enlargeTap = new TapGestureRecognizer();
				enlargeTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandEnlargePicture",
					source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AutomobileCheckInPageViewModel))));
				enlargeTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
				image.GestureRecognizers.Add(enlargeTap);
				grid.Children.Add(image);

				var deleteLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					FontFamily = FindStaticResource("FAShapesFontFamily") as string,
					FontSize = 15,
					TextColor = Color.OrangeRed,
					HorizontalTextAlignment = TextAlignment.Center,
					Text = "\uF014",
					VerticalTextAlignment = TextAlignment.Center
				};
				// Row 1 puts the delete glyph under the image in row 0.
				Grid.SetRow(deleteLabel, 1);

				var deleteTap = new TapGestureRecognizer();
				deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandDeletePicture",
					source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AutomobileCheckInPageViewModel))));
				deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
				deleteLabel.GestureRecognizers.Add(deleteTap);
				grid.Children.Add(deleteLabel);

				frame.Content = grid;
				return frame;
			});
		}

		/// <summary>
		/// Page resources are checked before application resources, so a page entry hides an
		/// application entry with the same key. Returns null when neither has the key.
		/// </summary>
		private object FindStaticResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}
	}
}
