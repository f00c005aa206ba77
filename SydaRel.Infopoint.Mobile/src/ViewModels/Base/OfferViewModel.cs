/*
 * Holds the data for one offer, campaign or benefit that the user can select. SetSelection toggles
 * Selected and switches the background between highlight blue and a theme color. BGColor,
 * OfferTotal, Type, Value and Selected raise PropertyChanged; the auto-properties do not.
 */
namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    using SydaRel.Infopoint.Base;
    using SydaRel.Infopoint.Base.Struct;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Xamarin.Forms;

    public class OfferViewModel : INotifyPropertyChanged
    {
        public bool PointsRedemption { get; set; } = false;
        public OffersClassificationType OffersClassificationType { get; set; }
        public string BenefitId { get; set; }
        public AMCBenefitType AMCBenefitType { get; set; }
        public ServiceItemType ServiceItemType { get; set; }
        public ClassificationType ClassificationType { get; set; }
        public List<AMCServiceItem> AMCItems { get; set; } = new List<AMCServiceItem>();
        public string Name { get; set; }
        public EventTypes EventType { get; set; }
        public CampaignTypes CampaignType { get; set; }
        public OfferTypes OfferType { get; set; }
        public decimal OfferValue { get; set; } = 0;
        public bool CanRedeem { get; set; } = false;
        public string CampaignId { get; set; }
        /// <summary>
        /// Reads Application.Current, so it requires the Forms application to exist. The dark theme
        /// gives a black background, and any other theme gives white.
        /// </summary>
        public OfferViewModel()
        {
            BGColor = Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.Black : Color.White;
        }

        /// <summary>
        /// Each call flips the selection. Deselecting reads the theme again, so the restored
        /// background matches the theme in effect at that moment rather than at construction.
        /// </summary>
        public void SetSelection()
        {
            if (!Selected)
            {
                Selected = true;
                BGColor = Color.LightSkyBlue;
            }
            else
            {
                Selected = false;
                BGColor = Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.Black : Color.White;
            }
        }

        Color _bgColor;
        public Color BGColor
        {
            get => _bgColor;
            set
            {
                _bgColor = value;
                NotifyPropertyChanged();
            }
        }
        decimal _offerTotal = 0;
        public decimal OfferTotal
        {
            get => _offerTotal;
            set
            {
                _offerTotal = value;
                NotifyPropertyChanged();
            }
        }
        string _type;
        public string Type
        {
            get => _type;
            set
            {
                _type = value;
                NotifyPropertyChanged();
            }
        }
        string _value;
        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                NotifyPropertyChanged();
            }
        }
        bool _selected;
        public bool Selected
        {
            get => _selected;
            set
            {
                _selected = value;
                NotifyPropertyChanged();
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
