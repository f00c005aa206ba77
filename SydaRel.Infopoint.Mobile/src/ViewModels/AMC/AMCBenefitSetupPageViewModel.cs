/*
 * Backs a screen for creating or editing one maintenance plan benefit: its description, redemption
 * limits, benefit type and value, the kind of service item it covers, and how that item is
 * classified. Initialize loads an existing benefit or sets defaults, and OnNavigatedTo takes the
 * products picked on the lookup page reached through LookProducts. Many property setters pass a
 * callback to SetProperty that reruns CheckDetailsFilled, so IsDetailsFilled follows every edit.
 * Changing the benefit type resets the value. Changing the item type or the classification clears
 * the chosen items. Save confirms with the user, builds a new AMCPlanBenefit and hands it back
 * through GoBackAsync.
 */
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SydaRel.Infopoint.Mobile.ViewModels.AMC
{
    public class AMCBenefitSetupPageViewModel : ViewModelBase
    {
        /// <summary>
        /// _benefitValue holds only the formatted display text; the number behind it is _benefit.
        /// </summary>
        string _numberOfRedemptions, _daysInBetweenRedemption, _benefitValue, _keypadValue, _description;
        bool _isDetailsFilled, _freeSelected, _discountPercentageSelected, _flatDiscountSelected;
        bool _spareSelected, _serviceSelected, _consumableSelected, _labourSelected;
        bool _classSelected, _departmentSelected, _byItemSelected, _allSelected;
        bool _canChangeBenefitValue, _showKeypad, _except, _readOnly;
        /// <summary>
        /// Numeric benefit, a percentage or an amount depending on SelectedAMCBenefitType. Save
        /// ignores it for Free benefits.
        /// </summary>
        decimal _benefit;

        /// <summary>
        /// The benefit passed in for editing. It stays null when a new benefit is being created,
        /// and Save uses that to pick a fresh id and set the NewBenefit flag.
        /// </summary>
        AMCPlanBenefit _amcPlanBenefit;
        AMCBenefitType _selectedAMCBenefitType;
        ServiceItemType _selectedAMCServiceItemType;
        ClassificationType _selectedClassificationType;

        public DelegateCommand CommandSave { get; set; }
        public DelegateCommand CommandLookProducts { get; set; }
        public DelegateCommand<AMCServiceItem> CommandRemoveFreeItem { get; set; }
        public DelegateCommand<string> CommandKeypad { get; set; }
        public DelegateCommand CommandIncreaseBenefitValue { get; set; }
        public DelegateCommand CommandDecreaseBenefitValue { get; set; }
        public DelegateCommand CommandEditBenefitValue { get; set; }


        ObservableCollection<AMCServiceItem> _amcItems = new ObservableCollection<AMCServiceItem>();
        /// <summary>
        /// Returned by the lookup page. Holds Product objects for Item classification and
        /// AMCItemsViewModel objects for Class or Department, so entries are read as dynamic.
        /// </summary>
        List<object> _selectedProductList = new List<object>();

        public AMCBenefitSetupPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            // Each command's enabled state follows CanNavigate, and the async handlers clear it
            // while they run, so a second tap cannot start a parallel dialog or navigation.
            CommandLookProducts = new DelegateCommand(LookProducts).ObservesCanExecute(() => CanNavigate);
            CommandRemoveFreeItem = new DelegateCommand<AMCServiceItem>(RemoveAMCServiceItem).ObservesCanExecute(() => CanNavigate);
            CommandKeypad = new DelegateCommand<string>(KeypadAction).ObservesCanExecute(() => CanNavigate);
            CommandIncreaseBenefitValue = new DelegateCommand(IncreaseBenefitValue).ObservesCanExecute(() => CanNavigate);
            CommandDecreaseBenefitValue = new DelegateCommand(DecreaseBenefitValue).ObservesCanExecute(() => CanNavigate);
            CommandEditBenefitValue = new DelegateCommand(EditBenefitValue).ObservesCanExecute(() => CanNavigate);
            CommandSave = new DelegateCommand(Save).ObservesCanExecute(() => CanNavigate);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            ReadOnly = parameters.GetValue<bool>(AppNavigationParameters.ReadOnly);

            // Starts from an empty list so items from an earlier load are not kept.
            AMCItems.Clear();
            _amcPlanBenefit = parameters.GetValue<AMCPlanBenefit>(AppNavigationParameters.AMCPlanBenefit);

            if (_amcPlanBenefit != null)
            {
                Description = _amcPlanBenefit.Description;
                NumberOfRedemptions = _amcPlanBenefit.MaximumNoOfRedemptions.ToString();
                DaysInBetweenRedemption = _amcPlanBenefit.DaysInBetweenRedemption.ToString();
                SelectedAMCBenefitType = _amcPlanBenefit.BenefitType;
                // Assigned after SelectedAMCBenefitType because that setter's callback,
                // OnChangeBenefitType, resets _benefit to 0.
                _benefit = _amcPlanBenefit.BenefitValue;
                PopulateBenefitValue(_benefit);

                switch (SelectedAMCBenefitType)
                {
                    case AMCBenefitType.DiscountPercentage:
                        DiscountPercentageSelected = true;
                        break;
                    case AMCBenefitType.Free:
                        FreeSelected = true;
                        break;
                    case AMCBenefitType.FlatDiscount:
                        FlatDiscountSelected = true;
                        break;
                }

                // This setter and the SelectedClassificationType setter below both run
                // OnChangeServiceItemTypeOrClassificationType, which empties AMCItems, so the
                // saved items are copied only after both are set.
                SelectedAMCServiceItemType = _amcPlanBenefit.BenefitApplicableFor;

                switch (SelectedAMCServiceItemType)
                {
                    case ServiceItemType.Spare:
                        SpareSelected = true;
                        break;
                    case ServiceItemType.Service:
                        ServiceSelected = true;
                        break;
                    case ServiceItemType.Consumable:
                        ConsumableSelected = true;
                        break;
                    case ServiceItemType.Labour:
                        LabourSelected = true;
                        break;
                }

                SelectedClassificationType = _amcPlanBenefit.ApplicableBenefitClassificationType;

                switch (SelectedClassificationType)
                {
                    case ClassificationType.Class:
                        ClassSelected = true;
                        break;
                    case ClassificationType.Department:
                        DepartmentSelected = true;
                        break;
                    case ClassificationType.Item:
                        ByItemSelected = true;
                        break;
                    case ClassificationType.All:
                        AllSelected = true;
                        break;
                }
                foreach (var item in _amcPlanBenefit.Items)
                    AMCItems.Add(item);
            }
            else
            {
                // New benefit defaults: percentage discount, spare items, class classification.
                // The change handlers are called directly because these defaults only set flags
                // and do not set the enum properties.
                DiscountPercentageSelected = true;
                SpareSelected = true;
                ClassSelected = true;

                OnChangeBenefitType();
                OnChangeServiceItemTypeOrClassificationType();
            }
            base.Initialize(parameters);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // With no product list in the parameters an empty list is used, so PopulateAMCItems
            // keeps the current items, such as those loaded by Initialize.
            _selectedProductList = parameters.GetValue<List<object>>(AppNavigationParameters.ProductList) ?? new List<object>();

            PopulateAMCItems();

            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Rebuilds AMCItems from the lookup selection only when that selection is non-empty. The
        /// cast for each entry depends on SelectedClassificationType, so the selection must match
        /// the current classification.
        /// </summary>
        void PopulateAMCItems()
        {
            if (_selectedProductList.Any())
            {
                AMCItems?.Clear();
                // Entries whose ItemId is already listed are skipped, so a product or name picked
                // twice shows once. With All classification no case matches, and the list ends up
                // cleared.
                foreach (dynamic item in _selectedProductList)
                {
                    switch (SelectedClassificationType)
                    {
                        case ClassificationType.Item:
                            var product = (Product)item;
                            // Products are keyed by Id. Classes and departments have no separate
                            // id, so their Name serves as ItemId.
                            if (!AMCItems.Any(a => a.ItemId == product.Id))
                                AMCItems.Add(new AMCServiceItem
                                {
                                    ItemId = product.Id,
                                    Name = product.ShortDesc,
                                    Description = product.Description,
                                    Code = product.Code
                                });
                            break;
                        case ClassificationType.Class:
                            var category = (AMCItemsViewModel)item;
                            if (!AMCItems.Any(a => a.ItemId == category.Name))
                                AMCItems.Add(new AMCServiceItem
                                {
                                    ItemId = category.Name,
                                    Name = category.Name
                                });
                            break;
                        case ClassificationType.Department:
                            var department = (AMCItemsViewModel)item;
                            if (!AMCItems.Any(a => a.ItemId == department.Name))
                                AMCItems.Add(new AMCServiceItem
                                {
                                    ItemId = department.Name,
                                    Name = department.Name
                                });
                            break;
                    }
                }
            }

            CheckDetailsFilled();
        }

        /// <summary>
        /// Runs only after the user confirms. The new benefit is handed back through GoBackAsync,
        /// so the previous screen must read AppNavigationParameters.AMCPlanBenefit and
        /// AppNavigationParameters.NewBenefit.
        /// </summary>
        async void Save()
        {
            // Disables every command until the dialog and navigation finish. Both exits restore
            // it.
            CanNavigate = false;

            if (!await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmSaveChanges, AppResources.StringConfirm, AppResources.StringOK, AppResources.StringCancel))
            {
                CanNavigate = true;
                return;
            }

            var amcPlanBenefit = new AMCPlanBenefit
            {
                BenefitId = _amcPlanBenefit == null ? Guid.NewGuid().ToString() : _amcPlanBenefit.BenefitId,
                Description = Description,
                BenefitType = SelectedAMCBenefitType,
                BenefitValue = SelectedAMCBenefitType == AMCBenefitType.Free ? 0 : _benefit,
                DaysInBetweenRedemption = int.TryParse(DaysInBetweenRedemption, out var days) ? days : 0,
                MaximumNoOfRedemptions = int.TryParse(NumberOfRedemptions, out var red) ? red : 0,
                ApplicableBenefitClassificationType = SelectedClassificationType,
                BenefitApplicableFor = SelectedAMCServiceItemType,
                Items = AMCItems?.ToList() ?? new List<AMCServiceItem>()
            };

            NavigationParameters param = new NavigationParameters
            {
                { AppNavigationParameters.AMCPlanBenefit, amcPlanBenefit },
                { AppNavigationParameters.NewBenefit, _amcPlanBenefit == null }
            };

            await NavigationService.GoBackAsync(param);

            CanNavigate = true;
        }

        async void LookProducts()
        {
            CanNavigate = false;

            // Opens the lookup only when at least one item-type flag and one classification flag
            // are set. Otherwise the command does nothing.
            if ((SpareSelected || ServiceSelected || ConsumableSelected || LabourSelected) && (ByItemSelected || ClassSelected || DepartmentSelected || AllSelected))
            {
                NavigationParameters param = new NavigationParameters
                {
                    { AppNavigationParameters.AMCServiceItemType, SelectedAMCServiceItemType },
                    { AppNavigationParameters.ClassificationType, SelectedClassificationType }
                };
                await NavigationService.NavigateAsync(AppPages.AMCItemsLookupPage.ToString(), param);
            }

            CanNavigate = true;
        }

        /// <summary>
        /// Formats the given value for the current benefit type and says whether it can be edited.
        /// Example: 15 shows as "15%" for DiscountPercentage, and for FlatDiscount as a two-decimal
        /// currency string in the current culture, such as "$15.00" under en-US. Free shows the
        /// localized Free text and locks the value.
        /// </summary>
        void PopulateBenefitValue(decimal benefit)
        {
            switch (SelectedAMCBenefitType)
            {
                case AMCBenefitType.Free:
                    BenefitValue = AppResources.Free;
                    CanChangeBenefitValue = false;
                    break;
                case AMCBenefitType.DiscountPercentage:
                    BenefitValue = $"{benefit}%";
                    CanChangeBenefitValue = true;
                    break;
                case AMCBenefitType.FlatDiscount:
                    CanChangeBenefitValue = true;
                    BenefitValue = benefit.ToString("C2");
                    break;
            }
        }

        /// <summary>
        /// Runs when the benefit type changes and during new-benefit setup. It zeroes the value and
        /// reformats it.
        /// </summary>
        void OnChangeBenefitType()
        {
            _benefit = 0;

            PopulateBenefitValue(_benefit);

            // A Free benefit is tied to individual items: it forces Item classification, and that
            // setter's callback clears the chosen items.
            if (SelectedAMCBenefitType == AMCBenefitType.Free || FreeSelected)
            {
                FreeSelected = true;
                SelectedClassificationType = ClassificationType.Item;
                ByItemSelected = true;
            }

            CheckDetailsFilled();
        }

        /// <summary>
        /// Steps the value up by one and refreshes the text for percentage or flat types. For Free
        /// the number still grows but the display is unchanged.
        /// </summary>
        void IncreaseBenefitValue()
        {
            _benefit += 1;
            switch (SelectedAMCBenefitType)
            {
                case AMCBenefitType.DiscountPercentage:
                    BenefitValue = $"{_benefit}%";
                    break;
                case AMCBenefitType.FlatDiscount:
                    BenefitValue = _benefit.ToString("C2");
                    break;
            }

            CheckDetailsFilled();
        }

        void DecreaseBenefitValue()
        {
            // The value never drops below 1: 3 becomes 2, 1 stays 1, and 0 becomes 1.
            _benefit = Math.Max(_benefit - 1, 1);

            switch (SelectedAMCBenefitType)
            {
                case AMCBenefitType.DiscountPercentage:
                    BenefitValue = $"{_benefit}%";
                    break;
                case AMCBenefitType.FlatDiscount:
                    BenefitValue = _benefit.ToString("C2");
                    break;
            }

            CheckDetailsFilled();
        }

        /// <summary>
        /// Toggles the keypad and starts its buffer at "0" each time.
        /// </summary>
        void EditBenefitValue()
        {
            KeypadValue = "0";
            ShowKeypad = !ShowKeypad;
        }

        /// <summary>
        /// Refreshes the display text from _benefit after a keypad entry, without resetting the
        /// value as OnChangeBenefitType does.
        /// </summary>
        void ChangeBenefitValue()
        {
            switch (SelectedAMCBenefitType)
            {
                case AMCBenefitType.DiscountPercentage:
                    BenefitValue = $"{_benefit}%";
                    break;
                case AMCBenefitType.FlatDiscount:
                    BenefitValue = _benefit.ToString("C2");
                    break;
            }

            CheckDetailsFilled();
        }

        /// <summary>
        /// Handles keypad keys. "OK" commits the buffer, "Clear" resets it, and any other key text
        /// is appended. action must not be null, since Equals is called on it.
        /// </summary>
        void KeypadAction(string action)
        {
            if (action.Equals("OK"))
            {
                // A buffer that is not a decimal commits as 0, which CheckDetailsFilled then
                // treats as missing unless the type is Free.
                _benefit = decimal.TryParse(KeypadValue, out var value) ? value : 0;
                ChangeBenefitValue();
                ShowKeypad = false;
                KeypadValue = "0";
            }
            else if (action.Equals("Clear"))
            {
                KeypadValue = "0";
            }
            else
            {
                try
                {
                    // A leading "0" is replaced rather than extended: "0" then "7" gives "7", and
                    // "7" then "5" gives "75". If the combined text does not parse as a number in
                    // the current culture, the buffer goes back to "0".
                    var entered = KeypadValue == "0" ? action : $"{KeypadValue}{action}";
                    if (!double.TryParse(entered, out _))
                        KeypadValue = "0";
                    else
                        KeypadValue = entered;
                }
                catch
                {
                    KeypadValue = "0";
                }
            }
            CheckDetailsFilled();
        }

        /// <summary>
        /// Takes the tapped item from the list. A null item is ignored, but the form state is still
        /// rechecked.
        /// </summary>
        void RemoveAMCServiceItem(AMCServiceItem item)
        {
            CanNavigate = false;
            if (item != null)
                AMCItems.Remove(item);

            CheckDetailsFilled();

            CanNavigate = true;
        }

        /// <summary>
        /// Clears both the lookup selection and the chosen items when the item type or
        /// classification changes, because the old picks belong to the previous filter.
        /// </summary>
        void OnChangeServiceItemTypeOrClassificationType()
        {
            _selectedProductList?.Clear();
            AMCItems?.Clear();

            CheckDetailsFilled();
        }

        /// <summary>
        /// True only when there is a non-blank description, a flag is set in each of the three
        /// groups, the value is above 0 (unless the benefit is Free), and at least one item is
        /// chosen (unless classification is All). Example: percentage type, value 0, one item
        /// chosen gives false. The redemption fields are not checked, and Save reads unparsable
        /// values as 0.
        /// </summary>
        void CheckDetailsFilled() => IsDetailsFilled = !string.IsNullOrWhiteSpace(Description) &&
            (SpareSelected || ServiceSelected || ConsumableSelected || LabourSelected) &&
            (FreeSelected || DiscountPercentageSelected || FlatDiscountSelected) &&
            (ClassSelected || DepartmentSelected || ByItemSelected || AllSelected) &&
            (SelectedAMCBenefitType == AMCBenefitType.Free || _benefit > 0) &&
            (SelectedClassificationType == ClassificationType.All || AMCItems.Any());

        #region Properties


        public string NumberOfRedemptions
        {
            get => _numberOfRedemptions;
            set => SetProperty(ref _numberOfRedemptions, value, () => CheckDetailsFilled());
        }

        public string DaysInBetweenRedemption
        {
            get => _daysInBetweenRedemption;
            set => SetProperty(ref _daysInBetweenRedemption, value, () => CheckDetailsFilled());
        }


        public bool IsDetailsFilled
        {
            get => _isDetailsFilled;
            set => SetProperty(ref _isDetailsFilled, value);
        }

        /// <summary>
        /// Setting a new type resets the value through OnChangeBenefitType.
        /// </summary>
        public AMCBenefitType SelectedAMCBenefitType
        {
            get => _selectedAMCBenefitType;
            set => SetProperty(ref _selectedAMCBenefitType, value, () => OnChangeBenefitType());
        }

        public string BenefitValue
        {
            get => _benefitValue;
            set => SetProperty(ref _benefitValue, value, () => CheckDetailsFilled());
        }


        /// <summary>
        /// Replacing the whole collection reruns the check. Adding or removing items does not,
        /// which is why the methods that edit the list call CheckDetailsFilled themselves.
        /// </summary>
        public ObservableCollection<AMCServiceItem> AMCItems
        {
            get => _amcItems;
            set => SetProperty(ref _amcItems, value, () => CheckDetailsFilled());
        }

        public bool FreeSelected
        {
            get => _freeSelected;
            set => SetProperty(ref _freeSelected, value, () => CheckDetailsFilled());
        }

        public bool FlatDiscountSelected
        {
            get => _flatDiscountSelected;
            set => SetProperty(ref _flatDiscountSelected, value, () => CheckDetailsFilled());
        }

        public bool DiscountPercentageSelected
        {
            get => _discountPercentageSelected;
            set => SetProperty(ref _discountPercentageSelected, value, () => CheckDetailsFilled());
        }


        public bool SpareSelected
        {
            get => _spareSelected;
            set => SetProperty(ref _spareSelected, value, () => CheckDetailsFilled());
        }

        public bool ServiceSelected
        {
            get => _serviceSelected;
            set => SetProperty(ref _serviceSelected, value, () => CheckDetailsFilled());
        }

        public bool ConsumableSelected
        {
            get => _consumableSelected;
            set => SetProperty(ref _consumableSelected, value, () => CheckDetailsFilled());
        }

        public bool LabourSelected
        {
            get => _labourSelected;
            set => SetProperty(ref _labourSelected, value, () => CheckDetailsFilled());
        }

        public bool ClassSelected
        {
            get => _classSelected;
            set => SetProperty(ref _classSelected, value, () => CheckDetailsFilled());
        }

        public bool DepartmentSelected
        {
            get => _departmentSelected;
            set => SetProperty(ref _departmentSelected, value, () => CheckDetailsFilled());
        }

        public bool ByItemSelected
        {
            get => _byItemSelected;
            set => SetProperty(ref _byItemSelected, value, () => CheckDetailsFilled());
        }

        public bool AllSelected
        {
            get => _allSelected;
            set => SetProperty(ref _allSelected, value, () => CheckDetailsFilled());
        }

        /// <summary>
        /// Changing this clears the chosen items and the lookup selection.
        /// </summary>
        public ServiceItemType SelectedAMCServiceItemType
        {
            get => _selectedAMCServiceItemType;
            set => SetProperty(ref _selectedAMCServiceItemType, value, () => OnChangeServiceItemTypeOrClassificationType());
        }

        /// <summary>
        /// Changing this clears the chosen items and the lookup selection. OnChangeBenefitType sets
        /// it to Item for Free benefits.
        /// </summary>
        public ClassificationType SelectedClassificationType
        {
            get => _selectedClassificationType;
            set => SetProperty(ref _selectedClassificationType, value, () => OnChangeServiceItemTypeOrClassificationType());
        }

        /// <summary>
        /// False only for Free benefits. Set by PopulateBenefitValue.
        /// </summary>
        public bool CanChangeBenefitValue
        {
            get => _canChangeBenefitValue;
            set => SetProperty(ref _canChangeBenefitValue, value);
        }

        public bool ShowKeypad
        {
            get => _showKeypad;
            set => SetProperty(ref _showKeypad, value);
        }

        /// <summary>
        /// Text being typed on the keypad. It is turned into _benefit only when "OK" is pressed.
        /// </summary>
        public string KeypadValue
        {
            get => _keypadValue;
            set => SetProperty(ref _keypadValue, value);
        }

        public bool Except
        {
            get => _except; 
            set => SetProperty(ref _except, value); 
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value, () => CheckDetailsFilled());
        }

        /// <summary>
        /// Read from the navigation parameters in Initialize. It is not checked by any method here.
        /// </summary>
        public bool ReadOnly
        {
            get => _readOnly;
            set => SetProperty(ref _readOnly, value);
        }
        #endregion
    }
}
