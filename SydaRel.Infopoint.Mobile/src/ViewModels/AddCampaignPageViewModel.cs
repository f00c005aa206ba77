/*
 * Drives the page that creates, edits, views, approves or deletes a campaign. Initialize builds
 * the tier and location segment lists from the business configuration and fills the form either
 * with defaults or from a passed campaign, while OnNavigatedTo takes back results from the
 * product, creative and image pages. The X value, Y value and Y quantity are held as decimals and
 * changed by step commands or an on-screen keypad. After such a change, OnChangeCampaignType and
 * OnChangeOffer ask CampaignHelperMethods for display text, visibility flags and product lists,
 * and CheckDetailsFilled recomputes IsDetailsFilled. Save turns the current state into a Campaign,
 * posts it, then either broadcasts the returned list or navigates back with it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Core;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using RestSharp;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public class AddCampaignPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Audience size shown on the page and saved as Invited; recomputed by the
        /// TargetCustomersCount message handler set up in Initialize.
        /// </summary>
        private long _customerCount;
        private bool _viewOnly;
        private bool _isDetailsFilled;
        private bool _channelEmail;
        private bool _channelSMS;
        private bool _channelPush;
        private bool _adCampaign;
        private bool _showKeypad;
        private bool _showYQty;
        private bool _showProductX;
        private bool _showProductY;
        /// <summary>
        /// The three entry flags pick which value the keypad's OK key writes to. EditXValue,
        /// EditYValue and EditYQuantity each set one flag and clear the other two.
        /// </summary>
        private bool _xValueEntry;
        private bool _yValueEntry;
        private bool _yQtyEntry;
        private bool _approve;
        private bool _delete;
        private bool _adSelected;
        private bool _buySelected;
        private bool _spendSelected;
        private bool _visitSelected;
        private bool _cashSelected;
        private bool _discountSelected;
        private bool _freeSelected;
        private bool _pointsSelected;
        private bool _multiplierSelected;
        private bool _creativeIsImage;
        private bool _creativeIsHtml;
        private bool _isMultiProductX;
        private bool _isMultiProductY;
        private bool _anonymous;
        private bool _productXAny;
        private bool _showProductXAny;
        private bool _couponContent;
        private bool _bannerContent;
        private bool _htmlContent;


        private bool _customMessage;

        private string _campaignName;
        private string _creative;
        private string _xValue;
        private string _yValue;
        private string _yQuantity;
        private string _keypadValue;
        private string _stringProductX;
        private string _stringProductY;
        private string _stringSave;
        private string _selectedTier;
        /// <summary>
        /// Holds the type text returned by the campaign helper; Initialize resets it to empty.
        /// </summary>
        private string _campaignTypeString;
        private string _offerTypeString;
        private string _shortCut1;
        private string _shortCut2;
        private string _shortCut3;
        private string _shortCut4;
        private string _creativeLine1;
        private string _creativeLine1Link;
        private string _creativeLine2;
        private string _creativeLine3;
        private string _creativeLine4;
        private string _creativeLine4Link;
        private string _creativeLine5;
        private string _creativeLine1Color;
        private string _creativeLine2Color;
        private string _creativeLine3Color;
        private string _creativeLine4Color;
        private string _creativeLine5Color;
        private string _bannerImageUrl;
        private string _selectedBGColor;
        /// <summary>
        /// Raw HTML of a custom creative, not wrapped in a page. Creative holds the wrapped preview
        /// instead, and Save sends this raw text when CreativeIsHtml is set.
        /// </summary>
        private string _creativeContent;
        private string _selectedProductXAny;



        /// <summary>
        /// Numeric X, Y and Y-quantity values. The string properties XValue, YValue and YQuantity
        /// show the helper's formatted text for them and are not parsed back, except XValue for
        /// visit campaigns.
        /// </summary>
        private decimal _xval;
        private decimal _yval;
        private decimal _yQtyVal;
        private DateTime _startDate;
        private DateTime _endDate;
        private OfferTypes _selectedOfferType;
        private ObservableCollection<SegmentViewModel> _tiers = new ObservableCollection<SegmentViewModel>();
        private ObservableCollection<SegmentViewModel> _locations = new ObservableCollection<SegmentViewModel>();
        private ImageSource _creativeImage;
        private string _offerImage;
        private ImageSource _offerImageSource;
        private CampaignTypes _selectedCampaignType;
        /// <summary>
        /// Campaign passed in by navigation; null means a new campaign. Save reads its Id and
        /// Status, and OnSelectCustomMessage reads its channels.
        /// </summary>
        private CampaignViewModel _campaign;
        /// <summary>
        /// These product lists are replaced, not changed in place, by navigation results and by the
        /// lists the helper returns.
        /// </summary>
        private List<CampaignProduct> _productsX;
        private List<CampaignProduct> _productsY;
        private CampaignContentType _contentType;

        /// <summary>
        /// Cleared while a product, creative or photo flow is running and set again when that flow
        /// finishes; the product and creative commands observe it.
        /// </summary>
        public bool CanSelectProduct { get; set; } = true;

        public DelegateCommand CommandSave { get; private set; }
        public DelegateCommand CommandCancel { get; private set; }
        public DelegateCommand CommandEditXValue { get; private set; }
        public DelegateCommand CommandEditYValue { get; private set; }
        public DelegateCommand CommandShowProductsX { get; private set; }
        public DelegateCommand CommandShowProductsY { get; private set; }

        public DelegateCommand CommandEditYQuantity { get; private set; }
        public DelegateCommand CommandDeleteSegment { get; private set; }
        public DelegateCommand CommandIncreaseXValue { get; private set; }
        public DelegateCommand CommandIncreaseYValue { get; private set; }
        public DelegateCommand CommandDecreaseXValue { get; private set; }
        public DelegateCommand CommandDecreaseYValue { get; private set; }
        public DelegateCommand CommandCustomCreative { get; private set; }
        public DelegateCommand CommandSelectCreative { get; private set; }
        public DelegateCommand CommandSelectProductsX { get; private set; }
        public DelegateCommand CommandSelectProductsY { get; private set; }
        public DelegateCommand CommandIncreaseYQuantity { get; private set; }
        public DelegateCommand CommandDecreaseYQuantity { get; private set; }
        public DelegateCommand<string> CommandKeypad { get; private set; }

        public DelegateCommand<string> CommandSelectBGColor { get; private set; }

        public DelegateCommand CommandUploadOfferImage { get; private set; }

        /// <summary>
        /// Navigation, value and keypad commands observe CanNavigate, and the product and creative
        /// commands observe CanSelectProduct, so each group is gated by its own flag.
        /// </summary>
        public AddCampaignPageViewModel(INavigationService navigationService,
            IServiceClient serviceClient,
            IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
            CommandSave = new DelegateCommand(Save).ObservesCanExecute(() => CanNavigate);
            CommandCancel = new DelegateCommand(Cancel).ObservesCanExecute(() => CanNavigate);
            CommandEditXValue = new DelegateCommand(EditXValue).ObservesCanExecute(() => CanNavigate);
            CommandEditYValue = new DelegateCommand(EditYValue).ObservesCanExecute(() => CanNavigate);
            CommandShowProductsX = new DelegateCommand(ShowProductsX).ObservesCanExecute(() => CanSelectProduct);
            CommandShowProductsY = new DelegateCommand(ShowProductsY).ObservesCanExecute(() => CanSelectProduct);
            CommandEditYQuantity = new DelegateCommand(EditYQuantity).ObservesCanExecute(() => CanNavigate);
            CommandIncreaseXValue = new DelegateCommand(IncreaseXValue).ObservesCanExecute(() => CanNavigate);
            CommandIncreaseYValue = new DelegateCommand(IncreaseYValue).ObservesCanExecute(() => CanNavigate);
            CommandDecreaseXValue = new DelegateCommand(DecreaseXValue).ObservesCanExecute(() => CanNavigate);
            CommandDecreaseYValue = new DelegateCommand(DecreaseYValue).ObservesCanExecute(() => CanNavigate);
            CommandCustomCreative = new DelegateCommand(CustomCreative).ObservesCanExecute(() => CanSelectProduct);
            CommandSelectCreative = new DelegateCommand(SelectCreative).ObservesCanExecute(() => CanSelectProduct);
            CommandSelectProductsX = new DelegateCommand(SelectProductsX).ObservesCanExecute(() => CanSelectProduct);
            CommandSelectProductsY = new DelegateCommand(SelectProductsY).ObservesCanExecute(() => CanSelectProduct);
            CommandIncreaseYQuantity = new DelegateCommand(IncreaseYQuantity).ObservesCanExecute(() => CanNavigate);
            CommandDecreaseYQuantity = new DelegateCommand(DecreaseYQuantity).ObservesCanExecute(() => CanNavigate);
            CommandKeypad = new DelegateCommand<string>(KeypadAction).ObservesCanExecute(() => CanNavigate);
            CommandSelectBGColor = new DelegateCommand<string>(SelectBGColor).ObservesCanExecute(() => CanNavigate);
            CommandUploadOfferImage = new DelegateCommand(UploadOfferImage).ObservesCanExecute(() => CanNavigate);
        }

        /// <summary>
        /// Runs in order: subscribe to the audience message, rebuild tiers and locations, read the
        /// mode flags, fill defaults or campaign values, then validate, hide the loading indicator
        /// and call the base.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            // Unsubscribing first keeps a repeated Initialize from registering a second handler on
            // the same shared object and key.
            MessagingCenter.Unsubscribe<object>(LocalSettings.DummyObject, "TargetCustomersCount");
            MessagingCenter.Subscribe<object>(LocalSettings.DummyObject, "TargetCustomersCount", vm =>
            {
                // The handler changes bound collections and properties, so its work is moved to
                // the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    var count = 0L;
                    // With any location selected, the total is built from the per-tier breakdown
                    // of the selected locations only.
                    if (Locations.Any(c => c.Selected))
                    {
                        foreach (var l in Locations.Where(c => c.Selected))
                        {
                            foreach (var tier in l.Tiers)
                            {
                                if (Tiers.Any(c => c.Value == tier.Level))
                                {
                                    // Each tier's shown Count becomes the sum for that level
                                    // across all selected locations. For example, two selected
                                    // locations with 30 and 20 customers at one level set that
                                    // tier's Count to 50.
                                    Tiers.First(c => c.Value == tier.Level).Count = Locations.Where(c => c.Selected).SelectMany(c => c.Tiers).Where(d => d.Level == tier.Level).Sum(c => c.CustomerCount);
                                }

                                // A location's tier adds to the total when its level is selected
                                // or when no tier is selected at all. For example, with one
                                // selected location holding 30 and 10 customers at two levels, no
                                // tier selection gives 40, and selecting only the first level
                                // gives 30.
                                if (Tiers.Any(c => c.Selected && c.Value == tier.Level) || Tiers.All(c => !c.Selected))
                                {
                                    count += tier.CustomerCount;
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no location selected, each tier is reset to its business-wide
                        // count. Tiers is filled from this same configuration list below, so First
                        // finds a matching level.
                        foreach (var tier in App.BusinessEntityConfiguration.Tiers)
                        {
                            Tiers.First(c => c.Value == tier.Level).Count = tier.CustomerCount;
                        }

                        // This path adds up the selected tiers, or every tier when none is
                        // selected, the same as the location path above.
                        count = Tiers.Where(c => c.Selected || Tiers.All(d => !d.Selected)).Sum(c => c.Count);
                    }

                    CustomerCount = count;
                });
            }, null);

            // Tiers and locations are rebuilt on every Initialize. An edited campaign's selections
            // are then applied again from its segments further down.
            Tiers.Clear();

            // These fields are set directly, so no change notification is raised.
            _offerTypeString = string.Empty;
            _campaignTypeString = string.Empty;
            foreach (var tier in App.BusinessEntityConfiguration.Tiers)
            {
                Tiers.Add(new SegmentViewModel { Count = tier.CustomerCount, Name = tier.Name, Value = tier.Level });
            }

            Locations.Clear();
            foreach (var loc in App.BusinessEntityConfiguration.Localities)
            {
                // A location's Count is the sum of its tier counts, and its Value is its name.
                // Segment matching and Save both use that name.
                Locations.Add(new SegmentViewModel
                {
                    Count = loc.Tiers.Sum(c => c.CustomerCount),
                    Name = loc.Name,
                    Tiers = loc.Tiers.ToList(),
                    Value = loc.Name
                });
            }

            // Delete is checked after Approve, so when both flags are passed the button reads
            // Delete. Save gives delete the same priority.
            StringSave = AppResources.StringSave;
            _approve = parameters.GetValue<bool>("Approve");
            if (_approve)
            {
                StringSave = AppResources.StringApprove;
            }

            _delete = parameters.GetValue<bool>("Delete");
            if (_delete)
            {
                StringSave = AppResources.StringDelete;
            }

            ContentType = CampaignContentType.Coupon;
            CouponContent = true;
            // Staff users always get a read-only page, whatever the parameter says.
            ViewOnly = parameters.GetValue<bool>("ViewOnly") || LocalSettings.User.Role == UserRoles.Staff;
            // A missing Campaign parameter gives null, which selects the new-campaign branch.
            _campaign = parameters.GetValue<CampaignViewModel>("Campaign");

            if (_campaign is null)
            {
                Title = AppResources.StringNewCampaign;
                StartDate = DateTime.Now.ToLocalTime();
                // A new campaign runs for seven days from now.
                EndDate = StartDate.AddDays(7);
                ChannelEmail = false;
                ChannelSMS = false;
                ChannelPush = true;
                // Starts from the active customer count in stats until the TargetCustomersCount
                // message recomputes it.
                CustomerCount = LocalSettings.Stats.Active;
                _productsX = new List<CampaignProduct>();
                _productsY = new List<CampaignProduct>();
                // Y quantity starts at 1 and X and Y at 0. A spend campaign stays invalid in
                // CheckDetailsFilled until X is above zero.
                _yQtyVal = 1;
                _xval = 0;
                _yval = 0;
                XValue = "0";
                CampaignName = string.Empty;
                Creative = string.Empty;
                CreativeImage = null;
                CreativeIsImage = false;
                AdCampaign = false;
                AdSelected = false;
                BuySelected = false;
                VisitSelected = false;
                SpendSelected = true;
                CashSelected = false;
                DiscountSelected = true;
                FreeSelected = false;
                PointsSelected = false;
                ProductXAny = false;
                MultiplierSelected = false;
                // SetProperty runs the change callbacks only when the value differs. The explicit
                // OnChangeOffer and OnChangeCampaignType calls below make sure the helper runs
                // even when these defaults match the current values.
                SelectedCampaignType = CampaignTypes.SpendXGetY;
                SelectedOfferType = OfferTypes.PercentDiscount;
                OfferImage = string.Empty;
                // The string converts to a file image source, used as the upload placeholder until
                // an image is chosen.
                OfferImageSource = "upload.png";
                SelectedBGColor = "White";
                // Sets the creative line colours that match the white background.
                SelectBGColor(SelectedBGColor);
                SelectedProductXAny = "All";
                ShowProductXAny = false;
                ContentType = CampaignContentType.Coupon;
                CouponContent = true;
                BannerContent = false;
                BannerImageUrl = "upload.png";
                OnChangeOffer();
                OnChangeCampaignType();
            }
            else
            {
                // Edit or view mode: every field is loaded from the passed campaign.
                Title = ViewOnly ? AppResources.StringViewCampaign : AppResources.StringEditCampaign;
                CampaignName = _campaign.Name;
                // Stored start and end times are shown in local time.
                StartDate = _campaign.Start.ToLocalTime();
                EndDate = _campaign.End.ToLocalTime();
                // Each channel flag is on when that channel's enum name appears in the campaign's
                // channel list.
                ChannelEmail = _campaign.Channels.Contains(ChannelTypes.Email.ToString());
                ChannelSMS = _campaign.Channels.Contains(ChannelTypes.SMS.ToString());
                ChannelPush = _campaign.Channels.Contains(ChannelTypes.Push.ToString());
                CustomerCount = _campaign.Invited;
                Anonymous = _campaign.Anonymous;
                // An HTML creative stored as an http or https address is fetched before use.
                // Initialize waits for the fetch, so the rest of setup runs only afterwards. A
                // failed fetch gives empty content, which leaves Creative empty.
                _creativeContent = _campaign.CreativeIsHtml && _campaign.Creative.StartsWith("http", StringComparison.InvariantCultureIgnoreCase) ? await GetContent(_campaign.Creative) : _campaign.Creative;
                // HTML content is wrapped into a full page for preview. Other creatives are kept
                // as stored.
                Creative = _campaign.CreativeIsHtml ? string.IsNullOrWhiteSpace(_creativeContent) ? string.Empty : FormatContent(_creativeContent) : _creativeContent;
                CreativeIsHtml = _campaign.CreativeIsHtml;
                CreativeIsImage = _campaign.CreativeIsImage;
                // An image creative is loaded from the stored string as an absolute URI.
                CreativeImage = _campaign.CreativeIsImage ? ImageSource.FromUri(new Uri(_campaign.Creative)) : null;
                // The placeholder "0" is replaced by the helper's formatted X text when
                // OnChangeCampaignType runs below.
                XValue = "0";
                _xval = _campaign.XValue;
                _yval = _campaign.OfferValue;
                _yQtyVal = _campaign.YQuantity;
                _productsX = _campaign.ProductsX.ToList();
                _productsY = _campaign.ProductsY.ToList();
                AdCampaign = _campaign.Type == CampaignTypes.Advertisement;
                AdSelected = _campaign.Type == CampaignTypes.Advertisement;
                BuySelected = _campaign.Type == CampaignTypes.BuyXGetY;
                SpendSelected = _campaign.Type == CampaignTypes.SpendXGetY;
                VisitSelected = _campaign.Type == CampaignTypes.VisitXGetY;
                CashSelected = _campaign.OfferType == OfferTypes.Cash;
                DiscountSelected = _campaign.OfferType == OfferTypes.PercentDiscount;
                FreeSelected = _campaign.OfferType == OfferTypes.Free;
                PointsSelected = _campaign.OfferType == OfferTypes.Points;
                ProductXAny = _campaign.ProductXAny;
                MultiplierSelected = _campaign.OfferType == OfferTypes.Multiplier;
                SelectedCampaignType = _campaign.Type;
                SelectedOfferType = _campaign.OfferType;
                ContentType = _campaign.ContentType;
                CouponContent = _campaign.ContentType == CampaignContentType.Coupon;
                BannerContent = _campaign.ContentType == CampaignContentType.BannerImage;
                OfferImage = _campaign.OfferImage;
                // A web address is loaded as the offer image source. Any other non-blank value
                // leaves OfferImageSource as it is, but still becomes BannerImageUrl.
                if (!string.IsNullOrWhiteSpace(_campaign.OfferImage))
                {
                    if (_campaign.OfferImage.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
                    {
                        OfferImageSource = ImageSource.FromUri(new Uri(_campaign.OfferImage));
                    }

                    BannerImageUrl = _campaign.OfferImage;
                }
                else
                {
                    OfferImageSource = "upload.png";
                    BannerImageUrl = "upload.png";
                }
                // The stored flag is mapped back to the "Any"/"All" text that Save compares
                // against.
                SelectedProductXAny = _campaign.ProductXAny ? "Any" : "All";
                // The Any/All choice is offered only when more than one X product is selected.
                ShowProductXAny = _productsX.Count > 1;

                // Tier selection is restored by matching each segment value to a tier level.
                // Values with no matching tier are ignored.
                foreach (var segment in _campaign.Segments.Where(c => c.Type == CampaignSegmentTypes.Tier))
                {
                    if (Tiers.Any(c => c.Value == segment.Value))
                    {
                        Tiers.First(c => c.Value == segment.Value).Selected = true;
                    }
                }

                // Location selection is restored the same way, matching on location name.
                foreach (var segment in _campaign.Segments.Where(c => c.Type == CampaignSegmentTypes.Location))
                {
                    if (Locations.Any(c => c.Value == segment.Value))
                    {
                        Locations.First(c => c.Value == segment.Value).Selected = true;
                    }
                }

                SelectedBGColor = _campaign.CreativeBGColor;
                SelectBGColor(SelectedBGColor);
                ContentType = _campaign.ContentType;
                BannerContent = _campaign.ContentType == CampaignContentType.BannerImage;
                CouponContent = _campaign.ContentType == CampaignContentType.Coupon;
                HtmlContent = _campaign.ContentType == CampaignContentType.HtmlContent;
                // OnChangeCampaignType and OnChangeOffer below assign CreativeLine1–2 and
                // CreativeLine3–4 from the helper's results, so what these lines show afterwards
                // depends on those results.
                CreativeLine1 = _campaign.CreativeLine1;
                CreativeLine2 = _campaign.CreativeLine2;
                CreativeLine3 = _campaign.CreativeLine3;
                CreativeLine4 = _campaign.CreativeLine4;
                // If this changes CustomMessage to true outside delete mode, OnSelectCustomMessage
                // turns SMS off and shows an information alert while the page opens.
                CustomMessage = _campaign.CustomMessage;
                // Editing runs the campaign-type helper before the offer helper, the reverse of
                // the new-campaign branch.
                OnChangeCampaignType();
                OnChangeOffer();

            }

            CheckDetailsFilled();

            UserDialogs.Instance.HideLoading();
            base.Initialize(parameters);
        }

        /// <summary>
        /// Each key is optional and is present only when a page this view model opened returns a
        /// result. Lists are copied with ToList before use.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            var productsX = parameters.GetValue<List<CampaignProduct>>("ProductsX");
            if (productsX != null)
            {
                // A new X selection reruns the campaign-type helper, which can change the
                // visibility flags and the product lists themselves.
                _productsX = productsX.ToList();
                OnChangeCampaignType();
                CheckDetailsFilled();
            }

            var productsY = parameters.GetValue<List<CampaignProduct>>("ProductsY");
            if (productsY != null)
            {
                _productsY = productsY.ToList();
                OnChangeOffer();
                CheckDetailsFilled();
            }

            var creative = parameters.GetValue<string>("Creative");
            // An empty, non-null creative means the custom creative was cleared: CreativeIsHtml
            // turns false and Creative becomes empty.
            if (creative != null)
            {
                _creativeContent = creative;
                CreativeIsHtml = !string.IsNullOrWhiteSpace(_creativeContent);
                Creative = string.IsNullOrWhiteSpace(creative) ? string.Empty : FormatContent(creative);
            }

            var imageSource = parameters.GetValue<ImageSource>("OfferImageSource");
            if (imageSource != null)
            {
                OfferImageSource = imageSource;
            }
        }

        /// <summary>
        /// Setters that pass CheckDetailsFilled rerun validation only when the value actually
        /// changes.
        /// </summary>
        public string CampaignName
        {
            get => _campaignName;
            set => SetProperty(ref _campaignName, value, CheckDetailsFilled);
        }


        public string Creative
        {
            get => _creative;
            set => SetProperty(ref _creative, value, CheckDetailsFilled);
        }

        public string XValue
        {
            get => _xValue;

            set => SetProperty(ref _xValue, value, CheckDetailsFilled);
        }

        public string YValue
        {
            get => _yValue;

            set => SetProperty(ref _yValue, value, CheckDetailsFilled);
        }

        public string YQuantity
        {
            get => _yQuantity;

            set => SetProperty(ref _yQuantity, value, CheckDetailsFilled);
        }

  
        public DateTime StartDate
        {
            get => _startDate;
            // A date change reruns OnChangeOffer and then validation, through DurationChanged.
            set => SetProperty(ref _startDate, value, DurationChanged);
        }

        public DateTime EndDate
        {
            get => _endDate;
            set => SetProperty(ref _endDate, value, DurationChanged);
        }

        /// <summary>
        /// Changing the offer type reruns OnChangeOffer, which refreshes the Y text, flags and
        /// lists.
        /// </summary>
        public OfferTypes SelectedOfferType
        {
            get => _selectedOfferType;
            set => SetProperty(ref _selectedOfferType, value, OnChangeOffer);
        }

        public ImageSource CreativeImage
        {
            get => _creativeImage;
            set => SetProperty(ref _creativeImage, value);
        }

        public CampaignTypes SelectedCampaignType
        {
            get => _selectedCampaignType;
            // Changing the campaign type reruns OnChangeCampaignType.
            set => SetProperty(ref _selectedCampaignType, value, OnChangeCampaignType);
        }

        public bool CustomMessage
        {
            get => _customMessage;
            // Toggling runs OnSelectCustomMessage, which changes the SMS channel and the creative
            // text.
            set => SetProperty(ref _customMessage, value, OnSelectCustomMessage);
        }

        public ObservableCollection<SegmentViewModel> Tiers
        {
            get => _tiers;
            set => SetProperty(ref _tiers, value);
        }

        public ObservableCollection<SegmentViewModel> Locations
        {
            get => _locations;
            set => SetProperty(ref _locations, value);
        }

        public string OfferImage
        {
            get => _offerImage;
            set => SetProperty(ref _offerImage, value);
        }

        public string BannerImageUrl
        {
            get => _bannerImageUrl;
            set => SetProperty(ref _bannerImageUrl, value);
        }

        public ImageSource OfferImageSource
        {
            get => _offerImageSource;
            set => SetProperty(ref _offerImageSource, value);
        }

        public bool CouponContent
        {
            get => _couponContent;
            set => SetProperty(ref _couponContent, value);
        }

        public bool BannerContent
        {
            get => _bannerContent;
            set => SetProperty(ref _bannerContent, value);
        }

        public bool HtmlContent
        {
            get => _htmlContent;
            set => SetProperty(ref _htmlContent, value);
        }

        public CampaignContentType ContentType
        {
            get => _contentType;
            set => SetProperty(ref _contentType, value);
        }

        public long CustomerCount
        {
            get => _customerCount;
            set => SetProperty(ref _customerCount, value);
        }

        /// <summary>
        /// Set only by CheckDetailsFilled. The page uses it to tell whether the form meets the save
        /// rules.
        /// </summary>
        public bool IsDetailsFilled
        {
            get => _isDetailsFilled;
            set => SetProperty(ref _isDetailsFilled, value);
        }

        public bool ViewOnly
        {
            get => _viewOnly;
            set => SetProperty(ref _viewOnly, value);
        }

        public bool ShowKeypad
        {
            get => _showKeypad;
            set => SetProperty(ref _showKeypad, value);
        }

        public bool AdCampaign
        {
            get => _adCampaign;
            set => SetProperty(ref _adCampaign, value);
        }

        public bool ShowProductX
        {
            get => _showProductX;
            set => SetProperty(ref _showProductX, value);
        }

        public bool ShowProductY
        {
            get => _showProductY;
            set => SetProperty(ref _showProductY, value);
        }

        public bool ChannelEmail
        {
            get => _channelEmail;
            set => SetProperty(ref _channelEmail, value, CheckDetailsFilled);
        }

        public bool ChannelSMS
        {
            get => _channelSMS;
            set => SetProperty(ref _channelSMS, value, CheckDetailsFilled);
        }

        public bool ChannelPush
        {
            get => _channelPush;
            set => SetProperty(ref _channelPush, value, CheckDetailsFilled);
        }

        /// <summary>
        /// The type and offer selection flags are set from the campaign in Initialize. Changing
        /// SelectedCampaignType or SelectedOfferType in this class does not update them.
        /// </summary>
        public bool AdSelected
        {
            get => _adSelected;
            set => SetProperty(ref _adSelected, value);
        }

        public bool BuySelected
        {
            get => _buySelected;
            set => SetProperty(ref _buySelected, value);
        }

        public bool SpendSelected
        {
            get => _spendSelected;
            set => SetProperty(ref _spendSelected, value);
        }

        public bool VisitSelected
        {
            get => _visitSelected;
            set => SetProperty(ref _visitSelected, value);
        }

        public bool CashSelected
        {
            get => _cashSelected;
            set => SetProperty(ref _cashSelected, value);
        }

        public bool DiscountSelected
        {
            get => _discountSelected;
            set => SetProperty(ref _discountSelected, value);
        }

        public bool FreeSelected
        {
            get => _freeSelected;
            set => SetProperty(ref _freeSelected, value);
        }

        public bool PointsSelected
        {
            get => _pointsSelected;
            set => SetProperty(ref _pointsSelected, value);
        }

        public bool MultiplierSelected
        {
            get => _multiplierSelected;
            set => SetProperty(ref _multiplierSelected, value);
        }

        public bool ShowYQty
        {
            get => _showYQty;
            set => SetProperty(ref _showYQty, value);
        }

        public bool CreativeIsHtml
        {
            get => _creativeIsHtml;
            set => SetProperty(ref _creativeIsHtml, value);
        }

        public bool CreativeIsImage
        {
            get => _creativeIsImage;
            set => SetProperty(ref _creativeIsImage, value);
        }

        public bool IsMultiProductX
        {
            get => _isMultiProductX;
            set => SetProperty(ref _isMultiProductX, value);
        }

        public bool IsMultiProductY
        {
            get => _isMultiProductY;
            set => SetProperty(ref _isMultiProductY, value);
        }

        public bool Anonymous
        {
            get => _anonymous;
            set => SetProperty(ref _anonymous, value);
        }

        public bool ProductXAny
        {
            get => _productXAny;
            set => SetProperty(ref _productXAny, value);
        }

        public bool ShowProductXAny
        {
            get => _showProductXAny;
            set => SetProperty(ref _showProductXAny, value);
        }

        /// <summary>
        /// Text being typed on the keypad; it starts at and resets to "0".
        /// </summary>
        public string KeypadValue
        {
            get => _keypadValue;
            set => SetProperty(ref _keypadValue, value);
        }

        public string StringProductX
        {
            get => _stringProductX;
            set => SetProperty(ref _stringProductX, value);
        }

        public string StringProductY
        {
            get => _stringProductY;
            set => SetProperty(ref _stringProductY, value);
        }

        public string SelectedTier
        {
            get => _selectedTier;
            set => SetProperty(ref _selectedTier, value);
        }

        public string CreativeLine1
        {
            get => _creativeLine1;
            set => SetProperty(ref _creativeLine1, value);
        }

        public string CreativeLine1Link
        {
            get => _creativeLine1Link;
            set => SetProperty(ref _creativeLine1Link, value);
        }

        public string CreativeLine2
        {
            get => _creativeLine2;
            set => SetProperty(ref _creativeLine2, value);
        }

        public string CreativeLine3
        {
            get => _creativeLine3;
            set => SetProperty(ref _creativeLine3, value);
        }

        public string CreativeLine4
        {
            get => _creativeLine4;
            set => SetProperty(ref _creativeLine4, value);
        }

        public string CreativeLine4Link
        {
            get => _creativeLine4Link;
            set => SetProperty(ref _creativeLine4Link, value);
        }

        public string CreativeLine5
        {
            get => _creativeLine5;
            set => SetProperty(ref _creativeLine5, value);
        }

        public string CreativeLine1Color
        {
            get => _creativeLine1Color;
            set => SetProperty(ref _creativeLine1Color, value);
        }

        public string CreativeLine2Color
        {
            get => _creativeLine2Color;
            set => SetProperty(ref _creativeLine2Color, value);
        }

        public string CreativeLine3Color
        {
            get => _creativeLine3Color;
            set => SetProperty(ref _creativeLine3Color, value);
        }

        public string CreativeLine4Color
        {
            get => _creativeLine4Color;
            set => SetProperty(ref _creativeLine4Color, value);
        }

        public string CreativeLine5Color
        {
            get => _creativeLine5Color;
            set => SetProperty(ref _creativeLine5Color, value);
        }

        public string SelectedBGColor
        {
            get => _selectedBGColor;
            set => SetProperty(ref _selectedBGColor, value);
        }

        public string StringSave
        {
            get => _stringSave;
            set => SetProperty(ref _stringSave, value);
        }

        /// <summary>
        /// Quick-value buttons for the keypad. Empty strings mean no shortcut applies to the value
        /// being edited.
        /// </summary>
        public string ShortCut1
        {
            get => _shortCut1;
            set => SetProperty(ref _shortCut1, value);
        }

        public string ShortCut2
        {
            get => _shortCut2;
            set => SetProperty(ref _shortCut2, value);
        }

        public string ShortCut3
        {
            get => _shortCut3;
            set => SetProperty(ref _shortCut3, value);
        }

        public string ShortCut4
        {
            get => _shortCut4;
            set => SetProperty(ref _shortCut4, value);
        }


        /// <summary>
        /// Either "Any" or "All". Save sets ProductXAny only for the exact text "Any".
        /// </summary>
        public string SelectedProductXAny
        {
            get => _selectedProductXAny;
            set => SetProperty(ref _selectedProductXAny, value);
        }

        /// <summary>
        /// Fetches the body at the given address with RestSharp and HTML-decodes it. Any exception
        /// is reported to App Center Crashes, and a null result or an exception returns an empty
        /// string.
        /// </summary>
        private async Task<string> GetContent(string url)
        {
            var content = string.Empty;

            try
            {
                var result = await new RestClient(url).ExecuteAsync<string>(new RestRequest());
                if (result != null)
                {
                    content = System.Web.HttpUtility.HtmlDecode(result.Content);
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }

            return content;
        }

        /// <summary>
        /// Wraps editor markup in a page that loads the Quill snow stylesheet inside an ql-editor
        /// div, so the preview renders with the editor's own styles.
        /// </summary>
        private string FormatContent(string content)
        {
            return $"<html><head><link href=\"https://cdn.quilljs.com/1.3.6/quill.snow.css\" rel=\"stylesheet\" /></head><body><div class=\"ql-editor\">{content}</div></body></html>";
        }

        /// <summary>
        /// Expands the X selection into product ids and opens a read-only, filtered ProductsPage. A
        /// Product entry is itself an id. A Class, Department or Fineline entry adds every cached
        /// product whose matching field equals that value. For example, one department with three
        /// cached products adds three ids. Overlapping entries keep duplicate ids in the list.
        /// </summary>
        private async void ShowProductsX()
        {
            // Cleared during navigation and set again after it returns.
            CanSelectProduct = false;
            var items = new List<string>();

            foreach (var product in _productsX)
            {
                if (product.Category == CampaignProductCategories.Product)
                {
                    items.Add(product.Value);
                }
                else if (product.Category == CampaignProductCategories.Class)
                {
                    items.AddRange(LocalSettings.Products.Where(c => c.Class == product.Value).Select(c => c.Id));
                }
                else if (product.Category == CampaignProductCategories.Department)
                {
                    items.AddRange(LocalSettings.Products.Where(c => c.Department == product.Value).Select(c => c.Id));
                }
                else if (product.Category == CampaignProductCategories.Fineline)
                {
                    items.AddRange(LocalSettings.Products.Where(c => c.Fineline == product.Value).Select(c => c.Id));
                }
            }
            await NavigationService.NavigateAsync
            ("ProductsPage", new NavigationParameters()
            {
                { "FilterProducts", items },
                { "ViewOnly", true }
            });
            CanSelectProduct = true;
        }


        /// <summary>
        /// Same expansion as ShowProductsX, applied to the Y products.
        /// </summary>
        private async void ShowProductsY()
        {
            CanSelectProduct = false;
            var items = new List<string>();

            foreach (var product in _productsY)
            {
                if (product.Category == CampaignProductCategories.Product)
                {
                    items.Add(product.Value);
                }
                else if (product.Category == CampaignProductCategories.Class)
                {
                    items.AddRange(LocalSettings.Products.Where(c => c.Class == product.Value).Select(c => c.Id));
                }
                else if (product.Category == CampaignProductCategories.Department)
                {
                    items.AddRange(LocalSettings.Products.Where(c => c.Department == product.Value).Select(c => c.Id));
                }
                else if (product.Category == CampaignProductCategories.Fineline)
                {
                    items.AddRange(LocalSettings.Products.Where(c => c.Fineline == product.Value).Select(c => c.Id));
                }
            }
            await NavigationService.NavigateAsync(
                "ProductsPage",
                new NavigationParameters
                {
                    {"FilterProducts", items},
                    {"ViewOnly", true}
                });
            CanSelectProduct = true;
        }


        /// <summary>
        /// Picks a full-size photo and stores it as base64 in Creative, which also reruns
        /// validation. The preview is loaded from the picked file's path. A cancelled pick leaves
        /// CreativeIsImage false and Creative unchanged. Errors are shown in an alert, and the
        /// finally block always re-enables the commands.
        /// </summary>
        private async void SelectCreative()
        {
            try
            {
                CanSelectProduct = false;
                CreativeIsImage = false;

                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
                {
                    ModalPresentationStyle = MediaPickerModalPresentationStyle.FullScreen,
                    PhotoSize = PhotoSize.Full,
                    SaveMetaData = false,
                    RotateImage = true,
                });

                if (file != null)
                {
                    Creative = Utils.ConvertToBase64(file.GetStream());
                    CreativeIsImage = true;
                    CreativeImage = ImageSource.FromFile(file.Path);
                }
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync(ex.Message, AppResources.StringError, AppResources.StringOK);
            }
            finally
            {
                CanSelectProduct = true;
            }
        }

        /// <summary>
        /// Sends the raw creative HTML to the editor page. The edited text comes back through
        /// OnNavigatedTo under the "Creative" key.
        /// </summary>
        private async void CustomCreative()
        {
            CanSelectProduct = false;
            await NavigationService.NavigateAsync("CreativePage", new NavigationParameters() { { "Creative", _creativeContent } });
            CanSelectProduct = true;
        }

        

        private async void Cancel()
        {
            CanNavigate = false;
            await NavigationService.GoBackAsync();
            CanNavigate = true;
        }

        /// <summary>
        /// "For" names the key the selection page returns its list under, which matches the keys
        /// OnNavigatedTo reads. The category is taken from the first entry, or Product when the
        /// list is empty.
        /// </summary>
        private async void SelectProductsX()
        {
            CanSelectProduct = false;
            await NavigationService.NavigateAsync("SelectProductsPage", new NavigationParameters()
            {
                { "For", "ProductsX" },
                { "Category", _productsX.FirstOrDefault()?.Category ?? CampaignProductCategories.Product },
                { "Products", _productsX }
            });
            CanSelectProduct = true;
        }

        /// <summary>
        /// Same as SelectProductsX for Y. "ItemOnly" is sent as true when the offer is a free item.
        /// </summary>
        private async void SelectProductsY()
        {
            CanSelectProduct = false;
            await NavigationService.NavigateAsync("SelectProductsPage", new NavigationParameters()
            {
                { "For", "ProductsY" },
                { "ItemOnly", FreeSelected },
                { "Category", _productsY.FirstOrDefault()?.Category ?? CampaignProductCategories.Product },
                { "Products", _productsY }
            });
            CanSelectProduct = true;
        }

        private void SelectBGColor(string color)
        {
            SelectedBGColor = color;
            if (color == "White")
            {
                CreativeLine1Color = "RoyalBlue";
                CreativeLine2Color = "DimGray";
                CreativeLine3Color = "SeaGreen";
                CreativeLine4Color = "DimGray";
                CreativeLine5Color = "DimGray";
                return;
            }

            CreativeLine1Color = "White";
            CreativeLine2Color = "White";
            CreativeLine3Color = "Gold";
            CreativeLine4Color = "White";
            CreativeLine5Color = "White";
        }

        /// <summary>
        /// Returns null when photo picking is unsupported, when CheckStorageDetails returns false,
        /// or when the user cancels. Photos come back at Large size, unlike the Full size used by
        /// SelectCreative.
        /// </summary>
        public async Task<MediaFile> SelectPhoto()
        {
            MediaFile file = null;

            if (CrossMedia.Current.IsPickPhotoSupported)
            {
                if (await CheckStorageDetails())
                {
                    file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
                    {
                        ModalPresentationStyle = MediaPickerModalPresentationStyle.FullScreen,
                        PhotoSize = PhotoSize.Large,
                        SaveMetaData = false,
                        RotateImage = true,
                    });
                }
            }

            return file;
        }

        /// <summary>
        /// The base64 text in OfferImage is what Save sends. The preview and banner use the local
        /// file path. Failures are tracked and shown, and CanNavigate is always restored.
        /// </summary>
        private async void UploadOfferImage()
        {
            try
            {
                CanNavigate = false;
                var file = await SelectPhoto();

                if (file != null)
                {
                    OfferImage = Utils.ConvertToBase64(file.GetStream()) ?? string.Empty;
                    if (!string.IsNullOrWhiteSpace(OfferImage))
                    {
                        // ReSharper disable once UnusedVariable
                        var stream = new System.IO.MemoryStream(Convert.FromBase64String(OfferImage));
                        OfferImageSource = ImageSource.FromFile(file.Path);
                        BannerImageUrl = file?.Path ?? "upload.png";
                    }
                }
            }
            catch (Exception ex)
            {
                AppCenterHelper.TrackEvent(ex);

                await UserDialogs.Instance.AlertAsync(ex.Message, AppResources.StringError, AppResources.StringOK);
            }
            finally
            {
                CanNavigate = true;
            }
        }

 

        /// <summary>
        /// Confirms, builds the campaign, posts it and hands the result back. Declining the prompt
        /// returns early, and the finally block still restores CanNavigate.
        /// </summary>
        private async void Save()
        {
            try
            {
                CanNavigate = false;
                // Exactly one prompt applies: delete asks about deleting, approve without delete
                // asks about approving, and otherwise it asks about saving.
                if (!_delete && !_approve && !await UserDialogs.Instance.ConfirmAsync(
                    AppMessages.SaveCampaign,
                    AppResources.StringConfirm,
                    AppResources.StringOK,
                    AppResources.StringCancel)) return;

                if (!_delete && _approve && !await UserDialogs.Instance.ConfirmAsync(
                   AppMessages.ApproveCampaign,
                   AppResources.StringConfirm,
                   AppResources.StringOK,
                   AppResources.StringCancel)) return;

                if (_delete && !await UserDialogs.Instance.ConfirmAsync(
                   AppMessages.DeleteCampaign,
                   AppResources.StringConfirm,
                   AppResources.StringOK,
                   AppResources.StringCancel)) return;

                // Loading is shown only after confirmation; both the success path and the catch
                // hide it.
                UserDialogs.Instance.ShowLoading();

                // Channels are joined with commas in the order Email, SMS, Push; for example,
                // Email and Push give "Email,Push".
                var channels = new List<string>();
                if (ChannelEmail)
                {
                    channels.Add(ChannelTypes.Email.ToString());
                }

                if (ChannelSMS)
                {
                    channels.Add(ChannelTypes.SMS.ToString());
                }

                if (ChannelPush)
                {
                    channels.Add(ChannelTypes.Push.ToString());
                }

                // Selected tiers come first, then selected locations. With nothing selected the
                // list is empty.
                var segments = new List<CampaignSegment>();
                foreach (var tier in Tiers.Where(c => c.Selected))
                {
                    segments.Add(new CampaignSegment
                    {
                        Type = CampaignSegmentTypes.Tier,
                        Value = tier.Value
                    });
                }

                foreach (var loc in Locations.Where(c => c.Selected))
                {
                    segments.Add(new CampaignSegment
                    {
                        Type = CampaignSegmentTypes.Location,
                        Value = loc.Value
                    });
                }

                // A new campaign gets an id from PlatformHelper seeded with BusinessId + BranchId,
                // while an edit keeps its id. Y products are sent only for Free and
                // PercentDiscount offers. Status is Scheduled when new, Approved when approving,
                // and otherwise unchanged. A banner gives BannerImage, any non-blank Creative
                // gives HtmlContent, and anything else gives Coupon.
                var campaign = new Campaign
                {
                    Anonymous = Anonymous,
                    BranchId = App.Branch.BranchId,
                    BusinessId = App.BusinessEntityConfiguration.BusinessId,
                    Channels = string.Join(",", channels),
                    Creative = CreativeIsHtml ? _creativeContent : Creative,
                    CreativeIsHtml = CreativeIsHtml,
                    CreativeIsImage = CreativeIsImage,
                    CreativeBGColor = SelectedBGColor,
                    End = EndDate,
                    Id = _campaign == null ? PlatformHelper.GetId<Campaign>(App.BusinessEntityConfiguration.BusinessId + App.Branch.BranchId) : _campaign.Id,
                    Invited = CustomerCount,
                    OfferType = SelectedOfferType,
                    OfferValue = _yval,
                    Name = CampaignName,
                    ProductsX = _productsX.ToList(),
                    ProductXAny = SelectedProductXAny == "Any",
                    ProductsY = SelectedOfferType == OfferTypes.Free || SelectedOfferType == OfferTypes.PercentDiscount ? _productsY.ToList() : new List<CampaignProduct>(),
                    Segments = segments.ToList(),
                    Start = StartDate,
                    Status = _campaign == null ? CampaignStatus.Scheduled : _approve ? CampaignStatus.Approved : _campaign.Status,
                    Type = SelectedCampaignType,
                    XValue = _xval,
                    YQuantity = _yQtyVal,
                    OfferImage = OfferImage,
                    ContentType = BannerContent ? CampaignContentType.BannerImage : !string.IsNullOrWhiteSpace(Creative) ? CampaignContentType.HtmlContent : CampaignContentType.Coupon,
                    CreativeLine1 = CreativeLine1,
                    CreativeLine2 = CreativeLine2,
                    CreativeLine3 = CreativeLine3,
                    CreativeLine4 = CreativeLine4
                };

                // The doubled braces in the interpolated string pass the literal path
                // {0}/Campaign/Save. The request's Status carries the campaign's earlier status,
                // or Scheduled when new, separately from the campaign's own Status.
                var response = await ServiceClient.PostAsync<CampaignRequest, CampaignResponse>(MethodOperations.Add, "Post", $"{{0}}/Campaign/Save", new CampaignRequest
                {
                    Campaign = campaign,
                    Delete = _delete,
                    Status = _campaign != null ? _campaign.Status : CampaignStatus.Scheduled
                }, LocalSettings.DeviceInfo.Token);
                UserDialogs.Instance.HideLoading();

                // A null response ends the method with the page still open.
                if (response != null)
                {
                    // Only active campaigns are kept in local settings; the full returned list is
                    // passed on.
                    LocalSettings.Campaigns = response.Campaigns?.Where(c => c.Status == CampaignStatus.Active).ToList() ?? new List<Campaign>();

                    // On a tablet the page stays and the list is broadcast with a message. Other
                    // devices navigate back with the list as a parameter.
                    if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
                    {
                        MessagingCenter.Send(LocalSettings.DummyObject, "RefreshCampaigns", response.Campaigns);
                    }
                    else
                    {
                        await NavigationService.GoBackAsync(new NavigationParameters { { "Campaigns", response.Campaigns } });
                    }
                }
            }
            catch (Exception e)
            {
                UserDialogs.Instance.HideLoading();
                // When internet access is available the error is tracked and its message shown.
                // Otherwise only the offline message appears and nothing is tracked.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(e);
                    await UserDialogs.Instance.AlertAsync(e.Message);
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
        /// X has no upper bound. After a change, the helper refreshes the shown XValue and
        /// validation reruns.
        /// </summary>
        private void IncreaseXValue()
        {
            _xval = _xval + 1;
            OnChangeCampaignType();
            CheckDetailsFilled();
        }

        private void DecreaseXValue()
        {
            // The floor is 0 for spend campaigns and 1 for other types. For example, spend at 0.5
            // becomes 0, and visit at 1 stays 1.
            _xval = Math.Max(_xval - 1, SelectedCampaignType == CampaignTypes.SpendXGetY ? 0 : 1);
            OnChangeCampaignType();
            CheckDetailsFilled();
        }

        private void IncreaseYValue()
        {
            _yval = _yval + 1;
            OnChangeOffer();
            CheckDetailsFilled();
        }

        private void DecreaseYValue()
        {
            // Y and Y quantity never drop below 1 through these buttons; for example, 1 stays 1.
            _yval = Math.Max(_yval - 1, 1);
            OnChangeOffer();
            CheckDetailsFilled();
        }

        private void IncreaseYQuantity()
        {
            _yQtyVal = _yQtyVal + 1;
            OnChangeOffer();
            CheckDetailsFilled();
        }

        private void DecreaseYQuantity()
        {
            _yQtyVal = Math.Max(_yQtyVal - 1, 1);
            OnChangeOffer();
            CheckDetailsFilled();
        }

        /// <summary>
        /// Shortcuts of 100, 200, 500 and 1000 appear only for spend campaigns. Pressing again
        /// toggles the keypad off without applying the typed value.
        /// </summary>
        private void EditXValue()
        {
            ShortCut1 = SelectedCampaignType == CampaignTypes.SpendXGetY ? "100" : string.Empty;
            ShortCut2 = SelectedCampaignType == CampaignTypes.SpendXGetY ? "200" : string.Empty;
            ShortCut3 = SelectedCampaignType == CampaignTypes.SpendXGetY ? "500" : string.Empty;
            ShortCut4 = SelectedCampaignType == CampaignTypes.SpendXGetY ? "1000" : string.Empty;
            KeypadValue = "0";
            _xValueEntry = true;
            _yQtyEntry = false;
            _yValueEntry = false;
            ShowKeypad = !ShowKeypad;
            CheckDetailsFilled();
        }

        private void EditYValue()
        {
            // Y shortcuts appear only for cash offers.
            ShortCut1 = SelectedOfferType == OfferTypes.Cash ? "100" : string.Empty;
            ShortCut2 = SelectedOfferType == OfferTypes.Cash ? "200" : string.Empty;
            ShortCut3 = SelectedOfferType == OfferTypes.Cash ? "500" : string.Empty;
            ShortCut4 = SelectedOfferType == OfferTypes.Cash ? "1000" : string.Empty;
            KeypadValue = "0";
            _xValueEntry = false;
            _yQtyEntry = false;
            _yValueEntry = true;
            ShowKeypad = !ShowKeypad;
            CheckDetailsFilled();
        }

        private void EditYQuantity()
        {
            ShortCut1 = string.Empty;
            ShortCut2 = string.Empty;
            ShortCut3 = string.Empty;
            ShortCut4 = string.Empty;
            KeypadValue = "0";
            _xValueEntry = false;
            _yValueEntry = false;
            _yQtyEntry = true;
            ShowKeypad = !ShowKeypad;
            CheckDetailsFilled();
        }

        /// <summary>
        /// "OK" commits KeypadValue to the value chosen by the entry flags. Text that fails to
        /// parse becomes 0 for X and 1 for Y or quantity. "Clear" resets the text. Any other key is
        /// appended as typed input.
        /// </summary>
        private void KeypadAction(string action)
        {
            if (action.Equals("OK"))
            {
                if (_xValueEntry)
                {
                    _xval = decimal.TryParse(KeypadValue, out var result) ? result : decimal.Zero;
                    OnChangeCampaignType();
                }
                else if (_yValueEntry)
                {
                    _yval = decimal.TryParse(KeypadValue, out var result) ? result : decimal.One;
                    OnChangeOffer();
                }
                else if (_yQtyEntry)
                {
                    _yQtyVal = decimal.TryParse(KeypadValue, out var result) ? result : decimal.One;
                    OnChangeOffer();
                }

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
                    // A leading "0" is replaced rather than kept, so "0" then "5" gives "5", and
                    // "12" then "3" gives "123".
                    var newValue = KeypadValue == "0" ? action : KeypadValue + action;

                    // Text that no longer parses resets to "0". For example, starting with a
                    // decimal point gives ".", which fails and leaves "0".
                    if (double.TryParse(newValue, out _))
                    {
                        KeypadValue = newValue;
                    }
                    else
                    {
                        KeypadValue = "0";
                    }
                }
                catch (Exception)
                {
                    KeypadValue = "0";
                }
            }

            CheckDetailsFilled();
        }

        private void OnChangeOffer()
        {
            var cm = CampaignHelperMethods.OfferTypeChanged(SelectedOfferType, SelectedCampaignType, _yval,
                _yQtyVal, _productsX, _productsY, false, CustomMessage);
            _offerTypeString = cm.OfferTypeString;
            ShowYQty = cm.ShowYQty;
            ShowProductY = cm.ShowProductY;
            IsMultiProductY = cm.IsMultiProductY;
            CreativeLine4Link = cm.CreativeLine4Link;
            YValue = cm.YValue;
            StringProductY = cm.StringProductY;
            CreativeLine3 = cm.CreativeLine3;
            CreativeLine4 = cm.CreativeLine4;
            CreativeLine5 = string.Empty;
            _productsX = cm.ProductsX;
            _productsY = cm.ProductsY;
            CheckDetailsFilled();
        }

        private void OnChangeCampaignType()
        {
            var cm = CampaignHelperMethods.CampaignTypeChanged(StartDate, EndDate, SelectedCampaignType,
                SelectedOfferType, _xval, _productsX, _productsY, _yQtyVal, false, CustomMessage,
                App.Branch.CountryCode);
            _campaignTypeString = cm.CampaignTypeString;
            ShowYQty = cm.ShowYQty;
            ShowProductX = cm.ShowProductX;
            ShowProductY = cm.ShowProductY;
            AdCampaign = cm.AdCampaign;
            IsMultiProductX = cm.IsMultiProductX;
            CreativeLine1Link = cm.CreativeLine1Link;
            XValue = cm.XValue;
            // For visit campaigns the number is read back from the helper's XValue text, so _xval
            // matches what is shown. Text that fails to parse sets _xval to 0.
            if (SelectedCampaignType == CampaignTypes.VisitXGetY)
            {
                decimal.TryParse(cm.XValue, out _xval);
            }
            StringProductX = cm.StringProductX;
            StringProductY = cm.StringProductY;
            YQuantity = cm.YQuantity;
            _offerTypeString = cm.OfferTypeString;
            CreativeLine4Link = cm.CreativeLine4Link;
            IsMultiProductY = cm.IsMultiProductY;
            CreativeLine1 = cm.CreativeLine1;
            CreativeLine2 = cm.CreativeLine2;
            ShowProductXAny = cm.ShowProductXAny;
            CreativeLine5 = string.Empty;
            _productsX = cm.ProductsX;
            _productsY = cm.ProductsY;

            CheckDetailsFilled();
        }

        /// <summary>
        /// Nothing happens in delete mode. Turning the custom message on turns SMS off and shows an
        /// information alert. Turning it off restores SMS only when the edited campaign had it,
        /// then regenerates the creative lines through both helpers.
        /// </summary>
        private async void OnSelectCustomMessage()
        {
            if (!_delete)
            {
                if (CustomMessage)
                {
                    ChannelSMS = false;
                    await UserDialogs.Instance.AlertAsync(AppMessages.CampaignCustomMessageAlert, AppResources.StringInfo, AppResources.StringOK);

                }
                else
                {
                    ChannelSMS = _campaign != null && _campaign.Channels.Contains(ChannelTypes.SMS.ToString());
                    OnChangeCampaignType();
                    OnChangeOffer();
                }
            }
        }


        /// <summary>
        /// Requires a name, a start later than the start of today unless the user is an admin, an
        /// end after the start, and at least one channel. Non-advertisements also need an X
        /// condition and a Y condition, and advertisements need a creative. For example, a spend
        /// campaign named and starting now, ending in a week, on Push, with X 100 and a 10 percent
        /// discount passes.
        /// </summary>
        private void CheckDetailsFilled()
        {
            IsDetailsFilled = !string.IsNullOrWhiteSpace(CampaignName)
                && (App.Admin || StartDate.ToLocalTime() > DateTime.Today.ToLocalTime())
                && EndDate > StartDate
                && (ChannelEmail || ChannelPush || ChannelSMS)
                && !(SelectedCampaignType == CampaignTypes.Advertisement && string.IsNullOrWhiteSpace(Creative))
                && (SelectedCampaignType == CampaignTypes.Advertisement
                    || SelectedCampaignType == CampaignTypes.BuyXGetY && _productsX.Any()
                    || SelectedCampaignType != CampaignTypes.BuyXGetY && _xval > decimal.Zero)
                && (SelectedCampaignType == CampaignTypes.Advertisement
                    || SelectedOfferType == OfferTypes.Free && _productsY.Any()
                    || SelectedCampaignType == CampaignTypes.BuyXGetY && SelectedOfferType == OfferTypes.PercentDiscount && _productsY.Any() && _yval > decimal.Zero && double.TryParse(_yQuantity, out var qty) && qty > 0
                    || SelectedOfferType != OfferTypes.Free && _yval > decimal.Zero);
        }



        /// <summary>
        /// Called by the date setters; it reruns only the offer helper and then validation.
        /// </summary>
        private void DurationChanged()
        {
            OnChangeOffer();
            CheckDetailsFilled();
        }
    }
}
