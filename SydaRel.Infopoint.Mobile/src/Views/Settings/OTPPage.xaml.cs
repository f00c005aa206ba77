/*
 * Collects a one-time code typed into six entry boxes in a popup page. Each box's TextChanged
 * handler moves focus to the next box once it holds text, so typing walks focus from OTP1 to OTP6.
 * Text in OTP6 raises the OK button's click and sends focus back to OTP1. The clear button empties
 * every box and refocuses OTP1, OTP1 also takes focus whenever it becomes visible, and the back
 * button is swallowed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OTPPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public OTPPage()
        {
            InitializeComponent();
            
            // Handlers are attached after InitializeComponent because the named controls exist
            // only once it has run.
            OTP1.TextChanged += OTP1_TextChanged;
            OTP2.TextChanged += OTP2_TextChanged;
            OTP3.TextChanged += OTP3_TextChanged;
            OTP4.TextChanged += OTP4_TextChanged;
            OTP5.TextChanged += OTP5_TextChanged;
            OTP6.TextChanged += OTP6_TextChanged;
            OTP1.PropertyChanged += OTP1_PropertyChanged;
            OTPClear.Clicked += OTPClear_Clicked;
        }

        /// <summary>
        /// Returning true marks the back press as handled, so it does not dismiss the popup.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Each assignment that changes a box's text fires that box's TextChanged handler, so the
        /// handlers run in the middle of this reset.
        /// </summary>
        void OTPClear_Clicked(object sender, System.EventArgs e)
        {
            OTP1.Text = "";
            OTP2.Text = "";
            OTP3.Text = "";
            OTP4.Text = "";
            OTP5.Text = "";
            OTP6.Text = "";

            OTP1.Focus();
        }

        /// <summary>
        /// Only IsVisible changes matter here; focusing OTP1 when it appears lets typing start
        /// without a tap.
        /// </summary>
        void OTP1_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsVisible")
            {
                if (OTP1.IsVisible)
                {
                    OTP1.Focus();
                }
            }
        }

        private void OTP6_TextChanged(object sender, TextChangedEventArgs e)
        {
            // With a null Text, the lifted comparison `?.Length <= 0` is false, so this branch
            // runs only when all six boxes hold empty strings, as after the clear button.
            if (OTP1.Text?.Length <= 0 && OTP2.Text?.Length <= 0 && OTP3.Text?.Length <= 0 && OTP4.Text?.Length <= 0 && OTP5.Text?.Length <= 0 && OTP6.Text?.Length <= 0)
            {
                OTP1.Focus();
                return;
            }

            // A nonempty last box completes the code: it is unfocused, submitted through OK's
            // Clicked event, and focus returns to OTP1. The boxes keep their text.
            if (OTP6.Text?.Length > 0)
            {
                OTP6.Unfocus();
                OTPOk.SendClicked();

                OTP1.Focus();
            }
        }

        private void OTP5_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (OTP1.Text?.Length <= 0 && OTP2.Text?.Length <= 0 && OTP3.Text?.Length <= 0 && OTP4.Text?.Length <= 0 && OTP5.Text?.Length <= 0 && OTP6.Text?.Length <= 0)
            {
                OTP1.Focus();
                return;
            }

            // For example, typing "4" into OTP5 gives length 1 and moves focus to OTP6, while
            // deleting it gives length 0 and focus stays.
            if (OTP5.Text?.Length > 0)
            {
                OTP6.Focus();
            }
        }

        private void OTP4_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (OTP1.Text?.Length <= 0 && OTP2.Text?.Length <= 0 && OTP3.Text?.Length <= 0 && OTP4.Text?.Length <= 0 && OTP5.Text?.Length <= 0 && OTP6.Text?.Length <= 0)
            {
                OTP1.Focus();
                return;
            }

            if (OTP4.Text?.Length > 0)
            {
                OTP5.Focus();
            }
        }

        private void OTP3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (OTP1.Text?.Length <= 0 && OTP2.Text?.Length <= 0 && OTP3.Text?.Length <= 0 && OTP4.Text?.Length <= 0 && OTP5.Text?.Length <= 0 && OTP6.Text?.Length <= 0)
            {
                OTP1.Focus();
                return;
            }

            if (OTP3.Text?.Length > 0)
            {
                OTP4.Focus();
            }
        }

        private void OTP2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (OTP1.Text?.Length <= 0 && OTP2.Text?.Length <= 0 && OTP3.Text?.Length <= 0 && OTP4.Text?.Length <= 0 && OTP5.Text?.Length <= 0 && OTP6.Text?.Length <= 0)
            {
                OTP1.Focus();
                return;
            }

            if (OTP2.Text?.Length > 0)
            {
                OTP3.Focus();
            }
        }

        private void OTP1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (OTP1.Text?.Length <= 0 && OTP2.Text?.Length <= 0 && OTP3.Text?.Length <= 0 && OTP4.Text?.Length <= 0 && OTP5.Text?.Length <= 0 && OTP6.Text?.Length <= 0)
            {
                OTP1.Focus();
                return;
            }

            // OTP1 starts the chain, so its first character hands focus to OTP2.
            if (OTP1.Text?.Length > 0)
            {
                OTP2.Focus();
            }
        }
    }
}
