/*
 * Backs the page that creates, edits, views or approves an AMC plan. Initialize reads the plan and
 * the ReadOnly and Approve flags from the navigation parameters, copies the plan into
 * string-backed bindable properties, and builds the benefit and branch lists. OnNavigatedTo merges
 * in a benefit handed back from the benefit setup page. Setters route through SetProperty
 * callbacks that recompute price, total and tax amount and rerun CheckDetailsFilled, whose result
 * enables the save command. Save either posts the edited plan or an approval request, then caches
 * the returned plan list and navigates back asking for a refresh, with CanNavigate lowered around
 * each request.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels.AMC
{
    public class AMCPlanSetupPageViewModel : ViewModelBase
    {
        private string _name;
        private string _cost;
        private string _price;
        private string _taxPercent;
        private string _selectedDurationType;
        private string _status;
        private string _totalPrice;
        private string _taxAmount;
        private string _planDuration;
        private string _tandC;
        private string _buttonDescription;
        private bool _active;
        private bool _approve;
        /// <summary>
        /// True when no plan came in through navigation. It sends an empty Id and the IsNewAMCPlan
        /// flag in the save request, and it chooses between prefilled and default form values.
        /// </summary>
        private bool _isNewAMCPlan;
        private bool _isTaxIncluded;
        private bool _isDetailsFilled;
        private bool _isCustomerSignatureRequired;
        private bool _canEdit;
        private bool _readOnly;
        private bool _canEditActiveStatus;
        private int _benefitsCount;
        /// <summary>
        /// The plan passed in under the "AMCPlan" key, or null for a new plan. The approval request
        /// reads its Id, and the save request reads it when editing.
        /// </summary>
        private AMCPlan _amcPlan;
        public DelegateCommand CommandSave { get; set; }
        public DelegateCommand CommandCancel { get; set; }
        public DelegateCommand CommandNewBenefit { get; set; }
        public DelegateCommand<AMCBenefitViewModel> CommandViewBenefit { get; set; }
        public DelegateCommand<AMCBenefitViewModel> CommandDeleteAMCPlanBenefit { get; set; }
        public DelegateCommand CommandShowPopup { get; set; }
        public DelegateCommand CommandCloseTaxCalculation { get; set; }
        public DelegateCommand<BranchSelection> CommandToggleBranchSelection { get; set; }
        private ObservableCollection<AMCBenefitViewModel> _benefits = new ObservableCollection<AMCBenefitViewModel>();
        private List<string> _amcDurations = new List<string>();
        private ObservableCollection<BranchSelection> _branches = new ObservableCollection<BranchSelection>();

        public AMCPlanSetupPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            // The picker offers the enum member names, so any value chosen from it can be turned
            // back into AMCDurationType with Enum.Parse when saving.
            foreach (var item in Enum.GetValues(typeof(AMCDurationType)))
            {
                AMCDurations.Add(item.ToString());
            }
            // Save is enabled only while IsDetailsFilled is true. Every other command follows
            // CanNavigate, so all of them disable together while a navigation or request is
            // running.
            CommandSave = new DelegateCommand(Save).ObservesCanExecute(() => IsDetailsFilled);
            CommandShowPopup = new DelegateCommand(ShowPopup).ObservesCanExecute(() => CanNavigate);
            CommandCloseTaxCalculation = new DelegateCommand(CloseTaxCalculation).ObservesCanExecute(() => CanNavigate);
            CommandToggleBranchSelection = new DelegateCommand<BranchSelection>(ToggleBranchSelection).ObservesCanExecute(() => CanNavigate);
            CommandNewBenefit = new DelegateCommand(NewBenefit).ObservesCanExecute(() => CanNavigate);
            CommandDeleteAMCPlanBenefit = new DelegateCommand<AMCBenefitViewModel>(DeleteAMCPlanBenefit).ObservesCanExecute(() => CanNavigate);
            CommandViewBenefit = new DelegateCommand<AMCBenefitViewModel>(ViewAMCPlanBenefit).ObservesCanExecute(() => CanNavigate);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            _amcPlan = parameters.GetValue<AMCPlan>("AMCPlan");
            // A missing key yields the default for bool, so both ReadOnly and approve mode are off
            // unless the caller passes them.
            ReadOnly = parameters.GetValue<bool>("ReadOnly");
            _approve = parameters.GetValue<bool>("Approve");
            _isNewAMCPlan = _amcPlan == null;
            ButtonDescription = _approve ? AppResources.StringApprove : AppResources.StringSave;
            if (!_isNewAMCPlan)
            {
                // An existing plan is editable only when it is neither read-only nor opened for
                // approval. Changing the active flag also needs an admin, either through App.Admin
                // or the stored user's role.
                CanEdit = !ReadOnly && !_approve;
                CanEditActiveStatus = (App.Admin || (LocalSettings.User != null && LocalSettings.User.Role == UserRoles.Admin)) && CanEdit;
                Name = _amcPlan.Name;
                SelectedDurationType = _amcPlan.DurationType.ToString();
                Active = _amcPlan.Active;
                // Price is assigned before TaxPercent. OnChangePrice therefore first computes
                // TotalPrice with no tax rate, and setting TaxPercent next runs OnChangeTax, which
                // recomputes TotalPrice and TaxAmount with the real rate.
                PlanDuration = _amcPlan.PlanDuration.ToString();
                Benefits.Clear();
                Cost = _amcPlan.Cost.ToString();
                Price = _amcPlan.Price.ToString();
                TaxPercent = _amcPlan.TaxPercent.ToString();
                TandC = _amcPlan.TandC;
                IsCustomerSignatureRequired = _amcPlan.IsCustomerSignatureRequired;
            }
            else
            {
                CanEdit = true;
                Active = true;
                // A new plan starts editable, active and measured in years. Its price fields stay
                // empty until the user types.
                SelectedDurationType = AMCDurationType.Years.ToString();
            }
            PopulateBenefits();

            if (!_isNewAMCPlan)
            {

                // Every configured branch is listed. Only those whose id appears in the plan's
                // ApplicableBranches start out ticked.
                foreach (var item in App.BusinessEntityConfiguration.BranchLocations)
                {
                    Branches.Add(new BranchSelection() { Selected = _amcPlan.ApplicableBranches.Contains(item.BranchId), BranchId = item.BranchId, BranchName = item.BranchName });
                }
            }
            else
            {
                foreach (var item in App.BusinessEntityConfiguration.BranchLocations)
                {
                    Branches.Add(new BranchSelection() { Selected = false, BranchId = item.BranchId, BranchName = item.BranchName });
                }
            }
            // The field setters above already ran CheckDetailsFilled, but that was before the
            // benefits and branches were filled in. This final pass sees the complete form.
            CalculateBenefitCount();
            CheckDetailsFilled();
            base.Initialize(parameters);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // A read-only page ignores returned benefits and does not revalidate.
            if (!ReadOnly)
            {
                var benefit = parameters.GetValue<AMCPlanBenefit>("AMCPlanBenefit");
                if (benefit != null)
                {
                    // A benefit returned with an existing BenefitId replaces the old entry.
                    // Because the new view model is added at the end, an edited benefit moves to
                    // the bottom of the list. An unknown id is simply appended.
                    if (Benefits.FirstOrDefault(b => b.BenefitId == benefit.BenefitId) != null)
                    {
                        Benefits.Remove(Benefits.FirstOrDefault(b => b.BenefitId == benefit.BenefitId));
                    }
                    Benefits.Add(new AMCBenefitViewModel(benefit));
                }
                CalculateBenefitCount();
                CheckDetailsFilled();
            }
            base.OnNavigatedTo(parameters);
        }

        #region Private Methods

        private void PopulateBenefits()
        {
            // Without a plan, or a plan with no benefits, the existing list is left untouched.
            if (_amcPlan?.Benefits != null)
            {
                Benefits.Clear();
                foreach (var item in _amcPlan.Benefits)
                {
                    Benefits.Add(new AMCBenefitViewModel(item));
                }
            }
        }

        /// <summary>
        /// Adding to or removing from Benefits does not go through the Benefits setter, so any code
        /// that changes the collection calls this to refresh the count and revalidate.
        /// </summary>
        private void CalculateBenefitCount()
        {
            BenefitsCount = Benefits.Count;
            CheckDetailsFilled();
        }

        private void ShowPopup()
        {
            // While IsTaxIncluded is true, editing TotalPrice derives Price. While it is false,
            // editing Price derives TotalPrice.
            IsTaxIncluded = true;
        }

        private void CloseTaxCalculation()
        {
            IsTaxIncluded = false;
        }

        private void ToggleBranchSelection(BranchSelection branch)
        {
            // Branch selection is part of the validation rule, so flipping a branch is followed by
            // a recheck.
            branch.Selected = !branch.Selected;
            CheckDetailsFilled();
        }

        private async void NewBenefit()
        {
            CanNavigate = false;
            // CanNavigate stays false until the navigation task completes, which blocks a second
            // tap from opening another benefit page.
            await NavigationService.NavigateAsync(nameof(Views.AMC.AMCBenefitSetupPage));
            CanNavigate = true;
        }

        private async Task ProcessAMCPlanApproval()
        {
            try
            {
                CanNavigate = false;
                var isConfirm = await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmApproveAMCPlan, AppResources.StringConfirm, AppResources.StringOK, AppResources.StringCancel);
                // Returning here still runs the finally block, so cancelling the confirmation
                // restores CanNavigate.
                if (!isConfirm)
                    return;

                UserDialogs.Instance.ShowLoading();
                // The server answers with a list of plans, which SetResponse caches. A null
                // response shows no message and leaves the page open.
                var response = await ServiceClient.PostAsync<AMCPlanApproveRequest, List<AMCPlan>>(MethodOperations.Post, "Post", "{0}/AMC/Approve", new AMCPlanApproveRequest()
                {
                    PlanId = _amcPlan.Id,
                    BusinessId = App.BusinessEntityConfiguration.BusinessId,
                    LastModifiedUserId = LocalSettings.User?.Id
                }, LocalSettings.DeviceInfo.Token);
                UserDialogs.Instance.HideLoading();
                if (response != null)
                {
                    var message = string.Format(AppMessages.AMCPlanApproveSuccess, _amcPlan?.Name);
                    SetResponse(response, message);
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                // With network access, the exception is reported to App Center and its message is
                // shown. Without it, a generic offline alert is shown instead.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(ex);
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
        /// This caches the returned plans in LocalSettings.AMCPlans, shows the message, then goes
        /// back with Refresh set to true so the previous page can reload. Because it is async void
        /// and called without await, the caller carries on, including its finally block, as soon as
        /// the alert starts.
        /// </summary>
        private async void SetResponse(List<AMCPlan> response, string message)
        {
            LocalSettings.AMCPlans = response;
            await UserDialogs.Instance.AlertAsync(message, AppResources.StringInfo, AppResources.StringOK);
            await NavigationService.GoBackAsync(new NavigationParameters()
            {
                { "Refresh", true }
            });
        }

        private async void Save()
        {
            CanNavigate = false;
            // The same button saves or approves, depending on the Approve flag read in Initialize,
            // which also chose the button's caption.
            if (!_approve)
            {
                await ProcessSaveAMCPlan();
            }
            else
            {
                await ProcessAMCPlanApproval();
            }
            CanNavigate = true;
        }

        private async Task ProcessSaveAMCPlan()
        {
            try
            {
                CanNavigate = false;
                var isConfirm = await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmSaveAMCPlan, AppResources.StringConfirm, AppResources.StringOK, AppResources.StringCancel);
                if (!isConfirm)
                    return;

                List<AMCPlanBenefit> benefits = new List<AMCPlanBenefit>();
                foreach (var item in Benefits)
                {
                    // This cast turns each view model back into the AMCPlanBenefit sent to the
                    // server.
                    benefits.Add((AMCPlanBenefit)item);
                }
                UserDialogs.Instance.ShowLoading();
                // Every save is sent as NotApproved. Text that does not parse falls back as
                // follows: Cost and TaxPercent become 0, Price becomes 1 and PlanDuration becomes
                // 1. Enum.Parse throws if SelectedDurationType is not a member name, and the catch
                // below handles that.
                AMCPlan request = new AMCPlan
                {
                    Id = _isNewAMCPlan ? string.Empty : _amcPlan.Id,
                    BusinessId = App.BusinessEntityConfiguration.Id,
                    Active = Active,
                    Status = AMCPlanStatus.NotApproved,
                    Benefits = benefits ?? new List<AMCPlanBenefit>(),
                    Cost = decimal.TryParse(Cost, out decimal cost) ? cost : decimal.Zero,
                    Price = decimal.TryParse(Price, out decimal price) ? price : decimal.One,
                    PlanDuration = int.TryParse(PlanDuration, out int planDuration) ? planDuration : 1,
                    TaxPercent = decimal.TryParse(TaxPercent, out decimal taxPercent) ? taxPercent : decimal.Zero,
                    Name = Name,
                    DurationType = (AMCDurationType)Enum.Parse(typeof(AMCDurationType), SelectedDurationType),
                    ApplicableBranches = Branches.Where(c => c.Selected)?.Select(c => c.BranchId)?.ToList() ?? new List<string>(),
                    TandC = TandC,
                    IsCustomerSignatureRequired = IsCustomerSignatureRequired
                };
                var response = await ServiceClient.PostAsync<AMCPlanSaveRequest, List<AMCPlan>>(MethodOperations.Post, "Post", "{0}/AMC/Save", new AMCPlanSaveRequest()
                {
                    IsNewAMCPlan = _isNewAMCPlan,
                    AMCPlan = request
                }, LocalSettings.DeviceInfo.Token);
                UserDialogs.Instance.HideLoading();
                if (response != null)
                {
                    SetResponse(response, AppMessages.SaveChangesSuccess);
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(ex);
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

        private async void ViewAMCPlanBenefit(AMCBenefitViewModel benefitViewModel)
        {
            CanNavigate = false;
            await NavigationService.NavigateAsync(nameof(Views.AMC.AMCBenefitSetupPage), new NavigationParameters()
            {
                { "AMCPlanBenefit", benefitViewModel },
                { "ReadOnly", ReadOnly }
            });
            CanNavigate = true;
        }

        private void DeleteAMCPlanBenefit(AMCBenefitViewModel benefitViewModel)
        {
            // Revalidation comes after CanNavigate is restored, because CheckDetailsFilled forces
            // IsDetailsFilled to false whenever CanNavigate is false.
            CanNavigate = false;
            if (benefitViewModel != null)
            {
                Benefits.Remove(benefitViewModel);
            }
            CanNavigate = true;
            CalculateBenefitCount();
        }

        private void OnChangeTotalPrice()
        {
            // This only runs in tax-included mode, so setting TotalPrice from OnChangePrice does
            // not bounce back into a Price change.
            if (IsTaxIncluded)
            {
                decimal price = decimal.TryParse(TaxPercent, out decimal taxPercent) ? taxPercent : decimal.Zero;
                decimal totalPrice = decimal.TryParse(TotalPrice, out decimal tp) ? tp : decimal.Zero;
                // This backs the net price out of a gross figure. For example, a total of 100 at
                // 18 percent gives 100 / 118 * 100 = 84.7457..., shown as 84.75, with a tax amount
                // of 15.25. The tax amount is taken from the unrounded values.
                decimal actPrice = totalPrice / (price + 100) * 100;
                Price = actPrice.ToString("0.00");
                TaxAmount = (totalPrice - actPrice).ToString("0.00");
                CheckDetailsFilled();
            }
        }

        private void OnChangePrice()
        {
            if (!IsTaxIncluded)
            {
                decimal taxPercent = decimal.TryParse(TaxPercent, out decimal taxPercentVal) ? taxPercentVal : decimal.Zero;
                decimal price = decimal.TryParse(Price, out decimal priceVal) ? priceVal : decimal.Zero;
                // This adds tax to a net price. For example, a price of 100 at 18 percent gives
                // 118.00, with a tax amount of 18.00. An empty or unparsable price or rate counts
                // as 0.
                decimal totalPrice = price * (taxPercent + 100) / 100;
                TotalPrice = totalPrice.ToString("0.00");
                TaxAmount = (totalPrice - price).ToString("0.00");
                CheckDetailsFilled();
            }
        }

        /// <summary>
        /// A rate change recomputes whichever side is derived in the current mode and keeps the
        /// side the user entered. Setting Price here triggers OnChangePrice, which does nothing in
        /// tax-included mode, and setting TotalPrice triggers OnChangeTotalPrice, which does
        /// nothing otherwise.
        /// </summary>
        private void OnChangeTax()
        {
            decimal totalPrice = decimal.TryParse(TotalPrice, out decimal tp) ? tp : decimal.Zero;
            decimal taxPercent = decimal.TryParse(TaxPercent, out decimal taxPercentVal) ? taxPercentVal : decimal.Zero;
            decimal price = decimal.TryParse(Price, out decimal priceVal) ? priceVal : decimal.Zero;
            if (IsTaxIncluded)
            {
                price = totalPrice / (taxPercent + 100) * 100;
                Price = price.ToString("0.00");
            }
            else
            {
                totalPrice = price * (taxPercent + 100) / 100;
                TotalPrice = totalPrice.ToString("0.00");
            }
            TaxAmount = (totalPrice - price).ToString("0.00");
            CheckDetailsFilled();
        }

        private void CheckDetailsFilled()
        {
            // While a request or navigation is running, the form always reads as incomplete, which
            // keeps Save disabled.
            if (CanNavigate)
            {
                if (!_approve)
                {
                    // A savable plan needs all of the following: a name, a duration type, a price
                    // above 0, a duration of at least 1, at least one benefit, at least one ticked
                    // branch, and terms. Cost and tax are not checked.
                    IsDetailsFilled = !string.IsNullOrWhiteSpace(Name)
                    && !string.IsNullOrWhiteSpace(SelectedDurationType)
                    && double.TryParse(Price, out double price) && price > 0
                    && int.TryParse(PlanDuration, out int planDuration) && planDuration >= 1
                    && Benefits.Any()
                    && Branches.Any(b => b.Selected)
                    && !string.IsNullOrWhiteSpace(TandC);
                }
                else
                {
                    // In approve mode the fields are not checked, so Approve is enabled whenever
                    // CanNavigate is true.
                    IsDetailsFilled = true;
                }
            }
            else
            {
                IsDetailsFilled = false;
            }
        }

        #endregion Private Methods

        #region Properties

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                SetProperty(ref _name, value, CheckDetailsFilled);
            }
        }

        public string Cost
        {
            get
            {
                return _cost;
            }
            set
            {
                SetProperty(ref _cost, value, CheckDetailsFilled);
            }
        }

        public string Price
        {
            get
            {
                return _price;
            }
            set
            {
                // The callback passed to SetProperty runs only when the value actually changes.
                // Here it recomputes TotalPrice and TaxAmount in tax-excluded mode.
                SetProperty(ref _price, value, OnChangePrice);
            }
        }

        public string TaxPercent
        {
            get
            {
                return _taxPercent;
            }
            set
            {
                // A rate change goes through OnChangeTax, which recomputes the derived price
                // fields in both modes.
                SetProperty(ref _taxPercent, value, OnChangeTax);
            }
        }

        public string SelectedDurationType
        {
            get
            {
                return _selectedDurationType;
            }
            set
            {
                SetProperty(ref _selectedDurationType, value, CheckDetailsFilled);
            }
        }

        public string Status
        {
            get
            {
                return _status;
            }
            set
            {
                SetProperty(ref _status, value);
            }
        }

        public bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                SetProperty(ref _active, value);
            }
        }

        public ObservableCollection<AMCBenefitViewModel> Benefits
        {
            get
            {
                return _benefits;
            }
            // Replacing the whole collection revalidates the form. Changes made inside the
            // collection do not.
            set
            {
                SetProperty(ref _benefits, value, CheckDetailsFilled);
            }
        }

        public List<string> AMCDurations
        {
            get
            {
                return _amcDurations;
            }
            set
            {
                SetProperty(ref _amcDurations, value);
            }
        }

        public ObservableCollection<BranchSelection> Branches
        {
            get
            {
                return _branches;
            }
            set
            {
                SetProperty(ref _branches, value, CheckDetailsFilled);
            }
        }

        public string TotalPrice
        {
            get
            {
                return _totalPrice;
            }
            set
            {
                // In tax-included mode, a new total recomputes Price and TaxAmount.
                SetProperty(ref _totalPrice, value, OnChangeTotalPrice);
            }
        }

        public string TaxAmount
        {
            get
            {
                return _taxAmount;
            }
            set
            {
                SetProperty(ref _taxAmount, value);
            }
        }

        public bool IsTaxIncluded
        {
            get
            {
                return _isTaxIncluded;
            }
            set
            {
                // Switching modes does not recompute anything by itself. The next edit to Price,
                // TotalPrice or TaxPercent does.
                SetProperty(ref _isTaxIncluded, value);
            }
        }

        public bool IsDetailsFilled
        {
            get
            {
                return _isDetailsFilled;
            }
            set
            {
                // CommandSave observes this property, so each change re-evaluates whether Save can
                // run.
                SetProperty(ref _isDetailsFilled, value);
            }
        }

        public string PlanDuration
        {
            get
            {
                return _planDuration;
            }
            set
            {
                SetProperty(ref _planDuration, value, CheckDetailsFilled);
            }
        }

        public string TandC
        {
            get
            {
                return _tandC;
            }
            set
            {
                SetProperty(ref _tandC, value, CheckDetailsFilled);
            }
        }

        public bool IsCustomerSignatureRequired
        {
            get
            {
                return _isCustomerSignatureRequired;
            }
            set
            {
                SetProperty(ref _isCustomerSignatureRequired, value);
            }
        }

        public string ButtonDescription
        {
            get
            {
                return _buttonDescription;
            }
            set
            {
                SetProperty(ref _buttonDescription, value);
            }
        }

        /// <summary>
        /// Only CalculateBenefitCount updates this property, which copies Benefits.Count.
        /// </summary>
        public int BenefitsCount
        {
            get
            {
                return _benefitsCount;
            }
            set
            {
                SetProperty(ref _benefitsCount, value);
            }
        }

        public bool CanEdit
        {
            get
            {
                return _canEdit;
            }
            set
            {
                SetProperty(ref _canEdit, value);
            }
        }

        public bool ReadOnly
        {
            get
            {
                return _readOnly;
            }
            set
            {
                // Set once in Initialize. It is also passed on to the benefit page so benefits
                // open as view-only.
                SetProperty(ref _readOnly, value);
            }
        }

        public bool CanEditActiveStatus
        {
            get
            {
                return _canEditActiveStatus;
            }
            set
            {
                SetProperty(ref _canEditActiveStatus, value);
            }
        }

        #endregion Properties
    }


    /// <summary>
    /// A bindable row for the branch picker. Each property raises a change notification through
    /// SetProperty, so ticking or unticking a branch updates the UI, and ProcessSaveAMCPlan sends
    /// the BranchId of each ticked row.
    /// </summary>
    public class BranchSelection : BindableBase
    {
        private bool _selected;
        private string _branchId;
        private string _branchName;

        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                SetProperty(ref _selected, value);
            }
        }

        public string BranchId
        {
            get
            {
                return _branchId;
            }
            set
            {
                SetProperty(ref _branchId, value);
            }
        }

        public string BranchName
        {
            get
            {
                return _branchName;
            }
            set
            {
                SetProperty(ref _branchName, value);
            }
        }
    }
}
