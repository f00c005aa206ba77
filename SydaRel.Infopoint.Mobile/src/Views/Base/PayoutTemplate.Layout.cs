/*
 * Builds a payout card in code: a left summary column (date, settlement status, confirmation and
 * transaction status) and a right column of six signed amount rows over a scrolling list of
 * per-item amounts, split by a one-unit divider. Every value is bound to the card's binding
 * context. Captions are translated once, when the card is built. Font sizes come from application
 * resources through GetFontSize, so those resources must exist before the card is created.
 */
using SydaRel.Infopoint.Mobile.Converters;
using SydaRel.Infopoint.Mobile.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace SydaRel.Infopoint.Mobile.Views.Base
{
    public partial class PayoutTemplate : ContentView
    {
        /// <summary>
        /// The status label starts red, and two DataTriggers on Settled override that colour. The
        /// amounts list takes its item template from PayoutAmountTemplateLoader, which is handed
        /// the template, its containers and this view before the template is attached.
        /// </summary>
        private void InitializeComponent()
        {
            var dateFormatConverter = new DateFormatConverter();
            Resources = new ResourceDictionary();
            Resources.Add("DateFormatConverter", dateFormatConverter);

            var rootGrid = new Grid { Padding = new Thickness(5) };
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var summaryGrid = new Grid();
            summaryGrid.RowDefinitions.Add(new RowDefinition());
            summaryGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            summaryGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var headerGrid = new Grid();
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var dateLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = GetFontSize("FontSize14"),
                LineBreakMode = LineBreakMode.WordWrap
            };
            dateLabel.SetBinding(Label.TextProperty, new Binding("Date", converter: dateFormatConverter, converterParameter: "MMM dd, yyyy"));
            dateLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            headerGrid.Children.Add(dateLabel);

            var statusLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                LineBreakMode = LineBreakMode.WordWrap
            };
            Grid.SetRow(statusLabel, 1);
            statusLabel.SetBinding(Label.TextProperty, new Binding("Status", BindingMode.OneWay));
            statusLabel.TextColor = Color.Red;

            var settledTrigger = new DataTrigger(typeof(Label)) { Binding = new Binding("Settled"), Value = "True" };
            settledTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Green });
            statusLabel.Triggers.Add(settledTrigger);

            var unsettledTrigger = new DataTrigger(typeof(Label)) { Binding = new Binding("Settled"), Value = "False" };
            unsettledTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Red });
            statusLabel.Triggers.Add(unsettledTrigger);

            headerGrid.Children.Add(statusLabel);
            summaryGrid.Children.Add(headerGrid);

            var confirmationLabel = new Label { FontSize = GetFontSize("FontSize10") };
            Grid.SetRow(confirmationLabel, 1);
            confirmationLabel.SetBinding(Label.TextProperty, new Binding("Confirmation"));
            confirmationLabel.TextColor = Color.Gray;
            confirmationLabel.VerticalTextAlignment = TextAlignment.End;
            summaryGrid.Children.Add(confirmationLabel);

            var transactionStatusLabel = new Label { FontSize = GetFontSize("FontSize10") };
            Grid.SetRow(transactionStatusLabel, 2);
            transactionStatusLabel.SetBinding(Label.TextProperty, new Binding("TransactionStatus"));
            transactionStatusLabel.TextColor = Color.Gray;
            transactionStatusLabel.VerticalTextAlignment = TextAlignment.End;
            summaryGrid.Children.Add(transactionStatusLabel);

            rootGrid.Children.Add(summaryGrid);

            var divider = new BoxView
            {
                BackgroundColor = Color.Gainsboro,
                WidthRequest = 1
            };
            Grid.SetColumn(divider, 1);
            rootGrid.Children.Add(divider);

            var detailsGrid = new Grid { RowSpacing = 0 };
            Grid.SetColumn(detailsGrid, 2);
            for (int row = 0; row < 6; row++)
            {
                detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            detailsGrid.RowDefinitions.Add(new RowDefinition());

            detailsGrid.Children.Add(CreateDetailRow(0, "StringSpend", "Spend", "{0:C2}", Color.Green, true));
            detailsGrid.Children.Add(CreateDetailRow(1, "StringDiscount", "Discount", "- {0:C2}", Color.Red, false));
            detailsGrid.Children.Add(CreateDetailRow(2, "StringFees", "Fees", "- {0:C2}", Color.Red, false));
            detailsGrid.Children.Add(CreateDetailRow(3, "StringFeesPaid", "FeesPaid", "+ {0:C2}", Color.Green, false));
            detailsGrid.Children.Add(CreateDetailRow(4, "StringCash", "Cash", "- {0:C2}", Color.Red, false));
            detailsGrid.Children.Add(CreateDetailRow(5, "StringTax", "Tax", "+ {0:C2}", Color.Green, false));

            var amountsScroll = new ScrollView();
            Grid.SetRow(amountsScroll, 6);

            var amountsStack = new StackLayout { Spacing = 0 };
            amountsStack.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("PayoutAmount"));

            var amountLoader = new PayoutAmountTemplateLoader();
            var amountTemplate = new DataTemplate(amountLoader.LoadDataTemplate);
            amountLoader.parentValues = new object[] { amountTemplate, amountsStack, amountsScroll, detailsGrid, rootGrid, this };
            amountLoader.root = this;
            BindableLayout.SetItemTemplate(amountsStack, amountTemplate);

            amountsScroll.Content = amountsStack;
            detailsGrid.Children.Add(amountsScroll);

            rootGrid.Children.Add(detailsGrid);

            Content = rootGrid;
        }

        /// <summary>
        /// Returns one grid for detailsGrid at the given row. For example, row 3 with "FeesPaid"
        /// and "+ {0:C2}" shows the translated caption and a green value prefixed with a plus.
        /// </summary>
        private Grid CreateDetailRow(int row, string textKey, string path, string stringFormat, Color valueColor, bool boldValue)
        {
            var rowGrid = new Grid();
            Grid.SetRow(rowGrid, row);
            // Fixed 60-unit caption column keeps all six values right-aligned in one line.
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition());

            var captionLabel = new Label
            {
                FontSize = GetFontSize("FontSize10"),
                HorizontalTextAlignment = TextAlignment.End,
                Text = (string)((IMarkupExtension)new TranslateExtension { Text = textKey }).ProvideValue(null),
                TextColor = Color.Gray,
                VerticalTextAlignment = TextAlignment.Center
            };
            rowGrid.Children.Add(captionLabel);

            var valueLabel = new Label
            {
                FontSize = GetFontSize("FontSize12"),
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = valueColor,
                VerticalTextAlignment = TextAlignment.Center
            };
            // Of the six rows, only Spend passes true.
            if (boldValue)
            {
                valueLabel.FontAttributes = FontAttributes.Bold;
            }
            Grid.SetColumn(valueLabel, 1);
            // Each row binds one payout field with its own format; signs are literal text, so "-
            // {0:C2}" with 12.5 shows "- $12.50" in a US culture, and a negative value would show
            // two signs.
            valueLabel.SetBinding(Label.TextProperty, new Binding(path, BindingMode.OneWay, stringFormat: stringFormat));
            rowGrid.Children.Add(valueLabel);

            return rowGrid;
        }

        private double GetFontSize(string key)
        {
            // Throws if the key is missing from the application resources or holds a non-double,
            // so those resources must be loaded before this view is built.
            return (double)Application.Current.Resources[key];
        }
    }
}
