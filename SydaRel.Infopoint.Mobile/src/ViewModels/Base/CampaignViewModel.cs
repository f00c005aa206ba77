/*
 * Wraps a Campaign for list display. The constructor copies the source campaign into this instance
 * and derives permission flags, a date range and a segment summary. When the creative is HTML, it
 * downloads that creative over HTTP and wraps it in a page for a web view. For non-advertisement
 * campaigns it then picks text colors from the creative background, and composes the four creative
 * lines from the campaign type, offer type and X/offer values, but only when all four lines are
 * blank. SetSelection toggles Selected and sets BGColor, the only property here that raises
 * PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using RestSharp;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class CampaignViewModel : Campaign, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for BGColor. Because only BGColor notifies, changing the plain
        /// auto-properties below after construction does not refresh a bound view.
        /// </summary>
        private Color _bgColor;

        public bool Selected { get; set; }
        public bool CanEnd { get; set; }
        public bool CanEdit { get; set; }
        public bool CanDelete { get; set; }
        public bool CanApprove { get; set; }
        public bool IsAdCampaign { get; set; }
        public bool IsMultiProductX { get; set; }
        public bool IsMultiProductY { get; set; }
        public bool BannerContent { get; set; }
        public string Duration { get; set; }
        public string SegmentDesc { get; set; }
        public string CreativeLine1Link { get; set; }
        public string CreativeLine4Link { get; set; }
        public string CreativeLine1Color { get; set; }
        public string CreativeLine2Color { get; set; }
        public string CreativeLine3Color { get; set; }
        public string CreativeLine4Color { get; set; }
        public string CreativeContent { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public CampaignViewModel(Campaign campaign)
        {
            // Later lines read inherited members such as Creative, XValue, OfferValue, YQuantity
            // and ProductsY from this instance rather than from campaign, so the copy has to come
            // first.
            Utils.Copy(campaign, this);

            // Only a running campaign, Active or Paused, can be ended.
            CanEnd = campaign.Status == CampaignStatus.Active || campaign.Status == CampaignStatus.Paused;
            // Admins can always edit. Other users can edit only when the status is none of Active,
            // Approved, Paused or Unknown, so a Draft campaign qualifies and an Approved one does
            // not.
            CanEdit = App.Admin || !(campaign.Status == CampaignStatus.Active || campaign.Status == CampaignStatus.Approved || campaign.Status == CampaignStatus.Paused || campaign.Status == CampaignStatus.Unknown);
            // Uses the same rule as CanEdit.
            CanDelete = App.Admin || !(campaign.Status == CampaignStatus.Active || campaign.Status == CampaignStatus.Approved || campaign.Status == CampaignStatus.Paused || campaign.Status == CampaignStatus.Unknown);
            // Approval is offered only for Draft, Hidden and Inactive campaigns, regardless of
            // admin rights.
            CanApprove = campaign.Status == CampaignStatus.Draft || campaign.Status == CampaignStatus.Hidden || campaign.Status == CampaignStatus.Inactive;
            Duration = $"{campaign.Start.GetLocalDateString("MMM dd, yyyy")} - {campaign.End.GetLocalDateString("MMM dd, yyyy")}";
            // With two segments whose values are A and B this gives the customers label followed
            // by "A, B". With no segments the "all" resource text is shown instead.
            SegmentDesc = $"{AppResources.StringCustomers}: {(campaign.Segments.Any() ? string.Join(", ", campaign.Segments.Select(c => c.Value)) : AppResources.StringAll)}";
            // GetContent runs a blocking HTTP request inside the constructor. If the download
            // fails, an empty body is still wrapped by FormatContent.
            CreativeContent = CreativeIsHtml ? FormatContent(GetContent(Creative)) : string.Empty;
            BannerContent = campaign.ContentType == CampaignContentType.BannerImage;

            // Advertisements stop here, so colors, links, the multi-product flags and the default
            // creative lines are left at their defaults.
            if (campaign.Type == CampaignTypes.Advertisement)
            {
                IsAdCampaign = true;
                return;
            }

            // Only the exact string "White" selects the dark-text palette. Any other value,
            // including null, gets the white and gold palette meant for colored backgrounds.
            if (campaign.CreativeBGColor == "White")
            {
                CreativeLine1Color = "RoyalBlue";
                CreativeLine2Color = "DimGray";
                CreativeLine3Color = "SeaGreen";
                CreativeLine4Color = "DimGray";
            }
            else
            {
                CreativeLine1Color = "White";
                CreativeLine2Color = "White";
                CreativeLine3Color = "Gold";
                CreativeLine4Color = "White";
            }

            CreativeLine1Link = string.Empty;
            CreativeLine4Link = string.Empty;

            // More than one product switches the view to a list, and also drives the "products"
            // links set below.
            IsMultiProductX = campaign.ProductsX.Count > 1;
            IsMultiProductY = campaign.ProductsY.Count > 1;

            var offerValDesc = string.Empty;
            var offerTypeDesc = string.Empty;
            
            var whenDesc = string.Empty;
            var xVal = string.Empty;

            // Campaign types not listed here leave whenDesc empty, which makes the composed
            // CreativeLine1 empty.
            switch (campaign.Type)
            {
                case CampaignTypes.BuyXGetY:
                    xVal = XValue.ToString("N0");
                    // The escaped braces leave a literal {0} for xVal later. With XValue 3 and one
                    // product "Shirt", this becomes the buy text, then "3 Shirts". Several
                    // products get the "from these" text instead.
                    whenDesc = $"{AppResources.BuyXGetY} {{0}} {(campaign.ProductsX.Count == 1 ? XValue > 1 ? campaign.ProductsX.First().Description + "s" : campaign.ProductsX.First().Description : AppResources.StringFromThese)}";

                    CreativeLine1Link = campaign.ProductsX.Count > 1 ? AppResources.TitleProducts.ToLower() : string.Empty;

                    break;
                case CampaignTypes.SpendXGetY:
                    // With XValue above 0 the placeholder is kept, so 50 becomes a currency amount
                    // with no decimals. With XValue 0 the "any amount" text is used and no
                    // placeholder remains.
                    whenDesc = $"{AppResources.SpendXGetY + (XValue > 0 ? " {0}" : $" {AppResources.StringAnyAmount.ToLower()}")}";
                    xVal = XValue.ToString("C0");

                    break;
                case CampaignTypes.VisitXGetY:
                    // XValue 1 selects the singular "time" text, and anything above 1 the plural.
                    whenDesc = $"{AppResources.VisitXGetY} {{0}} {(XValue > 1 ? AppResources.StringTimes.ToLower() : AppResources.StringTime.ToLower())}";
                    xVal = XValue.ToString("N0");

                    break;
            }

            // Offer types not listed leave both descriptions empty, so lines three and four show
            // just the "get" text and nothing.
            switch (campaign.OfferType)
            {
                case OfferTypes.Cash:
                    offerTypeDesc = AppResources.Cash;
                    offerValDesc = OfferValue.ToString("C0"); 

                    break;
                case OfferTypes.Free:
                    // An OfferValue of 2 gives "2" followed by the free text. An OfferValue of 0
                    // gives the free text alone.
                    offerValDesc = OfferValue > 0 ? $"{OfferValue} {AppResources.Free}" : AppResources.Free;
                    // With exactly one product the Join yields just that product's description.
                    offerTypeDesc = campaign.ProductsY.Count == 1 ? string.Join(",", campaign.ProductsY.Select(c => c.Description)) : AppResources.StringFromThese;

                    CreativeLine4Link = campaign.ProductsY.Count > 1 ? AppResources.TitleProducts.ToLower() : string.Empty;

                    break;
                case OfferTypes.Multiplier:
                    offerTypeDesc = AppResources.StringPoints;
                    // An OfferValue of 3 gives "3x" points.
                    offerValDesc = string.Format("{0}x", OfferValue);

                    break;
                case OfferTypes.PercentDiscount:
                    if (campaign.Type == CampaignTypes.BuyXGetY)
                    {
                        // With one Y product "Shirt" and YQuantity 2 this gives "2 Shirts", and
                        // with YQuantity 1 just "Shirt". Any other product count uses the "from
                        // these" text.
                        var prod = campaign.ProductsY.Count == 1 ? (YQuantity > 1 ? $"{YQuantity} {ProductsY.FirstOrDefault()?.Description ?? string.Empty}s" : ProductsY.FirstOrDefault()?.Description ?? string.Empty) : AppResources.StringFromThese;

                        offerTypeDesc = prod;

                        CreativeLine4Link = campaign.ProductsY.Count > 1 ? AppResources.TitleProducts.ToLower() : string.Empty;
                        offerValDesc = $"{OfferValue}% {AppResources.StringOff}";
                    }
                    else
                    {
                        offerTypeDesc = AppResources.StringDiscount;
                        offerValDesc = string.Format("{0}%", OfferValue);
                    }

                    break;
                case OfferTypes.Points:
                    offerTypeDesc = $"{AppResources.StringBonus} {AppResources.StringPoints}";
                    offerValDesc = OfferValue.ToString("N0");
                    
                    break;
            }

            // Creative lines already present on the campaign are kept as they are. Defaults are
            // composed only when all four are blank.
            if (string.IsNullOrWhiteSpace(campaign.CreativeLine1) && string.IsNullOrWhiteSpace(campaign.CreativeLine2) && string.IsNullOrWhiteSpace(campaign.CreativeLine3) && string.IsNullOrWhiteSpace(campaign.CreativeLine4))
            {
                // Inserts xVal only when the template still holds the placeholder, such as
                // SpendXGetY with XValue 0.
                CreativeLine1 = whenDesc.Contains("{0}") ? string.Format(whenDesc, xVal) : whenDesc;
                // Since && binds tighter than ||, hours are used for a future campaign that starts
                // and ends on the same day, or for a started one ending today in UTC, and days
                // otherwise. The span runs from Start if the campaign is not yet started or
                // already over, otherwise from now. For example, if it ends at 18:00 and it is now
                // 12:00, this gives 6 hours.
                CreativeLine2 = campaign.Start > DateTime.UtcNow && campaign.End.Date == campaign.Start.Date || campaign.Start < DateTime.UtcNow && campaign.End.Date == DateTime.UtcNow.Date
                    ? string.Format(AppResources.StringInTheNextXHours, campaign.End.Subtract(campaign.Start > DateTime.UtcNow || campaign.End < DateTime.UtcNow ? campaign.Start : DateTime.UtcNow).TotalHours.ToString("N0"))
                    : string.Format(AppResources.StringInTheNextXDays, campaign.End.Subtract(campaign.Start > DateTime.UtcNow || campaign.End < DateTime.UtcNow ? campaign.Start : DateTime.UtcNow).TotalDays.ToString("N0"));
                CreativeLine3 = $"{AppResources.StringGet} {offerValDesc}";
                // The offer type text is lower-cased for display, including a single product's
                // description.
                CreativeLine4 = offerTypeDesc.ToLower();
            }
        }

        /// <summary>
        /// Sends a synchronous GET to url and HTML-decodes the response body. A null response or
        /// any exception yields an empty string, and the exception is reported through App Center's
        /// Crashes.TrackError.
        /// </summary>
        private string GetContent(string url)
        {
            var content = string.Empty;

            try
            {
                var client = new RestClient(url);
                var response = client.Execute<string>(new RestRequest());

                content = response is null ? string.Empty : System.Web.HttpUtility.HtmlDecode(response.Content);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return content;
        }

        private string FormatContent(string content)
        {
            // Places the content inside a ql-editor div and links the Quill snow stylesheet, so
            // stored editor markup renders with its styles. The viewport is fixed at a third of
            // the scale, with zooming disabled.
            return "<html><head><meta name=\"viewport\" content=\"width=device-width, initial-scale=0.33, user-scalable=no\" /><link href=\"https://cdn.quilljs.com/1.3.6/quill.snow.css\" rel=\"stylesheet\" /></head><body><div class=\"ql-editor\">" + content + "</div></body></html>";
        }

        /// <summary>
        /// Toggles the selection. On tablets a selected item turns light sky blue. On phones both
        /// states use the theme's black or white, so there the selection shows no color change.
        /// </summary>
        public void SetSelection()
        {
            if (!Selected)
            {
                Selected = true;
                BGColor = DeviceInfo.Idiom == DeviceIdiom.Tablet ? Color.LightSkyBlue : Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.Black : Color.White;
            }
            else
            {
                Selected = false;
                BGColor = Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.Black : Color.White;
            }
        }

        public Color BGColor
        {
            get { return _bgColor; }
            // Raises PropertyChanged on every assignment, even when the color is unchanged.
            set { _bgColor = value; NotifyPropertyChanged("BGColor"); }
        }

        private void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
