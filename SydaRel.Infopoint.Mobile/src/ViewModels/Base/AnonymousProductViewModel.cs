/*
 * Collects an anonymous product entry as text fields and keeps IsDetailsFilled in step with them.
 * The setters for name, quantity, price, cost, tax and the type flags go through Prism's
 * SetProperty with CheckIsAnonymousDetailsFilled as the change callback, so the check runs only
 * when a value actually changes. The check first refreshes IsCostMandatory from the service flag
 * and the branch's country, then validates the entered values. The constructor starts the entry as
 * a product measured in units and fills the unit list from MeasuringUnitTypes.
 */
using SydaRel.Infopoint.Base;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class AnonymousProductViewModel : BindableBase
    {
        public AnonymousProductViewModel()
        {
            // Setting IsProduct here already runs the check once. IsService is still false, so no
            // branch lookup happens, and the empty name leaves IsDetailsFilled false.
            IsProduct = true;
            IsCostMandatory = true;
            
            MeasuringUnit = MeasuringUnitTypes.Unit.ToString();

            // Adds one entry per value of MeasuringUnitTypes, holding its name, to the list
            // created with the field.
            foreach (MeasuringUnitTypes item in Enum.GetValues(typeof(MeasuringUnitTypes)))
            {
                MeasuringUnitList.Add(item.ToString());
            }
        }
        
        /// <summary>
        /// TotalValue and MeasuringUnit use plain SetProperty, so changing them never re-runs the
        /// completeness check.
        /// </summary>
        private string _totalValue;
        public string TotalValue
        {
            get => _totalValue;
            set
            {
                SetProperty(ref _totalValue, value);
            }
        }

 
        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                SetProperty(ref _name, value,CheckIsAnonymousDetailsFilled);
            }
        }

        private string _measuringUnit;
        public string MeasuringUnit
        {
            get => _measuringUnit;
            set
            {
                SetProperty(ref _measuringUnit, value);
            }
        }

        private string _quantity;
        public string Quantity
        {
            get => _quantity;
            set
            {
                SetProperty(ref _quantity, value,CheckIsAnonymousDetailsFilled);
            }
        }

        private string _price;
        public string Price
        {
            get => _price;
            set
            {
                SetProperty(ref _price, value, CheckIsAnonymousDetailsFilled);
            }
        }

        private string _cost;
        public string Cost
        {
            get => _cost;
            set
            {
                SetProperty(ref _cost, value, CheckIsAnonymousDetailsFilled);
            }
        }

        /// <summary>
        /// TaxPercent re-runs the check, but the check never reads it, so it cannot change
        /// IsDetailsFilled.
        /// </summary>
        private string _taxPercent;
        public string TaxPercent
        {
            get => _taxPercent;
            set
            {
                SetProperty(ref _taxPercent, value, CheckIsAnonymousDetailsFilled);
            }
        }

        private bool _isProduct;
        public bool IsProduct
        {
            get => _isProduct;
            set
            {
                SetProperty(ref _isProduct, value, CheckIsAnonymousDetailsFilled);
            }
        }

        private bool _isService;
        public bool IsService
        {
            get => _isService;
            set
            {
                SetProperty(ref _isService, value, CheckIsAnonymousDetailsFilled);
            }
        }

        private bool _isMaterial;
        public bool IsMaterial
        {
            get => _isMaterial;
            set
            {
                SetProperty(ref _isMaterial, value, CheckIsAnonymousDetailsFilled);
            }
        }

        /// <summary>
        /// IsLabour also triggers the check, but the type clause accepts only product, service or
        /// material, so labour alone never counts as filled.
        /// </summary>
        private bool _isLabour;
        public bool IsLabour
        {
            get => _isLabour;
            set
            {
                SetProperty(ref _isLabour, value, CheckIsAnonymousDetailsFilled);
            }
        }

        private bool _isAnonymousDetailsFilled;
        public bool IsDetailsFilled
        {
            get => _isAnonymousDetailsFilled;
            set
            {
                SetProperty(ref _isAnonymousDetailsFilled, value);
            }
        }

        private List<string> _measuringUnitList = new List<string>();
        public List<string> MeasuringUnitList
        {
            get => _measuringUnitList;
            set
            {
                SetProperty(ref _measuringUnitList,value);
            }
        }

        private bool _isCostMandatory;
        public bool IsCostMandatory
        {
            get => _isCostMandatory;
            set
            {
                SetProperty(ref _isCostMandatory, value);
            }
        }

        private void OnChangeProductType()
        {
            // Cost is mandatory for anything that is not a service. For a service it is mandatory
            // only when the branch's country is USA, and App.Branch is read only in that case.
            IsCostMandatory = !IsService || (IsService && App.Branch.IsBusinessCountryUSA());
        }

        public void CheckIsAnonymousDetailsFilled()
        {
            OnChangeProductType();

            // Quantity, price and cost are parsed with decimal.TryParse under the current culture,
            // so unparsable text fails just as zero does. For example, name "Oil", quantity "2",
            // price "150" and an empty cost pass with IsService set and an India or UAE branch.
            // The same values fail with only IsProduct set, because cost must then parse above
            // zero.
            if (!string.IsNullOrWhiteSpace(Name) && decimal.TryParse(Quantity, out decimal qty) && qty > 0 && decimal.TryParse(Price, out decimal price) && price > 0 && ((IsService && (App.Branch.IsBusinessCountryIndia() || App.Branch.IsBusinessCountryUAE())) || decimal.TryParse(Cost, out decimal cost) && cost > 0)
                && (IsProduct || IsService || IsMaterial))
                IsDetailsFilled = true;
            else
                IsDetailsFilled = false;
        }
    }
}
