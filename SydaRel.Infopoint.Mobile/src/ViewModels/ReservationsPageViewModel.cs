/*
 * Drives a reservations calendar page and its blocked-time editor. GetReservations fetches
 * reservations from the server and caches them in LocalSettings.Reservations. LoadReservations
 * then rebuilds the bound Reservations collection from that cache, followed by the user and branch
 * blocked times. The blocked-time editor changes the two private Timeframe lists only in memory,
 * through AddTimeBlock, SelectTimeBlock and DeleteTimeBlock; nothing reaches the server until
 * SaveTimeBlock posts both lists. _selectedTimeframe is shared across these methods: when it is
 * set, the editor edits that one entry instead of adding a new one.
 */
using Acr.UserDialogs;

using DevExpress.XamarinForms.Scheduler;

using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;

using Prism.Commands;
using Prism.Navigation;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public class ReservationsPageViewModel : ViewModelBase
    {
        private int _dayCount;
        /// <summary>
        /// Becomes true only after a fetch that returns a non-null response, so OnNavigatedTo does
        /// not fetch again on later visits unless an update is flagged.
        /// </summary>
        private bool _init;
        /// <summary>
        /// Read from the incoming navigation parameters and handed back out in OnNavigatedFrom, so
        /// the flag reaches whichever page is navigated to next.
        /// </summary>
        private bool _reservationUpdate;
        private bool _showTimeBlock;
        private bool _showTimeBlockLevels;
        private bool _allDay;
        private bool _useStaffName;
        private string _workTime;
        private string _selectedTimeBlockType;
        private string _userName;
        private string _description;
        private string _stringAdd;
        private DateTime _selectedDate;
        private DateTime _startDT;
        private DateTime _endDT;
        private TimeSpanRange _branchWorkTime;
        /// <summary>
        /// When non-null, the editor is in edit mode: SetTimeBlockLevel lists only this entry, and
        /// AddTimeBlock skips its checks and replaces the entry with the same Id.
        /// </summary>
        private TimeframeViewModel _selectedTimeframe;

        /// <summary>
        /// Working copy of the user's blocked times. DisplayTimeBlock replaces it with a filtered
        /// list, the editor commands change it, and SaveTimeBlock sends it.
        /// </summary>
        private List<Timeframe> _userBlockedTimes = LocalSettings.User?.BlockedTimes ?? new List<Timeframe>();
        /// <summary>
        /// Working copy of the branch's blocked times, handled the same way as the user list.
        /// </summary>
        private List<Timeframe> _branchBlockedTimes = App.Branch?.ReservationBlockedTimes ?? new List<Timeframe>();
        /// <summary>
        /// Entries of the currently selected block type that the editor shows; only
        /// SetTimeBlockLevel rebuilds it.
        /// </summary>
        private ObservableCollection<TimeframeViewModel> _blockedTimes = new ObservableCollection<TimeframeViewModel>();
        private ObservableCollection<ReservationViewModel> _reservations = new ObservableCollection<ReservationViewModel>();

        public DelegateCommand CommandRefresh { get; private set; }
        public DelegateCommand CommandSaveTimeBlock { get; private set; }
        public DelegateCommand CommandAddTimeBlock { get; private set; }
        public DelegateCommand CommandDisplayTimeBlock { get; private set; }
        public DelegateCommand CommandNewReservation { get; private set; }
        public DelegateCommand<TimeframeViewModel> CommandDeleteTimeBlock { get; private set; }
        public DelegateCommand<TimeframeViewModel> CommandSelectTimeBlock { get; private set; }

        public ReservationsPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            // Every command observes CanNavigate, so all of them are disabled while a navigation
            // or refresh in this class has set it to false.
            CommandRefresh = new DelegateCommand(Refresh).ObservesCanExecute(() => CanNavigate);
            CommandAddTimeBlock = new DelegateCommand(AddTimeBlock).ObservesCanExecute(() => CanNavigate);
            CommandSaveTimeBlock = new DelegateCommand(SaveTimeBlock).ObservesCanExecute(() => CanNavigate);
            CommandNewReservation = new DelegateCommand(NewReservation).ObservesCanExecute(() => CanNavigate);
            CommandDisplayTimeBlock = new DelegateCommand(DisplayTimeBlock).ObservesCanExecute(() => CanNavigate);
            CommandDeleteTimeBlock = new DelegateCommand<TimeframeViewModel>(DeleteTimeBlock).ObservesCanExecute(() => CanNavigate);
            CommandSelectTimeBlock = new DelegateCommand<TimeframeViewModel>(SelectTimeBlock).ObservesCanExecute(() => CanNavigate);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            SelectedDate = parameters.GetValue<DateTime>("Date");
            // DateSelected passes its own Reservations instance here, so a day page shows the
            // parent's items without fetching again.
            ObservableCollection<ReservationViewModel> reservations = parameters.GetValue<ObservableCollection<ReservationViewModel>>("Reservations");
            if (reservations != null)
                this.Reservations = reservations;
            DayCount = 1;
            // Combines the branch service start and end as local times, for example
            // "09:00:00-18:00:00".
            WorkTime = App.Branch.ServiceStartTime.GetLocalDateString("HH:mm:ss") + "-" + App.Branch.ServiceEndTime.GetLocalDateString("HH:mm:ss");
            BranchWorkTime = new TimeSpanRange(App.Branch.ServiceStartTime.ToLocalTime().TimeOfDay, App.Branch.ServiceEndTime.ToLocalTime().TimeOfDay);
            UserName = LocalSettings.User.UserName;
            // Setting the type runs SetTimeBlockLevel through the setter callback, which fills
            // BlockedTimes for user blocks.
            SelectedTimeBlockType = "User";
            ShowTimeBlockLevels = true;
            base.Initialize(parameters);
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            _reservationUpdate = parameters.GetValue<bool>("ReservationUpdate");

            // Fetches from the server when the list is empty and either no fetch has succeeded yet
            // or an update is flagged. Otherwise, an update flag only rebuilds the list from the
            // cached LocalSettings.Reservations, with no network call.
            if (!Reservations.Any() && (!_init || _reservationUpdate))
            {
                await GetReservations();
            }
            else if (_reservationUpdate)
            {
                LoadReservations();
            }
            base.OnNavigatedTo(parameters);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            parameters.Add("ReservationUpdate", _reservationUpdate);
            base.OnNavigatedFrom(parameters);
        }

        private async void NewReservation()
        {
            // The parameterless command starts a new reservation one day from the current moment.
            await NewReservation(DateTime.Now.AddDays(1));
        }

        public async Task NewReservation(DateTime start)
        {
            // CanNavigate stays false until the navigation task completes, which blocks repeated
            // taps on the bound commands.
            CanNavigate = false;
            await NavigationService.NavigateAsync("ReservationPage", new NavigationParameters { { "Start", start } });
            CanNavigate = true;


        }

        public async Task EditReservation(string reservationId)
        {
            CanNavigate = false;
            // Looks the reservation up only in the local cache. An unknown id navigates nowhere
            // but still re-enables the commands.
            Reservation reservation = LocalSettings.Reservations.FirstOrDefault(c => c.ReservationId == reservationId);
            if (reservation != null)
                await NavigationService.NavigateAsync("ReservationPage", new NavigationParameters { { "Reservation", reservation } });
            CanNavigate = true;
        }

        public async Task DateSelected(DateTime date)
        {
            // Opens another instance of this page for the chosen day and passes along the date and
            // this collection.
            await NavigationService.NavigateAsync("ReservationsPage", new NavigationParameters { { "Date", date }, { "Reservations", Reservations } });
        }


        private async void Refresh()
        {
            CanNavigate = false;
            await GetReservations();
            CanNavigate = true;
        }

        private async Task GetReservations()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();

                // The request window runs from 30 days before Utils.GetStartDate() to now plus
                // ReservationMaxDays days. With ReservationMaxDays = 60, that is roughly a 90-day
                // span.
                ReservationsResponse response = await ServiceClient.PostAsync<ReservationsRequest, ReservationsResponse>(MethodOperations.Post, "Post", "{0}/Reservation/GetReservations", new ReservationsRequest
                {
                    BranchId = App.Branch.BranchId,
                    BusinessId = App.BusinessEntityConfiguration.BusinessId,
                    End = DateTime.Now.AddDays(App.Branch.ReservationMaxDays),
                    GetReservations = true,
                    Start = Utils.GetStartDate().AddDays(-30)
                }, LocalSettings.DeviceInfo.Token);

                // The loading indicator is hidden here on success and again in the catch block, so
                // it closes on both paths.
                UserDialogs.Instance.HideLoading();

                if (response != null)
                {
                    _init = true;
                    // Service staff in the Staff or Manager role keep only reservations assigned
                    // to them or to nobody; every other user keeps the whole response.
                    LocalSettings.Reservations = (LocalSettings.User.ServiceStaff && (LocalSettings.User.Role == UserRoles.Staff || LocalSettings.User.Role == UserRoles.Manager)) ?
                                                    response.Reservations?.Where(r => r.ReservationForUserId == LocalSettings.User.Id || string.IsNullOrWhiteSpace(r.ReservationForUserId))?.ToList() : response.Reservations.ToList();
                    LoadReservations();
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();

                // With internet access, the error is reported to App Center and its message is
                // shown. Without access, a generic offline alert is shown instead.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
        }

        private void LoadReservations()
        {
            // The collection is rebuilt from scratch. Ids run from 1 across reservations, then
            // user blocks, then branch blocks, so each Id is unique within one load.
            Reservations.Clear();
            int id = 1;
            foreach (Reservation reservation in LocalSettings.Reservations?.OrderByDescending(c => c.ReservationDT) ?? Enumerable.Empty<Reservation>())
            {
                // ServiceTime values are summed and used as minutes. A total of zero or less falls
                // back to 60. For example, items of 30 and 45 give 75, so a 10:00 local start ends
                // at 11:15.
                decimal duration = reservation.ServiceItems.Sum(c => c.ServiceTime);
                decimal totalDuration = duration > 0 ? duration : 60;
                Reservations.Add(new ReservationViewModel
                {
                    CustomerId = reservation.CustomerId,
                    CustomerName = UseStaffName ? (string.IsNullOrWhiteSpace(reservation.ReservationForUserId) ? "Not Assigned" : reservation.ReservationForUsername ?? "") : reservation.CustomerName + " " + reservation.MobileNumber + (reservation.Status == ReservationStatuses.Pending ? " (pending)" : string.Empty),
                    Description = reservation.ServiceDesc,
                    EndTime = reservation.ReservationDT.ToLocalTime().AddMinutes((double)totalDuration),
                    Id = id,
                    LabelId = id + 1,
                    Location = reservation.ReservationDT.GetLocalDateString("hh:mm tt") + " - " + reservation.ReservationDT.ToLocalTime().AddMinutes((double)totalDuration).GetDateString("hh:mm tt"),
                    ReservationId = reservation.ReservationId,
                    StartTime = reservation.ReservationDT.ToLocalTime()
                });
                id++;
            }

            // Blocked times are added to the same calendar collection with BlockedTime set.
            // ReservationId holds the timeframe Id as a string, which EditBlockedTime later
            // matches with Id.ToString().
            foreach (Timeframe timeframe in _userBlockedTimes.OrderByDescending(c => c.Start))
            {
                Reservations.Add(new ReservationViewModel
                {
                    BlockedTime = true,
                    BlockedTimeType = "User",
                    CustomerName = timeframe.Description,
                    Description = timeframe.Description,
                    EndTime = timeframe.End.ToLocalTime(),
                    Id = id,
                    LabelId = 1,
                    Location = timeframe.Start.GetLocalDateString("hh:mm tt") + " - " + timeframe.End.GetLocalDateString("hh:mm tt"),
                    ReservationId = timeframe.Id.ToString(),
                    StartTime = timeframe.Start.ToLocalTime()
                });
                id++;
            }
            // Branch blocks are added after user blocks and are told apart only by
            // BlockedTimeType.
            foreach (Timeframe timeframe in _branchBlockedTimes.OrderByDescending(c => c.Start))
            {
                Reservations.Add(new ReservationViewModel
                {
                    BlockedTime = true,
                    BlockedTimeType = "Branch",
                    CustomerName = timeframe.Description,
                    Description = timeframe.Description,
                    EndTime = timeframe.End.ToLocalTime(),
                    Id = id,
                    LabelId = 1,
                    Location = timeframe.Start.GetLocalDateString("hh:mm tt") + " - " + timeframe.End.GetLocalDateString("hh:mm tt"),
                    ReservationId = timeframe.Id.ToString(),
                    StartTime = timeframe.Start.ToLocalTime()
                });
                id++;
            }
        }

        /// <summary>
        /// Toggles the editor. Opening it reloads both working lists from the stored user and
        /// branch data, keeping blocks whose Start date is today (UTC) or later, so unsaved local
        /// edits are discarded.
        /// </summary>
        private void DisplayTimeBlock()
        {
            StringAdd = AppResources.StringAdd;

            ShowTimeBlock = !ShowTimeBlock;

            if (ShowTimeBlock)
            {
                _userBlockedTimes = LocalSettings.User.BlockedTimes.Where(c => c.Start.Date >= DateTime.UtcNow.Date).ToList();
                _branchBlockedTimes = App.Branch.ReservationBlockedTimes.Where(c => c.Start.Date >= DateTime.UtcNow.Date).ToList();
                // Defaults the form to the branch service hours on the selected day, or on
                // Utils.GetStartDate() when no date was passed. For example, service from 09:00 to
                // 18:00 gives StartDT 09:00 and EndDT 18:00 on that day.
                StartDT = SelectedDate == default ? Utils.GetStartDate().AddHours(App.Branch.ServiceStartTime.ToLocalTime().Hour).AddMinutes(App.Branch.ServiceStartTime.ToLocalTime().Minute) :
                                                    SelectedDate.ToLocalTime().Date.AddHours(App.Branch.ServiceStartTime.ToLocalTime().Hour).AddMinutes(App.Branch.ServiceStartTime.ToLocalTime().Minute);

                EndDT = SelectedDate == default ? Utils.GetStartDate().AddHours(App.Branch.ServiceEndTime.ToLocalTime().Hour).AddMinutes(App.Branch.ServiceEndTime.ToLocalTime().Minute) :
                                                    SelectedDate.ToLocalTime().Date.AddHours(App.Branch.ServiceEndTime.ToLocalTime().Hour).AddMinutes(App.Branch.ServiceEndTime.ToLocalTime().Minute);

                SetTimeBlockLevel();
            }
            else
            {
                // Closing the editor leaves edit mode so the next open starts with a new block.
                _selectedTimeframe = null;
            }
        }
        private async void SaveTimeBlock()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();

                // Sends both complete working lists, not just the changed entries, together with
                // the branch and user ids.
                BlockedCalendarResponse response = await ServiceClient.PostAsync<BlockCalendarRequest, BlockedCalendarResponse>(MethodOperations.Post, "Post", "{0}/Business/BlockCalendar", new BlockCalendarRequest
                {
                    BranchId = App.Branch.BranchId,
                    BusinessId = App.BusinessEntityConfiguration.BusinessId,
                    BranchBlockedTimes = _branchBlockedTimes?.ToList() ?? new List<Timeframe>(),
                    UserId = LocalSettings.User.Id,
                    UserBlockedTimes = _userBlockedTimes?.ToList() ?? new List<Timeframe>()
                }, LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();

                // On success, the user and business data from the response replace the local
                // copies, and the branch is looked up again by its id. If the response or its User
                // is null, the editor stays open with the local edits.
                if (response != null && response.User != null)
                {
                    LocalSettings.User = response.User;
                    App.BusinessEntityConfiguration = response.Business;
                    App.Branch = App.BusinessEntityConfiguration.GetBranch(App.Branch.BranchId);
                    // Rebuilds the calendar from the working lists so the saved blocks show at
                    // once.
                    LoadReservations();
                    _selectedTimeframe = null;
                    ShowTimeBlock = false;
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();

                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
        }

        /// <summary>
        /// Lists blocks of the selected type in ascending Start order. In edit mode, it lists only
        /// the entry whose Id matches _selectedTimeframe.
        /// </summary>
        private void SetTimeBlockLevel()
        {
            BlockedTimes.Clear();
            if (SelectedTimeBlockType == "User")
            {
                foreach (Timeframe timeframe in _userBlockedTimes.Where(c => _selectedTimeframe == null || c.Id == _selectedTimeframe.Id).OrderBy(c => c.Start))
                    BlockedTimes.Add(new TimeframeViewModel(timeframe));
            }
            else
            {
                foreach (Timeframe timeframe in _branchBlockedTimes.Where(c => _selectedTimeframe == null || c.Id == _selectedTimeframe.Id).OrderBy(c => c.Start))
                    BlockedTimes.Add(new TimeframeViewModel(timeframe));
            }
        }
        private void AddTimeBlock()
        {
            // Checks apply only to new blocks. A block is rejected when its start day is before
            // Utils.GetStartDate(), when it ends before it starts, or when it lies fully inside an
            // existing block of the same type. For example, with 09:00–12:00 already blocked,
            // 10:00–11:00 is rejected while 11:00–13:00 is accepted. Edits bypass all of these
            // checks.
            if (_selectedTimeframe == null && (StartDT.Date < Utils.GetStartDate() || EndDT < StartDT ||
                (SelectedTimeBlockType == "User" && _userBlockedTimes.Any(c => c.Start.ToLocalTime() <= StartDT && c.End.ToLocalTime() >= EndDT)) ||
                (SelectedTimeBlockType == "Branch" && _branchBlockedTimes.Any(c => c.Start.ToLocalTime() <= StartDT && c.End.ToLocalTime() >= EndDT))
                ))
            {
                return;
            }

            if (SelectedTimeBlockType == "User")
            {
                // In edit mode, the old entry with the selected Id is removed and a new Timeframe
                // is added in its place. The new object is built without setting Id.
                _userBlockedTimes.RemoveAll(c => c.Id == _selectedTimeframe?.Id);
                _userBlockedTimes.Add(new Timeframe
                {
                    AllDay = AllDay,
                    Description = Description,
                    Duration = (EndDT - StartDT).TotalMinutes,
                    End = EndDT.ToUniversalTime(),
                    Start = StartDT.ToUniversalTime()
                });
            }
            else
            {
                _branchBlockedTimes.RemoveAll(c => c.Id == _selectedTimeframe?.Id);
                _branchBlockedTimes.Add(new Timeframe
                {
                    AllDay = AllDay,
                    Description = Description,
                    Duration = (EndDT - StartDT).TotalMinutes,
                    End = EndDT.ToUniversalTime(),
                    Start = StartDT.ToUniversalTime()
                });
            }
            SetTimeBlockLevel();
            // Clears the description and leaves edit mode, so the next Add creates a new block.
            Description = string.Empty;
            _selectedTimeframe = null;
        }

        /// <summary>
        /// Removes the entry only from the working list of the current type; the change reaches the
        /// server only through SaveTimeBlock.
        /// </summary>
        private void DeleteTimeBlock(TimeframeViewModel timeframe)
        {
            if (SelectedTimeBlockType == "User")
            {
                _userBlockedTimes.RemoveAll(c => c.Id == timeframe.Id);
            }
            else
            {
                _branchBlockedTimes.RemoveAll(c => c.Id == timeframe.Id);
            }
            SetTimeBlockLevel();
            _selectedTimeframe = null;
        }

        private void SelectTimeBlock(TimeframeViewModel timeframe)
        {
            // Switches the button label to the save text and loads the entry's description and
            // local start and end times into the form.
            StringAdd = AppResources.StringSave;
            _selectedTimeframe = timeframe;
            Description = timeframe.Description;
            StartDT = timeframe.Start.ToLocalTime();
            EndDT = timeframe.End.ToLocalTime();
        }

        /// <summary>
        /// Opens the editor on a blocked time tapped in the calendar. The type and id come from
        /// BlockedTimeType and ReservationId. The lookup uses the stored user or branch lists, not
        /// the working lists.
        /// </summary>
        public void EditBlockedTime(string type, string id)
        {
            Timeframe frame = type == "User" ? LocalSettings.User.BlockedTimes.FirstOrDefault(c => c.Id.ToString() == id) :
                                               App.Branch.ReservationBlockedTimes.FirstOrDefault(c => c.Id.ToString() == id);
            if (frame != null)
            {
                // Sets the selection before changing the type, so the SetTimeBlockLevel run by the
                // type setter shows only this entry. That setter callback runs only when the type
                // actually changes.
                _selectedTimeframe = new TimeframeViewModel(frame);
                // Any type other than "User" is treated as "Branch".
                SelectedTimeBlockType = type == "User" ? "User" : "Branch";
                // DisplayTimeBlock reloads the working lists and the default times.
                // SelectTimeBlock then overwrites the form with the chosen entry's values.
                DisplayTimeBlock();
                SelectTimeBlock(_selectedTimeframe);
            }
        }

        public int DayCount
        {
            get { return _dayCount; }
            set { SetProperty(ref _dayCount, value); }
        }
        public bool AllDay
        {
            get { return _allDay; }
            set { SetProperty(ref _allDay, value); }
        }
        public bool ShowTimeBlock
        {
            get { return _showTimeBlock; }
            set { SetProperty(ref _showTimeBlock, value); }
        }
        public bool ShowTimeBlockLevels
        {
            get { return _showTimeBlockLevels; }
            set { SetProperty(ref _showTimeBlockLevels, value); }
        }
        public string WorkTime
        {
            get { return _workTime; }
            set { SetProperty(ref _workTime, value); }
        }
        public TimeSpanRange BranchWorkTime
        {
            get { return _branchWorkTime; }
            set { SetProperty(ref _branchWorkTime, value); }
        }
        public string UserName
        {
            get { return _userName; }
            set { SetProperty(ref _userName, value); }
        }
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }
        public string StringAdd
        {
            get { return _stringAdd; }
            set { SetProperty(ref _stringAdd, value); }
        }
        public string SelectedTimeBlockType
        {
            get { return _selectedTimeBlockType; }
            // Changing the type rebuilds BlockedTimes to show the other list.
            set { SetProperty(ref _selectedTimeBlockType, value, () => SetTimeBlockLevel()); }
        }
        public DateTime EndDT
        {
            get { return _endDT; }
            set { SetProperty(ref _endDT, value); }
        }
        public DateTime StartDT
        {
            get { return _startDT; }
            set { SetProperty(ref _startDT, value); }
        }
        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set { SetProperty(ref _selectedDate, value); }
        }
        public ObservableCollection<TimeframeViewModel> BlockedTimes
        {
            get { return _blockedTimes; }
            set { SetProperty(ref _blockedTimes, value); }
        }
        public ObservableCollection<ReservationViewModel> Reservations
        {
            get { return _reservations; }
            set { SetProperty(ref _reservations, value); }
        }
        public bool UseStaffName
        {
            get { return _useStaffName; }
            // Toggling the flag rebuilds Reservations, so every calendar entry switches between
            // customer and staff names.
            set { SetProperty(ref _useStaffName, value, () => LoadReservations()); }
        }

    }

}
