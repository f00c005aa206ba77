/*
 * Builds the jobcard report page in code: filters, a web view showing bound HTML, two command
 * buttons, and a calendar overlay shown by ShowDateSelector at 20% of the page height.
 */
namespace SydaRel.Infopoint.Mobile.Views.Reports
{
	using System;
	using SydaRel.Infopoint.Mobile.Converters;
	using SydaRel.Infopoint.Mobile.Extensions;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	using XamForms.Controls;

	public partial class ReportsJobcardPage : ContentPage
	{
		/// <summary>
		/// Bindings resolve by property name against the inherited BindingContext, so a misnamed
		/// view-model property fails silently.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private void InitializeComponent()
		{
			var dateFormatConverter = new DateFormatConverter();
			var htmlSourceConverter = new HtmlSourceConverter();
			var converters = new ResourceDictionary
			{
				{ "DateFormatConverter", dateFormatConverter },
				{ "HtmlSourceConverter", htmlSourceConverter }
			};

			BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];

			var radioButtonTemplate = new ControlTemplate();
			var radioButtonTemplateLoader = new RadioButtonTemplateLoader
			{
				parentValues = new object[] { radioButtonTemplate, this },
				root = this
			};
			((Xamarin.Forms.Internals.IDataTemplate)radioButtonTemplate).LoadTemplate = radioButtonTemplateLoader.LoadDataTemplate;
			Resources.Add("RadioButtonTemplate", radioButtonTemplate);

			var radioButtonStyle = new Style(typeof(RadioButton));
			radioButtonStyle.Setters.Add(new Setter { Property = TemplatedView.ControlTemplateProperty, Value = radioButtonTemplate });
			Resources.Add(radioButtonStyle);
			Resources.Add(converters);

			var titleLabel = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = 18,
				HorizontalOptions = LayoutOptions.Center,
				LineBreakMode = LineBreakMode.TailTruncation,
				Text = "Technician Activities",
				TextColor = Color.White,
				VerticalOptions = LayoutOptions.Center,
				Margin = Device.RuntimePlatform == Device.iOS
					? new Thickness(-25, 0, 0, 0)
					: Device.RuntimePlatform == Device.Android
						? new Thickness(-60, 0, 0, 0)
						: default(Thickness)
			};
			var titleView = new Grid();
			titleView.Children.Add(titleLabel);
			NavigationPage.SetTitleView(this, titleView);

			var pageFrame = new Frame
			{
				CornerRadius = 0,
				Padding = new Thickness(0, 5, 0, 10),
				Margin = new Thickness(0, 0, 0, 0),
				HasShadow = false,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			pageFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#161b28"));

			var rootGrid = new Grid();
			var relativeLayout = new RelativeLayout();

			var contentGrid = new Grid
			{
				RowSpacing = 0,
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition(),
					new RowDefinition { Height = GridLength.Auto }
				}
			};
			RelativeLayout.SetHeightConstraint(contentGrid, Constraint.RelativeToParent(parent => parent.Height));
			RelativeLayout.SetWidthConstraint(contentGrid, Constraint.RelativeToParent(parent => parent.Width));

			var dateRangeCaption = new Label
			{
				Margin = new Thickness(10),
				Text = (string)((IMarkupExtension)new TranslateExtension { Text = "StringDateRange" }).ProvideValue(null),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Fill,
				HorizontalTextAlignment = TextAlignment.Start
			};
			dateRangeCaption.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
			contentGrid.Children.Add(dateRangeCaption);

			var dateRangeFrame = new Frame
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
			var dateRangeTap = new TapGestureRecognizer();
			dateRangeTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandDisplayDateSelector");
			dateRangeFrame.GestureRecognizers.Add(dateRangeTap);

			var dateRangeGrid = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Auto }
				}
			};
			var selectedDateRangeLabel = new Label
			{
				Padding = new Thickness(5),
				FontSize = (double)Application.Current.Resources["FontSize12"],
				TextColor = Color.Gray,
				VerticalOptions = LayoutOptions.Center
			};
			selectedDateRangeLabel.SetBinding(Label.TextProperty, "SelectedDateRange");
			dateRangeGrid.Children.Add(selectedDateRangeLabel);

			var calendarIconContainer = new Grid
			{
				Padding = new Thickness(5, 0),
				BackgroundColor = Color.Gray
			};
			Grid.SetColumn(calendarIconContainer, 1);
			var calendarGlyph = new FontImageSource
			{
				Glyph = "\uf073",
				Size = 15,
				Color = Color.White
			};
			calendarGlyph.SetDynamicResource(FontImageSource.FontFamilyProperty, "FAShapesFontFamily");
			var calendarIcon = new Image
			{
				HorizontalOptions = LayoutOptions.End,
				Source = calendarGlyph
			};
			calendarIconContainer.Children.Add(calendarIcon);
			dateRangeGrid.Children.Add(calendarIconContainer);
			dateRangeFrame.Content = dateRangeGrid;
			contentGrid.Children.Add(dateRangeFrame);

			var branchPicker = new Picker
			{
				Title = (string)((IMarkupExtension)new TranslateExtension { Text = "StringBranchName" }).ProvideValue(null),
				Margin = new Thickness(0, 10, 0, 0),
				ItemDisplayBinding = new Binding("BranchName")
			};
			Grid.SetRow(branchPicker, 1);
			branchPicker.SetBinding(Picker.ItemsSourceProperty, "Branches");
			branchPicker.SetBinding(Picker.SelectedItemProperty, "SelectedBranch");
			branchPicker.SetBinding(VisualElement.IsVisibleProperty, "IsAdmin");
			contentGrid.Children.Add(branchPicker);

			var reportTypeFrame = new Frame
			{
				Margin = new Thickness(1),
				Padding = new Thickness(10),
				BackgroundColor = Color.Transparent,
				CornerRadius = 5,
				HasShadow = false
			};
			Grid.SetRow(reportTypeFrame, 2);
			reportTypeFrame.SetAppThemeColor(Frame.BorderColorProperty, Color.Gainsboro, Color.DimGray);

			var reportTypeLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = 10
			};
			RadioButtonGroup.SetGroupName(reportTypeLayout, "JobcardReportType");

			var summaryRadioButton = new RadioButton
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				ControlTemplate = radioButtonTemplate,
				Content = ((IMarkupExtension)new TranslateExtension { Text = "Summary" }).ProvideValue(null)
			};
			summaryRadioButton.SetAppThemeColor(RadioButton.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
			summaryRadioButton.SetBinding(RadioButton.IsCheckedProperty, "Summary");
			reportTypeLayout.Children.Add(summaryRadioButton);

			var detailedRadioButton = new RadioButton
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				ControlTemplate = radioButtonTemplate,
				Content = ((IMarkupExtension)new TranslateExtension { Text = "Detailed" }).ProvideValue(null)
			};
			detailedRadioButton.SetAppThemeColor(RadioButton.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
			detailedRadioButton.SetBinding(RadioButton.IsCheckedProperty, "Detailed");
			reportTypeLayout.Children.Add(detailedRadioButton);

			reportTypeFrame.Content = reportTypeLayout;
			contentGrid.Children.Add(reportTypeFrame);

			var reportLayout = new StackLayout();
			Grid.SetRow(reportLayout, 3);
			reportLayout.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#161b28"));
			var reportWebView = new WebView
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			reportWebView.SetBinding(VisualElement.IsVisibleProperty, "IsWebviewVisible");
			reportWebView.SetBinding(WebView.SourceProperty, new Binding("WebContent", converter: htmlSourceConverter));
			reportWebView.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#161b28"));
			reportLayout.Children.Add(reportWebView);
			contentGrid.Children.Add(reportLayout);

			var actionsGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ColumnSpacing = 10,
				RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
				ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() }
			};
			Grid.SetRow(actionsGrid, 4);

			var showReportButton = new Frame
			{
				Padding = new Thickness(20, 15, 20, 15),
				BackgroundColor = (Color)Application.Current.Resources["ThemeIconColor"],
				VerticalOptions = LayoutOptions.EndAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			var showReportTap = new TapGestureRecognizer();
			showReportTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandGetReport");
			showReportButton.GestureRecognizers.Add(showReportTap);
			showReportButton.Content = new Label
			{
				Text = (string)((IMarkupExtension)new TranslateExtension { Text = "StringShowReport" }).ProvideValue(null),
				LineBreakMode = LineBreakMode.WordWrap,
				TextColor = Color.White,
				FontSize = 12,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				TextTransform = TextTransform.Uppercase
			};
			actionsGrid.Children.Add(showReportButton);

			var openInBrowserButton = new Frame
			{
				Padding = new Thickness(20, 15, 20, 15),
				BackgroundColor = (Color)Application.Current.Resources["ThemeIconColor"],
				VerticalOptions = LayoutOptions.EndAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetColumn(openInBrowserButton, 1);
			var openInBrowserTap = new TapGestureRecognizer();
			openInBrowserTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandOpenExternal");
			openInBrowserButton.GestureRecognizers.Add(openInBrowserTap);
			openInBrowserButton.Content = new Label
			{
				Text = (string)((IMarkupExtension)new TranslateExtension { Text = "StringOpenInBrowser" }).ProvideValue(null),
				LineBreakMode = LineBreakMode.WordWrap,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = 12,
				TextColor = Color.White,
				TextTransform = TextTransform.Uppercase
			};
			actionsGrid.Children.Add(openInBrowserButton);

			contentGrid.Children.Add(actionsGrid);
			relativeLayout.Children.Add(contentGrid);

			var dateSelectorFrame = new Frame
			{
				Margin = new Thickness(10),
				Padding = new Thickness(10),
				CornerRadius = 5,
				BackgroundColor = Color.Transparent
			};
			dateSelectorFrame.SetBinding(VisualElement.IsVisibleProperty, "ShowDateSelector");
			RelativeLayout.SetWidthConstraint(dateSelectorFrame, Constraint.RelativeToParent(parent => parent.Width));
			RelativeLayout.SetYConstraint(dateSelectorFrame, Constraint.RelativeToParent(parent => parent.Height * 0.2));

			var dateSelectorGrid = new Grid
			{
				Margin = new Thickness(10),
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto }
				}
			};

			daterange = new Calendar { StyleId = "daterange" };
			daterange.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#161b28"));
			daterange.SetBinding(Calendar.DateCommandProperty, "CommandDateSelected");
			daterange.SetValue(Calendar.TitleLeftArrowTextProperty, "\uf2ca");
			daterange.TitleLeftArrowFontFamily = (string)Application.Current.Resources["IconizeShapesFontFamily"];
			daterange.SetValue(Calendar.TitleLeftArrowFontSizeProperty, 20d);
			daterange.SetValue(Calendar.TitleRightArrowTextProperty, "\uf30f");
			daterange.TitleRightArrowFontFamily = (string)Application.Current.Resources["IconizeShapesFontFamily"];
			daterange.SetValue(Calendar.TitleRightArrowFontSizeProperty, 20d);
			daterange.SetValue(Calendar.DisabledBackgroundColorProperty, Color.White);
			daterange.SetValue(Calendar.DisabledBorderColorProperty, Color.Gainsboro);
			daterange.SetValue(Calendar.DisabledBorderWidthProperty, 1);
			daterange.SetValue(Calendar.DisabledFontSizeProperty, 12d);
			daterange.SetValue(Calendar.DisabledTextColorProperty, Color.Gray);
			daterange.SetBinding(Calendar.MaxDateProperty, "MaxDate");
			daterange.SetValue(Calendar.MultiSelectDatesProperty, true);
			daterange.SetValue(Calendar.SelectedBorderWidthProperty, 4);
			daterange.SetBinding(Calendar.SelectedDateProperty, "SelectedDate");
			daterange.SetValue(Calendar.StartDayProperty, DayOfWeek.Monday);
			dateSelectorGrid.Children.Add(daterange);

			var closeLayout = new StackLayout();
			Grid.SetRow(closeLayout, 1);
			var closeButton = new Button
			{
				Padding = new Thickness(10, 0),
				HorizontalOptions = LayoutOptions.Center,
				Style = (Style)Application.Current.Resources["CloseButtonStyle"],
				Text = (string)((IMarkupExtension)new TranslateExtension { Text = "StringClose" }).ProvideValue(null)
			};
			closeButton.SetBinding(Button.CommandProperty, "CommandCloseDateSelector");
			closeLayout.Children.Add(closeButton);
			dateSelectorGrid.Children.Add(closeLayout);

			dateSelectorFrame.Content = dateSelectorGrid;
			relativeLayout.Children.Add(dateSelectorFrame);

			rootGrid.Children.Add(relativeLayout);
			pageFrame.Content = rootGrid;
			Content = pageFrame;
		}
	}
}
