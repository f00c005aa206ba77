/*
 * Builds the page's controls in code and binds each one to a named property or command of the
 * binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerGroupSetupPage : ContentPage
    {
        /// <summary>
        /// InitializeComponent assigns this the scroll view that wraps the customer list.
        /// </summary>
        private ScrollView customers;

        private void InitializeComponent()
        {
            var backButton = new Button { Text = "Back", HorizontalOptions = LayoutOptions.Start };
            backButton.SetBinding(Button.CommandProperty, "CommandGoBack");

            var nameEntry = new Entry { Placeholder = "Name" };
            nameEntry.SetBinding(Entry.TextProperty, "Name", BindingMode.TwoWay);

            var selectedCheckBox = new CheckBox();
            selectedCheckBox.SetBinding(CheckBox.IsCheckedProperty, "Selected", BindingMode.TwoWay);

            var selectedLabel = new Label { VerticalOptions = LayoutOptions.Center };
            selectedLabel.SetBinding(Label.TextProperty, "StringSelected", BindingMode.TwoWay);

            var activeSwitch = new Switch();
            activeSwitch.SetBinding(Switch.IsToggledProperty, "Active", BindingMode.TwoWay);

            var maleCheckBox = new CheckBox();
            maleCheckBox.SetBinding(CheckBox.IsCheckedProperty, "Male", BindingMode.TwoWay);

            var femaleCheckBox = new CheckBox();
            femaleCheckBox.SetBinding(CheckBox.IsCheckedProperty, "Female", BindingMode.TwoWay);

            var searchBar = new SearchBar { Placeholder = "Search" };
            searchBar.SetBinding(SearchBar.TextProperty, "SearchText", BindingMode.TwoWay);
            searchBar.SetBinding(SearchBar.SearchCommandProperty, "CommandSearch");

            var customerList = new StackLayout();
            BindableLayout.SetItemTemplate(customerList, new DataTemplate(() =>
            {
                var itemLabel = new Label();
                itemLabel.SetBinding(Label.TextProperty, ".");
                return itemLabel;
            }));
            customerList.SetBinding(BindableLayout.ItemsSourceProperty, "Customers");

            customers = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = customerList
            };

            var deleteButton = new Button { Text = "Delete" };
            deleteButton.SetBinding(Button.CommandProperty, "CommandDelete");
            deleteButton.SetBinding(VisualElement.IsVisibleProperty, "CanDelete");

            var saveButton = new Button { Text = "Save" };
            saveButton.SetBinding(Button.CommandProperty, "CommandSave");
            saveButton.SetBinding(VisualElement.IsEnabledProperty, "IsDetailsFilled");

            var searchingIndicator = new ActivityIndicator();
            searchingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "Searching");
            searchingIndicator.SetBinding(VisualElement.IsVisibleProperty, "Searching");

            Content = new StackLayout
            {
                Padding = new Thickness(10),
                Children =
                {
                    backButton,
                    nameEntry,
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { selectedCheckBox, selectedLabel }
                    },
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { new Label { Text = "Active", VerticalOptions = LayoutOptions.Center }, activeSwitch }
                    },
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            maleCheckBox,
                            new Label { Text = "Male", VerticalOptions = LayoutOptions.Center },
                            femaleCheckBox,
                            new Label { Text = "Female", VerticalOptions = LayoutOptions.Center }
                        }
                    },
                    searchBar,
                    customers,
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { deleteButton, saveButton }
                    },
                    searchingIndicator
                }
            };
        }
    }
}
