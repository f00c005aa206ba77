/*
 * Builds the expense page in code: a title bar, a date-range filter with submit, a bound expense
 * list and a currency-formatted total.
 */
using System.Collections.Generic;
using SydaRel.Infopoint.Mobile.Converters;
using SydaRel.Infopoint.Mobile.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Settings {
    /// <summary>
    /// ExpenseManagementPage
    /// </summary>
    public partial class ExpenseManagementPage : ContentPage {
        /// <summary>
        /// Every binding resolves by name against the page's BindingContext, and the submit tap
        /// always passes "Pending" as its command parameter.
        /// </summary>
        private void InitializeComponent() {
            string Translate(string key) => (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);

            Image CreateIcon(string glyph) {
                var source = new FontImageSource { Glyph = glyph, Color = Color.White };
                source.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");
                return new Image { Source = source };
            }

            var resources = new ResourceDictionary();
            Resources = resources;
            resources.Add("DateFormatConverter", new DateFormatConverter());
            BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];

            var grdTitle = new Grid { VerticalOptions = LayoutOptions.Center };

            var btnBack = new Grid {
                Padding = new Thickness(10, 0),
                HorizontalOptions = LayoutOptions.Start,
                IsVisible = Device.Idiom == TargetIdiom.Desktop
            };
            var backgroundTap = new TapGestureRecognizer();
            backgroundTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandGoHome");
            btnBack.GestureRecognizers.Add(backgroundTap);
            var imgBack = CreateIcon("\uF4B0");
            btnBack.Children.Add(imgBack);
            grdTitle.Children.Add(btnBack);

            var lblHeader = new Label {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.Center,
                Text = Translate("TitleExpenseManagement"),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            var margin = new OnPlatform<Thickness>();
            margin.Platforms.Add(new On { Platform = new List<string>(1) { "iOS" }, Value = new Thickness(-25, 0, 0, 0) });
            margin.Platforms.Add(new On { Platform = new List<string>(1) { "Android" }, Value = new Thickness(-60, 0, 0, 0) });
            margin.Platforms.Add(new On { Platform = new List<string>(1) { "UWP" }, Value = new Thickness(-60, 0, 0, 0) });
            lblHeader.Margin = margin;
            grdTitle.Children.Add(lblHeader);

            var btnGridLayout = new Grid {
                Padding = new Thickness(10, 0),
                HorizontalOptions = LayoutOptions.End
            };
            var addTap = new TapGestureRecognizer();
            addTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandAddExpense");
            btnGridLayout.GestureRecognizers.Add(addTap);
            btnGridLayout.Children.Add(CreateIcon("\uF218"));
            grdTitle.Children.Add(btnGridLayout);

            NavigationPage.SetTitleView(this, grdTitle);

            var grdBack = new Frame {
                CornerRadius = 0,
                Padding = new Thickness(0, 5, 0, 10),
                Margin = new Thickness(0),
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            grdBack.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#161b28"));

            var grdMain = new Grid {
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };
            grdMain.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdMain.RowDefinitions.Add(new RowDefinition());
            grdMain.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });

            var grdFrame = new Frame {
                Margin = new Thickness(10, 5),
                Padding = new Thickness(0),
                BackgroundColor = Color.Transparent,
                CornerRadius = 10,
                HasShadow = false
            };
            Grid.SetRow(grdFrame, 0);
            grdFrame.SetAppThemeColor(Frame.BorderColorProperty, Color.FromHex("#f4f4f4"), Color.FromHex("#000000"));

            var grdInput = new Grid();
            grdInput.ColumnDefinitions.Add(new ColumnDefinition());
            grdInput.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var grdDate = new Grid { HorizontalOptions = LayoutOptions.Fill };
            grdDate.ColumnDefinitions.Add(new ColumnDefinition());
            grdDate.ColumnDefinitions.Add(new ColumnDefinition());

            var grdCalendar = new Grid {
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 0,
                WidthRequest = 150
            };
            Grid.SetColumn(grdCalendar, 0);
            grdCalendar.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdCalendar.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var lbl1 = new Label {
                Margin = new Thickness(5, 0),
                FontSize = (double)Application.Current.Resources["FontSize12"],
                Text = Translate("StringFromDate")
            };
            lbl1.SetAppThemeColor(Label.TextColorProperty, Color.Gray, Color.Gainsboro);
            grdCalendar.Children.Add(lbl1);

            var fromDate = new DatePicker {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(fromDate, 1);
            fromDate.SetBinding(DatePicker.DateProperty, "FromDate");
            fromDate.SetAppThemeColor(DatePicker.TextColorProperty, Color.Black, Color.White);
            grdCalendar.Children.Add(fromDate);
            grdDate.Children.Add(grdCalendar);

            var grdTax = new Grid {
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 0,
                WidthRequest = 150
            };
            Grid.SetColumn(grdTax, 1);
            grdTax.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdTax.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var lbl2 = new Label {
                Margin = new Thickness(5, 0),
                FontSize = (double)Application.Current.Resources["FontSize12"],
                Text = Translate("StringToDate")
            };
            lbl2.SetAppThemeColor(Label.TextColorProperty, Color.Gray, Color.Gainsboro);
            grdTax.Children.Add(lbl2);

            var dtToDate = new DatePicker {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(dtToDate, 1);
            dtToDate.SetBinding(DatePicker.DateProperty, "ToDate");
            dtToDate.SetAppThemeColor(DatePicker.TextColorProperty, Color.Black, Color.White);
            grdTax.Children.Add(dtToDate);
            grdDate.Children.Add(grdTax);
            grdInput.Children.Add(grdDate);

            var ctSubmit = new Grid {
                Padding = new Thickness(10, 10),
                WidthRequest = 40,
                BackgroundColor = (Color)Application.Current.Resources["ThemeIconColor"],
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(ctSubmit, 1);
            var submitTap = new TapGestureRecognizer {
                CommandParameter = "Pending",
                NumberOfTapsRequired = 1
            };
            submitTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandSubmit");
            ctSubmit.GestureRecognizers.Add(submitTap);
            var imgSubmit = CreateIcon("\uF4A4");
            ctSubmit.Children.Add(imgSubmit);
            grdInput.Children.Add(ctSubmit);

            grdFrame.Content = grdInput;
            grdMain.Children.Add(grdFrame);

            var scrollView = new ScrollView {
                VerticalOptions = LayoutOptions.Fill,
                VerticalScrollBarVisibility = Device.Idiom == TargetIdiom.Desktop ? ScrollBarVisibility.Always : ScrollBarVisibility.Never
            };
            Grid.SetRow(scrollView, 1);

            var lvExpenseList = new StackLayout {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };
            lvExpenseList.SetBinding(BindableLayout.ItemsSourceProperty, "Expenselist");
            var dataTemplate = new DataTemplate(new ExpenseItemTemplate { root = this }.LoadDataTemplate);
            BindableLayout.SetItemTemplate(lvExpenseList, dataTemplate);
            scrollView.Content = lvExpenseList;
            grdMain.Children.Add(scrollView);

            var frame = new Frame {
                Padding = new Thickness(15, 0),
                Margin = new Thickness(0),
                HeightRequest = 80,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End,
                BackgroundColor = Color.Transparent
            };
            Grid.SetRow(frame, 2);

            var stacklayout = new StackLayout {
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            var lblTotal = new Label {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                Text = Translate("StringTotal"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            lblTotal.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
            stacklayout.Children.Add(lblTotal);

            var lblColon = new Label {
                Text = ":",
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 0)
            };
            stacklayout.Children.Add(lblColon);

            var lblAmount = new Label {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            lblAmount.SetBinding(Label.TextProperty, new Binding("TotalExpenseAmount", stringFormat: "{0:C2}"));
            lblAmount.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
            stacklayout.Children.Add(lblAmount);

            frame.Content = stacklayout;
            grdMain.Children.Add(frame);

            grdBack.Content = grdMain;
            Content = grdBack;
        }
    }
}
