/*
 * Builds in code the card for one service item: a rounded frame holding a three-row, three-column
 * grid whose labels bind to Description, DescriptionDetail, Discount, Quantity, Price and
 * TotalProductAmount on the binding context. OnIdiom values switch the layout: on a phone the
 * detail or quantity/price line sits in row 1 under the description, while on a tablet or desktop
 * it moves into the middle column beside it. The Discount flag chooses which of two stacked
 * layouts shows and drives the total's text color through data triggers. ThemeColorBinding gives
 * one trigger setter a light/dark theme value instead of a fixed color.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using SydaRel.Infopoint.Mobile.Extensions;
using Acr.UserDialogs;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.ViewModels.Customers;
using ZXing.Net.Mobile.Forms;
using System.Net.Mail;
using Xamarin.Essentials;
using ZXing;
using Xamarin.Forms.Xaml.Internals;
using static SydaRel.Infopoint.Mobile.ViewModels.Base.ServiceItemViewModel;

namespace SydaRel.Infopoint.Mobile.Views.Customers
{
    public partial class JobcardDetailsPage : ContentPage
    {
        private sealed partial class ServiceItemTemplate
        {
            /// <summary>
            /// Each call builds and returns a new Frame, sharing nothing between calls except the
            /// converters looked up by key in Application.Current.Resources. "TextLengthConverter"
            /// and "InvertBoolConverter" must be registered there as IValueConverter instances
            /// before this runs, or the lookup and cast fail while the tree is being built.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var CardFrame = new Frame
                {
                    Padding = new Thickness(0),
                    CornerRadius = 10,
                    HasShadow = false
                };
                // White background in the light theme, black in the dark theme.
                CardFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.White, Color.Black);

                var ItemGrid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition(),
                        new RowDefinition {Height = GridLength.Auto },
                        new RowDefinition {Height = GridLength.Auto }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new OnIdiom<GridLength>()
                        {
                            Phone = new GridLength(60, GridUnitType.Star),
                            Tablet = new GridLength(70, GridUnitType.Star),
                            Desktop = new GridLength(70, GridUnitType.Star)
                        } },
                        new ColumnDefinition { Width = new OnIdiom<GridLength>()
                        {
                            Phone = new GridLength(0),
                            Tablet = new GridLength(15, GridUnitType.Star),
                            Desktop = new GridLength(15, GridUnitType.Star)
                        } },
                        new ColumnDefinition { Width = new OnIdiom<GridLength>()
                        {
                            Phone = new GridLength(40, GridUnitType.Star),
                            Tablet = new GridLength(15, GridUnitType.Star),
                            Desktop = new GridLength(15, GridUnitType.Star)
                        } }
                    }
                };

                // Main description text, always in column 0.
                var DescriptionLbl = new Label
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap,
                    FontSize = new OnIdiom<int>
                    {
                        Phone = 16,
                        Tablet = 19,
                        Desktop = 18
                    }
                };
                DescriptionLbl.SetBinding(Label.TextProperty,"Description");
                DescriptionLbl.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                // The OnIdiom value converts to an int for the current device idiom. It spans one
                // row on a phone so row 1 stays free for the detail line, and two rows elsewhere
                // because the details move to column 1.
                Grid.SetRowSpan(DescriptionLbl, new OnIdiom<int> { Phone = 1, Tablet = 2, Desktop = 2 });
                Grid.SetColumn(DescriptionLbl, 0);
                ItemGrid.Children.Add(DescriptionLbl);

                var FirstStackLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = new OnIdiom<LayoutOptions>()
                    {
                        Phone = LayoutOptions.StartAndExpand,
                        Tablet = LayoutOptions.EndAndExpand,
                        Desktop = LayoutOptions.EndAndExpand
                    }
                };
                // The Discount value is bound directly, so this layout shows only while Discount
                // is true.
                FirstStackLayout.SetBinding(VisualElement.IsVisibleProperty, "Discount");
                Grid.SetRowSpan(FirstStackLayout, new OnIdiom<int> { Phone = 1, Tablet = 2, Desktop = 2 });
                // Phone places it at row 1, column 0 under the description; tablet and desktop
                // place it at row 0, column 1, spanning rows 0 and 1 alongside the description.
                Grid.SetRow(FirstStackLayout, new OnIdiom<int> { Phone = 1, Tablet = 0, Desktop = 0 });
                Grid.SetColumn(FirstStackLayout, new OnIdiom<int> { Phone = 0, Tablet = 1, Desktop = 1 });

                var DescriptionDetails = new Label
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = new OnIdiom<LayoutOptions>()
                    {
                        Phone = LayoutOptions.StartAndExpand,
                        Tablet = LayoutOptions.EndAndExpand,
                        Desktop = LayoutOptions.EndAndExpand
                    },
                    FontSize = new OnIdiom<int>
                    {
                        Phone = 12,
                        Tablet = 14,
                        Desktop = 14
                    },
                    LineBreakMode = LineBreakMode.WordWrap
                };
                // Visibility comes from the TextLengthConverter resource applied to
                // DescriptionDetail with the parameter "True". This applies on top of the parent
                // layout, which is already hidden when Discount is false.
                DescriptionDetails.SetBinding(VisualElement.IsVisibleProperty, new Binding("DescriptionDetail",
                    converter: (IValueConverter)Application.Current.Resources["TextLengthConverter"],
                    converterParameter: "True"));
                DescriptionDetails.SetBinding(Label.TextProperty, "DescriptionDetail");
                DescriptionDetails.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                FirstStackLayout.Children.Add(DescriptionDetails);
                ItemGrid.Children.Add(FirstStackLayout);

                var SecondStackLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = new OnIdiom<LayoutOptions>()
                    {
                        Phone = LayoutOptions.StartAndExpand,
                        Tablet = LayoutOptions.EndAndExpand,
                        Desktop = LayoutOptions.EndAndExpand
                    },
                    Margin = new OnIdiom<Thickness>()
                    {
                        Phone = new Thickness(5, 0, 0, 0),
                        Tablet = new Thickness(0),
                        Desktop = new Thickness(0)
                    }
                };
                // Occupies the same cell as FirstStackLayout. Its visibility passes Discount
                // through the InvertBoolConverter resource instead of binding it directly.
                SecondStackLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Discount",
                    converter: (IValueConverter)Application.Current.Resources["InvertBoolConverter"]));
                // The row span, row and column match FirstStackLayout exactly, so both layouts sit
                // in one cell and visibility alone decides which one appears.
                Grid.SetRowSpan(SecondStackLayout, new OnIdiom<int> { Phone = 1, Tablet = 2, Desktop = 2 });
                Grid.SetRow(SecondStackLayout, new OnIdiom<int> { Phone = 1, Tablet = 0, Desktop = 0 });
                Grid.SetColumn(SecondStackLayout, new OnIdiom<int> { Phone = 0, Tablet = 1, Desktop = 1 });

                var Qty = new Label
                {
                    HorizontalOptions = new OnIdiom<LayoutOptions>()
                    {
                        Phone = LayoutOptions.StartAndExpand,
                        Tablet = LayoutOptions.EndAndExpand,
                        Desktop = LayoutOptions.EndAndExpand
                    },
                    FontSize = new OnIdiom<int>
                    {
                        Phone = 12,
                        Tablet = 14,
                        Desktop = 14
                    }
                };
                Qty.SetBinding(Label.TextProperty, "Quantity");
                Qty.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                // The children repeat the parent's Discount-based visibility binding, so each
                // label also hides on its own.
                Qty.SetBinding(VisualElement.IsVisibleProperty, new Binding("Discount",
                    converter: (IValueConverter)Application.Current.Resources["InvertBoolConverter"]));
                SecondStackLayout.Children.Add(Qty);

                // A static "x" between quantity and price, for example "2 x $5.00".
                var TimesLbl = new Label
                {
                    Text = "x",
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    HorizontalOptions = new OnIdiom<LayoutOptions>()
                    {
                        Phone = LayoutOptions.StartAndExpand,
                        Tablet = LayoutOptions.EndAndExpand,
                        Desktop = LayoutOptions.EndAndExpand
                    },
                    FontSize = new OnIdiom<int>
                    {
                        Phone = 12,
                        Tablet = 14,
                        Desktop = 14
                    }
                };
                TimesLbl.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                TimesLbl.SetBinding(VisualElement.IsVisibleProperty, new Binding("Discount",
                    converter: (IValueConverter)Application.Current.Resources["InvertBoolConverter"]));
                SecondStackLayout.Children.Add(TimesLbl);

                var Price = new Label
                {
                    LineBreakMode = LineBreakMode.CharacterWrap,
                    HorizontalOptions = new OnIdiom<LayoutOptions>()
                    {
                        Phone = LayoutOptions.StartAndExpand,
                        Tablet = LayoutOptions.EndAndExpand,
                        Desktop = LayoutOptions.EndAndExpand
                    },
                    FontSize = new OnIdiom<int>
                    {
                        Phone = 12,
                        Tablet = 14,
                        Desktop = 14
                    }
                };
                // "{0:C2}" formats with the current culture's currency symbol and two decimals;
                // under en-US, 12.5 becomes "$12.50".
                Price.SetBinding(Label.TextProperty, new Binding("Price", stringFormat: "{0:C2}"));
                Price.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                Price.SetBinding(VisualElement.IsVisibleProperty, new Binding("Discount",
                    converter: (IValueConverter)Application.Current.Resources["InvertBoolConverter"]));
                SecondStackLayout.Children.Add(Price);
                ItemGrid.Children.Add(SecondStackLayout);

                // Built as a separate object so ThemeColorBinding can report this setter as its
                // target. Its value becomes a light/dark binding, so the "False" trigger restores
                // the theme's color rather than one fixed color.
                var ResetColorSetter = new Setter
                {
                    Property = Label.TextColorProperty
                };
                ResetColorSetter.Value = ThemeColorBinding(ResetColorSetter, Color.Black, Color.White);

                var TotalProductAmount = new Label()
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.CharacterWrap,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    FontSize = new OnIdiom<int>
                    {
                        Phone = 16,
                        Desktop = 20,
                        Tablet = 20
                    },
                    Triggers =
                    {
                        new DataTrigger(typeof(Label))
                        {
                            // When Discount matches "True", the total turns red. When it matches
                            // "False", ResetColorSetter applies the black/white theme color.
                            Binding = new Binding("Discount"),
                            Value = "True",
                            Setters =
                            {
                                new Setter
                                {
                                    Property = Label.TextColorProperty,
                                    Value = Color.Red
                                }
                            },
                        },
                        new DataTrigger(typeof(Label))
                        {
                            Binding = new Binding("Discount"),
                            Value = "False",
                            Setters =
                            {
                                ResetColorSetter
                            },
                        }
                    }
                };
                // The theme color set on the next line is the base value, and the triggers above
                // override it while their condition matches.
                TotalProductAmount.SetBinding(Label.TextProperty, new Binding("TotalProductAmount", stringFormat: "{0:C2}"));
                TotalProductAmount.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                // Column 2, spanning rows 0 and 1, keeps the total beside whichever detail layout
                // is showing, on every idiom.
                Grid.SetRowSpan(TotalProductAmount, 2);
                Grid.SetColumn(TotalProductAmount, 2);
                ItemGrid.Children.Add(TotalProductAmount);

                // Separator line, 1 unit high, drawn using the background color.
                var GridLine = new BoxView()
                {
                    HeightRequest = 1
                };
                GridLine.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#CCCCCC"), Color.Gray);
                // Row 2, spanning all three columns, runs the line across the full card width
                // under the content.
                Grid.SetRow(GridLine, 2);
                Grid.SetColumnSpan(GridLine, 3);
                ItemGrid.Children.Add(GridLine);

                // The grid becomes the frame's single child, and the frame is the root returned to
                // the caller.
                CardFrame.Content = ItemGrid;
                return CardFrame;
            }

            /// <summary>
            /// Creates an AppThemeBindingExtension and calls ProvideValue with a service provider
            /// that reports the given setter and its Value property as the target, the same
            /// information the XAML loader supplies. The resulting BindingBase can then be stored
            /// in Setter.Value so the color follows the app theme.
            /// </summary>
            private static BindingBase ThemeColorBinding(Setter setter, Color light, Color dark)
            {
                var services = new XamlServiceProvider();
                // Registers an IProvideValueTarget whose target object is the setter and whose
                // target property is the reflected Setter.Value property.
                services.Add(typeof(IProvideValueTarget),
                    new SimpleValueTargetProvider(new object[] { setter }, typeof(Setter).GetProperty(nameof(Setter.Value)), null));
                var themeBinding = new AppThemeBindingExtension
                {
                    Light = light,
                    Dark = dark
                };
                // Casting to IMarkupExtension<BindingBase> selects the typed ProvideValue, so the
                // result needs no cast from object.
                return ((IMarkupExtension<BindingBase>)themeBinding).ProvideValue(services);
            }
        }
    }
}
