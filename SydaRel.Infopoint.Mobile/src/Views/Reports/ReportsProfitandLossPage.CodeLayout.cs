/*
 * Builds a profit-and-loss report page in code and binds its controls to a view model resolved
 * from the app container. A calendar overlay spans every grid row above the report, and the view
 * model calls RefreshUI to reload the HTML.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Reports;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportsProfitandLossPage : ContentPage
    {
        private WebView webView;
        private XamForms.Controls.Calendar daterange;

        public ReportsProfitandLossPage()
        {
            this.InitializeComponent();

            // RefreshUI is handed over only after InitializeComponent, so webView already exists
            // when it is called.
            this.BindingContext = App.ContainerInstance.Resolve<ReportsProfitandLossPageViewModel>();
            ((ReportsProfitandLossPageViewModel)this.BindingContext).RefreshUI = RefreshUI;
        }

        private void InitializeComponent()
        {
            var dateRangeTap = new TapGestureRecognizer();
            dateRangeTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandDisplayDateSelector");

            var dateRangeLabel = new Label();
            dateRangeLabel.SetBinding(Label.TextProperty, "SelectedDateRange");

            var dateRangeBar = new StackLayout { Padding = 10, Children = { dateRangeLabel } };
            dateRangeBar.GestureRecognizers.Add(dateRangeTap);

            var branchLabel = new Label { Text = "Branch" };
            branchLabel.SetBinding(VisualElement.IsVisibleProperty, "IsFilterSelected");

            var branchPicker = new Picker();
            branchPicker.SetBinding(VisualElement.IsVisibleProperty, "IsFilterSelected");
            branchPicker.SetBinding(Picker.ItemsSourceProperty, "Branches");
            branchPicker.SetBinding(Picker.SelectedItemProperty, "SelectedBranch", BindingMode.TwoWay);

            var branchFilter = new StackLayout { Padding = 10, Children = { branchLabel, branchPicker } };
            branchFilter.SetBinding(VisualElement.IsVisibleProperty, "IsAdmin");

            var htmlSource = new HtmlWebViewSource();
            htmlSource.SetBinding(HtmlWebViewSource.HtmlProperty, "HtmlString");

            webView = new WebView { Source = htmlSource };
            webView.SetBinding(VisualElement.IsVisibleProperty, "IsWebviewVisible");

            var emailButton = new Button { Text = "Email" };
            emailButton.SetBinding(Button.CommandProperty, "CommandSelectEmail");

            daterange = new XamForms.Controls.Calendar();
            daterange.SetBinding(XamForms.Controls.Calendar.DateCommandProperty, "CommandDateSelected");
            daterange.SetBinding(XamForms.Controls.Calendar.MaxDateProperty, "MaxDate");
            daterange.SetBinding(XamForms.Controls.Calendar.SelectedDateProperty, "SelectedDate", BindingMode.TwoWay);

            var closeButton = new Button { Text = "Close" };
            closeButton.SetBinding(Button.CommandProperty, "CommandCloseDateSelector");

            var dateSelector = new StackLayout
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                Padding = 10,
                Children = { daterange, closeButton }
            };
            dateSelector.SetBinding(VisualElement.IsVisibleProperty, "ShowDateSelector");

            var layout = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            layout.Children.Add(dateRangeBar, 0, 0);
            layout.Children.Add(branchFilter, 0, 1);
            layout.Children.Add(webView, 0, 2);
            layout.Children.Add(emailButton, 0, 3);
            layout.Children.Add(dateSelector, 0, 0);
            Grid.SetRowSpan(dateSelector, 4);

            this.Content = layout;
        }

        async void RefreshUI()
        {
            // Clearing the source first forces the web view to reload.
            webView.Source = null;
            webView.Source = new HtmlWebViewSource
            {
                Html = ((ReportsProfitandLossPageViewModel)this.BindingContext).HtmlString
            };
        }

        protected override bool OnBackButtonPressed()
        {
            ((ReportsProfitandLossPageViewModel)this.BindingContext).CommandBackClicked?.Execute(null);
            // Returning false keeps the default back navigation after the command runs.
            return false;
        }
    }
}
