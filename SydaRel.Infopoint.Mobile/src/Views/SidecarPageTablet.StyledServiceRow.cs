/*
 * Tablet page that loads its XAML and can also build, in code, a row view for one service line
 * item. The row is a four-column grid showing quantity, a description with an optional detail
 * line, the unit price and the total, each bound to properties of the row's binding context.
 * Visibility converters are fetched by resource key through FindConverter, which searches the
 * page's resources before the application's. Data triggers switch the total's colour according to
 * discount state.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SidecarPageTablet : ContentPage
    {
        public SidecarPageTablet()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds a new Grid on each call, so every row gets its own controls; the bindings resolve
        /// against whatever BindingContext the grid inherits.
        /// </summary>
        private View LoadServiceItemTemplate()
        {
            var grid = new Grid();
            // Columns are a fixed 30 units for quantity, a star column for the description that
            // takes the remaining width, an auto-sized price column and a fixed 80-unit total
            // column.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });

            var quantityLabel = new Label
            {
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.RoyalBlue,
                VerticalTextAlignment = TextAlignment.Center
            };
            quantityLabel.SetBinding(Label.TextProperty, "Quantity");
            // No column is set on the quantity label, so it is placed in column 0 by default.
            grid.Children.Add(quantityLabel);

            var descriptionStack = new StackLayout
            {
                Padding = new Thickness(10, 0, 0, 0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(descriptionStack, 1);

            var descriptionLabel = new Label
            {
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center
            };
            descriptionLabel.SetBinding(Label.TextProperty, "Description");
            descriptionStack.Children.Add(descriptionLabel);

            var detailLabel = new Label
            {
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.Gray,
                VerticalTextAlignment = TextAlignment.Center
            };
            // Visibility is computed from DescriptionDetail by the converter stored under
            // "TextLengthConverter", with parameter "True"; if the key is not found, the converter
            // is null and the binding passes the raw value through.
            detailLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DescriptionDetail", converter: FindConverter("TextLengthConverter"), converterParameter: "True"));
            detailLabel.SetBinding(Label.TextProperty, "DescriptionDetail");
            descriptionStack.Children.Add(detailLabel);

            grid.Children.Add(descriptionStack);

            var priceLabel = new Label
            {
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.RoyalBlue,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(priceLabel, 2);
            // Visibility comes from Discount through the "NegateBoolConverter" resource, so
            // whether the unit price shows depends on discount state, while the total label has no
            // visibility binding and always shows.
            priceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Discount", converter: FindConverter("NegateBoolConverter")));
            // C2 formats as currency with two decimals in the current culture, so 12.5 shows as
            // $12.50 under en-US.
            priceLabel.SetBinding(Label.TextProperty, new Binding("Price", stringFormat: "{0:C2}"));
            grid.Children.Add(priceLabel);

            var totalLabel = new Label
            {
                Margin = new Thickness(0, 0, 5, 0),
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.Green,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(totalLabel, 3);
            totalLabel.SetBinding(Label.TextProperty, new Binding("TotalPrice", stringFormat: "{0:C2}"));

            // The two triggers colour the total red when Discount matches "True" and green when it
            // matches "False"; for any other value the label keeps its green base colour.
            var discountTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Discount"),
                Value = "True"
            };
            discountTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Red });
            totalLabel.Triggers.Add(discountTrigger);

            var noDiscountTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Discount"),
                Value = "False"
            };
            noDiscountTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Green });
            totalLabel.Triggers.Add(noDiscountTrigger);

            grid.Children.Add(totalLabel);

            return grid;
        }

        /// <summary>
        /// Returns the resource stored under key, checking the page's resources before
        /// Application.Current's. A resource found on the page that is not an IValueConverter
        /// yields null without going on to the application level, and a key missing from both also
        /// yields null.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            object resource;
            if (Resources != null && Resources.TryGetValue(key, out resource))
                return resource as IValueConverter;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out resource))
                return resource as IValueConverter;
            return null;
        }
    }
}
