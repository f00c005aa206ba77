/*
 * Builds the employee report page entirely in code. The page holds a date-range picker row, branch
 * and technician filters, a web view that shows WebContent through the HTML converter, and two
 * action buttons. Each filter is a switch next to a picker, and the picker is visible only while
 * that switch's flag is true. Every control binds by property name to the inherited binding
 * context, so nothing resolves until the view model is set. The static helpers build the repeated
 * frames and translated labels. The calendar goes into the daterange field and is also registered
 * in the page's name scope under that name.
 */
using System;
using System.Collections.Generic;
using SydaRel.Infopoint.Mobile.Converters;
using SydaRel.Infopoint.Mobile.Extensions;
using XamForms.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Reports
{
    public partial class ReportsEmployeePage : ContentPage
    {
        /// <summary>
        /// Runs the translate markup extension outside XAML; it is given no service provider, so
        /// the extension must not need one.
        /// </summary>
        private static string Translate(string key)
        {
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static object GetAppResource(string key)
        {
            // Reads from the application-wide dictionary, not the page's own Resources, so each
            // caller's cast to Color, double or Style fails if the key holds another type.
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Bordered frame for one filter row. The border colour follows the light or dark theme.
        /// </summary>
        private static Frame CreateFilterFrame(int row)
        {
            var frame = new Frame
            {
                Margin = new Thickness(1),
                Padding = new Thickness(10),
                BackgroundColor = Color.Transparent,
                CornerRadius = 5,
                HasShadow = false
            };
            // Filter frames take rows 1 and 2 of the main grid, below the date range controls in
            // row 0.
            Grid.SetRow(frame, row);
            frame.SetAppThemeColor(Frame.BorderColorProperty, Color.Gainsboro, Color.DimGray);
            return frame;
        }

        private static Grid CreateFilterGrid()
        {
            // Column 0 sizes to the switch and its label, and column 1 takes the remaining width
            // for the picker.
            return new Grid
            {
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
        }

        /// <summary>
        /// Builds one action button. The whole frame takes the tap, so the command binding path
        /// must exist on the page's binding context.
        /// </summary>
        private static Frame CreateActionFrame(string textKey, string commandPath, int column)
        {
            // The background resource is read once here, so later changes to ThemeIconColor do not
            // reach an existing button.
            var frame = new Frame
            {
                Padding = new Thickness(20, 15, 20, 15),
                BackgroundColor = (Color)GetAppResource("ThemeIconColor"),
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Both action grid columns use default star widths, so buttons in columns 0 and 1
            // split the row equally.
            Grid.SetColumn(frame, column);
            var tap = new TapGestureRecognizer();
            // Binds by path against the inherited binding context, so the command resolves only
            // after the view model is set.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            frame.GestureRecognizers.Add(tap);
            // The caption is translated once at build time and stays as it is while the page
            // exists.
            frame.Content = new Label
            {
                Text = Translate(textKey),
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextTransform = TextTransform.Uppercase
            };
            return frame;
        }

        /// <summary>
        /// Builds the page in code instead of XAML. The date selector frame is added to the
        /// RelativeLayout after the main grid, so it draws on top of the report when shown.
        /// </summary>
        private void InitializeComponent()
        {
            var htmlSourceConverter = new HtmlSourceConverter();
            Resources = new ResourceDictionary
            {
                { "DateFormatConverter", new DateFormatConverter() },
                { "HtmlSourceConverter", htmlSourceConverter }
            };
            BackgroundColor = (Color)GetAppResource("ThemeColor");

            var titleLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = Translate("StringEmployee"),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                Margin = Device.RuntimePlatform == Device.iOS ? new Thickness(-25, 0, 0, 0)
                    : Device.RuntimePlatform == Device.Android ? new Thickness(-60, 0, 0, 0)
                    : new Thickness(0)
            };
            var titleGrid = new Grid();
            titleGrid.Children.Add(titleLabel);
            NavigationPage.SetTitleView(this, titleGrid);

            var pageFrame = new Frame
            {
                CornerRadius = 0,
                Padding = new Thickness(0, 5, 0, 10),
                Margin = new Thickness(0),
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            pageFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.White, Color.FromHex("#161b28"));

            var mainGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition(),
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            RelativeLayout.SetHeightConstraint(mainGrid, Constraint.RelativeToParent(parent => parent.Height));
            RelativeLayout.SetWidthConstraint(mainGrid, Constraint.RelativeToParent(parent => parent.Width));

            // Date range
            var dateRangeLabel = new Label
            {
                Margin = new Thickness(10),
                Text = Translate("StringDateRange"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Start
            };
            dateRangeLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            mainGrid.Children.Add(dateRangeLabel);

            var dateFrame = new Frame
            {
                Margin = new Thickness(10),
                Padding = new Thickness(5),
                BorderColor = Color.Gray,
                BackgroundColor = Color.Transparent,
                CornerRadius = 3,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.End,
                IsClippedToBounds = true
            };
            var dateTap = new TapGestureRecognizer();
            dateTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandDisplayDateSelector");
            dateFrame.GestureRecognizers.Add(dateTap);

            var dateContentGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            var selectedRangeLabel = new Label
            {
                Padding = new Thickness(5),
                FontSize = (double)GetAppResource("FontSize12"),
                TextColor = Color.Gray,
                VerticalOptions = LayoutOptions.Center
            };
            selectedRangeLabel.SetBinding(Label.TextProperty, "SelectedDateRange");
            dateContentGrid.Children.Add(selectedRangeLabel);

            var iconGrid = new Grid
            {
                Padding = new Thickness(5, 0),
                BackgroundColor = Color.Gray
            };
            Grid.SetColumn(iconGrid, 1);
            var calendarIconSource = new FontImageSource
            {
                Glyph = "\uF073",
                Size = 15,
                Color = Color.White
            };
            calendarIconSource.SetDynamicResource(FontImageSource.FontFamilyProperty, "FAShapesFontFamily");
            iconGrid.Children.Add(new Image
            {
                HorizontalOptions = LayoutOptions.End,
                Source = calendarIconSource
            });
            dateContentGrid.Children.Add(iconGrid);
            dateFrame.Content = dateContentGrid;
            mainGrid.Children.Add(dateFrame);

            // Branch filter
            var branchFrame = CreateFilterFrame(1);
            var branchGrid = CreateFilterGrid();
            var branchSwitchStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            var branchLabel = new Label
            {
                Text = Translate("StringFilterbyBranch"),
                Margin = new Thickness(5, 0, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            branchLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            branchSwitchStack.Children.Add(branchLabel);
            var branchSwitch = new Switch
            {
                Margin = new Thickness(5, 0, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            branchSwitch.SetBinding(Switch.IsToggledProperty, "IsAdminBranchSelected");
            branchSwitchStack.Children.Add(branchSwitch);
            branchGrid.Children.Add(branchSwitchStack);

            var branchPicker = new Picker
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Title = Translate("StringBranchName"),
                ItemDisplayBinding = new Binding("BranchName")
            };
            Grid.SetColumn(branchPicker, 1);
            branchPicker.SetBinding(Picker.ItemsSourceProperty, "Branches");
            branchPicker.SetBinding(Picker.SelectedItemProperty, "SelectedBranch");
            branchPicker.SetBinding(VisualElement.IsVisibleProperty, "IsAdminBranchSelected");
            branchGrid.Children.Add(branchPicker);
            branchFrame.Content = branchGrid;
            mainGrid.Children.Add(branchFrame);

            // Technician filter
            var technicianFrame = CreateFilterFrame(2);
            var technicianGrid = CreateFilterGrid();
            var technicianSwitchStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            var technicianLabel = new Label
            {
                Text = Translate("StringFilterByTechnician"),
                Margin = new Thickness(5, 0, 0, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            technicianLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            technicianSwitchStack.Children.Add(technicianLabel);
            var technicianSwitch = new Switch
            {
                Margin = new Thickness(5, 0, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            technicianSwitch.SetBinding(Switch.IsToggledProperty, "IsTechnicianSelected");
            technicianSwitchStack.Children.Add(technicianSwitch);
            technicianGrid.Children.Add(technicianSwitchStack);

            var technicianPicker = new Picker
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Title = Translate("StringTechName"),
                ItemDisplayBinding = new Binding("UserName")
            };
            Grid.SetColumn(technicianPicker, 1);
            technicianPicker.SetBinding(Picker.ItemsSourceProperty, "Technicians");
            technicianPicker.SetBinding(Picker.SelectedItemProperty, "SelectedTechnician");
            technicianPicker.SetBinding(VisualElement.IsVisibleProperty, "IsTechnicianSelected");
            technicianGrid.Children.Add(technicianPicker);
            technicianFrame.Content = technicianGrid;
            mainGrid.Children.Add(technicianFrame);

            // Report content
            var reportStack = new StackLayout();
            Grid.SetRow(reportStack, 5);
            reportStack.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.White, Color.FromHex("#161b28"));
            var reportWebView = new WebView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            reportWebView.SetBinding(WebView.SourceProperty, new Binding("WebContent", converter: htmlSourceConverter));
            reportWebView.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.White, Color.FromHex("#161b28"));
            reportStack.Children.Add(reportWebView);
            mainGrid.Children.Add(reportStack);

            // Actions
            var actionGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 10,
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() }
            };
            Grid.SetRow(actionGrid, 6);
            actionGrid.Children.Add(CreateActionFrame("StringShowReport", "CommandShowEmployeeReport", 0));
            actionGrid.Children.Add(CreateActionFrame("StringDownload", "CommandOpenBrowser", 1));
            mainGrid.Children.Add(actionGrid);

            // Date selector
            var dateSelectorFrame = new Frame
            {
                Margin = new Thickness(10),
                Padding = new Thickness(10),
                CornerRadius = 5
            };
            dateSelectorFrame.SetBinding(VisualElement.IsVisibleProperty, "ShowDateSelector");
            RelativeLayout.SetWidthConstraint(dateSelectorFrame,
                Constraint.RelativeToView(mainGrid, (parent, view) => view.Width * 1));
            RelativeLayout.SetYConstraint(dateSelectorFrame,
                Constraint.RelativeToView(mainGrid, (parent, view) => view.Height * 0.2));

            var dateSelectorGrid = new Grid
            {
                Margin = new Thickness(10),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            daterange = new Calendar
            {
                StyleId = "daterange",
                BackgroundColor = Color.White,
                TitleLeftArrowText = "\uF2CA",
                TitleLeftArrowFontFamily = (string)GetAppResource("IconizeShapesFontFamily"),
                TitleLeftArrowFontSize = 20,
                TitleRightArrowText = "\uF30F",
                TitleRightArrowFontFamily = (string)GetAppResource("IconizeShapesFontFamily"),
                TitleRightArrowFontSize = 20,
                DisabledBackgroundColor = Color.White,
                DisabledBorderColor = Color.Gainsboro,
                DisabledBorderWidth = 1,
                DisabledFontSize = 12,
                DisabledTextColor = Color.Gray,
                MultiSelectDates = true,
                SelectedBorderWidth = 4,
                StartDay = DayOfWeek.Monday
            };
            daterange.SetBinding(Calendar.DateCommandProperty, "CommandDateSelected");
            daterange.SetBinding(Calendar.MaxDateProperty, "MaxDate");
            daterange.SetBinding(Calendar.SelectedDateProperty, "SelectedDate");

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("daterange", daterange);

            dateSelectorGrid.Children.Add(daterange);

            var closeStack = new StackLayout();
            Grid.SetRow(closeStack, 1);
            var closeButton = new Button
            {
                Padding = new Thickness(10, 0),
                HorizontalOptions = LayoutOptions.Center,
                Style = (Style)GetAppResource("CloseButtonStyle"),
                Text = Translate("StringClose")
            };
            closeButton.SetBinding(Button.CommandProperty, "CommandCloseDateSelector");
            closeStack.Children.Add(closeButton);
            dateSelectorGrid.Children.Add(closeStack);
            dateSelectorFrame.Content = dateSelectorGrid;

            var relativeLayout = new RelativeLayout();
            ((ICollection<View>)relativeLayout.Children).Add(mainGrid);
            ((ICollection<View>)relativeLayout.Children).Add(dateSelectorFrame);

            var rootGrid = new Grid();
            rootGrid.Children.Add(relativeLayout);
            pageFrame.Content = rootGrid;
            Content = pageFrame;
        }
    }
}
