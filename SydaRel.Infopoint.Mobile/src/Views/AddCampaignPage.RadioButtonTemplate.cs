/*
 * Builds a radio button control template in code: a transparent frame holding a two-column grid,
 * with a circular indicator in the first column and the button's content in the second. The frame
 * carries its own name scope and a "CheckedStates" visual state group, so the Checked and
 * Unchecked states show or hide the inner dot through its opacity.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddCampaignPage : ContentPage
    {
        private static ControlTemplate CreateRadioButtonTemplate()
        {
            // The factory lambda runs once for each control the template is applied to, so each
            // radio button gets its own frame, ellipses and setters.
            return new ControlTemplate(() => CreateRadioButtonFrame());
        }

        private static Frame CreateRadioButtonFrame()
        {
            var frame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HasShadow = false,
                BackgroundColor = Color.Transparent
            };

            var outerCircle = new Ellipse
            {
                Fill = new SolidColorBrush(Color.White),
                HeightRequest = 16,
                HorizontalOptions = LayoutOptions.Center,
                Stroke = new SolidColorBrush(Color.Gray),
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 16
            };

            var check = new Ellipse
            {
                Fill = new SolidColorBrush(Color.RoyalBlue),
                HeightRequest = 8,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 8,
                StyleId = "check"
            };

            // Setters with a TargetName find "check" through the name scope of the element that
            // holds the visual states, so the dot is registered on the frame's own scope.
            var nameScope = new NameScope();
            NameScope.SetNameScope(frame, nameScope);
            ((INameScope)nameScope).RegisterName("check", check);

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

            // The radio button moves to these state names as its checked value changes, so renamed
            // states would leave the dot's opacity unchanged.
            var checkedStates = new VisualStateGroup { Name = "CheckedStates" };
            checkedStates.States.Add(checkedState);
            checkedStates.States.Add(uncheckedState);

            var groups = new VisualStateGroupList();
            groups.Add(checkedStates);
            VisualStateManager.SetVisualStateGroups(frame, groups);

            // The 8-unit dot is added after the 16-unit circle, so it draws on top, centred.
            var indicator = new Grid
            {
                HeightRequest = 18,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 18
            };
            indicator.Children.Add(outerCircle);
            indicator.Children.Add(check);

            var presenter = new ContentPresenter();
            // Column 1 places the content after the indicator, which stays in column 0 by default.
            Grid.SetColumn(presenter, 1);

            var layout = new Grid { Margin = new Thickness(4) };
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            layout.Children.Add(indicator);
            layout.Children.Add(presenter);

            frame.Content = layout;
            return frame;
        }
    }
}
