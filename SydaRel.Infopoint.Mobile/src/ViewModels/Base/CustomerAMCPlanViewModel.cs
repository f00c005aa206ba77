/*
 * Shapes a customer's AMC plan and its vehicle for display. The constructor derives a make/model
 * label, benefit count, formatted start and end dates, and a status-dependent caption and color,
 * and totals the discount over every redemption of every benefit. Each value is assigned through a
 * Prism property, so later changes notify bound views.
 */
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Resx;
using Prism.Mvvm;
using System.Drawing;
using System.Linq;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class CustomerAMCPlanViewModel : BindableBase
    {
        private CustomerAMCPlan _customerAMCPlan;
        private VehicleDetails _vehicleDetail;
        private int _benefitsCount;
        private string _makeModel;
        private string _totalDiscount;
        private string _startDate;
        private string _endDate;
        private string _dateDescription;
        private bool _isFourWheeler;
        private bool _isQueue;
        /// <summary>
        /// Uses System.Drawing.Color, not the Xamarin.Forms Color used by the other view models
        /// here.
        /// </summary>
        private Color _statusColor;

        public CustomerAMCPlanViewModel(CustomerAMCPlan customerAMCPlan, VehicleDetails vehicleDetail)
        {
            CustomerAMCPlan = customerAMCPlan;

            VehicleDetail = vehicleDetail;

            // Joins make and model with a single space. If either is null, it contributes nothing,
            // leaving a stray space.
            MakeModel = vehicleDetail.Make + " " + vehicleDetail.Model;

            BenefitsCount = customerAMCPlan.Benefits.Count;

            // Any vehicle type other than TwoWheeler counts as four-wheeled.
            IsFourWheeler = vehicleDetail.VehicleType != VehicleTypes.TwoWheeler;

            StartDate = customerAMCPlan.StartDT.GetLocalDateString("dd-MM-yyyy");

            EndDate = customerAMCPlan.EndDT.GetLocalDateString("dd-MM-yyyy");

            IsQueue = false;

            // Active plans show an "ends on" caption in green. Queued plans show "starts from" in
            // orange and set IsQueue. Every other status falls to red with "ended on".
            switch (customerAMCPlan.Status)
            {
                case CustomerAMCPlanStatus.Active:
                    DateDescription = AppResources.StringEndsOn;
                    StatusColor = Color.Green;
                    break;
                case CustomerAMCPlanStatus.InQueue:
                    IsQueue = true;
                    DateDescription = AppResources.StringStartsFrom;
                    StatusColor = Color.Orange;
                    break;
                default:
                    StatusColor = Color.Red;
                    DateDescription = AppResources.StringEndedOn;
                    break;
            }
            // Flattens the redemptions of all benefits before summing. For example, discounts of
            // 50 and 25.5 give 75.50, formatted in the current culture's currency. With no
            // redemptions the result is zero.
            TotalDiscount = customerAMCPlan.Benefits.SelectMany(b => b.Redemptions).Sum(r => r.DiscountPrice).ToString("C2");
        }

        public string MakeModel
        {
            get => _makeModel;
            set => SetProperty(ref _makeModel, value);
        }

        public int BenefitsCount
        {
            get => _benefitsCount;
            set => SetProperty(ref _benefitsCount, value);
        }

        public string StartDate
        {
            get => _startDate;
            set => SetProperty(ref _startDate, value);
        }

        public string EndDate
        {
            get => _endDate;
            set => SetProperty(ref _endDate, value);
        }

        public CustomerAMCPlan CustomerAMCPlan
        {
            get => _customerAMCPlan;
            set => SetProperty(ref _customerAMCPlan, value);
        }
        public VehicleDetails VehicleDetail
        {
            get => _vehicleDetail;
            set => SetProperty(ref _vehicleDetail, value);
        }

        public bool IsFourWheeler
        {
            get => _isFourWheeler;
            set => SetProperty(ref _isFourWheeler, value);
        }
        public Color StatusColor
        {
            get => _statusColor;
            set => SetProperty(ref _statusColor, value);
        }

        public string TotalDiscount
        {
            get => _totalDiscount;
            set => SetProperty(ref _totalDiscount, value);
        }
        public string DateDescription
        {
            get => _dateDescription;
            set => SetProperty(ref _dateDescription, value);
        }
        public bool IsQueue
        {
            get => _isQueue;
            set => SetProperty(ref _isQueue, value);
        }
    }
}
