/*
 * Builds, in code, the card that shows one service reminder: a rounded frame around a grid with a
 * vehicle badge, make and model, a call button and phone number, the customer name, two dividers,
 * and the last and next service dates. Every label binds to a property of the item's binding
 * context. The two tap commands come from the nearest ancestor whose binding context is a
 * ServiceReminderPageViewModel, and each tap passes the item itself. Fonts and converters are
 * looked up by key through FindResource, which checks the elements in parentValues first and then
 * the application resources.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Customers;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace SydaRel.Infopoint.Mobile.Views.Customers {
    public partial class ServiceReminderPage : ContentPage {
        private sealed partial class ServiceReminderItemTemplate {
            /// <summary>
            /// Each call creates a completely new element tree, so no two cards share controls. The
            /// Frame is returned typed as object. Elements are placed by row and column on the grid
            /// before they are added to it.
            /// </summary>
            internal object LoadDataTemplate() {
                var card = new Frame {
                    Margin = new Thickness(5, 5),
                    Padding = new Thickness(0),
                    CornerRadius = 10f,
                    HasShadow = true
                };
                // Sets the card background from the app theme: white in the light theme and black
                // in the dark theme.
                card.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.White, Color.Black);

                var selectTap = new TapGestureRecognizer();
                // The item's own binding context is the reminder, not the page view model. The
                // command is therefore bound through a RelativeBindingSource, which walks up the
                // visual tree to the first ancestor whose BindingContext is a
                // ServiceReminderPageViewModel and reads its CommandSelected.
                selectTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandSelected",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ServiceReminderPageViewModel))));
                // The "." path binds the whole item, so the command receives the tapped reminder
                // as its parameter.
                selectTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                card.GestureRecognizers.Add(selectTap);

                // There are four auto-height rows: the header, the phone and name row, the
                // horizontal divider, and the dates. The outer two columns are star-sized and
                // share the width left after the auto-width middle column. In this method only the
                // vertical divider is placed in the middle column.
                var layout = new Grid { RowSpacing = 0 };
                layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                layout.ColumnDefinitions.Add(new ColumnDefinition());
                layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                layout.ColumnDefinitions.Add(new ColumnDefinition());

                // Vehicle badge
                var badge = new PancakeView {
                    CornerRadius = new CornerRadius(10, 0, 0, 30),
                    TranslationY = 0d,
                    TranslationX = 0d,
                    HorizontalOptions = LayoutOptions.Start,
                    WidthRequest = 160d,
                    VerticalOptions = LayoutOptions.Start,
                    HeightRequest = 35d
                };
                // No column is set, so the badge stays in column 0 of row 0.
                Grid.SetRow(badge, 0);

                var badgeGrid = new Grid {
                    BackgroundColor = Color.FromRgb(121, 161, 61),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // A single star row lets the badge content fill the whole height of the
                // PancakeView.
                badgeGrid.RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = GridLength.Star } };

                var badgeStack = new StackLayout {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Margin = new Thickness(5, 5, 0, 0)
                };

                // carIcon binds IsVisible to IsFourWheeler directly, and bikeIcon binds the same
                // flag through the NegateBoolConverter resource. Which icon shows is therefore
                // driven by that one property.
                var carIcon = new Label {
                    HorizontalOptions = LayoutOptions.Start,
                    Text = "\uF1B9",
                    FontSize = 15d,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.Center,
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = (string)FindResource("FAShapesFontFamily")
                };
                carIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFourWheeler"));
                badgeStack.Children.Add(carIcon);

                var bikeIcon = new Label {
                    HorizontalOptions = LayoutOptions.Start,
                    Text = "\uF21C",
                    FontSize = 15d,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.Center,
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = (string)FindResource("FAShapesFontFamily")
                };
                bikeIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFourWheeler",
                    converter: (IValueConverter)FindResource("NegateBoolConverter")));
                badgeStack.Children.Add(bikeIcon);

                var vehicleNumber = new Label {
                    HorizontalOptions = LayoutOptions.Start,
                    TextColor = Color.White,
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.Center,
                    TextTransform = TextTransform.Uppercase,
                    FontSize = 15d
                };
                // Nested path: the label reads Number from the item's VehicleDetails object.
                // TextTransform shows the text in upper case without changing the bound value.
                vehicleNumber.SetBinding(Label.TextProperty, new Binding("VehicleDetails.Number"));
                badgeStack.Children.Add(vehicleNumber);

                badgeGrid.Children.Add(badgeStack);
                badge.Content = badgeGrid;
                layout.Children.Add(badge);

                // Make and model
                var vehicleStack = new StackLayout {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Margin = new Thickness(5, 5, 0, 0)
                };
                Grid.SetRow(vehicleStack, 0);
                // Sits in row 0 of column 2, opposite the badge in column 0.
                Grid.SetColumn(vehicleStack, 2);

                var vehicleIcon = new Label {
                    Text = "\uF08D",
                    FontSize = 14d,
                    FontFamily = (string)FindResource("FAShapesFontFamily"),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center
                };
                // Icon labels here use black text in the light theme and white in the dark theme,
                // the reverse of the card background, so they keep contrast in both themes.
                vehicleIcon.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                vehicleStack.Children.Add(vehicleIcon);

                // Make and model are separate labels in a vertical stack, so each appears on its
                // own line under the icon.
                var vehicleMake = new Label {
                    FontSize = 14d,
                    FontAttributes = FontAttributes.Bold,
                    Margin = new Thickness(5, 0, 0, 0)
                };
                vehicleMake.SetBinding(Label.TextProperty, new Binding("VehicleDetails.Make"));
                vehicleMake.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                vehicleStack.Children.Add(vehicleMake);

                var vehicleModel = new Label {
                    FontSize = 14d,
                    Margin = new Thickness(2, 0, 0, 0),
                    FontAttributes = FontAttributes.Bold
                };
                vehicleModel.SetBinding(Label.TextProperty, new Binding("VehicleDetails.Model"));
                vehicleModel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                vehicleStack.Children.Add(vehicleModel);

                layout.Children.Add(vehicleStack);

                // Phone
                var phoneStack = new StackLayout {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(5, 5, 0, 0),
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                Grid.SetRow(phoneStack, 1);

                var callButton = new PancakeView {
                    CornerRadius = new CornerRadius(10, 10, 10, 10),
                    TranslationY = 0d,
                    TranslationX = 0d,
                    HorizontalOptions = LayoutOptions.Start,
                    BackgroundColor = Color.RoyalBlue,
                    Padding = new Thickness(10d)
                };
                // The call button's IsEnabled follows the Mask flag through NegateBoolConverter.
                // It uses the same converted binding as the plain phone label below, so the button
                // is enabled under the same condition that shows the plain number.
                callButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("Mask",
                    converter: (IValueConverter)FindResource("NegateBoolConverter")));

                var callTap = new TapGestureRecognizer();
                // Resolved from the ancestor view model in the same way as CommandSelected, with
                // the item as the parameter. The tap therefore tells the view model which
                // reminder's number to dial.
                callTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandOpenPhoneDialer",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ServiceReminderPageViewModel))));
                callTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                callButton.GestureRecognizers.Add(callTap);

                callButton.Content = new Label {
                    Text = "\uF2D2",
                    FontSize = 18d,
                    FontFamily = (string)FindResource("IconizeShapesFontFamily"),
                    TextColor = Color.White,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                phoneStack.Children.Add(callButton);

                var mobileNumber = new Label {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 16d,
                    FontAttributes = FontAttributes.Bold,
                    Margin = new Thickness(5, 0, 0, 0)
                };
                // mobileNumber and maskedMobileNumber are both bound to Mask, one directly and one
                // through NegateBoolConverter. The Mask value chooses which version of the number
                // is shown, while both labels stay in the tree.
                mobileNumber.SetBinding(VisualElement.IsVisibleProperty, new Binding("Mask",
                    converter: (IValueConverter)FindResource("NegateBoolConverter")));
                mobileNumber.SetBinding(Label.TextProperty, new Binding("CustomerMobileNumber"));
                mobileNumber.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                phoneStack.Children.Add(mobileNumber);

                var maskedMobileNumber = new Label {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 16d,
                    FontAttributes = FontAttributes.Bold,
                    Margin = new Thickness(5, 0, 0, 0)
                };
                maskedMobileNumber.SetBinding(VisualElement.IsVisibleProperty, new Binding("Mask"));
                maskedMobileNumber.SetBinding(Label.TextProperty, new Binding("MaskedMobileNumber"));
                maskedMobileNumber.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                phoneStack.Children.Add(maskedMobileNumber);

                layout.Children.Add(phoneStack);

                // Customer name
                var customerStack = new StackLayout {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(5, 5, 0, 0),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetRow(customerStack, 1);
                // Placed in row 1 of column 2, beside the phone block, with vertical centring in
                // that row.
                Grid.SetColumn(customerStack, 2);

                var customerIcon = new Label {
                    Text = "\uF2BD",
                    FontSize = 14d,
                    FontFamily = (string)FindResource("FAShapesFontFamily"),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center
                };
                customerIcon.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                customerStack.Children.Add(customerIcon);

                var customerName = new Label {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 14d,
                    FontAttributes = FontAttributes.Bold
                };
                customerName.SetBinding(Label.TextProperty, new Binding("CustomerName"));
                customerName.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                customerStack.Children.Add(customerName);

                layout.Children.Add(customerStack);

                // Dividers
                var horizontalDivider = new BoxView {
                    Margin = new Thickness(0, 5, 0, 5),
                    HeightRequest = 1d,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
                Grid.SetRow(horizontalDivider, 2);
                // Spans all three columns in row 2 to separate the vehicle and customer rows from
                // the date row. It is one unit high, and its colour comes from the theme:
                // LightGray in the light theme and Wheat in the dark theme.
                Grid.SetColumnSpan(horizontalDivider, 3);
                horizontalDivider.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.LightGray, Color.Wheat);
                layout.Children.Add(horizontalDivider);

                var verticalDivider = new BoxView {
                    WidthRequest = 1d,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetRow(verticalDivider, 3);
                // Because the middle column is auto-width and this is its only content, the 1-unit
                // WidthRequest sets that column's width. The divider then sits between the two
                // date blocks in row 3.
                Grid.SetColumn(verticalDivider, 1);
                verticalDivider.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.LightGray, Color.Wheat);
                layout.Children.Add(verticalDivider);

                // Last service date
                var lastServiceStack = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(0),
                    Margin = new Thickness(5, 5, 0, 0)
                };
                // The caption and value share a horizontal stack. CenterAndExpand on the value
                // lets it take the rest of the row's width and centre itself in it.
                Grid.SetRow(lastServiceStack, 3);
                Grid.SetColumn(lastServiceStack, 0);

                var lastServiceCaption = new Label {
                    Text = "Last Service Date:",
                    FontSize = 12d
                };
                lastServiceCaption.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                lastServiceStack.Children.Add(lastServiceCaption);

                var lastServiceDate = new Label {
                    FontSize = 15d,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
                // Binds CheckOut one-way through the DateFormatConverter resource, passing "MMM
                // dd, yyyy" as the converter parameter. Any formatting applied to the value is
                // done by that converter.
                lastServiceDate.SetBinding(Label.TextProperty, new Binding("CheckOut", BindingMode.OneWay,
                    (IValueConverter)FindResource("DateFormatConverter"), "MMM dd, yyyy"));
                lastServiceDate.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                Grid.SetRow(lastServiceDate, 1);
                lastServiceStack.Children.Add(lastServiceDate);

                layout.Children.Add(lastServiceStack);

                // Next service date
                var nextServiceStack = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(5, 5, 0, 5),
                    Padding = new Thickness(0)
                };
                // Mirrors the last service block on the other side of the vertical divider. Its
                // margin also adds 5 units at the bottom, which keeps the last row clear of the
                // card's edge.
                Grid.SetRow(nextServiceStack, 3);
                Grid.SetColumn(nextServiceStack, 2);

                var nextServiceCaption = new Label {
                    Text = "Next Service On:",
                    FontSize = 12d
                };
                nextServiceCaption.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                nextServiceStack.Children.Add(nextServiceCaption);

                var nextServiceDate = new Label {
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = 15d
                };
                // Reads NextServiceOn through the nested VehicleServiceDetails object, using the
                // same converter and format parameter as the last service date.
                nextServiceDate.SetBinding(Label.TextProperty, new Binding("VehicleServiceDetails.NextServiceOn", BindingMode.OneWay,
                    (IValueConverter)FindResource("DateFormatConverter"), "MMM dd, yyyy"));
                nextServiceDate.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                nextServiceStack.Children.Add(nextServiceDate);

                layout.Children.Add(nextServiceStack);

                // The grid becomes the Frame's only content, and the Frame itself is returned as
                // the card.
                card.Content = layout;
                return card;
            }

            /// <summary>
            /// Search order is every entry of parentValues in sequence, then
            /// Application.Current.Resources. The first match wins, so a key defined on a parent
            /// hides an application-level key with the same name. Entries that are not
            /// VisualElements, or that have no Resources, are skipped.
            /// </summary>
            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (var parent in parentValues) {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value)) {
                            return value;
                        }
                    }
                }
                // Application.Current is checked for null first. If there is no current
                // application, or the key is not found, the method returns null, which callers
                // cast directly.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue)) {
                    return appValue;
                }
                return null;
            }
        }
    }
}
