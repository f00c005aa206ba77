/*
 * Wraps a customer record for list display. The constructor copies the record's fields into this
 * object, then derives display state from the logged-in user, the current branch's country and the
 * business category: masking, which stats show, edit and delete rights, tier color, a fallback
 * picture and AMC plan presence. After construction only SetSelection changes state, by toggling
 * Selected and the background color. Properties backed by fields raise PropertyChanged so bound
 * views refresh, while auto-properties such as Selected, CanEdit and ProfitColor do not.
 */
namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    using System.ComponentModel;

    using Xamarin.Essentials;
    using Xamarin.Forms;

    using SydaRel.Infopoint.Base;
    using SydaRel.Infopoint.Base.Core;
    using SydaRel.Infopoint.Mobile.Core;
    using SydaRel.Infopoint.Mobile.Helpers;

    public class CustomerViewModel : SydaRel.Infopoint.Base.Struct.CustomerPass, INotifyPropertyChanged
    {
        private Color _bgColor;

        private bool _showStats = false;

        private bool _showProfit = false;

        private bool _mask = false;

        private bool _hasAMCPlans = false;

        private string _maskedMobileNumber;
        public bool Selected { get; set; }

        public bool CanEdit { get; set; }

        public bool CanDelete { get; set; }

        public bool ReadOnly { get; set; } = true;

        public string ProfitColor { get; set; }

        public bool UseMobileTemplate { get; set; }

        /// <summary>
        /// Utils.Copy runs first because later steps read copied members (Profit, PictureURL,
        /// Gender, RecentCustomerAMCPlanId). Mask is set before MaskedMobileNumber, which depends
        /// on it. Masking applies only to non-admin users whose settings ask for it. When the
        /// number is not masked, MaskedMobileNumber is set to the empty string, not to the real
        /// number.
        /// </summary>
        public CustomerViewModel(SydaRel.Infopoint.Base.Struct.CustomerPass customer,
            bool useMobileTemplate = false)
        {
            // Copy
            Utils.Copy(customer,
                this);

            // Mobile
            this.UseMobileTemplate = useMobileTemplate;

            // Mask
            this.Mask = !App.Admin &&
                LocalSettings.User != null &&
                LocalSettings.User.MaskCustomerDetails;

            // Profit
            this.ShowProfit = LocalSettings.User?.Role == UserRoles.DataEntryOperator;

            // Count
            this.ShowStats = LocalSettings.User?.Role != null &&
                (LocalSettings.User.Role == UserRoles.DataEntryOperator ||
                LocalSettings.User.Role == UserRoles.Reception);

            // Background
            this.BGColor = Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.Black : Color.White;

            // Edit
            var allowEdit = App.Admin ||
                (BranchLocationExtensions.IsBusinessCountryUSA(App.Branch) && customer.CreatedByBusiness) ||
                BranchLocationExtensions.IsBusinessCountryIndia(App.Branch) ||
                BranchLocationExtensions.IsBusinessCountryUAE(App.Branch);
            // Edit and delete share one rule: admins, any India or UAE branch, or a USA branch but
            // only for customers created by the business.
            this.CanDelete = allowEdit;
            this.CanEdit = allowEdit;

            // Profit
            this.ProfitColor = Profit >= 0 ? "Green" : "Red";

            // Tier
            this.TierCardColor = !string.IsNullOrWhiteSpace(customer.TierCardColor) ? customer.TierCardColor : "Green";

            // Set Picture
            if (string.IsNullOrWhiteSpace(this.PictureURL))
            {
                // Runs only when the copied record has no picture: a Gender of " Male " gives
                // "Male.png", and an empty or blank Gender gives "Female.png".
                this.PictureURL = string.IsNullOrWhiteSpace(this.Gender) ? "Female.png" : this.Gender.Trim() + ".png";
            }

            // Mobile Number
            MaskedMobileNumber = Mask ? MaskHelper.MaskMobileNumber(customer.MobileNumber) : string.Empty;

            // AMC Plans
            HasAMCPlans = (App.BusinessEntityConfiguration.Category == BusinessCategories.Automobile) &&
                !string.IsNullOrWhiteSpace(this.RecentCustomerAMCPlanId);
        }

        /// <summary>
        /// Toggles selection. On a tablet a selected row turns light blue. On other devices the
        /// selected color matches the unselected theme color, so selection does not change the
        /// background there.
        /// </summary>
        public void SetSelection()
        {
            if (!Selected)
            {
                Selected = true;
                this.BGColor = DeviceInfo.Idiom == DeviceIdiom.Tablet ?
                    Color.FromHex("dfe5ff") :
                    Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.Black : Color.White;
            }
            else
            {
                Selected = false;
                this.BGColor = Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.Black : Color.White;
            }
        }

        public Color BGColor
        {
            get
            {
                return _bgColor;
            }
            set
            {
                _bgColor = value;
                NotifyPropertyChanged("BGColor");
            }
        }

        public bool ShowStats
        {
            get
            {
                return _showStats;
            }
            set
            {
                _showStats = value;
                NotifyPropertyChanged("ShowStats");
            }
        }

        public bool ShowProfit
        {
            get
            {
                return _showProfit;
            }
            set
            {
                _showProfit = value;
                NotifyPropertyChanged("ShowProfit");
            }
        }

        public bool HasAMCPlans
        {
            get
            {
                return _hasAMCPlans;
            }
            set
            {
                _hasAMCPlans = value;
                NotifyPropertyChanged("HasAMCPlans");
            }
        }

        public string MaskedMobileNumber
        {
            get
            {
                return _maskedMobileNumber;
            }
            set
            {
                _maskedMobileNumber = value;
                NotifyPropertyChanged("MaskedMobileNumber");
            }
        }

        public bool Mask
        {
            get
            {
                return _mask;
            }
            set
            {
                _mask = value;
                NotifyPropertyChanged("Mask");
            }
        }

        /// <summary>
        /// Property names are passed as literal strings, so renaming a property needs the matching
        /// string changed for bindings to update.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
