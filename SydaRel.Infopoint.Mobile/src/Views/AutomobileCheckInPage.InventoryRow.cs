/*
 * Builds the row template for the page's inventory list. Each row is a tappable frame holding a
 * grid with a checkbox, a description label and an additional-info entry, all bound to the row's
 * item. Tapping the frame sends that row's checkbox to CommandToggleCheckbox on the page view
 * model. The entry is enabled only while the row is checked and is shown only when the item's
 * IsCommentEnable is set.
 */
using SydaRel.Infopoint.Mobile.Extensions;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class AutomobileCheckInPage : ContentPage
    {
        /// <summary>
        /// Each call returns a new DataTemplate whose lambda builds a fresh set of controls every
        /// time a row is created, so rows never share views.
        /// </summary>
        DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                var frame = new Frame
                {
                    HasShadow = false,
                    Padding = 0,
                    Margin = 2,
                    BackgroundColor = Xamarin.Forms.Color.Transparent,

                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                };

                var TapGestureCheckBox = new TapGestureRecognizer();
                // A plain binding would resolve against the row's item, so the relative source
                // walks up to the nearest ancestor whose BindingContext is
                // AutomobileCheckInPageViewModel to reach the command.
                TapGestureCheckBox.SetBinding(TapGestureRecognizer.CommandProperty, new Binding
                {
                    Source = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ViewModels.AutomobileCheckInPageViewModel)),
                    Path = "CommandToggleCheckbox",
                });
                frame.GestureRecognizers.Add(TapGestureCheckBox);

                var grid = new Grid
                {
                    RowDefinitions = {
                        new RowDefinition(){ Height = GridLength.Auto},
                        new RowDefinition(){ Height = GridLength.Auto},
                    },
                    ColumnDefinitions = {
                        new ColumnDefinition(){ Width = GridLength.Auto},
                        new ColumnDefinition(){ Width = GridLength.Auto},
                        new ColumnDefinition(){ Width = GridLength.Auto},
                    }
                };

                var checkbox = new CheckBox
                {
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0),
                    StyleId = "Inventortycheckbox"
                };
                // The command parameter is the CheckBox view itself, not the item, so the command
                // gets the control for the tapped row.
                TapGestureCheckBox.CommandParameter = checkbox;
                // Two-way, so a toggle made through the checkbox is written back to the item's
                // IsChecked.
                checkbox.SetBinding(CheckBox.IsCheckedProperty, new Binding
                {
                    Path = "IsChecked",
                    Mode = BindingMode.TwoWay,
                });
                // No row or column is set, so the checkbox goes to column 0, row 0; the second
                // auto row stays empty.
                grid.Children.Add(checkbox);

                var label = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0),
                };
                label.SetBinding(Label.TextProperty, new Binding
                {
                    Path = "Description",
                });
                label.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                label.SetValue(Grid.ColumnProperty, 1);
                // When IsCommentEnable matches "true", the label is fixed at 120 wide to leave
                // room for the entry; otherwise it keeps its automatic width.
                var labelTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding
                    {
                        Path = "IsCommentEnable",
                    },
                    Value = "true",
                    Setters = { 
                        new Setter
                        {
                            Property = Label.WidthRequestProperty,
                            Value = 120d,
                        },
                    },
                };
                label.Triggers.Add(labelTrigger);
                grid.Children.Add(label);

                var InputAdditionalInfo = new Controls.TextEntry
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    WidthRequest = 200,
                    Title = (string)new TranslateExtension { Text = "StringAdditionalInfo" }.ProvideValue(null),
                };
                InputAdditionalInfo.SetBinding(Controls.TextEntry.TextProperty, new Binding
                {
                    Path = "AdditionalInfo",
                });
                InputAdditionalInfo.SetAppThemeColor(Controls.TextEntry.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                // Editing additional info is possible only while the row's IsChecked is true.
                InputAdditionalInfo.SetBinding(VisualElement.IsEnabledProperty, new Binding
                {
                    Path = "IsChecked",
                });
                InputAdditionalInfo.SetBinding(VisualElement.IsVisibleProperty, new Binding
                {
                    Path = "IsCommentEnable",
                });
                InputAdditionalInfo.SetValue(Grid.ColumnProperty, 2);
                grid.Children.Add(InputAdditionalInfo);

                // The grid becomes the frame's content, so taps on any part of the row reach the
                // frame's gesture recognizer.
                frame.SetValue(ContentView.ContentProperty, grid);

                return frame;
            });
        }
    }
}
