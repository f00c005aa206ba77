/*
 * Builds the list cell that shows one subscription plan: a rounded, theme-coloured frame around a
 * three-row grid of centred labels bound to the item's Name, PriceDescription and Notes. Tapping
 * the grid runs CommandSubscribe on the enclosing SubscriptionsPageViewModel and passes the cell's
 * own plan item as the parameter.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Subscription;

using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Subscription
{
    public partial class SubscriptionsPage : ContentPage
    {
        private sealed partial class PlanCardTemplate
        {
            /// <summary>
            /// Each call builds a new ViewCell tree, so no view instance is shared between rows.
            /// </summary>
            internal object LoadDataTemplate()
            {
                ViewCell _ViewCell = new ViewCell();
                Frame _Frame = new Frame
                {
                    Margin = 10,
                    HasShadow = false,
                    CornerRadius = 10f
                };
                // SetAppThemeColor takes the light-theme value first and the dark-theme value
                // second.
                _Frame.SetAppThemeColor(Frame.BorderColorProperty, Color.LightGray, Color.FromHex("#161b28"));
                _Frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#000000"));

                Grid _Grid = new Grid
                {
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.Center
                };
                // Three Auto rows, one per label, so each row is only as tall as its text.
                _Grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                _Grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                _Grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                TapGestureRecognizer _Tap = new TapGestureRecognizer();
                // The cell's binding context is the plan item, which is not where CommandSubscribe
                // is looked up; FindAncestorBindingContext walks up the visual tree to the first
                // binding context of type SubscriptionsPageViewModel.
                _Tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
                    "CommandSubscribe",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SubscriptionsPageViewModel))));
                // The "." path binds the whole plan item, so the command receives the plan that
                // was tapped.
                _Tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                // The grid is horizontally centred, so it can be narrower than the frame, and taps
                // outside the grid's area do not reach this recognizer.
                _Grid.GestureRecognizers.Add(_Tap);

                Label _Label1 = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(10.0)
                };
                _Label1.SetBinding(Label.TextProperty, "Name");
                _Label1.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                // No row is set, so this label stays in the default row 0.
                _Grid.Children.Add(_Label1);

                Label _Label2 = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    TextColor = Color.Green,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(10.0)
                };
                _Label2.SetBinding(Label.TextProperty, "PriceDescription");
                Grid.SetRow(_Label2, 1);
                _Grid.Children.Add(_Label2);

                Label _Label3 = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = Color.Gray,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(10.0)
                };
                _Label3.SetBinding(Label.TextProperty, "Notes");
                Grid.SetRow(_Label3, 2);
                _Grid.Children.Add(_Label3);

                _Frame.Content = _Grid;
                _ViewCell.View = _Frame;
                return _ViewCell;
            }
        }
    }
}
