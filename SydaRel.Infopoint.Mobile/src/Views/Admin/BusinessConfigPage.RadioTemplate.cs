/*
 * Builds, in code, a selection-marker layout: a two-column grid holding a round marker on the left
 * and a content presenter on the right. The marker stacks a small blue dot over a white,
 * gray-outlined ring. A "CheckedStates" visual state group on the root shows the dot in "Checked"
 * and hides it in "Unchecked" by changing its opacity, and it finds the dot through a name scope.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;

namespace SydaRel.Infopoint.Mobile.Views.Admin
{
    public partial class BusinessConfigPage : ContentPage
    {
        private sealed partial class CheckTemplate
        {
            /// <summary>
            /// Each call builds a new, separate element tree and returns its root grid as an
            /// object.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var root = new Grid
                {
                    Margin = new Thickness(4.0)
                };
                // The first column fits the marker, and the second column takes the remaining
                // width for the content.
                root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                root.ColumnDefinitions.Add(new ColumnDefinition());

                var check = new Ellipse
                {
                    Fill = new SolidColorBrush(Color.RoyalBlue),
                    HeightRequest = 8.0,
                    WidthRequest = 8.0,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                // The setters below find the dot by its registered name "check" in the root's name
                // scope, so this registration must match their TargetName.
                var nameScope = new NameScope();
                NameScope.SetNameScope(root, nameScope);
                ((INameScope)nameScope).RegisterName("check", check);
                // An existing StyleId is kept, and it is set to the scope name only when empty.
                if (check.StyleId == null)
                {
                    check.StyleId = "check";
                }

                // Only opacity changes, so the ring stays visible in both states: 1.0 shows the
                // dot and 0.0 hides it.
                var checkedState = new VisualState { Name = "Checked" };
                checkedState.Setters.Add(new Setter
                {
                    TargetName = "check",
                    Property = VisualElement.OpacityProperty,
                    Value = 1.0
                });

                var uncheckedState = new VisualState { Name = "Unchecked" };
                uncheckedState.Setters.Add(new Setter
                {
                    TargetName = "check",
                    Property = VisualElement.OpacityProperty,
                    Value = 0.0
                });

                var checkedStates = new VisualStateGroup { Name = "CheckedStates" };
                checkedStates.States.Add(checkedState);
                checkedStates.States.Add(uncheckedState);

                var stateGroups = new VisualStateGroupList();
                stateGroups.Add(checkedStates);
                // The states are attached to the root, so state changes on the root drive the dot.
                VisualStateManager.SetVisualStateGroups(root, stateGroups);

                // At 18×18, the marker leaves a 1-unit margin around the 16-unit ring.
                var marker = new Grid
                {
                    HeightRequest = 18.0,
                    WidthRequest = 18.0,
                    VerticalOptions = LayoutOptions.Start
                };
                marker.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var ring = new Ellipse
                {
                    Fill = new SolidColorBrush(Color.White),
                    Stroke = new SolidColorBrush(Color.Gray),
                    HeightRequest = 16.0,
                    WidthRequest = 16.0,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                marker.Children.Add(ring);
                // The dot is added after the ring, so it is drawn on top and centred within it.
                marker.Children.Add(check);
                root.Children.Add(marker);

                var presenter = new ContentPresenter();
                Grid.SetColumn(presenter, 1);
                root.Children.Add(presenter);

                return root;
            }
        }
    }
}
