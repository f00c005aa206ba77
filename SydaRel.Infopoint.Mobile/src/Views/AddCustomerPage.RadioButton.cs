/*
 * Builds a radio-button-style visual: a frame holding a two-column grid, where the first column
 * draws a gray-outlined white circle with a small blue dot and the second column holds a
 * ContentPresenter. The frame carries its own name scope and a visual state group, so that its
 * "Checked" and "Unchecked" states can show or hide the dot by name.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class AddCustomerPage : ContentPage
    {
        private static Frame CreateRadioButtonContent()
        {
            // This is the inner dot. The state setters below find it through the name "check"
            // registered in the frame's name scope.
            var check = new Ellipse
            {
                Fill = new SolidColorBrush(Color.RoyalBlue),
                HeightRequest = 8d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 8d,
                StyleId = "check"
            };

            var frame = new Frame
            {
                Margin = new Thickness(0d),
                Padding = new Thickness(0d),
                HasShadow = false,
                VerticalOptions = LayoutOptions.Center
            };

            // Without a name scope on the frame, the setters' TargetName "check" would have no
            // element to resolve to.
            var scope = new NameScope();
            NameScope.SetNameScope(frame, scope);
            ((INameScope)scope).RegisterName("check", check);

            var checkedState = new VisualState { Name = "Checked" };
            checkedState.Setters.Add(new Setter
            {
                TargetName = "check",
                Property = VisualElement.OpacityProperty,
                Value = 1d
            });

            // Opacity 0 hides the dot, but it still takes up its 8x8 space inside the indicator.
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

            var groups = new VisualStateGroupList();
            groups.Add(checkedStates);
            // The groups are attached to the frame, so the frame is the element that must enter
            // "Checked" or "Unchecked".
            VisualStateManager.SetVisualStateGroups(frame, groups);

            var layout = new Grid
            {
                Margin = new Thickness(4d),
                VerticalOptions = LayoutOptions.Start
            };
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // An 18x18 cell centers the 16-unit circle. The centered 8-unit dot leaves a 4-unit
            // white ring around it.
            var indicator = new Grid
            {
                HeightRequest = 18d,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 18d
            };
            indicator.Children.Add(new Ellipse
            {
                Fill = new SolidColorBrush(Color.White),
                HeightRequest = 16d,
                HorizontalOptions = LayoutOptions.Center,
                Stroke = new SolidColorBrush(Color.Gray),
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 16d
            });
            indicator.Children.Add(check);
            layout.Children.Add(indicator);

            var content = new ContentPresenter();
            // Column 1 places the content to the right of the indicator. Both columns are Auto, so
            // each sizes to its child.
            Grid.SetColumn(content, 1);
            layout.Children.Add(content);

            frame.Content = layout;
            return frame;
        }
    }
}
