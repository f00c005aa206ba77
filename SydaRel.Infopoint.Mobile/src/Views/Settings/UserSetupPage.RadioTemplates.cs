/*
 * Builds two radio-button visual trees in code: a dot-and-ring option layout and a rounded tab.
 * Each returns a Frame as the root, with a ContentPresenter inside that shows the button's own
 * content. Each also attaches a "CheckedStates" group whose "Checked" and "Unchecked" states
 * restyle the tree. VisualStateManager switches states by name, so these names must match the
 * states the radio button requests.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class UserSetupPage : ContentPage
    {
        private static object LoadRadioOptionTemplate()
        {
            var frame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = Color.Transparent,
                HasShadow = false
            };

            var check = new Ellipse
            {
                Fill = new SolidColorBrush(Color.Blue),
                HeightRequest = 8,
                WidthRequest = 8,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                StyleId = "check"
            };

            // The check setters find their target by TargetName, so "check" is registered in a
            // name scope on the root frame; without it, the opacity setters could not resolve the
            // dot.
            var nameScope = new NameScope();
            NameScope.SetNameScope(frame, nameScope);
            ((INameScope)nameScope).RegisterName("check", check);

            // Checked shows the dot at opacity 1.0 and Unchecked hides it at 0.0, so it stays in
            // the layout and only its visibility toggles.
            var checkedState = new VisualState { Name = "Checked" };
            checkedState.Setters.Add(new Setter { TargetName = "check", Property = VisualElement.OpacityProperty, Value = 1.0 });

            var uncheckedState = new VisualState { Name = "Unchecked" };
            uncheckedState.Setters.Add(new Setter { TargetName = "check", Property = VisualElement.OpacityProperty, Value = 0.0 });

            var checkedStates = new VisualStateGroup { Name = "CheckedStates" };
            checkedStates.States.Add(checkedState);
            checkedStates.States.Add(uncheckedState);

            var groups = new VisualStateGroupList();
            groups.Add(checkedStates);
            VisualStateManager.SetVisualStateGroups(frame, groups);

            var layout = new Grid { Margin = new Thickness(4) };
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // Both ellipses share the marker's single cell and are centered. The 8-unit dot
            // therefore sits in the middle of the 16-unit ring, inside an 18-unit box.
            var marker = new Grid
            {
                HeightRequest = 18,
                WidthRequest = 18,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start
            };
            marker.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            marker.Children.Add(new Ellipse
            {
                Fill = new SolidColorBrush(Color.White),
                Stroke = new SolidColorBrush(Color.Gray),
                HeightRequest = 16,
                WidthRequest = 16,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            });
            marker.Children.Add(check);

            layout.Children.Add(marker);

            // Column 1 puts the button's content to the right of the marker in column 0; both
            // columns are Auto, so each sizes to what it holds.
            var content = new ContentPresenter();
            Grid.SetColumn(content, 1);
            layout.Children.Add(content);

            frame.Content = layout;
            return frame;
        }

        /// <summary>
        /// Builds the tab look: a frame with a corner radius of 15 whose background carries the
        /// checked state, around a grid 100 units wide.
        /// </summary>
        private static object LoadRadioTabTemplate()
        {
            var frame = new Frame
            {
                Padding = new Thickness(1),
                CornerRadius = 15f,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                HasShadow = false
            };

            var checkedState = new VisualState { Name = "Checked" };
            // Only the frame's own background changes here, so these setters need no TargetName or
            // name scope.
            checkedState.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#038274") });

            var uncheckedState = new VisualState { Name = "Unchecked" };
            uncheckedState.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Default });

            var checkedStates = new VisualStateGroup { Name = "CheckedStates" };
            checkedStates.States.Add(checkedState);
            checkedStates.States.Add(uncheckedState);

            // The new group is added to the frame's existing group list rather than replacing that
            // list as the option template does.
            VisualStateManager.GetVisualStateGroups(frame).Add(checkedStates);

            var layout = new Grid
            {
                Margin = new Thickness(4),
                WidthRequest = 100,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            layout.Children.Add(new ContentPresenter());

            frame.Content = layout;
            return frame;
        }
    }
}
