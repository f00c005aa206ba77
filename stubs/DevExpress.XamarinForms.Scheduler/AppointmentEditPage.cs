// Stand-in for AppointmentEditPage of DevExpress.XamarinForms.Scheduler (package not served here): the edit page 001's
// detail page pushes, built in code from plain controls and 001's recurrence radio groups.
using System;
using DevExpress.XamarinForms.Core.Themes;
using DevExpress.XamarinForms.Scheduler.Internal;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Scheduler
{
    /// <summary>
    /// Subject, start, end, a "Repeat" picker and the settings of the chosen recurrence (001's Day-, Week-, Month- and
    /// YearRadioGroup, and CommonRadioGroup for its end). "Save" saves and goes back; "Cancel" goes back.
    /// </summary>
    public class AppointmentEditPage : ContentPage
    {
        readonly AppointmentEditViewModel viewModel;

        public AppointmentEditPage(AppointmentEditViewModel viewModel, bool useThemeableToolbarIcons)
        {
            this.viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            BindingContext = viewModel;
            Title = "Edit appointment";

            var iconPostfix = useThemeableToolbarIcons ? (ThemeManager.ThemeName == "Dark" ? "_dark" : "_light") : string.Empty;
            var saveItem = new ToolbarItem { Text = "Save", IconImageSource = "save" + iconPostfix + ".png" };
            saveItem.Clicked += OnSaveClicked;
            ToolbarItems.Add(saveItem);
            var cancelItem = new ToolbarItem { Text = "Cancel", IconImageSource = "cancel" + iconPostfix + ".png" };
            cancelItem.Clicked += OnCancelClicked;
            ToolbarItems.Add(cancelItem);

            var subjectEntry = new Entry { Placeholder = "Subject" };
            subjectEntry.SetBinding(Entry.TextProperty, nameof(AppointmentEditViewModel.Subject));
            var startDatePicker = new DatePicker();
            startDatePicker.SetBinding(DatePicker.DateProperty, nameof(AppointmentEditViewModel.StartDate));
            var startTimePicker = new TimePicker();
            startTimePicker.SetBinding(TimePicker.TimeProperty, nameof(AppointmentEditViewModel.StartTime));
            var endDatePicker = new DatePicker();
            endDatePicker.SetBinding(DatePicker.DateProperty, nameof(AppointmentEditViewModel.EndDate));
            var endTimePicker = new TimePicker();
            endTimePicker.SetBinding(TimePicker.TimeProperty, nameof(AppointmentEditViewModel.EndTime));

            var repeatPicker = new Picker
            {
                Title = "Repeat",
                ItemsSource = (System.Collections.IList)viewModel.Recurrences,
                ItemDisplayBinding = new Binding(nameof(RecurrenceViewModelBase.Name))
            };
            repeatPicker.SetBinding(Picker.SelectedItemProperty, nameof(AppointmentEditViewModel.SelectedRecurrence), BindingMode.TwoWay);

            var endsLabel = new Label { Text = "Ends" };
            endsLabel.SetBinding(IsVisibleProperty, nameof(AppointmentEditViewModel.HasRecurrence));
            var endingGroup = new CommonRadioGroup { BindingContext = viewModel.RecurrenceEnding };
            endingGroup.SetBinding(IsVisibleProperty, new Binding(nameof(AppointmentEditViewModel.HasRecurrence), source: viewModel));

            var rows = new StackLayout { Padding = new Thickness(16) };
            rows.Children.Add(new Label { Text = "Subject" });
            rows.Children.Add(subjectEntry);
            rows.Children.Add(new Label { Text = "Start" });
            rows.Children.Add(startDatePicker);
            rows.Children.Add(startTimePicker);
            rows.Children.Add(new Label { Text = "End" });
            rows.Children.Add(endDatePicker);
            rows.Children.Add(endTimePicker);
            rows.Children.Add(repeatPicker);
            rows.Children.Add(new DayRadioGroup { BindingContext = viewModel.DailyRecurrence });
            rows.Children.Add(new WeekRadioGroup { BindingContext = viewModel.WeeklyRecurrence });
            rows.Children.Add(new MonthRadioGroup { BindingContext = viewModel.MonthlyRecurrence });
            rows.Children.Add(new YearRadioGroup { BindingContext = viewModel.YearlyRecurrence });
            rows.Children.Add(endsLabel);
            rows.Children.Add(endingGroup);
            Content = new ScrollView { Content = rows };
        }

        async void OnSaveClicked(object sender, EventArgs e)
        {
            viewModel.Save();
            await Navigation.PopAsync();
        }

        async void OnCancelClicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
