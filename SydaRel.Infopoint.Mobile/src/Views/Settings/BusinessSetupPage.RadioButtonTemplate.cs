/*
 * Builds, in code, a control template for radio buttons: a fixed ring with a blue dot on the left
 * and the button's own content on the right. Each time the template is applied, the factory makes
 * a fresh tree. Inside that tree, visual states show or hide the dot by changing its opacity, and
 * they find the dot through a name scope attached to the root grid.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class BusinessSetupPage : ContentPage
    {
        private static ControlTemplate CreateRadioButtonTemplate()
        {
            // The factory is passed rather than called, so each button that uses the template gets
            // its own tree of views.
            return new ControlTemplate(CreateRadioButtonLayout);
        }

        private static object CreateRadioButtonLayout()
        {
            var root = new Grid
            {
                Margin = new Thickness(4d)
            };
            // Setters with a TargetName look the target up in this scope, so "check" must be
            // registered here before the states can reach the dot.
            var scope = new NameScope();
            NameScope.SetNameScope(root, scope);

            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            root.ColumnDefinitions.Add(new ColumnDefinition());

            var check = new Ellipse
            {
                Fill = new SolidColorBrush(Color.RoyalBlue),
                HeightRequest = 8d,
                WidthRequest = 8d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            ((INameScope)scope).RegisterName("check", check);
            // A new ellipse has no StyleId, so it takes the same name it was registered under.
            if (check.StyleId == null)
                check.StyleId = "check";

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

            // Checked sets the dot's opacity to 1 and Unchecked sets it to 0, so only the dot
            // changes, while the ring stays visible in both states.
            var checkedStates = new VisualStateGroup { Name = "CheckedStates" };
            checkedStates.States.Add(checkedState);
            checkedStates.States.Add(uncheckedState);

            var groups = new VisualStateGroupList();
            groups.Add(checkedStates);
            VisualStateManager.SetVisualStateGroups(root, groups);

            var indicator = new Grid
            {
                HeightRequest = 18d,
                WidthRequest = 18d,
                VerticalOptions = LayoutOptions.Start
            };
            indicator.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            indicator.Children.Add(new Ellipse
            {
                Fill = new SolidColorBrush(Color.White),
                Stroke = new SolidColorBrush(Color.Gray),
                HeightRequest = 16d,
                WidthRequest = 16d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            });
            // The dot is added after the ring so it draws on top; both are centred, putting the
            // 8-unit dot in the middle of the 16-unit ring.
            indicator.Children.Add(check);
            root.Children.Add(indicator);

            var presenter = new ContentPresenter();
            // Column 0 is sized to the 18-unit indicator, and column 1 takes the remaining width
            // for the button's content.
            Grid.SetColumn(presenter, 1);
            root.Children.Add(presenter);

            return root;
        }
    }
}
