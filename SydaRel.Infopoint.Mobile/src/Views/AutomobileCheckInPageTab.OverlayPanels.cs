/*
 * Builds, in code, the overlay panels of the automobile check-in tab: picture-viewer actions, an
 * HTML estimate view, share-estimate options and a numeric keypad. Each factory returns a fresh
 * view whose commands, text and visibility are bound by property name only, so they resolve
 * against whatever binding context the view inherits. nameof ties each name to
 * AutomobileCheckInPageViewModel, so renaming a property there updates these bindings.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class AutomobileCheckInPageTab
    {
        /// <summary>
        /// Each key string becomes both the button text and its command parameter, so the view
        /// model tells keys apart by this exact text.
        /// </summary>
        private static readonly string[] ShortcutKeys = { "Clear", "Delete", "Enter" };
        private static readonly string[] NumberKeys = { "1", "2", "3", "4", "5", "6", "7", "8", "9" };

        private View CreatePictureViewerActions()
        {
            // The tap recognizer goes on the whole row, not a button, so a tap in the row runs the
            // same hide command as Close.
            var hidePictureTap = new TapGestureRecognizer();
            hidePictureTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(AutomobileCheckInPageViewModel.CommandHidePicture));

            var hidePictureButton = new Button { Text = "Close" };
            hidePictureButton.SetBinding(Button.CommandProperty, nameof(AutomobileCheckInPageViewModel.CommandHidePicture));

            var openExternalButton = new Button { Text = "Open" };
            openExternalButton.SetBinding(Button.CommandProperty, nameof(AutomobileCheckInPageViewModel.CommandPictureOpenExternal));

            var actions = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { hidePictureButton, openExternalButton }
            };
            actions.GestureRecognizers.Add(hidePictureTap);
            return actions;
        }

        private View CreateEstimateWebView()
        {
            var source = new HtmlWebViewSource();
            // The page source is built once; later changes to WebContent update its HTML through
            // this binding rather than by replacing the source.
            source.SetBinding(HtmlWebViewSource.HtmlProperty, nameof(AutomobileCheckInPageViewModel.WebContent));

            var webView = new WebView { Source = source };
            webView.SetBinding(VisualElement.IsVisibleProperty, nameof(AutomobileCheckInPageViewModel.IsWebviewVisible));
            return webView;
        }

        private View CreateShareEstimateOptions()
        {
            var shareRegularButton = new Button { Text = "Share estimate" };
            shareRegularButton.SetBinding(Button.CommandProperty, nameof(AutomobileCheckInPageViewModel.CommandShareRegularEstimate));

            var viewInsuranceButton = new Button { Text = "Insurance estimate" };
            viewInsuranceButton.SetBinding(Button.CommandProperty, nameof(AutomobileCheckInPageViewModel.CommandViewInsuranceEstimate));

            var closeButton = new Button { Text = "Close" };
            closeButton.SetBinding(Button.CommandProperty, nameof(AutomobileCheckInPageViewModel.CommandCloseEstimateOptions));

            var options = new StackLayout
            {
                Children = { shareRegularButton, viewInsuranceButton, closeButton }
            };
            // Visibility applies to the whole panel, so all three buttons show or hide together.
            options.SetBinding(VisualElement.IsVisibleProperty, nameof(AutomobileCheckInPageViewModel.ShowShareEstimateOptions));
            return options;
        }

        private View CreateKeypad()
        {
            var valueLabel = new Label();
            valueLabel.SetBinding(Label.TextProperty, nameof(AutomobileCheckInPageViewModel.KeypadValue));

            // The value label goes first, so children end up as label, Clear, Delete, Enter, then
            // 1 to 9.
            var keypad = new StackLayout { Children = { valueLabel } };
            keypad.SetBinding(VisualElement.IsVisibleProperty, nameof(AutomobileCheckInPageViewModel.ShowKeypad));

            foreach (var key in ShortcutKeys)
            {
                var shortcutButton = CreateKeypadButton(key);
                // Shortcut buttons carry their own visibility binding, which applies within the
                // keypad; if ShowKeypad is false, they stay hidden even when ShowShortCut is true.
                shortcutButton.SetBinding(VisualElement.IsVisibleProperty, nameof(AutomobileCheckInPageViewModel.ShowShortCut));
                keypad.Children.Add(shortcutButton);
            }

            foreach (var key in NumberKeys)
                keypad.Children.Add(CreateKeypadButton(key));

            return keypad;
        }

        private static Button CreateKeypadButton(string key)
        {
            var button = new Button { Text = key, CommandParameter = key };
            button.SetBinding(Button.CommandProperty, nameof(AutomobileCheckInPageViewModel.CommandKeypad));
            return button;
        }
    }
}
