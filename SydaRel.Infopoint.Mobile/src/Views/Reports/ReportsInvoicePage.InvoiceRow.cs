/*
 * Builds in code the ViewCell for one invoice row, with no XAML. A checkbox, the invoice number,
 * customer and check-out details, the payment amount and a font glyph sit in a five-column grid.
 * Every binding is relative, so each value comes from whichever item becomes the cell's binding
 * context. A tap anywhere on the grid runs a command on the enclosing page's view model and passes
 * that item. Font sizes and the date converter are read from application resources while the cell
 * is built, so those keys must already be registered.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Reports;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Reports
{
    public partial class ReportsInvoicePage : ContentPage
    {
        private sealed partial class InvoiceCellTemplate
        {
            /// <summary>
            /// Each call makes a new cell and control tree, so cells never share controls.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();

                var rowGrid = new Grid
                {
                    Padding = new Thickness(5, 10),
                    ColumnSpacing = 0
                };

                // The row's own context is the invoice item, so the command is resolved on the
                // nearest ancestor whose binding context is a ReportsInvoicePageViewModel.
                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("CommandView",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ReportsInvoicePageViewModel))));
                // The "." path binds the whole item, so the command receives the tapped row's
                // object itself.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                rowGrid.GestureRecognizers.Add(tapGesture);

                // Columns 0, 1, 3 and 4 size to their content, and column 2, a default star
                // column, takes the leftover width. Long customer text therefore wraps inside the
                // details instead of pushing the amount off screen.
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition());
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var selectedCheckBox = new CheckBox();
                // IsChecked binds two-way by default, so ticking the box writes back to Selected.
                // No column is set, so the box sits in column 0.
                selectedCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("Selected"));
                rowGrid.Children.Add(selectedCheckBox);

                var invoiceNumberLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = FindResource<double>("FontSize13"),
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(invoiceNumberLabel, 1);
                invoiceNumberLabel.SetBinding(Label.TextProperty, new Binding("InvoiceNumberToDisplay"));
                // Black text under the light theme and white under the dark theme.
                invoiceNumberLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                rowGrid.Children.Add(invoiceNumberLabel);

                var detailsGrid = new Grid
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(detailsGrid, 2);
                // The auto row holds the customer text. The star row below it holds the check-out
                // time.
                detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                detailsGrid.RowDefinitions.Add(new RowDefinition());

                var customerInfoLabel = new Label
                {
                    FontSize = FindResource<double>("FontSize11"),
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.Gray
                };
                customerInfoLabel.SetBinding(Label.TextProperty, new Binding("CustomerInfo"));
                detailsGrid.Children.Add(customerInfoLabel);

                var checkOutLabel = new Label
                {
                    FontSize = FindResource<double>("FontSize11"),
                    TextColor = Color.Gray,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(checkOutLabel, 1);
                // The pattern is passed to DateFormatConverter as its parameter. The converter
                // decides how to apply it.
                checkOutLabel.SetBinding(Label.TextProperty,
                    new Binding("CheckOut",
                        converter: FindResource<IValueConverter>("DateFormatConverter"),
                        converterParameter: "MMM dd, yyyy HH:mm"));
                detailsGrid.Children.Add(checkOutLabel);

                rowGrid.Children.Add(detailsGrid);

                var paymentAmountLabel = new Label
                {
                    Padding = new Thickness(0, 0, 10, 0),
                    FontSize = FindResource<double>("FontSize14"),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    TextColor = Color.RoyalBlue,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(paymentAmountLabel, 3);
                // C2 is currency with two decimals in the current culture, so 1234.5 shows as
                // $1,234.50 under en-US.
                paymentAmountLabel.SetBinding(Label.TextProperty, new Binding("PaymentAmount", stringFormat: "{0:C2}"));
                rowGrid.Children.Add(paymentAmountLabel);

                var arrowLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.End,
                    Text = "\uF125",
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(arrowLabel, 4);
                // A dynamic resource, unlike FindResource, follows any later replacement of the
                // font family entry.
                arrowLabel.SetDynamicResource(Label.FontFamilyProperty, "IconizeShapesFontFamily");
                rowGrid.Children.Add(arrowLabel);

                cell.View = rowGrid;
                return cell;
            }

            /// <summary>
            /// The direct cast throws instead of returning a default. It also throws if a size
            /// resource is stored as an int rather than a double, because a boxed int cannot unbox
            /// to double.
            /// </summary>
            private static T FindResource<T>(string key)
            {
                return (T)Application.Current.Resources[key];
            }
        }
    }
}
