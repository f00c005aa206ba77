/*
 * Builds in code the card shown for one expense in a list: a bordered frame around a two-by-two
 * grid, with description and amount on the top row and date and category below. Every label comes
 * from one factory that sets font size, wrapping, weight and themed text color. Font sizes and the
 * date converter come from a resource lookup that checks the entries of parentValues before the
 * application resources. A "Void" status greys the card and strikes through the amount, and a tap
 * sends the bound expense to the page view model's edit command.
 */
namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    using System;
    using SydaRel.Infopoint.Mobile.ViewModels.Settings;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class ExpenseManagementPage : ContentPage
    {
        private sealed partial class ExpenseItemTemplate
        {
            internal object LoadDataTemplate()
            {
                var frame = new Frame
                {
                    Margin = new Thickness(5, 0, 5, 0),
                    Padding = new Thickness(2),
                    HasShadow = false,
                    CornerRadius = 5f
                };
                // The first color applies in the light theme and the second in the dark theme.
                frame.SetAppThemeColor(Frame.BorderColorProperty, Color.LightGray, Color.Gray);
                frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#161b28"));

                // Greys the whole card while the bound item's Status matches "Void".
                var voidFrameTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("Status"),
                    Value = "Void"
                };
                voidFrameTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.LightGray });
                frame.Triggers.Add(voidFrameTrigger);

                var grid = new Grid { Margin = new Thickness(5) };

                var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                // The card's own binding context is the expense item, so the command is read from
                // the nearest ancestor whose context is the page view model.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandEditExpense",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ExpenseManagementPageViewModel))));
                // Binding "." passes the tapped expense item itself as the command parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tap);

                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Star widths share the row width 65:35, so a 200-unit-wide grid gives columns of
                // 130 and 65.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35, GridUnitType.Star) });

                // Row 1 is the lower line, so the date and category sit beneath the bold
                // description and amount.
                var dateLabel = CreateLabel(1, 0, "FontSize11", LayoutOptions.StartAndExpand, false);
                // The converter receives "dd-MM-yyyy" as its parameter, giving a day-month-year
                // date.
                dateLabel.SetBinding(Label.TextProperty, new Binding("ExpenseDateUtc",
                    converter: (IValueConverter)FindResource("DateFormatConverter"),
                    converterParameter: "dd-MM-yyyy"));
                grid.Children.Add(dateLabel);

                var categoryLabel = CreateLabel(1, 1, "FontSize11", LayoutOptions.End, false);
                categoryLabel.SetBinding(Label.TextProperty, new Binding("Category"));
                grid.Children.Add(categoryLabel);

                var descriptionLabel = CreateLabel(0, 0, "FontSize14", LayoutOptions.StartAndExpand, true);
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                grid.Children.Add(descriptionLabel);

                var amountLabel = CreateLabel(0, 1, "FontSize14", LayoutOptions.End, true);
                // "C2" formats the amount as currency with two decimals in the current culture, so
                // 12.5 shows as "$12.50" under en-US.
                amountLabel.SetBinding(Label.TextProperty, new Binding("Amount", stringFormat: "{0:C2}"));
                // Strikes through the amount, on top of the greyed card, for void expenses.
                var voidAmountTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("Status"),
                    Value = "Void"
                };
                voidAmountTrigger.Setters.Add(new Setter { Property = Label.TextDecorationsProperty, Value = TextDecorations.Strikethrough });
                amountLabel.Triggers.Add(voidAmountTrigger);
                grid.Children.Add(amountLabel);

                frame.Content = grid;
                return frame;
            }

            private Label CreateLabel(int row, int column, string fontSizeKey, LayoutOptions horizontalOptions, bool bold)
            {
                var label = new Label
                {
                    FontSize = (double)FindResource(fontSizeKey),
                    HorizontalOptions = horizontalOptions,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                if (bold)
                {
                    label.FontAttributes = FontAttributes.Bold;
                }
                Grid.SetRow(label, row);
                Grid.SetColumn(label, column);
                label.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                return label;
            }

            /// <summary>
            /// Returns the first match in parentValues order, skipping entries that are not visual
            /// elements or have no resources, and falls back to the application's resources.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        {
                            return value;
                        }
                    }
                }
                return Application.Current.Resources[key];
            }
        }
    }
}
