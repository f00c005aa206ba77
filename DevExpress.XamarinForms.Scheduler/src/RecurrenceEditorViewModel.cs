/*
 * These view models drive a recurrence editor. Each RecurrenceViewModelBase subclass (Daily,
 * Weekly, Monthly, Yearly, Never) loads its editable state from an IRecurrenceInfo in Assign and
 * writes it back in Populate, setting Type and only the fields its pattern uses. Fields it does
 * not write keep whatever an earlier pattern left in the IRecurrenceInfo.
 * RecurrenceEndingViewModel does the same for how the series ends, and WeekDaysViewModel maps a
 * WeekDays flag set to per-day toggles and back. Every property notifies through SetProperty, and
 * some setters also raise a notification for a property derived from them.
 */
namespace DevExpress.XamarinForms.Scheduler {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using DevExpress.XamarinForms.Scheduler.Internal;

    /// <summary>
    /// Pairs an enum value with its display text. ToString returns the text, so a picker that shows
    /// items via ToString displays the text, while lookups elsewhere compare Value with ==.
    /// </summary>
    public class EnumItem<T> where T : Enum {
        public T Value { get; }
        public string DisplayName { get; }
        public EnumItem(T value, string displayName) {
            Value = value;
            DisplayName = displayName;
        }
        public override string ToString() => DisplayName;
    }

    /// <summary>
    /// Common shape of one recurrence pattern editor. Name is a fixed label, IsSelected notifies on
    /// change, Assign copies from an IRecurrenceInfo into the view model, and Populate copies back
    /// out.
    /// </summary>
    public abstract class RecurrenceViewModelBase : NotifyPropertyChangedBase {
        public abstract string Name { get; }
        bool isSelected;
        public bool IsSelected {
            get { return isSelected; }
            set { SetProperty(ref isSelected, value); }
        }
        public abstract void Assign(IRecurrenceInfo recurrenceInfo);
        public abstract void Populate(IRecurrenceInfo recurrenceInfo);
    }
    /// <summary>
    /// Edits how a series ends, independently of which pattern view model is active.
    /// </summary>
    public class RecurrenceEndingViewModel : NotifyPropertyChangedBase {
        RecurrenceRange endAfterType;
        public RecurrenceRange EndAfterType {
            get { return endAfterType; }
            set { SetProperty(ref endAfterType, value); }
        }
        /// <summary>
        /// Defaults used until Assign runs: ten occurrences, and an end date of the moment this
        /// instance was created.
        /// </summary>
        int endAfterOccurrences = 10;
        public int EndAfterOccurrences {
            get { return endAfterOccurrences; }
            set { SetProperty(ref endAfterOccurrences, value); }
        }
        DateTime endAfterDate = DateTime.Now;
        public DateTime EndAfterDate {
            get { return endAfterDate; }
            set { SetProperty(ref endAfterDate, value); }
        }
        public void Assign(IRecurrenceInfo recurrenceInfo) {
            EndAfterType = recurrenceInfo.Range;
            EndAfterOccurrences = recurrenceInfo.OccurrenceCount;
            EndAfterDate = recurrenceInfo.End;
        }
        /// <summary>
        /// Writes only the field that matches the chosen range: a count of 0 or less is stored as
        /// 1, and for any other range value only Range is written. Range is set after that field.
        /// </summary>
        public void Populate(IRecurrenceInfo recurrenceInfo) {
            switch (EndAfterType) {
                case RecurrenceRange.OccurrenceCount:
                    recurrenceInfo.OccurrenceCount = Math.Max(EndAfterOccurrences, 1);
                    break;
                case RecurrenceRange.EndByDate:
                    recurrenceInfo.End = EndAfterDate;
                    break;
            }
            recurrenceInfo.Range = EndAfterType;
        }
    }
    public class DailyRecurrenceViewModel : RecurrenceViewModelBase {
        public override string Name => "Daily";

        DailyRecurrenceType dailyRecurrenceType;
        public DailyRecurrenceType DayRepeat {
            get { return dailyRecurrenceType; }
            set { SetProperty(ref dailyRecurrenceType, value); }
        }
        int repeatEvery = 1;
        public int RepeatEvery {
            get { return repeatEvery; }
            set { SetProperty(ref repeatEvery, value);  }
        }
        public override void Assign(IRecurrenceInfo recurrenceInfo) {
            // OR-ing with WorkDays leaves WorkDays unchanged only when the stored set holds no day
            // outside WorkDays. So WorkDays itself, any subset of it, or an empty set maps to
            // EveryWeekday, and a set with any other day maps to EveryDay.
            DayRepeat = (recurrenceInfo.WeekDays | WeekDays.WorkDays) == WeekDays.WorkDays ? DailyRecurrenceType.EveryWeekday : DailyRecurrenceType.EveryDay;
            RepeatEvery = recurrenceInfo.Periodicity;
        }

        /// <summary>
        /// Each DayRepeat value becomes a fixed WeekDays set, and any value outside the two handled
        /// cases throws.
        /// </summary>
        public override void Populate(IRecurrenceInfo recurrenceInfo) {
            recurrenceInfo.Type = RecurrenceType.Daily;
            switch (DayRepeat) {
                case DailyRecurrenceType.EveryDay:
                    recurrenceInfo.WeekDays = WeekDays.EveryDay;
                    break;
                case DailyRecurrenceType.EveryWeekday:
                    recurrenceInfo.WeekDays = WeekDays.WorkDays;
                    break;
                default:
                    throw new Exception("Cannot handle the specified 'DayRepeat' value.");
            }
            // The interval is clamped so that 0 or a negative RepeatEvery is stored as 1.
            recurrenceInfo.Periodicity = Math.Max(1, RepeatEvery);
        }
    }
    public class WeeklyRecurrenceViewModel : RecurrenceViewModelBase {
        public override string Name => "Weekly";
        int repeatEvery = 1;
        public int RepeatEvery {
            get { return repeatEvery; }
            set { SetProperty(ref repeatEvery, value); }
        }
        /// <summary>
        /// The day toggles live in one get-only instance, and Assign and Populate convert between
        /// it and the WeekDays flags.
        /// </summary>
        public WeekDaysViewModel WeekDays { get; } = new WeekDaysViewModel();
        public override void Assign(IRecurrenceInfo recurrenceInfo) {
            RepeatEvery = recurrenceInfo.Periodicity;
            WeekDays.Assign(recurrenceInfo.WeekDays);
        }

        public override void Populate(IRecurrenceInfo recurrenceInfo) {
            recurrenceInfo.Type = RecurrenceType.Weekly;
            // ToWeekDays stores Monday when no day is toggled, so the weekly rule always gets at
            // least one day.
            recurrenceInfo.WeekDays = WeekDays.ToWeekDays();
            recurrenceInfo.Periodicity = Math.Max(1, RepeatEvery);
        }
    }
    public class MonthlyRecurrenceViewModel : RecurrenceViewModelBase {
        /// <summary>
        /// Holds the month interval. Each mode has its own instance, so switching modes shows that
        /// mode's interval and not the other's.
        /// </summary>
        public class OnMonthViewModelBase : NotifyPropertyChangedBase {
            int everyMonthNumber = 1;
            public int EveryMonthNumber {
                get { return everyMonthNumber; }
                set { SetProperty(ref everyMonthNumber, value); }
            }
        }
        public class OnDayViewModel : OnMonthViewModelBase {
            int onDayNumber = 1;
            public int OnDayNumber {
                get { return onDayNumber; }
                set { SetProperty(ref onDayNumber, value); }
            }
        }
        public class OnDayOfWeekViewModel : OnMonthViewModelBase {
            public List<EnumItem<WeekOfMonth>> WeekNumberItems { get; }
            public List<EnumItem<WeekDays>> DayOfWeekItems { get; }
            EnumItem<WeekOfMonth> weekNumberItem;
            public EnumItem<WeekOfMonth> WeekNumberItem {
                get { return weekNumberItem; }
                // After the item changes, WeekNumber is also reported as changed, so bindings to
                // the item and to the plain value stay in step.
                set { SetProperty(ref weekNumberItem, value, nameof(WeekNumberItem), null, (oldVal, newVal) => RaisePropertyChanged(nameof(WeekNumber))); }
            }
            public WeekOfMonth WeekNumber {
                // The getter dereferences WeekNumberItem, so it throws while no item is selected.
                // The setter selects the item whose Value equals the given value, or null when
                // none matches.
                get { return WeekNumberItem.Value; }
                set {
                    WeekNumberItem = WeekNumberItems.Find(x => x.Value == value);
                }
            }
            EnumItem<WeekDays> dayOfWeekItem;
            public EnumItem<WeekDays> DayOfWeekItem {
                get { return dayOfWeekItem; }
                set { SetProperty(ref dayOfWeekItem, value, nameof(DayOfWeekItem), null, (oldVal, newVal) => RaisePropertyChanged(nameof(DayOfWeek))); }
            }
            public WeekDays DayOfWeek {
                get { return DayOfWeekItem.Value; }
                set {
                    DayOfWeekItem = DayOfWeekItems.Find(x => x.Value == value);
                }
            }
            /// <summary>
            /// The lists are filled before the defaults are set, because the WeekNumber and
            /// DayOfWeek setters search these lists.
            /// </summary>
            public OnDayOfWeekViewModel() {
                WeekNumberItems = EnumTextHelper.CreateWeekOfMonthItems();
                DayOfWeekItems = EnumTextHelper.CreateWeekDaysItems();
                WeekNumber = WeekOfMonth.First;
                DayOfWeek = WeekDays.EveryDay;
            }
        }
        public override string Name => "Monthly";

        MonthlyRecurrenceType actualMonthRecurrence; 
        public MonthlyRecurrenceType MonthRecurrenceType {
            get { return actualMonthRecurrence; }
            // SelectedRecurrence depends on this field, so a change to it is announced too.
            set { SetProperty(ref actualMonthRecurrence, value, nameof(MonthRecurrenceType), null, (oldVal, newVal) => RaisePropertyChanged(nameof(SelectedRecurrence))); }
        }
        public OnDayViewModel OnDayNumber { get; } = new OnDayViewModel();
        public OnDayOfWeekViewModel OnDayOfWeek { get; } = new OnDayOfWeekViewModel();
        /// <summary>
        /// Returns the sub-model for the current mode. Any mode other than the two handled here
        /// throws.
        /// </summary>
        public OnMonthViewModelBase SelectedRecurrence {
            get {
                switch (actualMonthRecurrence) {
                    case MonthlyRecurrenceType.OnDayNumber:
                        return OnDayNumber;
                    case MonthlyRecurrenceType.OnDayOfWeek:
                        return OnDayOfWeek;
                }
                throw new Exception("Something went wrong");
            }
        }

        /// <summary>
        /// A WeekOfMonth of None means a day-number rule. The week picker is then reset to the
        /// first list item so that it never holds a null selection.
        /// </summary>
        public override void Assign(IRecurrenceInfo recurrenceInfo) {
            if (recurrenceInfo.WeekOfMonth == WeekOfMonth.None) {
                MonthRecurrenceType = MonthlyRecurrenceType.OnDayNumber;
                OnDayOfWeek.WeekNumber = OnDayOfWeek.WeekNumberItems[0].Value;
            }
            else {
                MonthRecurrenceType = MonthlyRecurrenceType.OnDayOfWeek;
                OnDayOfWeek.WeekNumber = recurrenceInfo.WeekOfMonth;
            }
            // The interval goes only to the sub-model chosen just above, and a stored periodicity
            // of 0 becomes 1. The other sub-model keeps its earlier interval.
            SelectedRecurrence.EveryMonthNumber = Math.Max(1, recurrenceInfo.Periodicity);
            OnDayNumber.OnDayNumber = recurrenceInfo.DayNumber;
            // Both sub-models are loaded whatever the mode, so the user can switch modes without
            // losing values. DayOfWeek matches by exact value, so a combined day set not in
            // DayOfWeekItems falls back to the first item.
            OnDayOfWeek.DayOfWeek = recurrenceInfo.WeekDays;
            if (OnDayOfWeek.DayOfWeekItem == null)
                OnDayOfWeek.DayOfWeekItem = OnDayOfWeek.DayOfWeekItems[0];
        }
        /// <summary>
        /// The day-number branch leaves WeekDays untouched and the day-of-week branch leaves
        /// DayNumber untouched. Setting WeekOfMonth to None is what marks the first case when the
        /// rule is read back by Assign.
        /// </summary>
        public override void Populate(IRecurrenceInfo recurrenceInfo) {
            recurrenceInfo.Type = RecurrenceType.Monthly;
            switch (MonthRecurrenceType) {
                case MonthlyRecurrenceType.OnDayNumber:
                    recurrenceInfo.WeekOfMonth = WeekOfMonth.None;
                    recurrenceInfo.DayNumber = OnDayNumber.OnDayNumber;
                    break;
                case MonthlyRecurrenceType.OnDayOfWeek:
                    recurrenceInfo.WeekOfMonth = OnDayOfWeek.WeekNumber;
                    recurrenceInfo.WeekDays = OnDayOfWeek.DayOfWeek;
                    break;
                default:
                    throw new Exception("Cannot handle the specified 'MonthRecurrenceType' value.");
            }
            // The interval is read from the sub-model of the current mode and clamped to at least
            // 1.
            recurrenceInfo.Periodicity = Math.Max(1, SelectedRecurrence.EveryMonthNumber);
        }
    }
    public class YearlyRecurrenceViewModel : RecurrenceViewModelBase {
        /// <summary>
        /// Empty base that gives SelectedRecurrence a single return type for both yearly modes.
        /// </summary>
        public class InYearViewModelBase : NotifyPropertyChangedBase {
        }
        public class InMonthViewModel : InYearViewModelBase {
            MonthOfYear month = MonthOfYear.January;
            /// <summary>
            /// Builds a new array of all MonthOfYear values on every read, for use as picker items.
            /// </summary>
            public MonthOfYear[] Months => (MonthOfYear[])Enum.GetValues(typeof(MonthOfYear));
            public MonthOfYear Month {
                get { return month; }
                set { SetProperty(ref month, value); }
            }
            int day = 1;
            public int Day {
                get { return day; }
                set { SetProperty(ref day, value); }
            }
        }
        public class InWeekViewModel : InYearViewModelBase {
            public List<EnumItem<WeekOfMonth>> WeekNumberItems { get; }
            public List<EnumItem<WeekDays>> DayOfWeekItems { get; }
            EnumItem<WeekOfMonth> weekNumberItem;
            public EnumItem<WeekOfMonth> WeekNumberItem {
                get { return weekNumberItem; }
                set { SetProperty(ref weekNumberItem, value, nameof(WeekNumberItem), null, (oldVal, newVal) => RaisePropertyChanged(nameof(WeekNumber))); }
            }
            public WeekOfMonth WeekNumber {
                get { return WeekNumberItem.Value; }
                set {
                    WeekNumberItem = WeekNumberItems.Find(x => x.Value == value);
                }
            }
            EnumItem<WeekDays> dayOfWeekItem;
            public EnumItem<WeekDays> DayOfWeekItem {
                get { return dayOfWeekItem; }
                set { SetProperty(ref dayOfWeekItem, value, nameof(DayOfWeekItem), null, (oldVal, newVal) => RaisePropertyChanged(nameof(DayOfWeek))); }
            }
            public WeekDays DayOfWeek {
                get { return DayOfWeekItem.Value; }            
                set {
                    DayOfWeekItem = DayOfWeekItems.Find(x => x.Value == value);
                }
            }
            MonthOfYear everyMonth = MonthOfYear.January;
            public MonthOfYear EveryMonth {
                get { return everyMonth; }
                set { SetProperty(ref everyMonth, value); }
            }
            public MonthOfYear[] Months => (MonthOfYear[])Enum.GetValues(typeof(MonthOfYear));
            public InWeekViewModel() {
                WeekNumberItems = EnumTextHelper.CreateWeekOfMonthItems();
                DayOfWeekItems = EnumTextHelper.CreateWeekDaysItems();
                WeekNumber = WeekOfMonth.First;
                DayOfWeek = WeekDays.EveryDay;
            }
        }
        public override string Name => "Yearly";

        YearlyRecurrenceType yearRepeat;
        public YearlyRecurrenceType YearRepeat {
            get { return yearRepeat; }
            set { SetProperty(ref yearRepeat, value, nameof(YearRepeat), null, (oldVal, newVal) => RaisePropertyChanged(nameof(SelectedRecurrence))); }
        }
        public InMonthViewModel InMonth { get; } = new InMonthViewModel();
        public InWeekViewModel InWeek { get; } = new InWeekViewModel();
        public InYearViewModelBase SelectedRecurrence {
            get {
                switch (yearRepeat) {
                    case YearlyRecurrenceType.InMonth:
                        return InMonth;
                    case YearlyRecurrenceType.InWeek:
                        return InWeek;
                }
                throw new Exception("Something went wrong");
            }
        }
        /// <summary>
        /// Mode detection is the same as in the monthly editor: a WeekOfMonth of None selects
        /// InMonth. Both sub-models are loaded either way.
        /// </summary>
        public override void Assign(IRecurrenceInfo recurrenceInfo) {
            if (recurrenceInfo.WeekOfMonth == WeekOfMonth.None) {
                YearRepeat = YearlyRecurrenceType.InMonth;
                InWeek.WeekNumber = InWeek.WeekNumberItems[0].Value;
            }
            else {
                YearRepeat = YearlyRecurrenceType.InWeek;
                InWeek.WeekNumber = recurrenceInfo.WeekOfMonth;
            }
            InWeek.DayOfWeek = recurrenceInfo.WeekDays;
            // Exact-value lookup finds no item for a day set missing from DayOfWeekItems, so the
            // first item is used instead.
            if (InWeek.DayOfWeekItem == null)
                InWeek.DayOfWeekItem = InWeek.DayOfWeekItems[0];
            // The stored month number is cast to MonthOfYear without a range check, and both
            // sub-models receive the same month.
            InWeek.EveryMonth = (MonthOfYear)recurrenceInfo.Month;
            InMonth.Day = recurrenceInfo.DayNumber;
            InMonth.Month = (MonthOfYear)recurrenceInfo.Month;
        }
        public override void Populate(IRecurrenceInfo recurrenceInfo) {
            recurrenceInfo.Type = RecurrenceType.Yearly;
            // The yearly editor offers no interval: the rule repeats every year, whatever an
            // earlier daily, weekly or monthly choice left in it.
            recurrenceInfo.Periodicity = 1;
            // InMonth clears WeekOfMonth so that Assign later detects the InMonth mode. InWeek
            // writes week, days and month but leaves DayNumber as it was. Any other YearRepeat
            // value throws.
            switch (YearRepeat) {
                case YearlyRecurrenceType.InMonth:
                    recurrenceInfo.DayNumber = InMonth.Day;
                    recurrenceInfo.Month = (int)InMonth.Month;
                    recurrenceInfo.WeekOfMonth = WeekOfMonth.None;
                    break;
                case YearlyRecurrenceType.InWeek:
                    recurrenceInfo.WeekOfMonth = InWeek.WeekNumber;
                    recurrenceInfo.WeekDays = InWeek.DayOfWeek;
                    recurrenceInfo.Month = (int)InWeek.EveryMonth;
                    break;
                default:
                    throw new Exception("Cannot handle the specified 'YearRepeat' value.");
            }
        }
    }
    /// <summary>
    /// Both methods do nothing, so the IRecurrenceInfo keeps all its current values.
    /// </summary>
    public class NeverRecurrenceViewModel : RecurrenceViewModelBase {
        public override string Name => "Never";
        public override void Assign(IRecurrenceInfo recurrenceInfo) {
        }
        public override void Populate(IRecurrenceInfo recurrenceInfo) {
        }
    }
    /// <summary>
    /// Turns a WeekDays flag set into one selectable entry per day of the week, and turns the
    /// selected entries back into a flag set.
    /// </summary>
    public class WeekDaysViewModel : NotifyPropertyChangedBase {
        public class WeekDaysInfo : NotifyPropertyChangedBase {
            public string DisplayText { get; }
            public WeekDays WeekDays { get; }
            bool isSelected;
            public bool IsSelected {
                get { return isSelected; }
                set { SetProperty(ref isSelected, value); }
            }
            public WeekDaysInfo(WeekDays weekDays, string displayText, bool isSelected = false) {
                this.WeekDays = weekDays;
                this.DisplayText = displayText;
                this.isSelected = isSelected;
            }
        }
        /// <summary>
        /// Custom DateTime format that yields the abbreviated day name in the current culture, for
        /// example MON after upper-casing.
        /// </summary>
        const string formatString = "ddd";
        public IEnumerable<WeekDaysInfo> All { get; }
        /// <summary>
        /// One entry is made for each interval that CreateWeekIntervals returns for the current
        /// week, starting from DateTimeHelper.FirstDayOfWeek, so the entries follow that order.
        /// ToList keeps the same entry objects; a deferred Select would build new ones on each
        /// enumeration and lose IsSelected.
        /// </summary>
        public WeekDaysViewModel() {
            All =
                VisibleIntervalsHelper.CreateWeekIntervals(DateTime.Now, DateTimeHelper.FirstDayOfWeek)
                                      .Select((i) => new WeekDaysInfo(DateTimeHelper.ToWeekDays(i.Start.DayOfWeek), i.Start.ToString(formatString).ToUpper(), false))
                                      .ToList();
        }
        /// <summary>
        /// HasFlag is true when all bits of an entry's day are present. For example,
        /// Monday|Wednesday selects those two entries and clears the rest, so earlier selections
        /// never linger.
        /// </summary>
        public void Assign(WeekDays weekDay) {
            foreach (var day in All) {
                day.IsSelected = weekDay.HasFlag(day.WeekDays);
            }
        }
        /// <summary>
        /// ORs the flags of the selected entries, so Monday and Wednesday selected give
        /// Monday|Wednesday. With nothing selected it returns Monday, never an empty set.
        /// </summary>
        public WeekDays ToWeekDays() {
            var selectedWeekDays = All.Where(i => i.IsSelected).ToList();
            if (selectedWeekDays.Count == 0) {
                return WeekDays.Monday;
            }
            WeekDays weekDays = selectedWeekDays[0].WeekDays;
            for (int i = 1; i < selectedWeekDays.Count; i++) {
                weekDays |= selectedWeekDays[i].WeekDays;
            }
            return weekDays;
        }
    }
}
