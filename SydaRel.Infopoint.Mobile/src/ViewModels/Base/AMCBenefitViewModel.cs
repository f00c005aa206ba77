/*
 * Turns one plan benefit into display text for binding. The constructor first counts the benefit's
 * items into _includedItems, then picks a phrase builder by benefit type. The free and discount
 * builders both call GetItemType for the item-type word and read that shared count, both for the
 * number shown and to choose singular or plural. Redemption limit and gap texts come from the same
 * benefit in the constructor. Each of the three text properties raises PropertyChanged on every
 * assignment.
 */
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using System.ComponentModel;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class AMCBenefitViewModel : AMCPlanBenefit, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds 0 when Items is null. It must be set before any phrase builder runs, because both
        /// builders read it for the number and the singular or plural choice.
        /// </summary>
        private int _includedItems;

        private string _benefitValueText;
        public string BenefitValueText
        {
            get { return _benefitValueText; }
            set
            {
                _benefitValueText = value;
                NotifyPropertyChanged(nameof(BenefitValueText));
            }
        }

        private string _redemptionsText;
        public string RedemptionsText
        {
            get { return _redemptionsText; }
            set
            {
                _redemptionsText = value;
                NotifyPropertyChanged(nameof(RedemptionsText));
            }
        }

        private string _daysInBetweenText;
        public string DaysInBetweenText
        {
            get { return _daysInBetweenText; }
            set
            {
                _daysInBetweenText = value;
                NotifyPropertyChanged(nameof(DaysInBetweenText));
            }
        }

        public AMCBenefitViewModel(AMCPlanBenefit planBenefit)
        {
            Utils.Copy(planBenefit, this);

            _includedItems = planBenefit.Items?.Count ?? 0;
            // Benefit types other than these three leave BenefitValueText unset.
            switch (planBenefit.BenefitType)
            {
                case AMCBenefitType.Free:
                    BenefitValueText = GetTextForFree(planBenefit.ApplicableBenefitClassificationType, planBenefit.BenefitApplicableFor);
                    break;
                case AMCBenefitType.DiscountPercentage:
                    // For a benefit value of 10 this gives "10% ", then StringDiscount lowercased,
                    // then " on " and the scope phrase, such as "3 " plus the lowercased plural
                    // item word for an item-scoped benefit.
                    BenefitValueText = string.Format("{0}% {1} on {2}",
                        planBenefit.BenefitValue,
                        AppResources.StringDiscount.ToLower(),
                        GetTextForDiscountPercentageAndFlatDiscount(planBenefit.ApplicableBenefitClassificationType, planBenefit.BenefitApplicableFor));
                    break;
                case AMCBenefitType.CashBack:
                    // "C2" formats with the current culture's currency symbol and two decimals, so
                    // a value of 50 becomes that symbol with 50.00, followed by the lowercased
                    // cashback word and the scope phrase.
                    BenefitValueText = planBenefit.BenefitValue.ToString("C2") + " " + AppResources.StringCashback.ToLower() + " on " + GetTextForDiscountPercentageAndFlatDiscount(planBenefit.ApplicableBenefitClassificationType, planBenefit.BenefitApplicableFor);
                    break;
            }

            // A maximum of 5 shows "5", while zero or a negative maximum shows the unlimited text.
            RedemptionsText = planBenefit.MaximumNoOfRedemptions > 0 ? planBenefit.MaximumNoOfRedemptions.ToString() : AppResources.StringUnlimited;
            // One allowed redemption leaves no gap to enforce, so it shows not applicable whatever
            // DaysInBetweenRedemption holds. Otherwise a gap of 30 shows "30", and zero or less
            // shows no restrictions.
            DaysInBetweenText = planBenefit.MaximumNoOfRedemptions == 1 ? AppResources.StringNotApplicable : (planBenefit.DaysInBetweenRedemption > 0 ? planBenefit.DaysInBetweenRedemption.ToString() : AppResources.StringNoRestrictions);
        }

        /// <summary>
        /// For category, department and all scopes the item word is always plural. For category and
        /// department it also keeps its resource case. Only the item scope switches to singular
        /// when the count is 1 or less, so 3 items give "3 ", the lowercased plural word, then the
        /// lowercased free word. Unknown scopes return an empty string.
        /// </summary>
        private string GetTextForFree(ClassificationType serviceItemBy, ServiceItemType serviceItemType)
        {

            string classification = string.Empty;
            switch (serviceItemBy)
            {
                case ClassificationType.Class:
                    classification = _includedItems > 1 ? AppResources.StringCategories : AppResources.StringCategory;
                    return $"{GetItemType(serviceItemType)} {AppResources.StringFree.ToLower()} from {_includedItems} {classification?.ToLower()}";
                case ClassificationType.Department:
                    classification = _includedItems > 1 ? AppResources.StringDepartments : AppResources.StringDepartment;
                    return $"{GetItemType(serviceItemType)} {AppResources.StringFree.ToLower()} from {_includedItems} {classification?.ToLower()}";
                case ClassificationType.Item:
                    return $"{_includedItems} {GetItemType(serviceItemType, _includedItems > 1)?.ToLower()} {AppResources.StringFree.ToLower()}";

                case ClassificationType.All:
                    return $"{AppResources.StringAll} {GetItemType(serviceItemType)?.ToLower()} {AppResources.StringFree.ToLower()}";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Callers that omit plural get the plural word. An item type outside the four listed gives
        /// an empty string, which the callers insert into the sentence as is.
        /// </summary>
        private string GetItemType(ServiceItemType serviceItemType, bool plural = true)
        {
            switch (serviceItemType)
            {
                case ServiceItemType.Spare:
                    return plural ? AppResources.StringSpares : AppResources.StringSpare;
                case ServiceItemType.Service:
                    return plural ? AppResources.TitleServices : AppResources.StringService;
                case ServiceItemType.Consumable:
                    return plural ? AppResources.StringConsumables : AppResources.StringConsumable;
                case ServiceItemType.Labour:
                    return plural ? AppResources.StringLabours : AppResources.StringLabour;
            }
            return string.Empty;
        }

        /// <summary>
        /// Uses the same scopes as GetTextForFree, but every word is lowercased and no free word is
        /// added, because the returned phrase follows " on " in the discount and cashback texts.
        /// Category and department words turn plural only above one item, so 1 item gives the item
        /// word, " from 1 " and the singular category or department word.
        /// </summary>
        private string GetTextForDiscountPercentageAndFlatDiscount(ClassificationType aMCServiceItemBy, ServiceItemType serviceItemType)
        {

            switch (aMCServiceItemBy)
            {
                case ClassificationType.Class:
                    return _includedItems > 1 ? $"{GetItemType(serviceItemType)?.ToLower()} from {_includedItems} {AppResources.StringCategories.ToLower()}" : $"{GetItemType(serviceItemType)?.ToLower()} from {_includedItems} {AppResources.StringCategory.ToLower()}";

                case ClassificationType.Department:
                    return _includedItems > 1 ? $"{GetItemType(serviceItemType)?.ToLower()} from {_includedItems} {AppResources.StringDepartments.ToLower()}" : $"{GetItemType(serviceItemType)?.ToLower()} from {_includedItems} {AppResources.StringDepartment.ToLower()}";

                case ClassificationType.Item:
                    return $"{_includedItems} {GetItemType(serviceItemType, _includedItems > 1)?.ToLower()}";

                case ClassificationType.All:
                    return $"{AppResources.StringAll.ToLower()} {GetItemType(serviceItemType)?.ToLower()}";
            }
            return string.Empty;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Fires on every assignment, even when the value is unchanged. With no subscriber, nothing
        /// happens.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
