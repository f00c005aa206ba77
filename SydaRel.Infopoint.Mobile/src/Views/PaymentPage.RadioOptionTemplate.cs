/*
 * Builds one shared control template that draws a round marker beside the templated content, for a
 * control that enters Checked and Unchecked visual states. The template calls the factory each
 * time it is applied, so each control gets its own frame, name scope and states. The state setters
 * find the inner dot by the name "check" in the frame's name scope and switch its opacity, while a
 * content presenter in the second column shows the control's own content.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class PaymentPage : PopupPage
    {
        private static readonly ControlTemplate RadioOptionTemplate = new ControlTemplate(CreateRadioOptionContent);

        private static object CreateRadioOptionContent()
        {
            var frame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HasShadow = false
            };
            // Setters with TargetName "check" are resolved through this scope on the root frame,
            // so without the registration below the states would have nothing to change.
            var nameScope = new NameScope();
            NameScope.SetNameScope(frame, nameScope);

            frame.SetOnAppTheme(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#161b28"));

            var checkedStates = new VisualStateGroup { Name = "CheckedStates" };
            checkedStates.States.Add(new VisualState
            {
                Name = "Checked",
                Setters = { new Setter { TargetName = "check", Property = VisualElement.OpacityProperty, Value = 1d } }
            });
            checkedStates.States.Add(new VisualState
            {
                Name = "Unchecked",
                Setters = { new Setter { TargetName = "check", Property = VisualElement.OpacityProperty, Value = 0d } }
            });
            VisualStateManager.SetVisualStateGroups(frame, new VisualStateGroupList { checkedStates });

            var layout = new Grid
            {
                Margin = new Thickness(4),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            var marker = new Grid
            {
                HeightRequest = 18,
                WidthRequest = 18,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start
            };

            marker.Children.Add(new Ellipse
            {
                Fill = new SolidColorBrush(Color.White),
                Stroke = new SolidColorBrush(Color.Gray),
                HeightRequest = 16,
                WidthRequest = 16,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            });

            // Only this 8-unit dot changes with the state; the 16-unit ring behind it stays
            // visible when unchecked.
            var check = new Ellipse
            {
                StyleId = "check",
                HeightRequest = 8,
                WidthRequest = 8,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            ((INameScope)nameScope).RegisterName("check", check);
            // The dot is blue in the light theme and royal blue in the dark one, matching the
            // frame's white or dark background.
            check.SetOnAppTheme<Brush>(Shape.FillProperty, new SolidColorBrush(Color.Blue), new SolidColorBrush(Color.RoyalBlue));
            marker.Children.Add(check);

            layout.Children.Add(marker);

            var presenter = new ContentPresenter();
            // Column 0 holds the 18-unit marker and column 1 the content, and both columns size to
            // what they hold.
            Grid.SetColumn(presenter, 1);
            layout.Children.Add(presenter);

            frame.Content = layout;
            return frame;
        }
    }
}
