/*
 * Builds a control template for a radio button: a transparent frame holding a small circle
 * indicator on the left and the control's own content on the right. A blue inner dot is shown or
 * hidden through two visual states that target it by name. The frame holds both the name scope and
 * the visual state groups, so the state setters resolve against the same element.
 */
using SydaRel.Infopoint.Mobile.Views.Popup;
using Rg.Plugins.Popup.Extensions;
using SharedLibs;
using SharedLibs.Constants;
using SharedLibs.CRM.AUSP;
using SharedLibs.Models;
using SharedLibs.Utilities;
using SharedLibs.Utilities.Log;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using static Xamarin.Essentials.Permissions;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AMCBenefitSetupPage : ContentPage
    {
        private static ControlTemplate CreateRadioButtonTemplate()
        {
            // The factory runs each time the template is applied, so every control gets its own
            // frame, dot and name scope rather than sharing one visual tree.
            return new ControlTemplate(() =>
            {
                var frame = new Frame
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    HasShadow = false,
                    BackgroundColor = Color.Transparent
                };

                var check = new Ellipse
                {
                    Fill = new SolidColorBrush(Color.RoyalBlue),
                    HeightRequest = 8,
                    WidthRequest = 8,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                // Setters with a TargetName look up their target by name; registering the dot as
                // "check" here is what lets both setters below reach it, so the names must stay
                // identical.
                var nameScope = new NameScope();
                NameScope.SetNameScope(frame, nameScope);
                ((INameScope)nameScope).RegisterName("check", check);
                if (check.StyleId == null)
                {
                    check.StyleId = "check";
                }

                // Checked shows the dot at full opacity and Unchecked hides it at opacity 0; the
                // group and state names are the ones a Xamarin.Forms RadioButton switches between.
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

                var groups = new VisualStateGroupList();
                groups.Add(checkedStates);
                // Attaching the groups to the frame ties the states to the element that also owns
                // the name scope holding "check".
                VisualStateManager.SetVisualStateGroups(frame, groups);

                // The indicator stacks a 16-unit white circle with a gray outline and the 8-unit
                // dot centred on it; the dot is added second so it draws on top.
                var indicator = new Grid
                {
                    HeightRequest = 18,
                    WidthRequest = 18,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start
                };
                indicator.Children.Add(new Ellipse
                {
                    Fill = new SolidColorBrush(Color.White),
                    Stroke = new SolidColorBrush(Color.Gray),
                    HeightRequest = 16,
                    WidthRequest = 16,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                });
                indicator.Children.Add(check);

                var presenter = new ContentPresenter();
                // Column 1 puts the control's content to the right of the indicator in column 0,
                // and both Auto columns size to what they hold.
                Grid.SetColumn(presenter, 1);

                var layout = new Grid { Margin = new Thickness(4) };
                layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                layout.Children.Add(indicator);
                layout.Children.Add(presenter);

                frame.Content = layout;
                return frame;
            });
        }
    }
}
