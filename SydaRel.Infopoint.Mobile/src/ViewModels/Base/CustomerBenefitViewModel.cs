/*
 * Presents one customer benefit, with its redemption count, the redemptions still left and the
 * total amount saved across its redemptions.
 */
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Resx;
using Prism.Mvvm;
using System.Linq;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class CustomerBenefitViewModel : BindableBase
    {
        private CustomerBenefit _customerBenefit;
        private int _redemptionsCount;
        private string _totalAmountSaved;
        private string _remainingRedemptions;


        public CustomerBenefitViewModel(CustomerBenefit customerBenefit)
        {
            CustomerBenefit = customerBenefit;
            RedemptionsCount = customerBenefit.Redemptions.Count;
            // A MaximumNoOfRedemptions of 0 or below means no limit, so the unlimited text
            // replaces the remaining count.
            RemainingRedemptions = customerBenefit.MaximumNoOfRedemptions > 0 ? customerBenefit.RemainingRedemptions.ToString() : AppResources.StringUnlimited;
            // Sums DiscountPrice over the redemptions and formats it as currency with two
            // decimals. With none it shows zero.
            TotalAmountSaved = customerBenefit.Redemptions.Sum(r => r.DiscountPrice).ToString("C2");
        }

        public CustomerBenefit CustomerBenefit
        {
            get => _customerBenefit;
            set => SetProperty(ref _customerBenefit, value);
        }

        public int RedemptionsCount
        {
            get => _redemptionsCount;
            set => SetProperty(ref _redemptionsCount, value);
        }

        public string RemainingRedemptions
        {
            get => _remainingRedemptions;
            set => SetProperty(ref _remainingRedemptions, value);
        }

        public string TotalAmountSaved
        {
            get => _totalAmountSaved;
            set => SetProperty(ref _totalAmountSaved, value);
        }
    }
}
