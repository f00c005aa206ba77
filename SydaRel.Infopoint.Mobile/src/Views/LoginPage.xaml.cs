/*
 * Drives a six-box one-time-code entry and a four-box PIN entry on a login page, moving focus from
 * box to box as their text changes. Each box's handler follows one pattern: if every box of its
 * group is empty, focus goes back to the first box; otherwise filling a box moves focus forward,
 * and filling the last box presses the group's confirm button and returns focus to the first box.
 * Visibility handlers focus the first box of a group when it is shown. OnAppearing gives the view
 * model delegates so it can ask for that focus itself.
 */
using SydaRel.Infopoint.Mobile.Models;
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Handlers are attached only after InitializeComponent, because that call is what assigns
        /// the named XAML boxes; before it they are null.
        /// </summary>
        public LoginPage()
        {
            InitializeComponent();
            // The page is shown without the navigation bar of an enclosing NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
            
            OTP1.TextChanged += OTP1_TextChanged;
            OTP2.TextChanged += OTP2_TextChanged;
            OTP3.TextChanged += OTP3_TextChanged;
            OTP4.TextChanged += OTP4_TextChanged;
            OTP5.TextChanged += OTP5_TextChanged;
            OTP6.TextChanged += OTP6_TextChanged;

            // Only the first box of each group watches PropertyChanged, since that is where focus
            // enters the group.
            OTP1.PropertyChanged += OTP1_PropertyChanged;

            Pin1.TextChanged += Pin1_TextChanged;
            Pin2.TextChanged += Pin2_TextChanged;
            Pin3.TextChanged += Pin3_TextChanged;
            Pin4.TextChanged += Pin4_TextChanged;
            Pin1.PropertyChanged += Pin1_PropertyChanged;
        }

        protected override void OnAppearing()
        {
            // A direct cast throws if BindingContext holds another type; a null context skips the
            // setup, so the view model gets no focus callbacks.
            var vm = (LoginPageViewModel)BindingContext;
            if (vm != null)
            {
                // The lambdas capture this page, so the view model can move focus without holding
                // the controls.
                vm.PinFocus = () => Pin1.Focus();
                vm.OTPFocus = () => OTP1.Focus();
            }
            
            base.OnAppearing();
        }

        /// <summary>
        /// Fires on every property change of OTP1, so the name check limits the work to visibility;
        /// the cursor lands in the code entry as soon as it is shown.
        /// </summary>
        private void OTP1_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(OTP1.IsVisible))
            {
                if (OTP1 != null && OTP1.IsVisible)
                {
                    this.OTP1.Focus();
                }
            }
        }

        private void OTP6_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Comparing a null Length with 0 gives false, so this reset runs only when every box
            // has non-null, empty text; one box whose Text is still null blocks it.
            if (this.OTP1?.Text?.Length <= 0
            &&  this.OTP2?.Text?.Length <= 0
            &&  this.OTP3?.Text?.Length <= 0
            &&  this.OTP4?.Text?.Length <= 0
            &&  this.OTP5?.Text?.Length <= 0
            &&  this.OTP6?.Text?.Length <= 0)
            {
                this.OTP1.Focus();
                
                return;
            }
            // The sixth digit completes the code: the box loses focus, the button's click is
            // raised as if tapped, and focus returns to OTP1 for another attempt.
            if (this.OTP6?.Text?.Length > 0)
            {
                this.OTP6.Unfocus();
                this.OTPOk.SendClicked();
                this.OTP1.Focus();
            }
        }

        private void OTP5_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.OTP1?.Text?.Length <= 0
            &&  this.OTP2?.Text?.Length <= 0
            &&  this.OTP3?.Text?.Length <= 0
            &&  this.OTP4?.Text?.Length <= 0
            &&  this.OTP5?.Text?.Length <= 0
            &&  this.OTP6?.Text?.Length <= 0)
            {
                this.OTP1.Focus();
                
                return;
            }
            // Typing in OTP5 moves to OTP6, while clearing it steps back to OTP4, so deleting
            // walks focus backward one box at a time; for example with 12345 entered, clearing
            // OTP5 focuses OTP4.
            if (this.OTP5?.Text?.Length > 0)
            {
                this.OTP6.Focus();
            }
            else
            {
                this.OTP4.Focus();
            }
        }

        private void OTP4_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.OTP1?.Text?.Length <= 0
            &&  this.OTP2?.Text?.Length <= 0
            &&  this.OTP3?.Text?.Length <= 0
            &&  this.OTP4?.Text?.Length <= 0
            &&  this.OTP5?.Text?.Length <= 0
            &&  this.OTP6?.Text?.Length <= 0)
            {
                this.OTP1.Focus();
                
                return;
            }
            // Same forward-or-back rule, one position earlier: filled goes to OTP5, cleared goes
            // to OTP3.
            if (this.OTP4?.Text?.Length > 0)
            {
                this.OTP5.Focus();
            }
            else
            {
                this.OTP3.Focus();
            }
        }

        private void OTP3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.OTP1?.Text?.Length <= 0
            &&  this.OTP2?.Text?.Length <= 0
            &&  this.OTP3?.Text?.Length <= 0
            &&  this.OTP4?.Text?.Length <= 0
            &&  this.OTP5?.Text?.Length <= 0
            &&  this.OTP6?.Text?.Length <= 0)
            {
                this.OTP1.Focus();
                
                return;
            }
            if (this.OTP3?.Text?.Length > 0)
            {
                this.OTP4.Focus();
            }
            else
            {
                this.OTP2.Focus();
            }
        }

        private void OTP2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.OTP1?.Text?.Length <= 0
            &&  this.OTP2?.Text?.Length <= 0
            &&  this.OTP3?.Text?.Length <= 0
            &&  this.OTP4?.Text?.Length <= 0
            &&  this.OTP5?.Text?.Length <= 0
            &&  this.OTP6?.Text?.Length <= 0)
            {
                this.OTP1.Focus();
                
                return;
            }
            if (this.OTP2?.Text?.Length > 0)
            {
                this.OTP3.Focus();
            }
            else
            {
                this.OTP1.Focus();
            }
        }

        /// <summary>
        /// OTP1 has no earlier box, so clearing it does not move focus unless all six boxes are
        /// empty.
        /// </summary>
        private void OTP1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.OTP1?.Text?.Length <= 0
            &&  this.OTP2?.Text?.Length <= 0
            &&  this.OTP3?.Text?.Length <= 0
            &&  this.OTP4?.Text?.Length <= 0
            &&  this.OTP5?.Text?.Length <= 0
            &&  this.OTP6?.Text?.Length <= 0)
            {
                this.OTP1.Focus();
                
                return;
            }
            if (this.OTP1?.Text?.Length > 0)
            {
                this.OTP2.Focus();
            }
        }

        /// <summary>
        /// Same visibility rule as OTP1_PropertyChanged, applied to the PIN group.
        /// </summary>
        private void Pin1_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Pin1.IsVisible))
            {
                if (Pin1 != null && Pin1.IsVisible)
                {
                    this.Pin1.Focus();
                }
            }
            
        }

        /// <summary>
        /// The fourth digit completes the PIN, with the same order of steps as OTP6_TextChanged but
        /// pressing PinOk.
        /// </summary>
        private void Pin4_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.Pin1?.Text?.Length <= 0 
            && this.Pin2?.Text?.Length <= 0 
            && this.Pin3?.Text?.Length <= 0 
            && this.Pin4?.Text?.Length <= 0)
            {
                this.Pin1.Focus();
                
                return;
            }
            if (this.Pin4?.Text?.Length > 0)
            {
                this.Pin4.Unfocus();
                this.PinOk.SendClicked();
                this.Pin1.Focus();
            }
        }

        /// <summary>
        /// Unlike the code boxes, the PIN boxes only move forward; clearing Pin3 leaves focus
        /// unchanged here unless all four are empty.
        /// </summary>
        private void Pin3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.Pin1?.Text?.Length <= 0 
            && this.Pin2?.Text?.Length <= 0 
            && this.Pin3?.Text?.Length <= 0 
            && this.Pin4?.Text?.Length <= 0)
            {
                this.Pin1.Focus();
                
                return;
            }
            if (this.Pin3?.Text?.Length > 0)
            {
                this.Pin4.Focus();
            }
        }

        private void Pin2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.Pin1?.Text?.Length <= 0 
            && this.Pin2?.Text?.Length <= 0 
            && this.Pin3?.Text?.Length <= 0 
            && this.Pin4?.Text?.Length <= 0)
            {
                this.Pin1.Focus();
                
                return;
            }
            if (this.Pin2?.Text?.Length > 0)
            {
                this.Pin3.Focus();
            }
        }

        /// <summary>
        /// Entry in Pin1 moves on to Pin2; the reset branch, repeated in all four PIN handlers,
        /// refocuses Pin1 once every box is empty.
        /// </summary>
        private void Pin1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.Pin1?.Text?.Length <= 0 
            && this.Pin2?.Text?.Length <= 0 
            && this.Pin3?.Text?.Length <= 0 
            && this.Pin4?.Text?.Length <= 0)
            {
                this.Pin1.Focus();
                
                return;
            }
            
            if (this.Pin1?.Text?.Length > 0)
            {
                this.Pin2.Focus();
            }
        }
    }
}
