/*
 * Builds the expense report page in code with a date range row, a branch filter that is shown only
 * when IsAdmin is true, summary and detailed radio buttons, and email and show buttons. Those
 * buttons are enabled, and get their style, from IsDetailsFilled. The calendar sits in a bound
 * overlay and is registered as daterange.
 */
using System.Collections.Generic;
using SydaRel.Infopoint.Mobile.Converters;
using SydaRel.Infopoint.Mobile.Extensions;
using XamForms.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Reports {
    public partial class ReportsExpensePage : ContentPage {
        /// <summary>
        /// Builds the layout in code; grid row 1 is left empty, and the date selector frame is
        /// added to the relative layout after the main grid so it is drawn over the form when
        /// shown.
        /// </summary>
        private void InitializeComponent() {
            Resources = new ResourceDictionary { { "DateFormatConverter", new DateFormatConverter() } };
            this.BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];

            var titleMargin = new OnPlatform<Thickness>();
            titleMargin.Platforms.Add(new On { Platform = new List<string> { Device.iOS }, Value = new Thickness(-25, 0, 0, 0) });
            titleMargin.Platforms.Add(new On { Platform = new List<string> { Device.Android }, Value = new Thickness(-60, 0, 0, 0) });
            var titleLabel = new Label {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18d,
                HorizontalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = Translate("StringExpenses"),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                Margin = titleMargin
            };
            var titleGrid = new Grid();
            titleGrid.Children.Add(titleLabel);
            NavigationPage.SetTitleView(this, titleGrid);

            var pageFrame = new Frame {
                CornerRadius = 0,
                Padding = new Thickness(0d, 5d, 0d, 10d),
                Margin = new Thickness(0d, 0d, 0d, 0d),
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            pageFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#161b28"));

            var mainGrid = new Grid { RowSpacing = 0 };
            RelativeLayout.SetHeightConstraint(mainGrid, Constraint.RelativeToParent(parent => parent.Height));
            RelativeLayout.SetWidthConstraint(mainGrid, Constraint.RelativeToParent(parent => parent.Width));
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition());
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Date range
            var dateRangeLabel = new Label {
                Margin = new Thickness(10d),
                Text = Translate("StringDateRange"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Start
            };
            dateRangeLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
            mainGrid.Children.Add(dateRangeLabel);

            var dateRangeFrame = new Frame {
                Margin = new Thickness(10d),
                Padding = new Thickness(5d),
                BorderColor = Color.Gray,
                BackgroundColor = Color.Transparent,
                CornerRadius = 3,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.End,
                IsClippedToBounds = true
            };
            var dateRangeTap = new TapGestureRecognizer();
            dateRangeTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandDisplayDateSelector");
            dateRangeFrame.GestureRecognizers.Add(dateRangeTap);

            var dateRangeGrid = new Grid();
            dateRangeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            dateRangeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var selectedRangeLabel = new Label {
                Padding = new Thickness(5d),
                FontSize = (double)Resource("FontSize12"),
                TextColor = Color.Gray,
                VerticalOptions = LayoutOptions.Center
            };
            selectedRangeLabel.SetBinding(Label.TextProperty, "SelectedDateRange");
            dateRangeGrid.Children.Add(selectedRangeLabel);

            var calendarIconGrid = new Grid {
                Padding = new Thickness(5d, 0d),
                BackgroundColor = Color.Gray
            };
            Grid.SetColumn(calendarIconGrid, 1);
            var calendarIconSource = new FontImageSource {
                Glyph = "\uF073",
                Size = 15d,
                Color = Color.White
            };
            ((IDynamicResourceHandler)calendarIconSource).SetDynamicResource(FontImageSource.FontFamilyProperty, "FAShapesFontFamily");
            var calendarIcon = new Image {
                HorizontalOptions = LayoutOptions.End,
                Source = calendarIconSource
            };
            calendarIconGrid.Children.Add(calendarIcon);
            dateRangeGrid.Children.Add(calendarIconGrid);
            dateRangeFrame.Content = dateRangeGrid;
            mainGrid.Children.Add(dateRangeFrame);

            // Branch filter
            var branchFrame = new Frame {
                Margin = new Thickness(1d),
                Padding = new Thickness(10d),
                BackgroundColor = Color.Transparent,
                CornerRadius = 5,
                HasShadow = false
            };
            Grid.SetRow(branchFrame, 2);
            branchFrame.SetAppThemeColor(Frame.BorderColorProperty, Color.Gainsboro, Color.DimGray);
            branchFrame.SetBinding(VisualElement.IsVisibleProperty, "IsAdmin");

            var branchGrid = new Grid();
            branchGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var branchFilterStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            var branchFilterLabel = new Label {
                Text = Translate("StringFilterbyBranch"),
                Margin = new Thickness(5d, 0d, 0d, 0d),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            branchFilterLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
            branchFilterStack.Children.Add(branchFilterLabel);
            var branchFilterSwitch = new Switch {
                Margin = new Thickness(5d, 0d, 0d, 0d),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            branchFilterSwitch.SetBinding(Switch.IsToggledProperty, "IsFilterSelected");
            branchFilterStack.Children.Add(branchFilterSwitch);
            branchGrid.Children.Add(branchFilterStack);

            var branchPicker = new Picker {
                Title = Translate("StringBranchName"),
                Margin = new Thickness(0d, 10d, 0d, 0d),
                ItemDisplayBinding = new Binding("BranchName")
            };
            Grid.SetRow(branchPicker, 1);
            branchPicker.SetBinding(VisualElement.IsVisibleProperty, "IsFilterSelected");
            branchPicker.SetBinding(Picker.ItemsSourceProperty, "Branches");
            branchPicker.SetBinding(Picker.SelectedItemProperty, "SelectedBranch");
            branchGrid.Children.Add(branchPicker);
            branchFrame.Content = branchGrid;
            mainGrid.Children.Add(branchFrame);

            // Report type
            var reportTypeFrame = new Frame {
                Margin = new Thickness(1d),
                Padding = new Thickness(10d),
                BackgroundColor = Color.Transparent,
                CornerRadius = 5,
                HasShadow = false
            };
            Grid.SetRow(reportTypeFrame, 3);
            reportTypeFrame.SetAppThemeColor(Frame.BorderColorProperty, Color.Gainsboro, Color.DimGray);

            var reportTypeStack = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10d
            };
            reportTypeStack.SetValue(RadioButtonGroup.GroupNameProperty, "Expense Type");
            var summaryRadio = new RadioButton {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Content = Translate("Summary")
            };
            summaryRadio.SetAppThemeColor(RadioButton.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
            summaryRadio.SetBinding(RadioButton.IsCheckedProperty, "IsSummary");
            reportTypeStack.Children.Add(summaryRadio);
            var detailedRadio = new RadioButton {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Content = Translate("Detailed")
            };
            detailedRadio.SetAppThemeColor(RadioButton.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
            detailedRadio.SetBinding(RadioButton.IsCheckedProperty, "IsDetailed");
            reportTypeStack.Children.Add(detailedRadio);
            reportTypeFrame.Content = reportTypeStack;
            mainGrid.Children.Add(reportTypeFrame);

            // Actions
            var actionStack = new StackLayout {
                Padding = new Thickness(0d, 10d),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0d,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(actionStack, 6);

            var emailButton = new Button {
                Padding = new Thickness(0d),
                Margin = new Thickness(10d),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)Resource("DisabledActionButtonStyle"),
                Text = Translate("StringEmail"),
                VerticalOptions = LayoutOptions.End
            };
            emailButton.SetBinding(Button.CommandProperty, "CommandSelectEmail");
            emailButton.SetBinding(VisualElement.IsEnabledProperty, "IsDetailsFilled");
            emailButton.Triggers.Add(StyleTrigger("False", "DisabledActionButtonStyle"));
            emailButton.Triggers.Add(StyleTrigger("True", "SaveButtonStyle"));
            actionStack.Children.Add(emailButton);

            var showExpenseButton = new Button {
                Padding = new Thickness(0d),
                Margin = new Thickness(10d),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)Resource("DisabledActionButtonStyle"),
                Text = Translate("StringShowExpenses")
            };
            Grid.SetRow(showExpenseButton, 6);
            showExpenseButton.SetBinding(Button.CommandProperty, "CommandShowExpense");
            showExpenseButton.SetBinding(VisualElement.IsEnabledProperty, "IsDetailsFilled");
            showExpenseButton.Triggers.Add(StyleTrigger("False", "DisabledActionButtonStyle"));
            showExpenseButton.Triggers.Add(StyleTrigger("True", "SaveButtonStyle"));
            actionStack.Children.Add(showExpenseButton);
            mainGrid.Children.Add(actionStack);

            var relativeLayout = new RelativeLayout();
            ((ICollection<View>)relativeLayout.Children).Add(mainGrid);

            // Date selector
            var dateSelectorFrame = new Frame {
                Margin = new Thickness(10d),
                Padding = new Thickness(10d),
                CornerRadius = 5
            };
            dateSelectorFrame.SetBinding(VisualElement.IsVisibleProperty, "ShowDateSelector");

            var dateSelectorGrid = new Grid { Margin = new Thickness(10d) };
            dateSelectorGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            dateSelectorGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var calendar = new Calendar { BackgroundColor = Color.White };
            calendar.SetBinding(Calendar.DateCommandProperty, "CommandDateSelected");
            calendar.SetValue(Calendar.TitleLeftArrowTextProperty, "\uF2CA");
            calendar.TitleLeftArrowFontFamily = (string)Resource("IconizeShapesFontFamily");
            calendar.SetValue(Calendar.TitleLeftArrowFontSizeProperty, 20d);
            calendar.SetValue(Calendar.TitleRightArrowTextProperty, "\uF30F");
            calendar.TitleRightArrowFontFamily = (string)Resource("IconizeShapesFontFamily");
            calendar.SetValue(Calendar.TitleRightArrowFontSizeProperty, 20d);
            calendar.SetValue(Calendar.DisabledBackgroundColorProperty, Color.White);
            calendar.SetValue(Calendar.DisabledBorderColorProperty, Color.Gainsboro);
            calendar.SetValue(Calendar.DisabledBorderWidthProperty, 1);
            calendar.SetValue(Calendar.DisabledFontSizeProperty, 12d);
            calendar.SetValue(Calendar.DisabledTextColorProperty, Color.Gray);
            calendar.SetBinding(Calendar.MaxDateProperty, "MaxDate");
            calendar.SetValue(Calendar.MultiSelectDatesProperty, true);
            calendar.SetValue(Calendar.SelectedBorderWidthProperty, 4);
            calendar.SetBinding(Calendar.SelectedDateProperty, "SelectedDate");
            calendar.SetValue(Calendar.StartDayProperty, System.DayOfWeek.Monday);
            dateSelectorGrid.Children.Add(calendar);

            var closeStack = new StackLayout();
            Grid.SetRow(closeStack, 1);
            var closeButton = new Button {
                Padding = new Thickness(10d, 0d),
                HorizontalOptions = LayoutOptions.Center,
                Style = (Style)Resource("CloseButtonStyle"),
                Text = Translate("StringClose")
            };
            closeButton.SetBinding(Button.CommandProperty, "CommandCloseDateSelector");
            closeStack.Children.Add(closeButton);
            dateSelectorGrid.Children.Add(closeStack);
            dateSelectorFrame.Content = dateSelectorGrid;
            ((ICollection<View>)relativeLayout.Children).Add(dateSelectorFrame);

            var contentGrid = new Grid();
            contentGrid.Children.Add(relativeLayout);
            pageFrame.Content = contentGrid;

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("daterange", calendar);
            daterange = calendar;

            Content = pageFrame;
        }

        private static string Translate(string key) {
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static object Resource(string key) {
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Button style follows IsDetailsFilled, both values compared as strings.
        /// </summary>
        private static DataTrigger StyleTrigger(string value, string styleKey) {
            // One trigger is added per state, False and True, and each swaps in its own style
            // while its value matches.
            var trigger = new DataTrigger(typeof(Button)) {
                Binding = new Binding("IsDetailsFilled"),
                Value = value
            };
            // The style object is taken from application resources now, so the setter keeps it
            // even if that resource later changes.
            trigger.Setters.Add(new Setter { Property = VisualElement.StyleProperty, Value = Resource(styleKey) });
            return trigger;
        }
    }
}
