/*
 * Builds, in code, the content of two control templates for this page's radio buttons, each
 * returned as a Frame. The radio version draws a circle indicator beside a ContentPresenter and
 * shows or hides an inner dot through a "CheckedStates" visual state group. The chip version is a
 * rounded Frame whose background changes between the Checked and Unchecked states. Its unchecked
 * colour follows the light or dark app theme.
 */
using System.Reflection;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace SydaRel.Infopoint.Mobile.Views
{ 
	public partial class VisitsPage : ContentPage
	{
		/// <summary>
		/// Returns a transparent, shadowless Frame with no padding holding a two-column grid. The
		/// indicator is in column 0 by default and the presented content is in column 1.
		/// </summary>
		private static Frame CreateRadioTemplateContent()
		{
			var check = new Ellipse
			{
				Fill = new SolidColorBrush(Color.Blue),
				HeightRequest = 8d,
				WidthRequest = 8d,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				StyleId = "check"
			};

			// The 18x18 indicator stacks a 16x16 white circle with a grey outline and the 8x8 blue
			// dot. The dot is added last, so it is drawn on top.
			var indicator = new Grid
			{
				HeightRequest = 18d,
				WidthRequest = 18d,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Start,
				RowDefinitions = { new RowDefinition { Height = GridLength.Auto } }
			};
			indicator.Children.Add(new Ellipse
			{
				Fill = new SolidColorBrush(Color.White),
				Stroke = new SolidColorBrush(Color.Gray),
				HeightRequest = 16d,
				WidthRequest = 16d,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			});
			indicator.Children.Add(check);

			var presenter = new ContentPresenter();
			Grid.SetColumn(presenter, 1);

			var layout = new Grid
			{
				Margin = new Thickness(4d),
				RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Auto }
				}
			};
			layout.Children.Add(indicator);
			layout.Children.Add(presenter);

			// Only the dot's opacity changes: 1 when checked and 0 when unchecked, so the outline
			// circle always stays visible.
			var checkedState = new VisualState { Name = "Checked" };
			checkedState.Setters.Add(new Setter { TargetName = "check", Property = VisualElement.OpacityProperty, Value = 1d });

			var uncheckedState = new VisualState { Name = "Unchecked" };
			uncheckedState.Setters.Add(new Setter { TargetName = "check", Property = VisualElement.OpacityProperty, Value = 0d });

			var checkedStates = new VisualStateGroup { Name = "CheckedStates" };
			checkedStates.States.Add(checkedState);
			checkedStates.States.Add(uncheckedState);

			var frame = new Frame
			{
				Margin = new Thickness(0d),
				Padding = new Thickness(0d),
				BackgroundColor = Color.Transparent,
				HasShadow = false,
				Content = layout
			};

			// The dot is registered under "check" in a name scope on the frame, so the setters'
			// TargetName can find it.
			var nameScope = new NameScope();
			NameScope.SetNameScope(frame, nameScope);
			((INameScope)nameScope).RegisterName("check", check);

			VisualStateManager.SetVisualStateGroups(frame, new VisualStateGroupList { checkedStates });

			return frame;
		}

		/// <summary>
		/// Returns a 100-wide grid with a ContentPresenter inside a Frame with corner radius 15 and
		/// padding 1.
		/// </summary>
		private static Frame CreateChipTemplateContent()
		{
			var layout = new Grid
			{
				Margin = new Thickness(4d),
				WidthRequest = 100d,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			layout.Children.Add(new ContentPresenter());

			var frame = new Frame
			{
				Padding = new Thickness(1d),
				CornerRadius = 15f,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.End,
				HasShadow = false
			};

			var checkedState = new VisualState { Name = "Checked" };
			checkedState.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#ffedfe") });

			var uncheckedState = new VisualState { Name = "Unchecked" };
			var uncheckedBackground = new Setter { Property = VisualElement.BackgroundColorProperty };

			var checkedStates = new VisualStateGroup { Name = "CheckedStates" };
			checkedStates.States.Add(checkedState);

			var themeColor = new AppThemeBindingExtension
			{
				Light = Color.FromHex("#f4f4f4"),
				Dark = Color.FromHex("#000000")
			};
			// The AppThemeBinding is resolved by hand. The provider gives the parent chain from
			// the setter out to the frame, with Setter.Value as the target property, and the
			// resulting binding becomes the unchecked setter's value.
			var serviceProvider = new XamlServiceProvider();
			serviceProvider.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(
				new object[] { uncheckedBackground, uncheckedState, checkedStates, frame },
				typeof(Setter).GetRuntimeProperty(nameof(Setter.Value)),
				new NameScope()));
			uncheckedBackground.Value = ((IMarkupExtension<BindingBase>)themeColor).ProvideValue(serviceProvider);

			uncheckedState.Setters.Add(uncheckedBackground);
			// The Unchecked state is added only after its setter has a value.
			checkedStates.States.Add(uncheckedState);

			VisualStateManager.GetVisualStateGroups(frame).Add(checkedStates);

			frame.Content = layout;

			return frame;
		}
	}
}
