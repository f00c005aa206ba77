/*
 * Builds the control template that draws a radio button as a small circular indicator beside the
 * button's own content. A Checked/Unchecked visual state group on the root grid shows or hides the
 * inner dot by changing its opacity. The setters find that dot by the name "check", which is
 * registered in a name scope attached to the root.
 */
using SydaRel.Infopoint.Mobile.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
	public partial class BranchSetupPage : ContentPage
	{

		private static ControlTemplate CreateRadioButtonTemplate()
		{
			// The factory runs for each templated control, so every radio button gets its own
			// elements, name scope and states.
			return new ControlTemplate(() =>
			{
				var root = new Grid
				{
					Margin = new Thickness(4)
				};
				root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
				root.ColumnDefinitions.Add(new ColumnDefinition());

				var nameScope = new NameScope();
				// Setter TargetName lookups resolve through this scope, so "check" must be
				// registered here under the same name the setters use.
				NameScope.SetNameScope(root, nameScope);

				// State names must match those the radio button enters; opacity 0 hides the dot
				// but keeps its layout space.
				var checkedState = new VisualState { Name = "Checked" };
				checkedState.Setters.Add(new Setter
				{
					TargetName = "check",
					Property = VisualElement.OpacityProperty,
					Value = 1d
				});

				var uncheckedState = new VisualState { Name = "Unchecked" };
				uncheckedState.Setters.Add(new Setter
				{
					TargetName = "check",
					Property = VisualElement.OpacityProperty,
					Value = 0d
				});

				var checkedStates = new VisualStateGroup { Name = "CheckedStates" };
				checkedStates.States.Add(checkedState);
				checkedStates.States.Add(uncheckedState);

				var stateGroups = new VisualStateGroupList();
				stateGroups.Add(checkedStates);
				VisualStateManager.SetVisualStateGroups(root, stateGroups);

				// The 18-unit box centers the 16-unit ring with 1 unit spare per side, and the
				// 8-unit dot sits 4 units inside the ring.
				var indicator = new Grid
				{
					HeightRequest = 18,
					WidthRequest = 18,
					VerticalOptions = LayoutOptions.Start
				};
				indicator.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				var outer = new Ellipse
				{
					Fill = new SolidColorBrush(Color.White),
					Stroke = new SolidColorBrush(Color.Gray),
					HeightRequest = 16,
					WidthRequest = 16,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};
				indicator.Children.Add(outer);

				var check = new Ellipse
				{
					StyleId = "check",
					Fill = new SolidColorBrush(Color.RoyalBlue),
					HeightRequest = 8,
					WidthRequest = 8,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};
				((INameScope)nameScope).RegisterName("check", check);
				indicator.Children.Add(check);

				root.Children.Add(indicator);

				var presenter = new ContentPresenter();
				// Column 1 takes the remaining width for the button's content, while auto column 0
				// fits the indicator.
				Grid.SetColumn(presenter, 1);
				root.Children.Add(presenter);

				return root;
			});
		}
	}
}
