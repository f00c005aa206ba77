/*
 * Builds, in code, the row shown for each product in the tablet reservation list: a ViewCell
 * holding a four-column grid with a check box, a description and duration block, a price and a
 * tappable details icon. Each row's look is driven by the bound item's Selected flag through data
 * triggers made by CreateSelectedTrigger, so selecting an item recolours and bolds its row.
 * Theme-dependent colours come from CreateThemeColor. Font sizes and the converter come from
 * FindResource, which searches parentValues before the application's resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class ReservationPageTablet : global::Xamarin.Forms.ContentPage
    {
        private sealed partial class ProductCellTemplate
        {
            // Elements whose resources are searched before the application's; none here.
            internal object[] parentValues;

            /// <summary>
            /// Each call returns a new cell with its own controls. The binding paths resolve
            /// against the item the list assigns as the cell's BindingContext. A missing resource
            /// key makes FindResource throw before any cell is returned.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();

                var grid = new Grid
                {
                    Margin = new Thickness(0, 2),
                    ColumnSpacing = 0
                };
                // The check box, price and icon columns size to their content, and the star column
                // between them takes the remaining width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                // Only a True trigger is added to the grid, so a row that is deselected drops back
                // to the grid's default background.
                grid.Triggers.Add(CreateSelectedTrigger(typeof(Grid), "True",
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.MediumVioletRed }));

                var checkBox = new CheckBox();
                // Binds the box to the same Selected flag that every trigger below watches.
                checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("Selected"));
                grid.Children.Add(checkBox);

                var textGrid = new Grid
                {
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Places the text block in the star column, so long descriptions wrap instead of
                // pushing the price and icon aside.
                Grid.SetColumn(textGrid, 1);
                textGrid.RowDefinitions.Add(new RowDefinition());
                textGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var descriptionLabel = new Label
                {
                    Padding = new Thickness(5, 0),
                    FontSize = (double)FindResource("FontSize12"),
                    LineBreakMode = LineBreakMode.WordWrap
                };
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("ShortDesc"));
                // The base text colour follows the app theme: black in light mode, white in dark
                // mode.
                descriptionLabel.SetBinding(Label.TextColorProperty,
                    CreateThemeColor(descriptionLabel, Label.TextColorProperty, Color.Black, Color.White));
                descriptionLabel.VerticalTextAlignment = TextAlignment.Center;
                descriptionLabel.Triggers.Add(CreateSelectedTrigger(typeof(Label), "True",
                    new Setter { Property = Label.TextColorProperty, Value = Color.White },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold }));
                // The setter itself is passed as the binding target, so the theme binding is built
                // for the setter. When Selected turns false, the text returns to the theme colour
                // and normal weight.
                var descriptionColorSetter = new Setter { Property = Label.TextColorProperty };
                descriptionColorSetter.Value = CreateThemeColor(descriptionColorSetter, Label.TextColorProperty, Color.Black, Color.White);
                descriptionLabel.Triggers.Add(CreateSelectedTrigger(typeof(Label), "False",
                    descriptionColorSetter,
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None }));
                textGrid.Children.Add(descriptionLabel);

                var durationLabel = new Label
                {
                    Padding = new Thickness(5, 0),
                    FontSize = (double)FindResource("FontSize10")
                };
                Grid.SetRow(durationLabel, 1);
                // Whether the duration line shows depends on ServiceTime passed through the
                // DoubleToBoolConverter resource.
                durationLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("ServiceTime", converter: (IValueConverter)FindResource("DoubleToBoolConverter")));
                durationLabel.LineBreakMode = LineBreakMode.WordWrap;
                // N0 rounds to a whole number and groups digits by culture. For example, 45.4
                // gives "45 minutes" and 1500 gives "1,500 minutes" under en-US.
                durationLabel.SetBinding(Label.TextProperty, new Binding("ServiceTime", stringFormat: "{0:N0} minutes"));
                durationLabel.VerticalTextAlignment = TextAlignment.Center;
                durationLabel.Triggers.Add(CreateSelectedTrigger(typeof(Label), "True",
                    new Setter { Property = Label.TextColorProperty, Value = Color.White },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold }));
                // Unselected duration text is a fixed gray rather than a themed colour.
                durationLabel.Triggers.Add(CreateSelectedTrigger(typeof(Label), "False",
                    new Setter { Property = Label.TextColorProperty, Value = Color.Gray },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None }));
                textGrid.Children.Add(durationLabel);

                grid.Children.Add(textGrid);

                var priceLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = (double)FindResource("FontSize12"),
                    HorizontalTextAlignment = TextAlignment.End
                };
                Grid.SetColumn(priceLabel, 2);
                // C2 formats with the current culture's currency, so 12.5 shows as "$12.50" under
                // en-US.
                priceLabel.SetBinding(Label.TextProperty, new Binding("Price", stringFormat: "{0:C2}"));
                priceLabel.VerticalTextAlignment = TextAlignment.Center;
                priceLabel.Triggers.Add(CreateSelectedTrigger(typeof(Label), "True",
                    new Setter { Property = Label.TextColorProperty, Value = Color.White }));
                // When unselected, the price is red in light mode and orange-red in dark mode. The
                // True trigger above turns it white.
                var priceColorSetter = new Setter { Property = Label.TextColorProperty };
                priceColorSetter.Value = CreateThemeColor(priceColorSetter, Label.TextColorProperty, Color.Red, Color.OrangeRed);
                priceLabel.Triggers.Add(CreateSelectedTrigger(typeof(Label), "False", priceColorSetter));
                grid.Children.Add(priceLabel);

                var detailsLabel = new Label
                {
                    Padding = new Thickness(10, 0, 5, 0)
                };
                Grid.SetColumn(detailsLabel, 3);
                // The font family is a dynamic resource, so the icon picks up later changes to
                // that resource.
                detailsLabel.SetDynamicResource(Label.FontFamilyProperty, "IconizeShapesFontFamily");
                detailsLabel.HorizontalOptions = LayoutOptions.End;
                detailsLabel.Text = "\uF125";
                detailsLabel.SetBinding(Label.TextColorProperty,
                    CreateThemeColor(detailsLabel, Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF")));
                detailsLabel.VerticalOptions = LayoutOptions.Center;

                var detailsTap = new TapGestureRecognizer();
                // Tapping runs the item's CommandDetails and passes the item itself, bound with
                // ".", as the parameter.
                detailsTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandDetails"));
                detailsTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                detailsLabel.GestureRecognizers.Add(detailsTap);

                detailsLabel.Triggers.Add(CreateSelectedTrigger(typeof(Label), "True",
                    new Setter { Property = Label.TextColorProperty, Value = Color.White }));
                detailsLabel.Triggers.Add(CreateSelectedTrigger(typeof(Label), "False",
                    new Setter { Property = Label.TextColorProperty, Value = Color.Gray }));
                grid.Children.Add(detailsLabel);

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// The setters are added in the order given. They apply while the bound Selected value
            /// matches the string value, and they are undone when it stops matching.
            /// </summary>
            private static DataTrigger CreateSelectedTrigger(Type targetType, string value, params Setter[] setters)
            {
                var trigger = new DataTrigger(targetType)
                {
                    Binding = new Binding("Selected"),
                    Value = value
                };
                foreach (var setter in setters)
                    trigger.Setters.Add(setter);
                return trigger;
            }

            private static BindingBase CreateThemeColor(object target, BindableProperty targetProperty, Color light, Color dark)
            {
                // Runs the markup extension outside XAML. The service provider supplies the target
                // object and property that a XAML parser would normally provide, and the result is
                // a binding that switches between the light and dark colours.
                var extension = new AppThemeBindingExtension { Light = light, Dark = dark };
                var serviceProvider = new XamlServiceProvider();
                serviceProvider.Add(typeof(IProvideValueTarget),
                    new SimpleValueTargetProvider(new[] { target }, targetProperty, null));
                return ((IMarkupExtension<BindingBase>)extension).ProvideValue(serviceProvider);
            }

            private object FindResource(string key)
            {
                // Entries that are not VisualElements are skipped. The first element that holds
                // the key wins, before the application's resources are searched.
                foreach (var element in parentValues.OfType<VisualElement>())
                {
                    if (element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        return value;
                }

                // If there is no current application, the lookup goes straight to the exception.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
                    return applicationValue;

                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
