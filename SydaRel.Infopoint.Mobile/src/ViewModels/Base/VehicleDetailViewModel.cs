/*
 * Extends the vehicle details record with values a view can bind to, worked out from the vehicle
 * type and the insurance details, plus an IsModified flag that raises a change notification. Only
 * IsModified raises PropertyChanged. The computed properties send no notification of their own, so
 * a view sees their current values only when it reads them again.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Helpers;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class VehicleDetailViewModel : VehicleDetails, INotifyPropertyChanged
    {
        #region Members

        private bool _isModified;

        #endregion

        /// <summary>
        /// A default or missing expiry date counts as not expired, so a record with no insurance
        /// date never shows as expired.
        /// </summary>
        public bool IsInsuranceExpired => VehicleInsuranceDetails?.ExpiryDate != default(DateTime) && Utils.GetStartDate() > VehicleInsuranceDetails?.ExpiryDate;

        /// <summary>
        /// Any vehicle type other than TwoWheeler counts as a four-wheeler.
        /// </summary>
        public bool IsFourWheeler => VehicleType != VehicleTypes.TwoWheeler;

        public bool IsInsuranceAvailable => !string.IsNullOrWhiteSpace(VehicleInsuranceDetails?.PolicyNumber);

        /// <summary>
        /// Returns null when there are no insurance details. A default date is still formatted
        /// rather than left out.
        /// </summary>
        public string InsuranceExpiryDate => VehicleInsuranceDetails?.ExpiryDate.ToShortDateString();

        public bool IsModified
        {
            get => _isModified;
            set
            {
                // The notification is raised on every assignment, even when the value does not
                // change.
                _isModified = value;
                RaisePropertyChanged(nameof(IsModified));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
