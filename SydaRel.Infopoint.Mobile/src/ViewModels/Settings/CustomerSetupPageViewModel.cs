/*
 * Lets staff set the offer given to customers on signup and on their birthday, then saves both
 * offers with the business configuration. Initialize copies each stored event's offer type, value
 * and products into private state, or starts with a percent discount. Stepper buttons, an
 * on-screen keypad and a product picker page then change that state. After each change,
 * SignupOfferTypeChanged or BirthdayOfferTypeChanged rebuilds the display text from it. Save
 * replaces both events in App.BusinessEntityConfiguration, posts the whole configuration, and
 * adopts the server's reply as the new configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Essentials;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;

namespace SydaRel.Infopoint.Mobile.ViewModels.Settings
{
    /// <summary>
    /// Each offer is kept twice: as a decimal value used for saving, and as a formatted string the
    /// view binds to. The two are kept in step only by calling the matching OfferTypeChanged method
    /// after the decimal changes.
    /// </summary>
    public class CustomerSetupPageViewModel: ViewModelBase
    {
        #region private members
        /// <summary>
        /// Set only by CheckDetailsFilled, which always sets it to true.
        /// </summary>
        private bool _isDetailsFilled;
        /// <summary>
        /// Toggled by the EditYValue commands and cleared when the keypad's OK is handled.
        /// </summary>
        private bool _showKeypad;
        private bool _cashSelectedSignup;
        private bool _discountSelectedSignup;
        private bool _freeSelectedSignup;
        private bool _pointsSelectedSignup;
        private bool _multiplierSelectedSignup;
        /// <summary>
        /// True only while the signup offer type is Free, so the product picker row is shown just
        /// for that type.
        /// </summary>
        private bool _showProductYSignup;
        /// <summary>
        /// Tells KeypadAction which offer receives the value when OK is pressed. The EditYValue
        /// methods set this flag and its birthday twin to opposite values, so at most one is true.
        /// </summary>
        private bool _yValueSignupEntry;
        private bool _cashSelectedBirthday;
        private bool _discountSelectedBirthday;
        private bool _freeSelectedBirthday;
        private bool _pointsSelectedBirthday;
        private bool _multiplierSelectedBirthday;
        private bool _showProductYBirthday;
        private bool _yValueBirthdayEntry;
        /// <summary>
        /// Quick-entry labels for the keypad; they are filled only when the offer being edited is
        /// Cash, and set to empty strings otherwise.
        /// </summary>
        private string _shortCut1;
        private string _shortCut2;
        private string _shortCut3;
        private string _shortCut4;
        /// <summary>
        /// The digits typed so far on the keypad, held as a string and reset to "0" after OK, Clear
        /// or an unparsable entry.
        /// </summary>
        private string _keypadValue;
        /// <summary>
        /// Backing field of YValueSignup, the formatted display text; the numeric value it shows is
        /// _yvalSignup.
        /// </summary>
        private string _yvalueSignup;
        private string _stringProductYSignup;
        private string _yvalueBirthday;
        private string _stringProductYBirthday;
        /// <summary>
        /// Numeric offer value that Save sends as OfferValue; the steppers and the keypad change
        /// it.
        /// </summary>
        private decimal _yvalSignup;
        private decimal _yvalBirthday;
        /// <summary>
        /// Written through SelectedOfferTypeSignup so that a change runs SignupOfferTypeChanged.
        /// </summary>
        private OfferTypes _selectedOfferTypeSignup;
        private OfferTypes _selectedOfferTypeBirthday;
        /// <summary>
        /// Products offered when the signup offer type is Free; Save discards them for any other
        /// type.
        /// </summary>
        private List<CampaignProduct> _productsYSignup;
        private List<CampaignProduct> _productsYBirthday;

        #endregion

        #region public properties
        public DelegateCommand CommandSave { get; set; }
        public DelegateCommand CommandEditYValueSignup { get; private set; }
        public DelegateCommand CommandIncreaseYValueSignup { get; private set; }
        public DelegateCommand CommandDecreaseYValueSignup { get; private set; }
        public DelegateCommand CommandSelectProductsYSignup { get; private set; }
        public DelegateCommand CommandEditYValueBirthday { get; private set; }
        public DelegateCommand CommandIncreaseYValueBirthday { get; private set; }
        public DelegateCommand CommandDecreaseYValueBirthday { get; private set; }
        public DelegateCommand CommandSelectProductsYBirthday { get; private set; }
        public DelegateCommand<string> CommandKeypad { get; private set; }
        public bool CanSelectProduct { get; set; } = true;
        #endregion

        #region constructor

        /// <summary>
        /// Wires each command to its handler; all but the two product pickers are enabled or
        /// disabled through CanNavigate.
        /// </summary>
        public CustomerSetupPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            CommandSave = new DelegateCommand(Save).ObservesCanExecute(() => this.CanNavigate);
            CommandEditYValueSignup = new DelegateCommand(EditYValueSignup).ObservesCanExecute(() => this.CanNavigate);
            CommandIncreaseYValueSignup = new DelegateCommand(IncreaseYValueSignup).ObservesCanExecute(() => this.CanNavigate);
            CommandDecreaseYValueSignup = new DelegateCommand(DecreaseYValueSignup).ObservesCanExecute(() => this.CanNavigate);
            // The product pickers observe CanSelectProduct instead, which their handlers hold
            // false while the picker page is being opened.
            CommandSelectProductsYSignup = new DelegateCommand(SelectProductsYSignup).ObservesCanExecute(() => this.CanSelectProduct);
            CommandEditYValueBirthday = new DelegateCommand(EditYValueBirthday).ObservesCanExecute(() => this.CanNavigate);
            CommandIncreaseYValueBirthday = new DelegateCommand(IncreaseYValueBirthday).ObservesCanExecute(() => this.CanNavigate);
            CommandDecreaseYValueBirthday = new DelegateCommand(DecreaseYValueBirthday).ObservesCanExecute(() => this.CanNavigate);
            CommandSelectProductsYBirthday = new DelegateCommand(SelectProductsYBirthday).ObservesCanExecute(() => this.CanSelectProduct);
            CommandKeypad = new DelegateCommand<string>(KeypadAction).ObservesCanExecute(() => this.CanNavigate);
        }

        #endregion

        #region override methods
        /// <summary>
        /// Loads the stored signup and birthday offers, or falls back to a percent discount offer when none
        /// exists. In each branch the product list and value are set before SelectedOfferType*,
        /// because that setter runs *OfferTypeChanged, which reads both (the Free case enumerates
        /// the product list).
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            // The null-conditional plus "== true" treats a null Events list the same as a list
            // with no signup event.
            if (App.BusinessEntityConfiguration.Events?.Any(c => c.Type == EventTypes.Signup) == true)
            {
                var evt = App.BusinessEntityConfiguration.Events.Find(c => c.Type == EventTypes.Signup);

                // Takes a copy of the stored products, so later edits here do not change the
                // stored event until Save runs.
                _productsYSignup = evt.ProductsY.ToList();
                _yvalSignup = evt.OfferValue;
                SelectedOfferTypeSignup = evt.OfferType;
                CashSelectedSignup = evt.OfferType == OfferTypes.Cash;
                DiscountSelectedSignup = evt.OfferType == OfferTypes.PercentDiscount;
                FreeSelectedSignup = evt.OfferType == OfferTypes.Free;
                PointsSelectedSignup = evt.OfferType == OfferTypes.Points;
                MultiplierSelectedSignup = evt.OfferType == OfferTypes.Multiplier;
            }
            else
            {
                // An empty list, not null, because SignupOfferTypeChanged and Save call Any, Count
                // and ToList on it.
                _productsYSignup = new List<CampaignProduct>();
                SelectedOfferTypeSignup = OfferTypes.PercentDiscount;
                DiscountSelectedSignup = true;
            }

            if (App.BusinessEntityConfiguration.Events?.Any(c => c.Type == EventTypes.Birthday) == true)
            {
                var evt = App.BusinessEntityConfiguration.Events.Find(c => c.Type == EventTypes.Birthday);

                _productsYBirthday = evt.ProductsY.ToList();
                _yvalBirthday = evt.OfferValue;
                SelectedOfferTypeBirthday = evt.OfferType;
                CashSelectedBirthday = evt.OfferType == OfferTypes.Cash;
                DiscountSelectedBirthday = evt.OfferType == OfferTypes.PercentDiscount;
                FreeSelectedBirthday = evt.OfferType == OfferTypes.Free;
                PointsSelectedBirthday = evt.OfferType == OfferTypes.Points;
                MultiplierSelectedBirthday = evt.OfferType == OfferTypes.Multiplier;
            }
            else
            {
                _productsYBirthday = new List<CampaignProduct>();
                SelectedOfferTypeBirthday = OfferTypes.PercentDiscount;
                DiscountSelectedBirthday = true;
            }

            // SetProperty runs its callback only when the value actually changes. If the loaded
            // type equals the field's current value, the setter will not have rebuilt the text, so
            // both methods are called here explicitly.
            SignupOfferTypeChanged();
            BirthdayOfferTypeChanged();
            CheckDetailsFilled();

            base.Initialize(parameters);
        }

        /// <summary>
        /// Receives the product list chosen on the product picker page when navigation returns
        /// here. Each key is the same string that the matching SelectProducts method passes as
        /// "For".
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // The "is { }" pattern matches only a non-null list, so a return that carries no
            // products leaves the current selection unchanged.
            if (parameters.GetValue<List<CampaignProduct>>("ProductsYSignup") is { } productsSignup)
            {
                // Copied again, so the picker's list and this view model's list do not share later
                // changes.
                _productsYSignup = productsSignup.ToList();
                SignupOfferTypeChanged();
            }

            if (parameters.GetValue<List<CampaignProduct>>("ProductsYBirthday") is { } productsBirthday)
            {
                _productsYBirthday = productsBirthday.ToList();
                BirthdayOfferTypeChanged();
            }

            base.OnNavigatedTo(parameters);
        }
        #endregion

        #region private methods
        /// <summary>
        /// async void, because it is a command handler; every exception is caught inside so none
        /// escapes to the caller.
        /// </summary>
        private async void Save()
        {
            try
            {
                // Disabling navigation turns off every command that observes CanNavigate while the
                // dialogs and the request are running. The finally block turns it back on, even
                // when the confirm dialog is cancelled and the method returns early.
                CanNavigate = false;

                if (!await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmSaveChanges, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo)) return;

                UserDialogs.Instance.ShowLoading();

                // Creates the list on the first save for a business that has no events yet.
                App.BusinessEntityConfiguration.Events ??= new List<Event>();
                // Removing before adding keeps at most one signup event in the list, however many
                // saves are made.
                App.BusinessEntityConfiguration.Events.RemoveAll(c => c.Type == EventTypes.Signup);
                // Products are sent only for a Free offer; any other type is saved with an empty
                // product list, even if products were chosen earlier.
                App.BusinessEntityConfiguration.Events.Add(new Event
                {
                    OfferType = SelectedOfferTypeSignup,
                    OfferValue = _yvalSignup,
                    ProductsY = SelectedOfferTypeSignup == OfferTypes.Free ? _productsYSignup.ToList() : new List<CampaignProduct>(),
                    Type = EventTypes.Signup
                });

                App.BusinessEntityConfiguration.Events.RemoveAll(c => c.Type == EventTypes.Birthday);
                App.BusinessEntityConfiguration.Events.Add(new Event
                {
                    OfferType = SelectedOfferTypeBirthday,
                    OfferValue = _yvalBirthday,
                    ProductsY = SelectedOfferTypeBirthday == OfferTypes.Free ? _productsYBirthday.ToList() : new List<CampaignProduct>(),
                    Type = EventTypes.Birthday
                });
                
                // The in-memory configuration already holds the new events at this point. It keeps
                // them if this request throws or returns null.
                var response = await ServiceClient.PostAsync<BusinessEntity, BusinessEntity>(
                    MethodOperations.Post, "Post",
                    "{0}/Business/SaveBusiness",
                    App.BusinessEntityConfiguration, LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();

                // On a null response there is no success alert, and the local configuration is not
                // replaced.
                if (response != null)
                {
                    App.BusinessEntityConfiguration = response;
                    await UserDialogs.Instance.AlertAsync(AppMessages.SaveChangesSuccess, AppResources.StringInfo, AppResources.StringOK);
                }
            }
            catch (Exception ex)
            {
                // Hides the loading indicator here as well, because an exception thrown by the
                // post skips the HideLoading call in the try block.
                UserDialogs.Instance.HideLoading();

                // With network access, the error is reported to App Center Crashes and its message
                // is shown. Without network access, the generic offline message is shown instead.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Rebuilds the signup display text from the offer type, the decimal value and the product
        /// list, and sets the flag for the current type. It does not clear the other type flags.
        /// </summary>
        private void SignupOfferTypeChanged()
        {
            // Hidden first, so that only the Free branch shows the product row.
            ShowProductYSignup = false;

            switch (SelectedOfferTypeSignup)
            {
                case OfferTypes.Cash:
                    CashSelectedSignup = true;
                    // "C0" formats the value as currency in the current culture, with no decimals;
                    // for example 5 becomes the culture's currency symbol with 5.
                    YValueSignup = _yvalSignup.ToString("C0");
                    break;
                case OfferTypes.Free:
                    FreeSelectedSignup = true;
                    // A value above zero is shown as a count before the Free text, for example 2
                    // becomes "2 " followed by the Free text; zero or less shows the Free text
                    // alone.
                    YValueSignup = _yvalSignup > decimal.Zero ? $"{_yvalSignup} {AppResources.Free}" : AppResources.Free;
                    ShowProductYSignup = true;
                    // No products gives the select-product prompt, two or more give the formatted
                    // count text, and exactly one gives that product's description.
                    StringProductYSignup = !_productsYSignup.Any() ? AppResources.StringSelectProduct : _productsYSignup.Count > 1 ? string.Format(AppResources.StringProductsSelected, _productsYSignup.Count) : _productsYSignup.First().Description;
                    break;
                case OfferTypes.Multiplier:
                    MultiplierSelectedSignup = true;
                    YValueSignup = $"{_yvalSignup}x";
                    break;
                case OfferTypes.PercentDiscount:
                    DiscountSelectedSignup = true;
                    YValueSignup = $"{_yvalSignup}% {AppResources.StringOff}";
                    break;
                case OfferTypes.Points:
                    PointsSelectedSignup = true;
                    YValueSignup = _yvalSignup.ToString("N0");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Opens the product picker page with the current signup products. Its result comes back
        /// through OnNavigatedTo under the key passed as "For".
        /// </summary>
        private async void SelectProductsYSignup()
        {
            CanSelectProduct = false;

            // The category defaults to Product when no product is selected yet; otherwise it is
            // the first selected product's category.
            await NavigationService.NavigateAsync("SelectProductsPage", new NavigationParameters
            {
                { "For", "ProductsYSignup" },
                { "ItemOnly", true },
                { "Category", _productsYSignup.FirstOrDefault()?.Category ?? CampaignProductCategories.Product },
                { "Products", _productsYSignup }
            });

            CanSelectProduct = true;
        }

        /// <summary>
        /// Adds one to the value with no upper limit, then refreshes the display text.
        /// </summary>
        private void IncreaseYValueSignup()
        {
            CanNavigate = false;

            _yvalSignup += 1M;
            
            SignupOfferTypeChanged();

            CanNavigate = true;
        }

        private void DecreaseYValueSignup()
        {
            CanNavigate = false;

            // The value never drops below 1: at 1 it stays 1, and 0.5 becomes 1, not -0.5.
            _yvalSignup = Math.Max(_yvalSignup - 1M, 1M);

            SignupOfferTypeChanged();

            CanNavigate = true;
        }

        /// <summary>
        /// Aims the keypad at the signup value and shows or hides it. The keypad always starts from
        /// "0", not from the current value.
        /// </summary>
        private void EditYValueSignup()
        {
            CanNavigate = false;

            // The Cash shortcuts are fixed amounts of 100, 200, 500 and 1000; for other types the
            // shortcut labels are empty.
            ShortCut1 = SelectedOfferTypeSignup == OfferTypes.Cash ? "100" : string.Empty;
            ShortCut2 = SelectedOfferTypeSignup == OfferTypes.Cash ? "200" : string.Empty;
            ShortCut3 = SelectedOfferTypeSignup == OfferTypes.Cash ? "500" : string.Empty;
            ShortCut4 = SelectedOfferTypeSignup == OfferTypes.Cash ? "1000" : string.Empty;
            KeypadValue = "0";
            // Clearing the birthday flag makes sure KeypadAction's OK commits to signup only.
            _yValueSignupEntry = true;
            _yValueBirthdayEntry = false;
            // Toggled rather than set to true, so a second tap closes the keypad without
            // committing anything.
            ShowKeypad = !ShowKeypad;

            CanNavigate = true;
        }

        /// <summary>
        /// The birthday counterpart of SignupOfferTypeChanged, with the same formats. Unlike the
        /// signup method, it does not touch the *SelectedBirthday flags; those are set only in
        /// Initialize.
        /// </summary>
        private void BirthdayOfferTypeChanged()
        {
            ShowProductYBirthday = false;

            switch (SelectedOfferTypeBirthday)
            {
                case OfferTypes.Cash:
                    YValueBirthday = _yvalBirthday.ToString("C0");
                    break;
                case OfferTypes.Free:
                    YValueBirthday = _yvalBirthday > decimal.Zero ? $"{_yvalBirthday} {AppResources.Free}" : AppResources.Free;
                    ShowProductYBirthday = true;
                    StringProductYBirthday = !_productsYBirthday.Any() ? AppResources.StringSelectProduct : _productsYBirthday.Count > 1 ? string.Format(AppResources.StringProductsSelected, _productsYBirthday.Count) : _productsYBirthday.First().Description;
                    break;
                case OfferTypes.Multiplier:
                    YValueBirthday = $"{_yvalBirthday}x";
                    break;
                case OfferTypes.PercentDiscount:
                    YValueBirthday = $"{_yvalBirthday}% {AppResources.StringOff}";
                    break;
                case OfferTypes.Points:
                    YValueBirthday = _yvalBirthday.ToString("N0");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Opens the product picker for the birthday products; OnNavigatedTo reads the result under
        /// "ProductsYBirthday".
        /// </summary>
        private async void SelectProductsYBirthday()
        {
            CanSelectProduct = false;

            await NavigationService.NavigateAsync("SelectProductsPage", new NavigationParameters
            {
                { "For", "ProductsYBirthday" },
                { "ItemOnly", true },
                { "Category", _productsYBirthday.FirstOrDefault()?.Category ?? CampaignProductCategories.Product },
                { "Products", _productsYBirthday }
            });

            CanSelectProduct = true;
        }

        /// <summary>
        /// Adds one to the birthday value with no upper limit.
        /// </summary>
        private void IncreaseYValueBirthday()
        {
            CanNavigate = false;

            _yvalBirthday += 1M;

            BirthdayOfferTypeChanged();

            CanNavigate = true;
        }

        private void DecreaseYValueBirthday()
        {
            CanNavigate = false;

            // Keeps the birthday value at 1 or more, the same way as the signup stepper.
            _yvalBirthday = Math.Max(_yvalBirthday - 1M, 1M);

            BirthdayOfferTypeChanged();

            CanNavigate = true;
        }

        /// <summary>
        /// Aims the keypad at the birthday value, clearing the signup flag so OK commits only here.
        /// </summary>
        private void EditYValueBirthday()
        {
            CanNavigate = false;

            ShortCut1 = SelectedOfferTypeBirthday == OfferTypes.Cash ? "100" : string.Empty;
            ShortCut2 = SelectedOfferTypeBirthday == OfferTypes.Cash ? "200" : string.Empty;
            ShortCut3 = SelectedOfferTypeBirthday == OfferTypes.Cash ? "500" : string.Empty;
            ShortCut4 = SelectedOfferTypeBirthday == OfferTypes.Cash ? "1000" : string.Empty;
            KeypadValue = "0";
            _yValueSignupEntry = false;
            _yValueBirthdayEntry = true;
            ShowKeypad = !ShowKeypad;

            CanNavigate = true;
        }

        /// <summary>
        /// Handles every keypad button. "OK" commits the typed value to whichever offer the entry
        /// flags point at, and "Clear" resets the typed value. Any other string is appended to the
        /// typed value.
        /// </summary>
        private void KeypadAction(string action)
        {
            // Equals is called on the argument itself, so the command expects a non-null
            // parameter.
            if (action.Equals("OK"))
            {
                if (_yValueSignupEntry)
                {
                    // A KeypadValue that does not parse as a decimal commits 1 instead.
                    _yvalSignup = decimal.TryParse(KeypadValue, out var yvalue) ? yvalue : 1M;
                    // SignupOfferTypeChanged on the next line then rewrites this text in the
                    // format of the current offer type.
                    YValueSignup = _yvalSignup.ToString("0.00");
                    SignupOfferTypeChanged();
                }
                else if (_yValueBirthdayEntry)
                {
                    _yvalBirthday = decimal.TryParse(KeypadValue, out var yvalue) ? yvalue : 1M;
                    YValueBirthday = _yvalBirthday.ToString("0.00");
                    BirthdayOfferTypeChanged();
                }

                // Closes the keypad and resets the typed value whether or not either entry flag
                // was set.
                ShowKeypad = false;
                KeypadValue = "0";
                return;
            }

            // Clear only resets the digits; the keypad stays open and no value is committed.
            if (action.Equals("Clear"))
            {
                KeypadValue = "0";
                return;
            }

            try
            {
                // A lone "0" is replaced rather than extended, so "0" then "7" gives "7", not
                // "07"; then "2" gives "72".
                var strvalue = KeypadValue == "0" ? action : KeypadValue + action;

                // double.TryParse uses the current culture. Any input it rejects resets the typed
                // value to "0" rather than keeping the earlier digits.
                if (!double.TryParse(strvalue, out _))
                {
                    KeypadValue = "0";
                }
                else
                {
                    KeypadValue = strvalue;
                }
            }
            catch
            {
                KeypadValue = "0";
            }
        }

        /// <summary>
        /// Always reports the details as filled; no field is checked.
        /// </summary>
        private void CheckDetailsFilled()
        {
            IsDetailsFilled = true;
        }
        #endregion

        #region public properties

        /// <summary>
        /// Change-notifying wrapper around _isDetailsFilled, so bindings update when
        /// CheckDetailsFilled sets it.
        /// </summary>
        public bool IsDetailsFilled
        {
            get { return _isDetailsFilled; }
            set { this.SetProperty(ref _isDetailsFilled, value); }
        }

        /// <summary>
        /// Drives whether the keypad is visible; the EditYValue methods and KeypadAction change it.
        /// </summary>
        public bool ShowKeypad
        {
            get { return _showKeypad; }
            set { this.SetProperty(ref _showKeypad, value); }
        }

        public bool ShowProductYSignup
        {
            get { return _showProductYSignup; }
            set { this.SetProperty(ref _showProductYSignup, value); }
        }

        public bool CashSelectedSignup
        {
            get { return _cashSelectedSignup; }
            set { this.SetProperty(ref _cashSelectedSignup, value); }
        }

        public bool DiscountSelectedSignup
        {
            get { return _discountSelectedSignup; }
            set { this.SetProperty(ref _discountSelectedSignup, value); }
        }

        public bool FreeSelectedSignup
        {
            get { return _freeSelectedSignup; }
            set { this.SetProperty(ref _freeSelectedSignup, value); }
        }

        public bool PointsSelectedSignup
        {
            get { return _pointsSelectedSignup; }
            set { this.SetProperty(ref _pointsSelectedSignup, value); }
        }

        public bool MultiplierSelectedSignup
        {
            get { return _multiplierSelectedSignup; }
            set { this.SetProperty(ref _multiplierSelectedSignup, value); }
        }

        /// <summary>
        /// Formatted signup value bound by the view; the numeric value is kept in _yvalSignup.
        /// </summary>
        public string YValueSignup
        {
            get { return _yvalueSignup; }
            set { this.SetProperty(ref _yvalueSignup, value); }
        }

        public bool ShowProductYBirthday
        {
            get { return _showProductYBirthday; }
            set { this.SetProperty(ref _showProductYBirthday, value); }
        }

        public bool CashSelectedBirthday
        {
            get { return _cashSelectedBirthday; }
            set { this.SetProperty(ref _cashSelectedBirthday, value); }
        }

        public bool DiscountSelectedBirthday
        {
            get { return _discountSelectedBirthday; }
            set { this.SetProperty(ref _discountSelectedBirthday, value); }
        }

        public bool FreeSelectedBirthday
        {
            get { return _freeSelectedBirthday; }
            set { this.SetProperty(ref _freeSelectedBirthday, value); }
        }

        public bool PointsSelectedBirthday
        {
            get { return _pointsSelectedBirthday; }
            set { this.SetProperty(ref _pointsSelectedBirthday, value); }
        }

        public bool MultiplierSelectedBirthday
        {
            get { return _multiplierSelectedBirthday; }
            set { this.SetProperty(ref _multiplierSelectedBirthday, value); }
        }

        public string YValueBirthday
        {
            get { return _yvalueBirthday; }
            set { this.SetProperty(ref _yvalueBirthday, value); }
        }

        public string ShortCut1
        {
            get { return _shortCut1; }
            set { this.SetProperty(ref _shortCut1, value); }
        }

        public string ShortCut2
        {
            get { return _shortCut2; }
            set { this.SetProperty(ref _shortCut2, value); }
        }

        public string ShortCut3
        {
            get { return _shortCut3; }
            set { this.SetProperty(ref _shortCut3, value); }
        }

        public string ShortCut4
        {
            get { return _shortCut4; }
            set { this.SetProperty(ref _shortCut4, value); }
        }

        /// <summary>
        /// The keypad's typed string. KeypadAction appends to it and resets it, and it is parsed
        /// only on OK.
        /// </summary>
        public string KeypadValue
        {
            get { return _keypadValue; }
            set { this.SetProperty(ref _keypadValue, value); }
        }

        public string StringProductYSignup
        {
            get { return _stringProductYSignup; }
            set { this.SetProperty(ref _stringProductYSignup, value); }
        }

        /// <summary>
        /// Setting a different type runs SignupOfferTypeChanged, so the display text follows the
        /// new type. Setting the same value again runs nothing.
        /// </summary>
        public OfferTypes SelectedOfferTypeSignup
        {
            get { return _selectedOfferTypeSignup; }
            set { this.SetProperty(ref _selectedOfferTypeSignup, value, SignupOfferTypeChanged); }
        }

        public string StringProductYBirthday
        {
            get { return _stringProductYBirthday; }
            set { this.SetProperty(ref _stringProductYBirthday, value); }
        }

        /// <summary>
        /// Setting a different birthday type runs BirthdayOfferTypeChanged through the SetProperty
        /// callback.
        /// </summary>
        public OfferTypes SelectedOfferTypeBirthday
        {
            get { return _selectedOfferTypeBirthday; }
            set { this.SetProperty(ref _selectedOfferTypeBirthday, value, BirthdayOfferTypeChanged); }
        }

        #endregion
    }
}
