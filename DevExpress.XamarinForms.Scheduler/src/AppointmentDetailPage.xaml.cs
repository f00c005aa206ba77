/*
 * Shows one appointment as a read-only page, with toolbar items to edit or delete it; the page's
 * BindingContext is an AppointmentDetailViewModel. The page hands itself to the view model as its
 * IDialogService, so the view model's alerts and option sheets appear through this page's
 * DisplayAlert and DisplayActionSheet. Editing replaces this page in the navigation stack with an
 * AppointmentEditPage. Deleting pops the page once the view model reports that the removal
 * succeeded. Theme changes reload the editor theme resources and rebuild the toolbar icon file
 * names, and the root margin follows the iOS safe-area insets while the page is visible.
 */
using System.Threading.Tasks;
using DevExpress.XamarinForms.Core.Themes;
using DevExpress.XamarinForms.Scheduler.Internal;
using DevExpress.XamarinForms.Scheduler.Themes;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace DevExpress.XamarinForms.Scheduler {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppointmentDetailPage : ContentPage, IThemeChangingHandler, IDialogService {
        const string EditIconName = "edit";
        const string DeleteIconName = "delete";

        const string LightThemePostfix = "_light";
        const string DarkThemePostfix = "_dark";
        const string FileResolution = ".png";

        readonly AppointmentDetailViewModel viewModel;
        readonly bool useThemeableToolbarIcons;

        /// <summary>
        /// Set when an edit navigation starts, so repeated taps push only one edit page; it is
        /// cleared each time the page appears.
        /// </summary>
        bool inNavigation;

        public AppointmentDetailPage(AppointmentItem appointment, SchedulerDataStorage storage, bool useThemeableToolbarIcons = false)
            : this() {
            BindingContext = viewModel = new AppointmentDetailViewModel(appointment, storage);
            viewModel.DialogService = this;
            this.useThemeableToolbarIcons = useThemeableToolbarIcons;
            // Runs after the flag is stored, because UpdateToolbarItems reads it when building
            // icon file names.
            UpdateToolbarItems();
        }
        public AppointmentDetailPage(AppointmentDetailViewModel viewModel, bool useThemeableToolbarIcons = false)
            : this() {
            BindingContext = this.viewModel = viewModel;
            viewModel.DialogService = this;
            this.useThemeableToolbarIcons = useThemeableToolbarIcons;
            UpdateToolbarItems();
        }
        public Page CreateAppointmentEditPage(AppointmentEditViewModel viewModel) {
            return new AppointmentEditPage(viewModel, true);
        }

        #region lifetime
        /// <summary>
        /// Both public constructors chain here first, so the XAML controls and theme resources
        /// exist before the view model is bound and the toolbar icons are set.
        /// </summary>
        AppointmentDetailPage() {
            InitializeComponent();
            LoadTheme();
        }
        protected override void OnAppearing() {
            base.OnAppearing();
            inNavigation = false;
            ApplySafeInsets();
            // Subscribed only while the page is visible and removed in OnDisappearing, so the
            // insets are recomputed on resize without leaving a handler on a hidden page.
            SizeChanged += OnSizeChanged;
        }
        protected override void OnDisappearing() {
            base.OnDisappearing();
            SizeChanged -= OnSizeChanged;
        }
        #endregion

        #region events
        void OnSizeChanged(object sender, System.EventArgs e) {
            ApplySafeInsets();
        }
        async void OnEditTapped(object sender, System.EventArgs e) {
            if(Navigation == null || inNavigation)
                return;
            inNavigation = true;
            var evm = viewModel.CreateAppointmentEditViewModel();
            var editPage = CreateAppointmentEditPage(evm);
            await Navigation.PushAsync(editPage);
            // Removing this page after the push means that going back from the edit page skips the
            // detail page.
            Navigation.RemovePage(this);
        }
        async void OnDeleteTapped(object sender, System.EventArgs e) {
            // The page is popped only when RemoveAppointment reports true; otherwise it stays on
            // screen.
            if(await viewModel.RemoveAppointment())
                await Navigation?.PopAsync();
        }
        void IThemeChangingHandler.OnThemeChanged() {
            LoadTheme();
            UpdateToolbarItems();
        }
        void ApplySafeInsets() {
            var insets = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<iOS>());
            root.Margin = new Thickness(insets.Left, insets.Top, insets.Left, insets.Bottom);
        }
        #endregion

        void LoadTheme() {
            if(ThemeManager.ThemeName == "Light")
                Application.Current.Resources.MergedDictionaries.Add(new EditorLightTheme());
            if(ThemeManager.ThemeName == "Dark")
                Application.Current.Resources.MergedDictionaries.Add(new EditorDarkTheme());
        }
        void UpdateToolbarItems() {
            var themePostfix = string.Empty;
            // Without themeable icons, or with a theme other than Light or Dark, the postfix stays
            // empty and the file is edit.png; with the Dark theme it becomes edit_dark.png.
            if(useThemeableToolbarIcons)
                switch(ThemeManager.ThemeName) {
                case "Light": themePostfix = LightThemePostfix; break;
                case "Dark": themePostfix = DarkThemePostfix; break;
                }

            editToolbarItem.Icon = new FileImageSource() {
                File = EditIconName + themePostfix + FileResolution
            };
            deleteToolbarItem.Icon = new FileImageSource() {
                File = DeleteIconName + themePostfix + FileResolution
            };
        }

        Task<bool> IDialogService.DisplayAlertMessage(string title, string message, string accept, string cancel) {
            return DisplayAlert(title, message, accept, cancel);
        }
        Task<string> IDialogService.DisplaySelectItemDialog(string title, string cancel, params string[] options) {
            // Passes null as the destructive button, so the sheet shows only the cancel button and
            // the given options; the task yields the text of the chosen button.
            return DisplayActionSheet(title, cancel, null, options);
        }
    }
}
