/*
 * Builds in code the visual tree for a radio-style check indicator. The tree is a two-column grid:
 * the first column holds a ringed circle with an inner dot, and the second holds a
 * ContentPresenter for the templated content. The dot is registered as "check" in a name scope on
 * the grid, so the grid's "Checked" and "Unchecked" visual states can target it and set its
 * opacity to 1 or 0.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class CheckOutPage : ContentPage
    {
        // <cell>
        private sealed class CheckIndicatorTemplate
        {
            /// <summary>
            /// Each call builds a fresh tree, so every templated item gets its own elements and
            /// name scope.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var check = new Ellipse();
                var layout = new Grid();

                // Setters find their TargetName through the name scope of the grid that owns the
                // state groups, so the name is registered on that same grid.
                var nameScope = new NameScope();
                NameScope.SetNameScope(layout, nameScope);
                ((INameScope)nameScope).RegisterName("check", check);
                // StyleId is filled only when unset.
                if (check.StyleId == null)
                    check.StyleId = "check";

                layout.Margin = new Thickness(4);
                layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                // Column 0 sizes to the indicator, and the star column 1 takes the remaining
                // width.
                layout.ColumnDefinitions.Add(new ColumnDefinition());

                // The dot shows only while the grid is in "Checked"; in "Unchecked" it stays laid
                // out but is invisible.
                var checkedStates = new VisualStateGroup { Name = "CheckedStates" };
                var checkedState = new VisualState { Name = "Checked" };
                checkedState.Setters.Add(new Setter
                {
                    TargetName = "check",
                    Property = VisualElement.OpacityProperty,
                    Value = 1d
                });
                checkedStates.States.Add(checkedState);
                var uncheckedState = new VisualState { Name = "Unchecked" };
                uncheckedState.Setters.Add(new Setter
                {
                    TargetName = "check",
                    Property = VisualElement.OpacityProperty,
                    Value = 0d
                });
                checkedStates.States.Add(uncheckedState);
                var stateGroups = new VisualStateGroupList();
                stateGroups.Add(checkedStates);
                VisualStateManager.SetVisualStateGroups(layout, stateGroups);

                // The 18x18 box leaves a one-unit margin around the 16x16 ring, and Start
                // alignment keeps it at the top beside tall content.
                var indicator = new Grid
                {
                    HeightRequest = 18,
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 18
                };
                indicator.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                indicator.Children.Add(new Ellipse
                {
                    Fill = new SolidColorBrush(Color.White),
                    HeightRequest = 16,
                    HorizontalOptions = LayoutOptions.Center,
                    Stroke = new SolidColorBrush(Color.Gray),
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 16
                });

                // The 8x8 dot is half the ring's diameter and is drawn over the ring because it is
                // added after it.
                check.Fill = new SolidColorBrush(Color.RoyalBlue);
                check.HeightRequest = 8;
                check.HorizontalOptions = LayoutOptions.Center;
                check.VerticalOptions = LayoutOptions.Center;
                check.WidthRequest = 8;
                indicator.Children.Add(check);
                layout.Children.Add(indicator);

                var presenter = new ContentPresenter();
                Grid.SetColumn(presenter, 1);
                layout.Children.Add(presenter);
                return layout;
            }
        }
        // </cell>

        // <cell>
        private sealed class TemplateScope
        {
            internal object[] parentValues;
            internal CheckOutPage root;
        }
        // </cell>
    }
}
