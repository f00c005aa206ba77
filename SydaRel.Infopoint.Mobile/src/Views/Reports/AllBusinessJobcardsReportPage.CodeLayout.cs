/*
 * Builds the jobcards report page in code, binding each control by property name to the page's
 * binding context. The date selector grid is added after the main layout in the same outer grid,
 * so it draws over it while ShowDateSelector is true.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Reports;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using XamForms.Controls;

namespace SydaRel.Infopoint.Mobile.Views.Reports
{
    public partial class AllBusinessJobcardsReportPage : ContentPage
    {
        private Calendar daterange;

        public AllBusinessJobcardsReportPage()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            var dateRangeTap = new TapGestureRecognizer();
            dateRangeTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(AllBusinessJobcardsReportPageViewModel.CommandDisplayDateSelector));

            var dateRangeLabel = new Label();
            dateRangeLabel.SetBinding(Label.TextProperty, nameof(AllBusinessJobcardsReportPageViewModel.SelectedDateRange));

            var dateRangeFrame = new Frame { Content = dateRangeLabel };
            dateRangeFrame.GestureRecognizers.Add(dateRangeTap);

            var filters = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    CreateFilter("All", nameof(AllBusinessJobcardsReportPageViewModel.All)),
                    CreateFilter("Payment pending", nameof(AllBusinessJobcardsReportPageViewModel.PaymentPending)),
                    CreateFilter("In progress", nameof(AllBusinessJobcardsReportPageViewModel.InProgress))
                }
            };

            var reportSource = new HtmlWebViewSource();
            reportSource.SetBinding(HtmlWebViewSource.HtmlProperty, nameof(AllBusinessJobcardsReportPageViewModel.WebContent));
            var reportView = new WebView
            {
                Source = reportSource,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var openBrowserButton = new Button { Text = "Open in browser" };
            openBrowserButton.SetBinding(Button.CommandProperty, nameof(AllBusinessJobcardsReportPageViewModel.CommandOpenBrowser));

            var mainLayout = new StackLayout
            {
                Children = { dateRangeFrame, filters, reportView, openBrowserButton }
            };

            daterange = new Calendar();
            daterange.SetBinding(Calendar.DateCommandProperty, nameof(AllBusinessJobcardsReportPageViewModel.CommandDateSelected));
            daterange.SetBinding(Calendar.MaxDateProperty, nameof(AllBusinessJobcardsReportPageViewModel.MaxDate));
            daterange.SetBinding(Calendar.SelectedDateProperty, nameof(AllBusinessJobcardsReportPageViewModel.SelectedDate));

            var closeDateSelectorButton = new Button { Text = "Close" };
            closeDateSelectorButton.SetBinding(Button.CommandProperty, nameof(AllBusinessJobcardsReportPageViewModel.CommandCloseDateSelector));

            var dateSelector = new Grid
            {
                BackgroundColor = Color.White,
                Children =
                {
                    new StackLayout
                    {
                        Children = { daterange, closeDateSelectorButton }
                    }
                }
            };
            dateSelector.SetBinding(VisualElement.IsVisibleProperty, nameof(AllBusinessJobcardsReportPageViewModel.ShowDateSelector));

            Content = new Grid
            {
                Children = { mainLayout, dateSelector }
            };
        }

        /// <summary>
        /// CheckedChanged fires when a button is checked and when it is unchecked, so switching
        /// filters can run CommandDisplayReport twice.
        /// </summary>
        private static RadioButton CreateFilter(string text, string isCheckedPath)
        {
            var filter = new RadioButton { Content = text };
            filter.SetBinding(RadioButton.IsCheckedProperty, isCheckedPath);

            var checkedBehavior = new EventToCommandBehavior { EventName = nameof(RadioButton.CheckedChanged) };
            checkedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, nameof(AllBusinessJobcardsReportPageViewModel.CommandDisplayReport));
            filter.Behaviors.Add(checkedBehavior);

            return filter;
        }
    }
}
