/*
 * Builds a rounded tile whose background turns blue or grey by visual state, with a presenter
 * inside that shows the templated control's own content in a fixed-width grid.
 */
namespace SydaRel.Infopoint.Mobile.Views;
using Xamarin.Forms;

public partial class AutomobileCheckInPage : ContentPage
{
    private static View CreateCheckedOptionTemplate()
    {
        // These state names must match those the templated control sets, or neither setter applies
        // and the frame keeps its default background.
        var checkedState = new VisualState { Name = "Checked" };
        checkedState.Setters.Add(new Setter
        {
            Property = VisualElement.BackgroundColorProperty,
            Value = Color.FromHex("#2B79E1")
        });

        var uncheckedState = new VisualState { Name = "Unchecked" };
        uncheckedState.Setters.Add(new Setter
        {
            Property = VisualElement.BackgroundColorProperty,
            Value = Color.FromHex("#e3e3e3")
        });

        var checkedStates = new VisualStateGroup { Name = "CheckedStates" };
        checkedStates.States.Add(checkedState);
        checkedStates.States.Add(uncheckedState);

        var frame = new Frame
        {
            Padding = new Thickness(1),
            CornerRadius = 15,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End,
            HasShadow = false
        };
        // The states are on the frame, not the grid, so the colour fills the whole rounded tile.
        VisualStateManager.GetVisualStateGroups(frame).Add(checkedStates);

        var grid = new Grid
        {
            Margin = new Thickness(4),
            WidthRequest = 100,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        // Renders the templated control's content inside the tile.
        grid.Children.Add(new ContentPresenter());

        frame.Content = grid;
        return frame;
    }
}
