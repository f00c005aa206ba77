/*
 * Builds the expense report screen entirely in code and binds every control by property name to
 * the page's binding context, which the view model supplies. A date range field opens a calendar
 * overlay. An admin-only branch filter can be switched on. The user picks a summary or detailed
 * report, then emails it or shows it. The calendar overlay shares a single Grid cell with the
 * scrolling form, so it draws over the form whenever the view model makes it visible.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SydaRel.Infopoint.Base.App;


using Prism.Commands;
using SydaRel.Infopoint.Mobile.App;
using SydaRel.Infopoint.Mobile.Models;
using SydaRel.Infopoint.Mobile.Static;
using SydaRel.Infopoint.Mobile.Utils;

using Xamarin.Essentials;
using Prism.Common;
using SydaRel.Infopoint.Mobile.ViewModels.Reports;
using SydaRel.Infopoint.Base;
using XamForms.Controls;

namespace SydaRel.Infopoint.Mobile.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class ReportsExpensePage : ContentPage {

        /// <summary>
        /// The constructor builds the whole visual tree, so the page has content as soon as it is
        /// constructed.
        /// </summary>
        public ReportsExpensePage() { BuildLayout(); }

        private void BuildLayout() {
            // Date range field, opens the calendar overlay
            var dateRangeLabel = new Label();
            // Binding paths use nameof, so renaming a view model property changes the path with
            // it. These bindings have no source of their own and resolve against the inherited
            // BindingContext.
            dateRangeLabel.SetBinding(Label.TextProperty, nameof(ReportsExpensePageViewModel.SelectedDateRange));

            var dateRangeTap = new TapGestureRecognizer();
            dateRangeTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(ReportsExpensePageViewModel.CommandDisplayDateSelector));

            var dateRangeFrame = new Frame { Content = dateRangeLabel };
            dateRangeFrame.GestureRecognizers.Add(dateRangeTap);

            // Branch filter, admins only
            var filterCheckBox = new CheckBox();
            // CheckBox.IsChecked binds two-way by default, so ticking the box writes
            // IsFilterSelected, which then shows branchLayout below.
            filterCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(ReportsExpensePageViewModel.IsFilterSelected));

            var branchPicker = new Picker();
            branchPicker.SetBinding(Picker.ItemsSourceProperty, nameof(ReportsExpensePageViewModel.Branches));
            branchPicker.SetBinding(Picker.SelectedItemProperty, nameof(ReportsExpensePageViewModel.SelectedBranch));

            var branchLayout = new StackLayout { Children = { branchPicker } };
            // The picker is shown only while the filter is on, and it sits inside adminLayout.
            // Both IsAdmin and IsFilterSelected must be true for it to appear.
            branchLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(ReportsExpensePageViewModel.IsFilterSelected));

            var adminLayout = new StackLayout {
                Children = {
                    new StackLayout {
                        Orientation = StackOrientation.Horizontal,
                        Children = { filterCheckBox, new Label { Text = "Branch", VerticalOptions = LayoutOptions.Center } }
                    },
                    branchLayout
                }
            };
            // Hiding this outer layout hides the checkbox and the picker together, whatever the
            // value of IsFilterSelected.
            adminLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(ReportsExpensePageViewModel.IsAdmin));

            // Report type
            var summaryRadio = new RadioButton { Content = "Summary" };
            // The two radio buttons share a parent layout, so they form one group and checking one
            // unchecks the other. Each writes its own view model flag.
            summaryRadio.SetBinding(RadioButton.IsCheckedProperty, nameof(ReportsExpensePageViewModel.IsSummary));

            var detailedRadio = new RadioButton { Content = "Detailed" };
            detailedRadio.SetBinding(RadioButton.IsCheckedProperty, nameof(ReportsExpensePageViewModel.IsDetailed));

            // Actions
            var emailButton = new Button { Text = "Email" };
            emailButton.SetBinding(Button.CommandProperty, nameof(ReportsExpensePageViewModel.CommandSelectEmail));
            // Both action buttons stay disabled until IsDetailsFilled is true.
            emailButton.SetBinding(VisualElement.IsEnabledProperty, nameof(ReportsExpensePageViewModel.IsDetailsFilled));

            var showButton = new Button { Text = "Show" };
            showButton.SetBinding(Button.CommandProperty, nameof(ReportsExpensePageViewModel.CommandShowExpense));
            showButton.SetBinding(VisualElement.IsEnabledProperty, nameof(ReportsExpensePageViewModel.IsDetailsFilled));

            var mainLayout = new ScrollView {
                Content = new StackLayout {
                    Padding = new Thickness(10),
                    Children = {
                        dateRangeFrame,
                        adminLayout,
                        new StackLayout { Orientation = StackOrientation.Horizontal, Children = { summaryRadio, detailedRadio } },
                        new StackLayout { Orientation = StackOrientation.Horizontal, Children = { emailButton, showButton } }
                    }
                }
            };

            // Calendar overlay
            daterange = new Calendar();
            // The calendar is stored in the daterange member rather than a local. Picking a date
            // runs CommandDateSelected, and MaxDate caps the dates the calendar offers.
            daterange.SetBinding(Calendar.DateCommandProperty, nameof(ReportsExpensePageViewModel.CommandDateSelected));
            daterange.SetBinding(Calendar.MaxDateProperty, nameof(ReportsExpensePageViewModel.MaxDate));
            daterange.SetBinding(Calendar.SelectedDateProperty, nameof(ReportsExpensePageViewModel.SelectedDate));

            var closeButton = new Button { Text = "Close" };
            closeButton.SetBinding(Button.CommandProperty, nameof(ReportsExpensePageViewModel.CommandCloseDateSelector));

            var dateSelectorLayout = new StackLayout {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                Children = { daterange, closeButton }
            };
            // The overlay's visibility follows ShowDateSelector alone. Nothing in this layout
            // toggles it directly.
            dateSelectorLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(ReportsExpensePageViewModel.ShowDateSelector));

            // Neither child sets Grid.Row or Grid.Column, so both fill cell 0,0. The later child,
            // dateSelectorLayout, is drawn on top, and its centred vertical options float the
            // calendar over the form.
            Content = new Grid { Children = { mainLayout, dateSelectorLayout } };
        }

    }

}
