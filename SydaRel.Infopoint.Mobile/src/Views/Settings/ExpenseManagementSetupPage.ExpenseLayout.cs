/*
 * Builds in code a vertical panel that shows an enlarged expense picture with close, open and save
 * or void actions, where every value and command comes from a binding. The binding paths are plain
 * property names, so they resolve against whatever BindingContext the returned view inherits from
 * the page.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpenseManagementSetupPage : ContentPage
    {
        /// <summary>
        /// Each call creates a new, unattached set of controls.
        /// </summary>
        private View CreateExpenseLayout()
        {
            var expenseImage = new Image { Aspect = Aspect.AspectFit };
            expenseImage.SetBinding(Image.SourceProperty, nameof(ExpenseManagementSetupPageViewModel.EnlargedImage));

            // Tapping the picture runs the same close command as the Close button.
            var closeImageTap = new TapGestureRecognizer();
            closeImageTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(ExpenseManagementSetupPageViewModel.CommandCloseExpenseImage));
            expenseImage.GestureRecognizers.Add(closeImageTap);

            var closeImageButton = new Button { Text = "Close" };
            closeImageButton.SetBinding(Button.CommandProperty, nameof(ExpenseManagementSetupPageViewModel.CommandCloseExpenseImage));

            var openExternalButton = new Button { Text = "Open" };
            openExternalButton.SetBinding(Button.CommandProperty, nameof(ExpenseManagementSetupPageViewModel.CommandPictureOpenExternal));

            var saveButton = new Button { Text = "Save" };
            saveButton.SetBinding(Button.CommandProperty, nameof(ExpenseManagementSetupPageViewModel.CommandSaveExpense));

            var detailsLayout = new StackLayout();
            // The whole panel is hidden unless IsDetailsFilled is true, and turning IsEnabled off
            // also disables both buttons inside it.
            detailsLayout.SetBinding(IsVisibleProperty, nameof(ExpenseManagementSetupPageViewModel.IsDetailsFilled));
            detailsLayout.SetBinding(IsEnabledProperty, nameof(ExpenseManagementSetupPageViewModel.ISDetailsEditable));

            var voidButton = new Button { Text = "Void" };
            voidButton.SetBinding(Button.CommandProperty, nameof(ExpenseManagementSetupPageViewModel.CommandVoidExpense));
            // Void shows only when both its own flag and the panel's IsDetailsFilled are true.
            voidButton.SetBinding(IsVisibleProperty, nameof(ExpenseManagementSetupPageViewModel.IsVoidButtonVisible));

            detailsLayout.Children.Add(saveButton);
            detailsLayout.Children.Add(voidButton);

            // The order of the children sets their top-to-bottom order.
            return new StackLayout
            {
                Children =
                {
                    expenseImage,
                    closeImageButton,
                    openExternalButton,
                    detailsLayout
                }
            };
        }
    }
}
