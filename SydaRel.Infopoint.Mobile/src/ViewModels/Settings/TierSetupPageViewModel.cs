/*
 * Edits one points tier held in App.BusinessEntityConfiguration.Tiers, or creates a new one when
 * no tier arrives in the navigation parameters. Initialize copies the tier into string-bound
 * properties, and each text setter reruns CheckDetailsFilled, which parses the text to set
 * IsDetailsFilled. Save rejects point ranges that overlap other tiers, asks for confirmation,
 * writes the parsed values into the tier inside the shared configuration and posts the whole
 * business entity. DeleteTier removes the tier by Level and posts the same way. Both replace
 * App.BusinessEntityConfiguration with the server's response and go back only when a response
 * arrives.
 */
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views.Settings;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Linq;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels.Settings
{
    public class TierSetupPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only by CheckDetailsFilled, so it follows whatever the field setters last changed.
        /// </summary>
        bool _isDetailsFilled;
        public bool IsDetailsFilled
        {
            get => _isDetailsFilled;
            set => SetProperty(ref _isDetailsFilled, value);
        }
        /// <summary>
        /// True only when editing an existing tier that is not the default; a new tier can never be
        /// deleted from here.
        /// </summary>
        bool _canDelete;
        public bool CanDelete
        {
            get => _canDelete;
            set => SetProperty(ref _canDelete, value);
        }
        bool _default;
        public bool Default
        {
            get => _default;
            set
            {
                // Changing Default also reruns CheckDetailsFilled, although that check does not
                // read Default.
                SetProperty(ref _default, value, () => { CheckDetailsFilled(); });
            }
        }
        string _name;
        public string Name
        {
            get => _name;
            set
            {
                SetProperty(ref _name, value, () => { CheckDetailsFilled(); });
            }
        }
        string _level;
        public string Level
        {
            get => _level;
            set
            {
                SetProperty(ref _level, value, () => { CheckDetailsFilled(); });
            }
        }
        string _cardColor;
        public string CardColor
        {
            get => _cardColor;
            set
            {
                SetProperty(ref _cardColor, value, () => { CheckDetailsFilled(); });
            }
        }
        /// <summary>
        /// Kept as text for entry binding; Save and CheckDetailsFilled each parse it with
        /// int.TryParse.
        /// </summary>
        string _rangeStart;
        public string RangeStart
        {
            get => _rangeStart;
            set
            {
                SetProperty(ref _rangeStart, value, () => { CheckDetailsFilled(); });
            }
        }
        string _rangeEnd;
        public string RangeEnd
        {
            get => _rangeEnd;
            set
            {
                SetProperty(ref _rangeEnd, value, () => { CheckDetailsFilled(); });
            }
        }
        string _earnRatio;
        public string EarnRatio
        {
            get => _earnRatio;
            set
            {
                SetProperty(ref _earnRatio, value, () => { CheckDetailsFilled(); });
            }
        }
        public DelegateCommand CommandSave { get; set; }
        public DelegateCommand CommandDelete { get; set; }

        /// <summary>
        /// Set false when editing the default tier, so the default flag cannot be switched off
        /// there; a new tier keeps the field's initial false.
        /// </summary>
        bool _isDefaultEnabled;
        public bool IsDefaultEnabled 
        {
            get => _isDefaultEnabled;
            set => SetProperty(ref _isDefaultEnabled, value);
        }

        string _redemptionRatio;
        public string RedemptionRatio
        {
            get => _redemptionRatio;
            set
            {
                SetProperty(ref _redemptionRatio, value, () => { CheckDetailsFilled(); });
            }
        }

        string _expiryDays;
        public string ExpiryDays
        {
            get => _expiryDays;
            set
            {
                SetProperty(ref _expiryDays, value, () => { CheckDetailsFilled(); });
            }
        }

        public TierSetupPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            // ObservesCanExecute ties both commands to CanNavigate, so while Save or DeleteTier
            // runs with CanNavigate false, further taps are ignored.
            CommandSave = new DelegateCommand(Save).ObservesCanExecute(() => CanNavigate);
            CommandDelete = new DelegateCommand(DeleteTier).ObservesCanExecute(() => CanNavigate);
            // Read once from the branch current at construction.
            IsIndianBusiness = App.Branch.IsBusinessCountryIndia();
        }



        public override void Initialize(INavigationParameters parameters)
        {
            // GetValue gives null when no tier was passed, and that null selects the new-tier path
            // below and in Save.
            _tier = parameters.GetValue<Tier>(AppNavigationParameters.Tier);
            if (_tier is not null)
            {
                CanDelete = !_tier.Default;
                IsDefaultEnabled = !_tier.Default;
                Default = _tier.Default;
                Name = _tier.Name;
                Level = _tier.Level;
                CardColor = _tier.CardColor;
                // Point values are shown as whole numbers and ratios with two decimals, e.g. a
                // ratio of 1.5 shows as "1.50".
                RangeStart = _tier.PointsRangeStart.ToString("0");
                RangeEnd = _tier.PointsRangeEnd.ToString("0");
                ExpiryDays = _tier.PointsExpiryDays.ToString("0");
                EarnRatio = _tier.PointsEarnRatio.ToString("0.00");
                RedemptionRatio = _tier.PointsRedemptionRatio.ToString("0.00");
            }
            else
            {
                CanDelete = false;
                // A new tier starts as default only when the business has no tiers yet.
                Default = !App.BusinessEntityConfiguration.Tiers.Any();
            }
            base.Initialize(parameters);
        }

        async void DeleteTier()
        {
            try
            {
                CanNavigate = false;
                // Deleting the default tier is refused before any prompt; the finally block still
                // restores CanNavigate.
                if (_tier.Default)
                {
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(Resx.AppMessages.CannotDeleteDefaultTier, Resx.AppResources.StringError, Resx.AppResources.StringOK);                   
                    return;
                }
                //Confirm
                if (!await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(Resx.AppMessages.ConfirmDeleteTier, Resx.AppResources.StringConfirm, Resx.AppResources.StringYes, Resx.AppResources.StringNo))
                {
                    return;
                }
                //Save
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading();
                // Removes every tier sharing this Level from the shared list before the post, so
                // the local list stays without them even if the request throws or returns null.
                App.BusinessEntityConfiguration.Tiers.RemoveAll(c => c.Level == _tier.Level);
                // The doubled braces leave a literal "{0}" at the start of the path; the whole
                // business entity is posted with the device token.
                var response = await ServiceClient.PostAsync<BusinessEntity, BusinessEntity>(MethodOperations.Post, "Post", $"{{0}}/{ServiceConstants.Business}/{ServiceConstants.SaveBusiness}", App.BusinessEntityConfiguration, LocalSettings.DeviceInfo.Token);
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                // A null response leaves the user on this page with no message.
                if (response is not null)
                {
                    App.BusinessEntityConfiguration = response;
                    await NavigationService.GoBackAsync();
                }
            }
            catch (Exception exc)
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                // Exceptions go to App Center crash tracking only when internet access is
                // reported; otherwise an offline alert is shown instead.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(exc);
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(exc.Message);
                }
                else
                {
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(Resx.AppMessages.ErrorNoInternetAccess, Resx.AppResources.StringOffline, Resx.AppResources.StringOK);
                }
            }
            finally
            {
                CanNavigate = true;
            }
        }

        async void Save()
        {         
            try
            {
                CanNavigate = false;
                // A failed parse leaves 0, so an empty start is treated as 0 in the overlap test
                // and saved as 0.
                _ = int.TryParse(RangeStart, out int start);
                _ = int.TryParse(RangeEnd, out int end);
                //Check if range not overlapped
                if (App.BusinessEntityConfiguration.Tiers
                   .Where(c => c.Level != (_tier?.Level ?? string.Empty))
                   .Any(c => start >= c.PointsRangeStart && start <= c.PointsRangeEnd ||
                             end >= c.PointsRangeStart && end <= c.PointsRangeEnd ||
                             start <= c.PointsRangeStart && end >= c.PointsRangeEnd))
                {
                    // Reached when any other tier's inclusive range holds start or end, or lies
                    // wholly inside start..end. The tier being edited is left out by matching its
                    // Level, and a new tier compares against the empty string. Example: existing
                    // 100–199 with new 150–300 overlaps on start, 199–300 overlaps because bounds
                    // are inclusive, and 200–300 passes.
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(Resx.AppMessages.TierRangeOverlap, Resx.AppResources.StringError, Resx.AppResources.StringOK);
                    return;
                }
                //Confirm
                if (!await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(Resx.AppMessages.ConfirmSaveChanges, Resx.AppResources.StringConfirm, Resx.AppResources.StringYes, Resx.AppResources.StringNo))
                {
                    return;
                }
                //Save
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading();
                if (_tier is null)
                {
                    // A new tier gets its trimmed Level here and joins the shared list before the
                    // post. Lookups elsewhere match on Level, and an edit never changes it.
                    _tier = new Tier() { Level = Level?.Trim() };
                    App.BusinessEntityConfiguration.Tiers.Add(_tier);
                }
                else
                {
                    // Looks the tier up again by Level in the current configuration, because the
                    // passed object may not be the instance held in that list. If none matches,
                    // the next assignment throws and the catch shows the message.
                    _tier = App.BusinessEntityConfiguration.Tiers.Find(c => c.Level == _tier.Level);
                }
                if (Default)
                {
                    // Clears the flag on every tier, the edited one included, so after the
                    // assignment below only this tier is default.
                    App.BusinessEntityConfiguration.Tiers.ForEach(c => { c.Default = false; });
                }
                else if (!App.BusinessEntityConfiguration.Tiers.Any())
                {
                    Default = true;
                }
                _tier.CardColor = CardColor?.Trim();
                _tier.Default = Default;
                _tier.Name = Name?.Trim();
                _tier.PointsEarnRatio = decimal.TryParse(EarnRatio, out decimal earnRatio) ? earnRatio : 0;
                // Unparseable ratios fall back to 0 and unparseable expiry to 30 days.
                _tier.PointsExpiryDays = int.TryParse(ExpiryDays, out int expiryDays) ? expiryDays : 30;
                _tier.PointsRangeEnd = end;
                _tier.PointsRangeStart = start;
                _tier.PointsRedemptionRatio = decimal.TryParse(RedemptionRatio, out decimal redeemRatio) ? redeemRatio : 0;
                var response = await ServiceClient.PostAsync<BusinessEntity, BusinessEntity>(MethodOperations.Post, "Post", $"{{0}}/{ServiceConstants.Business}/{ServiceConstants.SaveBusiness}", App.BusinessEntityConfiguration, LocalSettings.DeviceInfo.Token);
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                // On success the user is told, then sent back; the tier list rebuilds itself when
                // it is shown again.
                if (response is not null)
                {
                    App.BusinessEntityConfiguration = response;
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(Resx.AppMessages.SaveChangesSuccess, Resx.AppResources.StringInfo, Resx.AppResources.StringOK);
                    await NavigationService.GoBackAsync();
                }
            }
            catch (Exception exc)
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(exc);
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(exc.Message);
                }
                else
                {
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(Resx.AppMessages.ErrorNoInternetAccess, Resx.AppResources.StringOffline, Resx.AppResources.StringOK);
                }
            }
            finally
            {
                CanNavigate = true;
            }
        }
        /// <summary>
        /// Requires non-blank Name, Level and CardColor, integer bounds with end strictly above
        /// start (100/100 fails, 100/199 passes), and positive expiry days. Both ratios must also
        /// be positive: they are parsed as double here while Save uses decimal. A new tier's Level
        /// must not equal any existing Level exactly, case-sensitively. Initialize sets _tier
        /// before the fields, so an edited tier passes that last test.
        /// </summary>
        void CheckDetailsFilled()
        {
            IsDetailsFilled = !string.IsNullOrWhiteSpace(Name) &&
                              !string.IsNullOrWhiteSpace(Level) &&
                              !string.IsNullOrWhiteSpace(CardColor) &&
                              int.TryParse(RangeStart, out int start)  &&
                              int.TryParse(RangeEnd, out int end)  &&
                              end > start &&
                              int.TryParse(ExpiryDays, out int exp) && exp > 0 &&
                              double.TryParse(EarnRatio, out double earnRatio) && earnRatio > 0 &&
                              double.TryParse(RedemptionRatio, out double redemptionRatio) && redemptionRatio > 0 &&
                              (_tier is not null || !App.BusinessEntityConfiguration.Tiers.Any(c => c.Level == Level));  
        }
        bool _isIndianBusiness;
        /// <summary>
        /// Null for a new tier until Save creates one; after Save it refers to the object in the
        /// shared tier list.
        /// </summary>
        Tier _tier;

        public bool IsIndianBusiness
        {
            get { return _isIndianBusiness; }
            set { SetProperty(ref _isIndianBusiness, value); }
        }
    }
}
