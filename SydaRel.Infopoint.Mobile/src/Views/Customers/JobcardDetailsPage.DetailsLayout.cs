/*
 * Builds the jobcard details screen in code as a scrolling vertical list of command buttons and
 * text labels. Every binding is a path string resolved at runtime against the BindingContext these
 * views inherit. BuildJobcardDetailsLayout assembles the tree, and CreateBoundLabel makes each
 * text label.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Customers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Customers
{
    public partial class JobcardDetailsPage : ContentPage
    {
        /// <summary>
        /// Returns a fresh view tree on each call; the order of the outer StackLayout's Children is
        /// the top-to-bottom display order.
        /// </summary>
        private View BuildJobcardDetailsLayout()
        {
            var homeButton = new Button { Text = "Home" };
            // nameof yields only the property name "CommandGoHome", so renaming that view model
            // member updates this path, whereas the literal dotted paths below do not follow
            // renames.
            homeButton.SetBinding(Button.CommandProperty, nameof(JobcardDetailsPageViewModel.CommandGoHome));

            var editButton = new Button { Text = "Edit" };
            editButton.SetBinding(Button.CommandProperty, nameof(JobcardDetailsPageViewModel.CommandEditVisit));

            var changeCustomerButton = new Button { Text = "Change customer" };
            changeCustomerButton.SetBinding(Button.CommandProperty, nameof(JobcardDetailsPageViewModel.CommandChangeCustomer));

            var openJobcardButton = new Button { Text = "Open jobcard" };
            openJobcardButton.SetBinding(Button.CommandProperty, nameof(JobcardDetailsPageViewModel.CommandOpenJobcard));

            var fourWheelerIcon = new Label { Text = "4W" };
            // The icon and the text label below bind the same IsFourWheeler flag, so they show and
            // hide together; a hidden child takes no space in the StackLayout.
            fourWheelerIcon.SetBinding(VisualElement.IsVisibleProperty, nameof(JobcardDetailsPageViewModel.IsFourWheeler));

            var fourWheelerLabel = new Label { Text = "Four wheeler" };
            fourWheelerLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(JobcardDetailsPageViewModel.IsFourWheeler));

            // The ScrollView lets the long column of labels scroll when it is taller than the
            // screen.
            return new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        new StackLayout
                        {
                            // This horizontal row places Home and Edit side by side above the
                            // details.
                            Orientation = StackOrientation.Horizontal,
                            Children = { homeButton, editButton }
                        },
                        CreateBoundLabel("Visit.CustomerId"),
                        CreateBoundLabel("Visit.CustomerName"),
                        CreateBoundLabel("Visit.ShippingToAddress.Address"),
                        changeCustomerButton,
                        openJobcardButton,
                        fourWheelerIcon,
                        fourWheelerLabel,
                        CreateBoundLabel("Visit.VehicleDetails.Number"),
                        CreateBoundLabel(nameof(JobcardDetailsPageViewModel.Model)),
                        CreateBoundLabel(nameof(JobcardDetailsPageViewModel.Milage)),
                        CreateBoundLabel("Visit.VehicleDetails.ChassisNumber"),
                        CreateBoundLabel("Visit.VehicleServiceDetails.TechnicianName"),
                        CreateBoundLabel("Visit.PaymentReceivedBy"),
                        CreateBoundLabel("Visit.JobcardNumber"),
                        CreateBoundLabel(nameof(JobcardDetailsPageViewModel.JobcardOpenedDT)),
                        CreateBoundLabel(nameof(JobcardDetailsPageViewModel.JobcardClosedDT)),
                        CreateBoundLabel(nameof(JobcardDetailsPageViewModel.NextServiceOn)),
                        CreateBoundLabel(nameof(JobcardDetailsPageViewModel.DaysRemaining)),
                        CreateBoundLabel(nameof(JobcardDetailsPageViewModel.ServiceItemsCount))
                    }
                }
            };
        }

        /// <summary>
        /// Dotted paths such as "Visit.VehicleDetails.Number" walk nested properties step by step,
        /// so the label shows no value while any step in the chain is null.
        /// </summary>
        private static Label CreateBoundLabel(string path)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, path);
            return label;
        }
    }
}
