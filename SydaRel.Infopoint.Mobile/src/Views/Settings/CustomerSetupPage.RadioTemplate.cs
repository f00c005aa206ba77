/*
 * Builds the control template for a setup item: an 18-unit indicator cell holding a 16-unit white
 * ring with a gray stroke and an 8-unit blue dot, with the templated content beside it. The
 * "Checked" and "Unchecked" states switch the dot's opacity between 1 and 0, and they find the dot
 * by the name "check" registered in the frame's name scope.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
	public partial class CustomerSetupPage : ContentPage
	{
		private static ControlTemplate CreateSetupItemTemplate()
		{
			// The template gets a factory delegate, so each control that uses it builds a separate
			// visual tree.
			return new ControlTemplate(LoadSetupItemTemplate);
		}

		private static object LoadSetupItemTemplate()
		{
			VisualState visual_state = new VisualState
			{
				Name = "Checked",
				Setters =
				{
					new Setter
					{
						// This name must match the name registered at the end of the method, or
						// the setter cannot find its target.
						TargetName = "check",
						Property = VisualElement.OpacityProperty,
						Value = 1d
					}
				}
			};
			VisualState visual_state2 = new VisualState
			{
				Name = "Unchecked",
				Setters =
				{
					new Setter
					{
						TargetName = "check",
						Property = VisualElement.OpacityProperty,
						Value = 0d
					}
				}
			};
			VisualStateGroup visual_state_group = new VisualStateGroup
			{
				Name = "CheckedStates",
				States =
				{
					visual_state,
					visual_state2
				}
			};

			// The dot shares the indicator cell with the ring and is centered over it.
			Ellipse check = new Ellipse
			{
				Fill = new SolidColorBrush(Color.Blue),
				HeightRequest = 8,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = 8
			};

			ContentPresenter content_presenter = new ContentPresenter();
			// Column 1 places the content right of the indicator in column 0, and both columns
			// size to their contents.
			Grid.SetColumn(content_presenter, 1);

			Frame frame = new Frame
			{
				Margin = 0,
				Padding = 0,
				HasShadow = false,
				BackgroundColor = Color.Transparent,
				Content = new Grid
				{
					ColumnDefinitions =
					{
						new ColumnDefinition
						{
							Width = GridLength.Auto
						},
						new ColumnDefinition
						{
							Width = GridLength.Auto
						}
					},
					Margin = 4,
					Children =
					{
						new Grid
						{
							HeightRequest = 18,
							HorizontalOptions = LayoutOptions.End,
							VerticalOptions = LayoutOptions.Start,
							WidthRequest = 18,
							Children =
							{
								new Ellipse
								{
									Fill = new SolidColorBrush(Color.White),
									HeightRequest = 16,
									HorizontalOptions = LayoutOptions.Center,
									Stroke = new SolidColorBrush(Color.Gray),
									VerticalOptions = LayoutOptions.Center,
									WidthRequest = 16
								},
								check
							}
						},
						content_presenter
					}
				}
			};
			VisualStateManager.SetVisualStateGroups(frame, new VisualStateGroupList
			{
				visual_state_group
			});

			INameScope name_scope = new NameScope();
			// The scope is set on the root frame, so the state setters can resolve "check" by
			// name.
			NameScope.SetNameScope(frame, name_scope);
			name_scope.RegisterName("check", check);
			if (check.StyleId == null)
			{
				check.StyleId = "check";
			}
			return frame;
		}
	}
}
