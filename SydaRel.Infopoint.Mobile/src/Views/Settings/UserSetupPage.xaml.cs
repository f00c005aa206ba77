using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class UserSetupPage : ContentPage
    {
        public UserSetupPage()
        {
            // Loads the XAML layout; must run before any named element is used.
            InitializeComponent();
            UserSetupList.Header = CreateUserDetailsView();
            // Takes effect only when this page is hosted inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, true);
        }

        /// <summary>
        /// A tick on a branch row selects that branch through the view model's CommandSelectBranch,
        /// which keeps one branch selected. The row's branch is read from the box itself: the box
        /// takes its branch before its tick is bound, so it is there even for the first tick.
        /// </summary>
        private void OnBranchCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            var command = ((UserSetupPageViewModel)BindingContext).CommandSelectBranch;
            var branch = (SelectBranchViewModel)((CheckBox)sender).BindingContext;
            if (command.CanExecute(branch))
            {
                command.Execute(branch);
            }
        }
    }
}
