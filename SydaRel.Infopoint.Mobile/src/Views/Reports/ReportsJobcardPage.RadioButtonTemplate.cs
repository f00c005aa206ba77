/*
 * Builds the visual tree for a radio-button-style control template: a borderless, transparent
 * frame holding a white ring with a blue dot beside a content presenter. A visual state group on
 * the frame shows the dot in the Checked state and hides it in the Unchecked state by changing its
 * opacity. The dot is found through a name scope owned by the frame, and each call builds a new
 * tree with its own scope.
 */
using ZXing.Client.Result;
using ZXing.Mobile;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using ZXing;
using SydaRel.Infopoint.Mobile.Helpers;
using ZXing.Common;
using System.Runtime.InteropServices.ComTypes;
using Xamarin.Auth;
using Newtonsoft.Json;
using Octane.Xamarin.Forms.VideoPlayer;
using Plugin.AudioRecorder;

namespace SydaRel.Infopoint.Mobile.Views.Reports
{
    public partial class ReportsJobcardPage : ContentPage
    {
        private static object LoadRadioButtonTemplate()
        {
            var frame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = Color.Transparent,
                HasShadow = false
            };
            var nameScope = new NameScope();
            // The scope is tied to this frame so the setters' target name resolves inside this
            // tree, and separate copies of the template can each register "check" without a clash.
            NameScope.SetNameScope(frame, nameScope);

            // The group and state names must match the names the control switches to; if they
            // don't, the dot's opacity never changes.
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

            var visualStateGroups = new VisualStateGroupList();
            visualStateGroups.Add(checkedStates);
            // The groups sit on the frame, the template root, so state changes applied to the root
            // reach the dot through the shared name scope.
            VisualStateManager.SetVisualStateGroups(frame, visualStateGroups);

            var layout = new Grid
            {
                Margin = new Thickness(4)
            };
            // Two auto-width columns: the marker goes in column 0 by default, and the content goes
            // in column 1.
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // The 18 by 18 box holds a 16-wide ring and an 8-wide dot, both centred, so the dot
            // sits 4 units inside the ring on each side.
            var marker = new Grid
            {
                HeightRequest = 18,
                WidthRequest = 18,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start
            };
            marker.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var outerCircle = new Ellipse
            {
                Fill = new SolidColorBrush(Color.White),
                Stroke = new SolidColorBrush(Color.Gray),
                HeightRequest = 16,
                WidthRequest = 16,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            marker.Children.Add(outerCircle);

            var check = new Ellipse
            {
                Fill = new SolidColorBrush(Color.Blue),
                HeightRequest = 8,
                WidthRequest = 8,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            ((INameScope)nameScope).RegisterName("check", check);
            // StyleId is set to "check" only when it has no value yet.
            if (check.StyleId == null)
            {
                check.StyleId = "check";
            }
            marker.Children.Add(check);

            layout.Children.Add(marker);

            var presenter = new ContentPresenter();
            // Column 1 puts the button's content to the right of the marker.
            Grid.SetColumn(presenter, 1);
            layout.Children.Add(presenter);

            frame.Content = layout;
            return frame;
        }
    }
}
