/*
 * Backs a mobile form for recording a new expense, or viewing and voiding an existing one, with an
 * optional receipt photo and, for automobile businesses, a link to a job card. The constructor
 * copies expense categories from the app's business configuration and, for automobile businesses,
 * starts fetching completed customer-vehicle visits whose job card numbers fill the picker.
 * OnNavigatedTo either leaves the form blank and editable or fills it read-only from a passed
 * Expense. Setters of the required inputs rerun CheckFilledDetails so IsDetailsFilled stays
 * current. Every command shares the CanNavigate flag, which the save, void and photo operations
 * clear while they run and restore in a finally block. Saving and voiding both post one
 * ExpenseRequest through SaveExpenseDetail, whose status depends on whether ExpenseID is set, and
 * go back to the previous page on success.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Plugin.FilePicker;
using Plugin.Media;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SydaRel.Infopoint.Mobile.ViewModels.Settings
{
    /// <summary>
    /// Form state lives in backing fields exposed through notifying properties. customerVisits
    /// keeps the full visit records behind the job card numbers in JobCards, so SaveExpense can
    /// look up a job card's creation time.
    /// </summary>
    public class ExpenseManagementSetupPageViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        ///  Create _expenseDate field.
        /// </summary>
        private DateTime _expenseDate;

        /// <summary>
        ///  Create _amount field.
        /// </summary>
        private int _amount;

        /// <summary>
        ///  Create _ParentGridOpacity field.
        /// </summary>
        private double _parentGridOpacity;

        /// <summary>
        ///  Create _description field.
        /// </summary>
        private string _description;

        /// <summary>
        ///  Create _category field.
        /// </summary>
        private string _category;

        /// <summary>
        ///  Create _selectedJobCard field.
        /// </summary>
        private string _selectedJobCard;

        /// <summary>
        ///  Create _expenseID field.
        /// </summary>
        private string _expenseID;

        /// <summary>
        /// Create _newCategory field.
        /// </summary>
        private string _newCategory;

        /// <summary>
        /// Create _expenseImageUrl field.
        /// </summary>
        private string _expenseImageUrl;

        /// <summary>
        /// Create _enlargedImage field.
        /// </summary>
        private string _enlargedImage;

        /// <summary>
        /// Create _isDetailsFilled field.
        /// </summary>
        private bool _isDetailsFilled;

        /// <summary>
        /// Create _isDetailsEditable field.
        /// </summary>
        private bool _isDetailsEditable;

        /// <summary>
        /// Create _isVoidButtonVisible field.
        /// </summary>
        private bool _isVoidButtonVisible;

        /// <summary>
        /// Create _isJobCardSelected field.
        /// </summary>
        private bool _isJobCardSelected;

        /// <summary>
        /// Create _isNewCategory field.
        /// </summary>
        private bool _isNewCategory;

        /// <summary>
        /// Create _isEnlargeImage field.
        /// </summary>
        private bool _isEnlargeImage;

        /// <summary>
        /// Create _isAutomobileBusiness field.
        /// </summary>
        private bool _isAutomobileBusiness;

        /// <summary>
        ///  Create _jobCards field.
        /// </summary>
        private List<string> _jobCards;

        /// <summary>
        ///  Create CommandSaveExpense DelegateCommand field.
        /// </summary>
        public DelegateCommand CommandSaveExpense { get; set; }

        /// <summary>
        ///  Create CommandVoidExpense DelegateCommand field.
        /// </summary>
        public DelegateCommand CommandVoidExpense { get; set; }

        /// <summary>
        /// Create CommandAddExpenseImage DelegateCommand field.
        /// </summary>
        public DelegateCommand CommandAddExpenseImage { get; set; }

        /// <summary>
        /// Create CommandPickExpenseImage DelegateCommand field.
        /// </summary>
        public DelegateCommand CommandPickExpenseImage { get; set; }

        /// <summary>
        /// Create CommandDeleteExpenseImage DelegateCommand field.
        /// </summary>
        public DelegateCommand CommandDeleteExpenseImage { get; private set; }

        /// <summary>
        /// Create CommandEnlargeExpenseImage DelegateCommand field.
        /// </summary>
        public DelegateCommand CommandEnlargeExpenseImage { get; private set; }

        /// <summary>
        /// Create CommandCloseExpenseImage DelegateCommand field.
        /// </summary>
        public DelegateCommand CommandCloseExpenseImage { get; set; }

        /// <summary>
        /// Create CommandPictureOpenExternal DelegateCommand field.
        /// </summary>
        public DelegateCommand CommandPictureOpenExternal { get; set; }

        /// <summary>
        ///  Create customerVisits field.
        /// </summary>
        private List<CustomerVisit> customerVisits = new List<CustomerVisit>();

        /// <summary>
        ///  Create _expenseCategories field.
        /// </summary>
        private List<string> _expenseCategories = new List<string>();

        #endregion  // Fields

        #region Properties

        /// <summary>
        ///  Get and Set ExpenseDate properties.
        /// </summary>
        public DateTime ExpenseDate
        {
            get
            {
                return _expenseDate;
            }

            set
            {
                // ExpenseDate, Amount, Description, Category, IsNewCategory and NewCategory all
                // pass CheckFilledDetails as the change callback, so IsDetailsFilled follows the
                // form as the user edits it; the other properties only store and notify.
                _ = SetProperty(ref _expenseDate, value, CheckFilledDetails);
            }
        }

        /// <summary>
        ///  Get and Set Amount properties.
        /// </summary>
        public int Amount
        {
            get
            {
                return _amount;
            }

            set
            {
                // Amount is an int, so only whole amounts reach the request, and
                // CheckFilledDetails counts the form as filled only when it is above zero.
                _ = SetProperty(ref _amount, value, CheckFilledDetails);
            }
        }

        /// <summary>
        ///  Get and Set Description properties.
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }

            set
            {
                _ = SetProperty(ref _description, value, CheckFilledDetails);
            }
        }

        /// <summary>
        ///  Get and Set IsDetailsFilled properties.
        /// </summary>
        public bool IsDetailsFilled
        {
            get
            {
                return _isDetailsFilled;
            }

            set
            {
                // Written by CheckFilledDetails and once by the constructor; it has no change
                // callback, so setting it triggers no further checks.
                _ = SetProperty(ref _isDetailsFilled, value);
            }
        }

        /// <summary>
        ///  Get and Set JobCards properties.
        /// </summary>
        public List<string> JobCards
        {
            get
            {
                return _jobCards;
            }

            set
            {
                // Stays null until GetCustomerVisitByStatus finds at least one matching visit, and
                // is never filled for non-automobile businesses.
                _ = SetProperty(ref _jobCards, value);
            }
        }

        /// <summary>
        ///  Get and Set SelectedJobCard properties.
        /// </summary>
        public string SelectedJobCard
        {
            get
            {
                return _selectedJobCard;
            }

            set
            {
                // Used both to find the job card's creation time in SaveExpense and as the
                // JobCardId sent by SaveExpenseDetail, but only when IsJobCardSelected is true and
                // the business is automobile.
                _ = SetProperty(ref _selectedJobCard, value);
            }
        }

        /// <summary>
        ///  Get and Set Category properties.
        /// </summary>
        public string Category
        {
            get
            {
                return _category;
            }

            set
            {
                _ = SetProperty(ref _category, value, CheckFilledDetails);
            }
        }

        /// <summary>
        ///  Get and Set ExpenseCategories properties.
        /// </summary>
        public List<string> ExpenseCategories
        {
            get
            {
                return _expenseCategories;
            }

            set
            {
                // The constructor adds items to the existing list in place and sorts it, which
                // does not go through this setter, so no change notification is raised for those
                // additions.
                _ = SetProperty(ref _expenseCategories, value);
            }
        }

        /// <summary>
        ///  Get and Set ExpenseID properties.
        /// </summary>
        public string ExpenseID
        {
            get
            {
                return _expenseID;
            }

            set
            {
                // Empty for a new expense and set from the loaded expense in UpdateExpenseDetail;
                // SaveExpenseDetail reads it to decide between an Active and a Void request.
                _ = SetProperty(ref _expenseID, value);
            }
        }

        /// <summary>
        ///  Get and Set ISDetailsEditable properties.
        /// </summary>
        public bool ISDetailsEditable
        {
            get
            {
                return _isDetailsEditable;
            }

            set
            {
                // True while a new expense is being entered; UpdateExpenseDetail turns it off when
                // an existing expense is shown.
                _ = SetProperty(ref _isDetailsEditable, value);
            }
        }

        /// <summary>
        ///  Get and Set IsVoidButtonVisible properties.
        /// </summary>
        public bool IsVoidButtonVisible
        {
            get
            {
                return _isVoidButtonVisible;
            }

            set
            {
                // Only UpdateExpenseDetail can turn this on, and only for an expense that has an
                // id and an Active status.
                _ = SetProperty(ref _isVoidButtonVisible, value);
            }
        }

        /// <summary>
        ///  Get and Set IsJobCardSelected properties.
        /// </summary>
        public bool IsJobCardSelected
        {
            get
            {
                return _isJobCardSelected;
            }

            set
            {
                _ = SetProperty(ref _isJobCardSelected, value);
            }
        }

        /// <summary>
        ///  Get and Set IsNewCategory properties.
        /// </summary>
        public bool IsNewCategory
        {
            get
            {
                return _isNewCategory;
            }

            set
            {
                // Decides which of Category and NewCategory counts as the chosen category, both in
                // CheckFilledDetails and in the request built by SaveExpenseDetail.
                _ = SetProperty(ref _isNewCategory, value, CheckFilledDetails);
            }
        }

        /// <summary>
        /// Get and Set NewCategory properties.
        /// </summary>
        public string NewCategory
        {
            get
            {
                return _newCategory;
            }

            set
            {
                // The value is trimmed before it is stored: "  Parking " is stored as "Parking",
                // and an all-blank entry becomes "", which CheckFilledDetails treats as missing. A
                // null value stays null because of the null-conditional call.
                _ = SetProperty(ref _newCategory, value?.Trim(), CheckFilledDetails);
            }
        }

        /// <summary>
        /// Get and Set ExpenseImageUrl properties.
        /// </summary>
        public string ExpenseImageUrl
        {
            get
            {
                return _expenseImageUrl;
            }

            set
            {
                // Holds the URL returned by the upload endpoint, not the image bytes. It is sent
                // as ExpenseImageData on save and set to empty after a confirmed delete.
                _ = SetProperty(ref _expenseImageUrl, value);
            }
        }

        /// <summary>
        /// Get and Set IsEnlargeImage properties.
        /// </summary>
        public bool IsEnlargeImage
        {
            get
            {
                return _isEnlargeImage;
            }

            set
            {
                // Paired with ParentGridOpacity and EnlargedImage; EnlargeImage and CloseImage
                // always change the three together.
                _ = SetProperty(ref _isEnlargeImage, value);
            }
        }

        /// <summary>
        /// Get and Set EnlargedImage property.
        /// </summary>
        public string EnlargedImage
        {
            get
            {
                return _enlargedImage;
            }

            set
            {
                _ = SetProperty(ref _enlargedImage, value);
            }
        }

        /// <summary>
        /// Get and Set ParentGridOpacity properties.
        /// </summary>
        public double ParentGridOpacity
        {
            get
            {
                return _parentGridOpacity;
            }

            set
            {
                // 1 for normal display and 0.3 while an image is enlarged, dimming the form behind
                // the overlay.
                _ = SetProperty(ref _parentGridOpacity, value);
            }
        }

        /// <summary>
        /// Get and Set IsAutomobileBusiness properties.
        /// </summary>
        public bool IsAutomobileBusiness
        {
            get
            {
                return _isAutomobileBusiness;
            }

            set
            {
                // Computed once in the constructor. It gates the job card fetch and whether
                // JobCardId is added to the request.
                _ = SetProperty(ref _isAutomobileBusiness, value);
            }
        }

        #endregion  // Properties

        #region Constructor

        public ExpenseManagementSetupPageViewModel(INavigationService navigationService,
                                          IServiceClient serviceClient,
                                          IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            // All eight commands observe CanNavigate, so clearing that flag during a long
            // operation disables every button of the form until it is set back.
            CommandSaveExpense = new DelegateCommand(SaveExpense).ObservesCanExecute(() => CanNavigate);
            CommandVoidExpense = new DelegateCommand(VoidExpense).ObservesCanExecute(() => CanNavigate);
            CommandAddExpenseImage = new Prism.Commands.DelegateCommand(AddExpenseImage).ObservesCanExecute(() => CanNavigate);
            CommandPickExpenseImage = new Prism.Commands.DelegateCommand(PickExpenseImage).ObservesCanExecute(() => CanNavigate);
            CommandDeleteExpenseImage = new Prism.Commands.DelegateCommand(DeletePhoto).ObservesCanExecute(() => CanNavigate);
            CommandEnlargeExpenseImage = new Prism.Commands.DelegateCommand(EnlargeImage).ObservesCanExecute(() => CanNavigate);
            CommandCloseExpenseImage = new Prism.Commands.DelegateCommand(CloseImage).ObservesCanExecute(() => CanNavigate);
            CommandPictureOpenExternal = new DelegateCommand(OpenPictureExternal).ObservesCanExecute(() => CanNavigate);

            // The form starts as not filled; ExpenseDate's setter below also triggers
            // CheckFilledDetails, which gives the same false result while the other fields are
            // empty.
            IsDetailsFilled = false;
            // Defaults to the current local time; SaveExpense later compares only the date part.
            ExpenseDate = DateTime.Now;
            IsAutomobileBusiness = App.BusinessEntityConfiguration.Category == BusinessCategories.Automobile;

            // The categories are copied into this view model's own list, so sorting them does not
            // reorder the shared configuration list.
            List<string> availCategories = App.BusinessEntityConfiguration.ExpenseCategories;
            foreach (var category in availCategories)
            {
                ExpenseCategories.Add(category);
            }

            // With no known categories, the form opens in new-category mode, so the user must type
            // a category before the form counts as filled.
            IsNewCategory = !availCategories.Any();
            ExpenseCategories.Sort();

            if (IsAutomobileBusiness)
            {
                // This async void call is not awaited, so the constructor returns while the fetch
                // is still running. Until it completes, customerVisits is empty and JobCards is
                // null.
                GetCustomerVisitByStatus();
            }
        }

        #endregion  // Constructor

        #region Overridable Methods

        /// <summary>
        ///  The Initialize.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            // Resets the dim overlay state and re-evaluates the filled flag whenever the page is
            // initialized.
            ParentGridOpacity = 1;
            CheckFilledDetails();
            base.Initialize(parameters);
        }

        /// <summary>
        ///  OnNavigatedTo operations on target page.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // The expense arrives under the "Expense" key; when none is passed, the null result
            // leaves the blank, editable form.
            Expense selectedExpense = parameters.GetValue<Expense>("Expense");
            // These defaults describe a new expense; when an expense was passed,
            // UpdateExpenseDetail overrides both right after.
            ISDetailsEditable = true;
            IsVoidButtonVisible = false;

            if (selectedExpense != null)
            {
                UpdateExpenseDetail(selectedExpense);
            }

            base.OnNavigatedTo(parameters);
        }

        #endregion  // Overridable Methods

        #region Methods

        /// <summary>
        ///  Save Expense Detail method.
        /// </summary>
        private async void SaveExpense()
        {
            // Clearing CanNavigate disables every command, so the user cannot start a second save
            // while this one runs; the finally block restores it on every exit path, including the
            // early returns.
            CanNavigate = false;
            UserDialogs.Instance.ShowLoading();
            try
            {
                // Recomputes IsDetailsFilled from the current fields before the date checks.
                CheckFilledDetails();
                // Rejects an expense whose date is later than the date Utils.GetStartDate returns;
                // only the date parts are compared.
                if (ExpenseDate.Date > Utils.GetStartDate())
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ExpenseDateShouldNotGreaterThanCurrentDate, AppResources.StringError, AppResources.StringOK);
                    return;
                }

                // FirstOrDefault on a DateTime gives DateTime.MinValue when no visit has the
                // selected job card number, for example when no job card was picked or the
                // business is not automobile. The check below then always passes, because no
                // expense date is earlier than MinValue.
                DateTime dateTime = customerVisits.Where(x => x.JobcardNumber == SelectedJobCard).Select(x => x.CreatedDT).FirstOrDefault();
                // With a job card created on the 10th of a month, an expense dated the 9th is
                // rejected, while one dated the 10th passes because only the dates are compared.
                if (ExpenseDate.Date < dateTime.Date)
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ExpenseDateShouldNotGreaterThanJobCardDate, AppResources.StringError, AppResources.StringOK);
                    return;
                }

                // SaveExpenseDetail hides the loading dialog itself before its alerts; the finally
                // block below hides it again, and also covers the early returns above.
                await SaveExpenseDetail(AppMessages.ExpenseCreatedSucessfully);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                CanNavigate = true;
            }
        }

        /// <summary>
        ///  Void Expense method.
        /// </summary>
        private async void VoidExpense()
        {
            // The loading dialog is shown only after the user confirms, but HideLoading in the
            // finally block also runs on cancel.
            CanNavigate = false;
            try
            {
                bool confirmation = await UserDialogs.Instance.ConfirmAsync(AppMessages.ExpenseVoidConfirmation);
                if (confirmation)
                {
                    UserDialogs.Instance.ShowLoading();
                    // The same request path as saving is used; because a shown expense has an
                    // ExpenseID, SaveExpenseDetail marks it Void.
                    await SaveExpenseDetail(AppMessages.ExpenseVoidedSucessfully);
                }
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                CanNavigate = true;
            }
        }

        /// <summary>
        ///  Get Jobcard By Status
        /// </summary>
        private async void GetCustomerVisitByStatus()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                // string.Format turns the escaped {{0}} into a literal {0}, so the path keeps the
                // same placeholder form used by the PostAsync paths, while branch, business and
                // status are filled in here. Only visits with the Completed status are requested.
                ServiceResponse<CustomerVisitResponse> customerVisitByStatusResponse = await ServiceClient.GetAsync<ServiceResponse<CustomerVisitResponse>>
                                                (string.Format("{{0}}/Expense/GetJobCardByStatus?branchId={0}&businessId={1}&status={2}", App.Branch.BranchId, App.BusinessEntityConfiguration.BusinessId, VisitStatuses.Completed), LocalSettings.DeviceInfo.Token, "application/json");
                // Only customer-vehicle visits are kept. This replaces the earlier empty list, and
                // SaveExpense later searches it for the job card date.
                customerVisits = customerVisitByStatusResponse.Data.CustomerVisitList.Where(v => v.VisitType == VisitType.CustomerVehicle).ToList();

                // With no matching visits, JobCards is left unset, so the picker keeps its
                // previous value, which is null in a new instance.
                if (customerVisits.Count > 0)
                {
                    JobCards = customerVisits.Select(x => x.JobcardNumber).ToList();
                }
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception exception)
            {
                UserDialogs.Instance.HideLoading();
                // Any exception is reported to App Center and shown as its message when the device
                // has internet access; otherwise it is treated as an offline error and only the
                // offline message is shown.
                if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
                    await UserDialogs.Instance.AlertAsync(exception.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
        }

        /// <summary>
        ///  Save Expense Detail method.
        /// </summary>
        /// <param name="alertMsg">Provide alert message to be displayed.</param>
        private async Task SaveExpenseDetail(string alertMsg)
        {
            // Builds the request from the current form state; the same method serves both creating
            // and voiding an expense.
            ExpenseRequest expenseRequest = new ExpenseRequest
            {
                UserName = LocalSettings.User.UserName,
            };

            if (IsAutomobileBusiness)
            {
                // JobCardId is filled only for automobile businesses; there, an unchecked job card
                // sends an empty string rather than the stale SelectedJobCard.
                expenseRequest.JobCardId = IsJobCardSelected ? SelectedJobCard : string.Empty;
            }

            expenseRequest.Amount = Amount;
            expenseRequest.Description = Description;
            expenseRequest.ExpenseImageData = ExpenseImageUrl;
            // Local midnight of the chosen date is converted to UTC. In a UTC+2 zone, for example,
            // it becomes 22:00 UTC of the previous day. UpdateExpenseDetail reverses this with
            // ToLocalTime when an expense is shown.
            expenseRequest.ExpenseDate = ExpenseDate.Date.ToUniversalTime();
            // A null or blank id is normalised to an empty string.
            expenseRequest.ExpenseId = string.IsNullOrWhiteSpace(ExpenseID) ? string.Empty : ExpenseID;
            // The status follows the id alone: no id means a new Active expense, while any id
            // means this request voids the existing expense.
            expenseRequest.Status = string.IsNullOrWhiteSpace(ExpenseID) ? ExpenseStatus.Active : ExpenseStatus.Void;
            expenseRequest.IsNewCategory = IsNewCategory;
            // Exactly one category field is sent, matching the field that CheckFilledDetails
            // required.
            if (IsNewCategory)
            {
                expenseRequest.Category = NewCategory;
            }
            else
            {
                expenseRequest.Category = Category;
            }

            ExpenseResponse response = null;
            try
            {
                // Exceptions from the post are handled here rather than passed to the caller, so
                // SaveExpense and VoidExpense only see a normal return and then run their finally
                // blocks.
                response = await ServiceClient.PostAsync<ExpenseRequest, ExpenseResponse>(MethodOperations.Insert, "Post", "{0}/Expense/SaveExpense", expenseRequest, LocalSettings.DeviceInfo.Token, "", null, "", false);
            }
            catch (Exception exception)
            {
                UserDialogs.Instance.HideLoading();
                if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
                    await UserDialogs.Instance.AlertAsync(exception.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
                // After a failed post, the method leaves without navigating, so the form stays
                // open with its entered data.
                return;
            }

            UserDialogs.Instance.HideLoading();
            // A null response and a response with IsResponseSaved false are treated alike and give
            // the creation-failed alert.
            if (response != null && response.IsResponseSaved)
            {
                await UserDialogs.Instance.AlertAsync(alertMsg, AppResources.StringInfo, AppResources.StringOK);
                
                // The shared configuration's category list is replaced with the server's full
                // list, so a category typed as new appears in the picker the next time this page
                // is built.
                App.BusinessEntityConfiguration.ExpenseCategories = response.AllCategories;
                
                // CanNavigate is cleared again around the back navigation, so no command can run
                // while the page is leaving; the caller's finally block also sets it back to true.
                CanNavigate = false;
                _ = await NavigationService.GoBackAsync();
                CanNavigate = true;
            }
            else
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ExpenseCreationFailed, AppResources.StringError, AppResources.StringOK);
            }
        }

        /// <summary>
        ///  Update Expense Detail method.
        /// </summary>
        /// <param name="expense">Provide expense to update.</param>
        private void UpdateExpenseDetail(Expense expense)
        {
            // The stored UTC date is turned back into local time, undoing the conversion made in
            // SaveExpenseDetail. Each assignment here goes through its property setter, so the
            // filled check reruns as the fields are copied.
            ExpenseDate = expense.ExpenseDateUtc.ToLocalTime();
            Amount = expense.Amount;
            Description = expense.Description;
            Category = expense.Category;
            ExpenseID = expense.Id;

            if (IsAutomobileBusiness)
            {
                // A blank or missing JobCardId means no job card: the flag becomes false and the
                // selection becomes empty rather than null.
                IsJobCardSelected = string.IsNullOrWhiteSpace(expense.JobCardId) ? false : true;
                SelectedJobCard = string.IsNullOrWhiteSpace(expense.JobCardId) ? string.Empty : expense.JobCardId;
            }

            // The stored image data is shown as the current image URL, so EnlargeImage and
            // DeletePhoto work on it as they would on a freshly uploaded one.
            ExpenseImageUrl = expense.ExpenseImageData;

            IsJobCardSelected = string.IsNullOrWhiteSpace(expense.JobCardId) ? false : true;
            SelectedJobCard = string.IsNullOrWhiteSpace(expense.JobCardId) ? string.Empty : expense.JobCardId;

            // A shown expense is read-only; voiding is the only action offered on it.
            ISDetailsEditable = false;
            // Void is offered only for an expense with an id that is still Active, so a voided
            // expense cannot be voided twice from this form.
            IsVoidButtonVisible = (!string.IsNullOrWhiteSpace(expense.Id) && expense.Status == ExpenseStatus.Active) ? true : false;
        }

        /// <summary>
        ///  Add ExpenseImage method.
        /// </summary>
        private async void AddExpenseImage()
        {
            try
            {
                // Commands stay disabled through the camera permission check, the photo capture
                // and the upload; the finally block restores them and hides the loading dialog on
                // every path.
                CanNavigate = false;

                bool canTakePhoto = await CheckCameraDetails();
                if (canTakePhoto)
                {
                    string imageData = string.Empty;

                    // The rear camera is used with cropping allowed and quality 25. The file name
                    // is built from the time of day, so it does not repeat from one shot to the
                    // next, and the photo is kept out of the device album.
                    Plugin.Media.Abstractions.MediaFile photoTaken = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(
                        new Plugin.Media.Abstractions.StoreCameraMediaOptions
                        {
                            Directory = "infopoint",
                            Name = $"ip-{DateTime.Now.TimeOfDay.ToString()}.jpg",
                            AllowCropping = true,
                            SaveMetaData = false,
                            SaveToAlbum = false,
                            DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear,
                            CompressionQuality = 25,
                            PhotoSize = Plugin.Media.Abstractions.PhotoSize.Large
                        });
                    // A using block accepts a null value, so a cancelled capture still passes
                    // through safely and the block simply does nothing.
                    using (photoTaken)
                    {
                        // A null photo or a blank path, for example when the user cancels the
                        // camera, skips the upload and leaves the current image unchanged.
                        if (!string.IsNullOrWhiteSpace(photoTaken?.Path))
                        {
                            // The photo stream is converted with the ConvertToBase64 extension,
                            // and the result is sent as DocumentImageData; a null result becomes
                            // an empty string.
                            imageData = photoTaken?.GetStream().ConvertToBase64() ?? string.Empty;

                            UserDialogs.Instance.ShowLoading();
                            UploadDocumentsResponse response = await ServiceClient.PostAsync<UploadDocumentsRequest, UploadDocumentsResponse>(MethodOperations.Insert,
                                                                "Post",
                                                                "{0}/Expense/UploadExpenseDocuments",
                                                                new UploadDocumentsRequest
                                                                {
                                                                    DocumentImageData = imageData
                                                                }, LocalSettings.DeviceInfo.Token, "", null, "", false);
                            // Only a non-null response replaces the image URL; the previous URL is
                            // kept otherwise.
                            if (response != null)
                            {
                                ExpenseImageUrl = response.DocumentImageUrl;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                UserDialogs.Instance.HideLoading();
                if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
                    await UserDialogs.Instance.AlertAsync(exception.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                CanNavigate = true;
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        ///  Pick Expense Image method.
        /// </summary>
        private async void PickExpenseImage()
        {
            try
            {
                CanNavigate = false;
                // This follows the same path as AddExpenseImage, but asks for storage permission
                // and picks an existing photo from the gallery instead of taking one.
                bool canPickPhoto = await CheckStorageDetails();
                if (canPickPhoto)
                {
                    string imageData = string.Empty;

                    Plugin.Media.Abstractions.MediaFile photoTaken = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
                    {
                        ModalPresentationStyle = Plugin.Media.Abstractions.MediaPickerModalPresentationStyle.FullScreen,
                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.Large,
                        SaveMetaData = false,
                        RotateImage = true
                    });

                    // A cancelled pick returns no path, so nothing is uploaded and the existing
                    // image stays.
                    if (!string.IsNullOrWhiteSpace(photoTaken?.Path))
                    {
                        imageData = photoTaken?.GetStream().ConvertToBase64() ?? string.Empty;

                        UserDialogs.Instance.ShowLoading();
                        UploadDocumentsResponse response = await ServiceClient.PostAsync<UploadDocumentsRequest, UploadDocumentsResponse>(MethodOperations.Insert,
                                                            "Post",
                                                            "{0}/Expense/UploadExpenseDocuments",
                                                            new UploadDocumentsRequest
                                                            {
                                                                DocumentImageData = imageData
                                                            }, LocalSettings.DeviceInfo.Token, "", null, "", false);
                        if (response != null)
                        {
                            ExpenseImageUrl = response.DocumentImageUrl;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                UserDialogs.Instance.HideLoading();
                if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
                    await UserDialogs.Instance.AlertAsync(exception.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                CanNavigate = true;
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        ///  DeletePhoto method.
        /// </summary>
        private async void DeletePhoto()
        {
            try
            {
                CanNavigate = false;
                // The confirmation uses the vehicle image delete message; the image is removed
                // from the form only after the user agrees and the server reports success.
                bool confirmation = await UserDialogs.Instance.ConfirmAsync(AppMessages.VehicleImageDeleteConfirmation, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo);
                if (confirmation)
                {
                    UserDialogs.Instance.ShowLoading();
                    DeletePhotoResponse response = await ServiceClient.PostAsync<DeletePhotoRequest, DeletePhotoResponse>(MethodOperations.Insert,
                                               "Post",
                                               "{0}/Expense/RemoveExpenseDocuments",
                                                new DeletePhotoRequest
                                                {
                                                    ImageUrl = ExpenseImageUrl
                                                }, LocalSettings.DeviceInfo.Token, "", null, "", false);
                    // The is object test is a null check, so a null response and a response with
                    // IsDeleted false both keep ExpenseImageUrl unchanged.
                    if (response is object && response.IsDeleted)
                    {
                        ExpenseImageUrl = string.Empty;
                    }
                }
            }
            catch (Exception exception)
            {
                UserDialogs.Instance.HideLoading();
                if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
                    await UserDialogs.Instance.AlertAsync(exception.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                CanNavigate = true;
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        ///  EnlargeImage method.
        /// </summary>
        private void EnlargeImage()
        {
            // Without an image URL, nothing changes, so the overlay never opens empty.
            if (!string.IsNullOrWhiteSpace(ExpenseImageUrl))
            {
                // The form is dimmed to 0.3 opacity while the enlarged image is shown; CloseImage
                // restores it to 1.
                ParentGridOpacity = 0.3;
                IsEnlargeImage = true;
                EnlargedImage = ExpenseImageUrl;
            }
        }

        /// <summary>
        ///  CloseImage method.
        /// </summary>
        private void CloseImage()
        {
            ParentGridOpacity = 1;
            IsEnlargeImage = false;
            // Clearing EnlargedImage also stops OpenPictureExternal from acting until the image is
            // enlarged again.
            EnlargedImage = string.Empty;
        }

        /// <summary>
        ///  OpenPictureExternal method.
        /// </summary>
        private async void OpenPictureExternal()
        {
            // Only works while an image is enlarged, because CloseImage resets EnlargedImage to
            // empty.
            if (!string.IsNullOrWhiteSpace(EnlargedImage))
            {
                // The image URL is handed to the system-preferred browser rather than opened
                // inside the app.
                await Xamarin.Essentials.Browser.OpenAsync(EnlargedImage, Xamarin.Essentials.BrowserLaunchMode.SystemPreferred);
            }
        }

        /// <summary>
        ///  Check Filled details methods.
        /// </summary>
        private void CheckFilledDetails()
        {
            // The form counts as filled when there is a description, a positive amount, and the
            // category that matches the mode: Category when IsNewCategory is false, NewCategory
            // when it is true. For example, Description "Fuel", Category "Travel", IsNewCategory
            // false and Amount 0 gives false; raising Amount to 150 gives true; switching
            // IsNewCategory on with NewCategory empty gives false again, because Category is then
            // ignored.
            IsDetailsFilled = (!string.IsNullOrEmpty(Description) && ((!string.IsNullOrEmpty(Category) && !IsNewCategory) || (!string.IsNullOrEmpty(NewCategory) && IsNewCategory)) && Amount > 0);
        }

        #endregion

    }
}
