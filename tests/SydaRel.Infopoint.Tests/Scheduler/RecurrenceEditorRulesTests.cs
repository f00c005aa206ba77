/*
 * Each test starts from Rule(), a RecurrenceInfo with every field set. It then fills an editor
 * view model (daily, weekly, monthly, yearly, ending or never) and calls Populate to write into
 * the rule or Assign to read from it. A field that still holds its Rule() value shows that
 * Populate left it alone. The monthly and yearly models hold one sub-model per mode, and
 * MonthRecurrenceType decides which one is SelectedRecurrence.
 */
using System;
using System.Linq;
using DevExpress.XamarinForms.Scheduler;
using DevExpress.XamarinForms.Scheduler.Internal;
using Xunit;

namespace SydaRel.Infopoint.Tests.Scheduler
{
    /// <summary>
    /// 001's recurrence editor: the choices of its view models written into a recurrence rule (Populate) and read
    /// back from one (Assign).
    /// </summary>
    public class RecurrenceEditorRulesTests
    {
        /// <summary>
        /// The fields are given values the editors do not produce here: Daily type, NoEndDate,
        /// count 5, end 2030-01-01, Sunday, third week, day and month 9, and interval 7. Any value
        /// left over from Populate is therefore recognisable.
        /// </summary>
        static RecurrenceInfo Rule()
        {
            return new RecurrenceInfo
            {
                Type = RecurrenceType.Daily,
                Periodicity = 7,
                Range = RecurrenceRange.NoEndDate,
                OccurrenceCount = 5,
                End = new DateTime(2030, 1, 1),
                WeekDays = WeekDays.Sunday,
                WeekOfMonth = WeekOfMonth.Third,
                DayNumber = 9,
                Month = 9
            };
        }

        [Theory]
        [InlineData(DailyRecurrenceType.EveryDay, 3, WeekDays.EveryDay, 3)]
        [InlineData(DailyRecurrenceType.EveryWeekday, 2, WeekDays.WorkDays, 2)]
        [InlineData(DailyRecurrenceType.EveryDay, 0, WeekDays.EveryDay, 1)]
        [InlineData(DailyRecurrenceType.EveryDay, -4, WeekDays.EveryDay, 1)]
        public void Daily_choice_writes_days_and_an_interval_of_at_least_one(DailyRecurrenceType choice, int repeatEvery, WeekDays expectedDays, int expectedPeriodicity)
        {
            var rule = Rule();
            // Periodicity is clamped to at least one, so a RepeatEvery of 0 or -4 writes 1.
            // EveryWeekday writes the WorkDays flags.
            new DailyRecurrenceViewModel { DayRepeat = choice, RepeatEvery = repeatEvery }.Populate(rule);

            Assert.Equal(expectedDays, rule.WeekDays);
            Assert.Equal(expectedPeriodicity, rule.Periodicity);
        }

        /// <summary>
        /// A rule reads back as EveryWeekday when its days are a subset of the work days.
        /// Monday|Friday and even no day at all qualify, while Saturday or the whole week do not.
        /// </summary>
        [Theory]
        [InlineData(WeekDays.WorkDays, DailyRecurrenceType.EveryWeekday)]
        [InlineData(WeekDays.Monday | WeekDays.Friday, DailyRecurrenceType.EveryWeekday)]
        [InlineData((WeekDays)0, DailyRecurrenceType.EveryWeekday)]
        [InlineData(WeekDays.EveryDay, DailyRecurrenceType.EveryDay)]
        [InlineData(WeekDays.Saturday, DailyRecurrenceType.EveryDay)]
        public void Daily_rule_reads_back_as_every_weekday_only_when_all_its_days_are_work_days(WeekDays storedDays, DailyRecurrenceType expected)
        {
            var rule = Rule();
            rule.WeekDays = storedDays;
            rule.Periodicity = 4;
            var daily = new DailyRecurrenceViewModel();

            daily.Assign(rule);

            Assert.Equal(expected, daily.DayRepeat);
            Assert.Equal(4, daily.RepeatEvery);
        }

        [Fact]
        public void Weekly_choice_joins_the_ticked_days_and_falls_back_to_monday_when_none_is_ticked()
        {
            var weekly = new WeeklyRecurrenceViewModel { RepeatEvery = 2 };
            // Entries are matched by their WeekDays flag, so exactly Tuesday and Thursday get
            // ticked.
            foreach (var day in weekly.WeekDays.All.Where(day => day.WeekDays == WeekDays.Tuesday || day.WeekDays == WeekDays.Thursday))
            {
                day.IsSelected = true;
            }
            var rule = Rule();
            weekly.Populate(rule);

            Assert.Equal(RecurrenceType.Weekly, rule.Type);
            // The ticked days are OR'ed into one flags value, which replaces the rule's Sunday.
            Assert.Equal(WeekDays.Tuesday | WeekDays.Thursday, rule.WeekDays);
            Assert.Equal(2, rule.Periodicity);

            var untouched = new WeeklyRecurrenceViewModel { RepeatEvery = 0 };
            var emptyRule = Rule();
            // With nothing ticked and RepeatEvery 0, Populate falls back to Monday and an interval
            // of 1.
            untouched.Populate(emptyRule);
            Assert.Equal(WeekDays.Monday, emptyRule.WeekDays);
            Assert.Equal(1, emptyRule.Periodicity);
        }

        [Fact]
        public void Weekly_rule_ticks_exactly_its_days_in_the_seven_day_list()
        {
            var rule = Rule();
            rule.WeekDays = WeekDays.WorkDays;
            rule.Periodicity = 3;
            var weekly = new WeeklyRecurrenceViewModel();

            weekly.Assign(rule);

            // The list has seven distinct day entries, the five work days are ticked, and
            // ToWeekDays reassembles the same WorkDays flags.
            Assert.Equal(7, weekly.WeekDays.All.Count());
            Assert.Equal(7, weekly.WeekDays.All.Select(day => day.WeekDays).Distinct().Count());
            Assert.Equal(WeekDays.WorkDays, weekly.WeekDays.ToWeekDays());
            Assert.Equal(5, weekly.WeekDays.All.Count(day => day.IsSelected));
            Assert.Equal(3, weekly.RepeatEvery);
        }

        [Fact]
        public void Monthly_choice_on_a_day_number_marks_week_of_month_none_and_takes_its_own_interval()
        {
            var monthly = new MonthlyRecurrenceViewModel { MonthRecurrenceType = MonthlyRecurrenceType.OnDayNumber };
            monthly.OnDayNumber.OnDayNumber = 15;
            monthly.OnDayNumber.EveryMonthNumber = 2;
            // OnDayOfWeek's interval of 6 is set only to show that it is ignored when the
            // day-number mode is chosen.
            monthly.OnDayOfWeek.EveryMonthNumber = 6;
            var rule = Rule();

            monthly.Populate(rule);

            Assert.Equal(RecurrenceType.Monthly, rule.Type);
            Assert.Equal(WeekOfMonth.None, rule.WeekOfMonth);
            Assert.Equal(15, rule.DayNumber);
            Assert.Equal(2, rule.Periodicity);
            // WeekDays still holds Rule()'s Sunday, so the day-number mode leaves the rule's days
            // untouched.
            Assert.Equal(WeekDays.Sunday, rule.WeekDays);
        }

        [Fact]
        public void Monthly_choice_on_a_day_of_week_writes_week_and_day_and_the_rule_reads_back_the_same()
        {
            var monthly = new MonthlyRecurrenceViewModel { MonthRecurrenceType = MonthlyRecurrenceType.OnDayOfWeek };
            monthly.OnDayOfWeek.WeekNumber = WeekOfMonth.Last;
            monthly.OnDayOfWeek.DayOfWeek = WeekDays.Friday;
            // An interval of 0 is written as 1, as in the daily and weekly models.
            monthly.OnDayOfWeek.EveryMonthNumber = 0;
            var rule = Rule();

            monthly.Populate(rule);

            Assert.Equal(WeekOfMonth.Last, rule.WeekOfMonth);
            Assert.Equal(WeekDays.Friday, rule.WeekDays);
            Assert.Equal(1, rule.Periodicity);

            var reloaded = new MonthlyRecurrenceViewModel();
            // Assign selects the day-of-week mode because the rule's WeekOfMonth is Last, not
            // None. SelectedRecurrence then points to that same OnDayOfWeek instance.
            reloaded.Assign(rule);
            Assert.Equal(MonthlyRecurrenceType.OnDayOfWeek, reloaded.MonthRecurrenceType);
            Assert.Same(reloaded.OnDayOfWeek, reloaded.SelectedRecurrence);
            Assert.Equal(WeekOfMonth.Last, reloaded.OnDayOfWeek.WeekNumber);
            Assert.Equal(WeekDays.Friday, reloaded.OnDayOfWeek.DayOfWeek);
        }

        [Fact]
        public void Monthly_rule_with_week_of_month_none_reads_back_as_day_number_with_the_first_week_preset()
        {
            var rule = Rule();
            rule.WeekOfMonth = WeekOfMonth.None;
            rule.DayNumber = 28;
            rule.Periodicity = 3;
            rule.WeekDays = WeekDays.Wednesday;
            var monthly = new MonthlyRecurrenceViewModel();
            // Set beforehand to show that Assign in day-number mode writes the interval only into
            // OnDayNumber and leaves OnDayOfWeek's 5 alone.
            monthly.OnDayOfWeek.EveryMonthNumber = 5;

            monthly.Assign(rule);

            Assert.Equal(MonthlyRecurrenceType.OnDayNumber, monthly.MonthRecurrenceType);
            Assert.Equal(28, monthly.OnDayNumber.OnDayNumber);
            Assert.Equal(3, monthly.OnDayNumber.EveryMonthNumber);
            Assert.Equal(5, monthly.OnDayOfWeek.EveryMonthNumber);
            // The idle day-of-week sub-model is still prepared: its week is preset to First and
            // its day is taken from the rule's Wednesday.
            Assert.Equal(WeekOfMonth.First, monthly.OnDayOfWeek.WeekNumber);
            Assert.Equal(WeekDays.Wednesday, monthly.OnDayOfWeek.DayOfWeek);
        }

        [Fact]
        public void Yearly_choices_write_day_and_month_or_week_day_and_month_and_read_back()
        {
            var inMonth = new YearlyRecurrenceViewModel { YearRepeat = YearlyRecurrenceType.InMonth };
            inMonth.InMonth.Day = 29;
            inMonth.InMonth.Month = MonthOfYear.February;
            var dayRule = Rule();
            inMonth.Populate(dayRule);

            Assert.Equal(RecurrenceType.Yearly, dayRule.Type);
            Assert.Equal(WeekOfMonth.None, dayRule.WeekOfMonth);
            Assert.Equal(29, dayRule.DayNumber);
            // MonthOfYear.February is written as month number 2, and November later as 11.
            Assert.Equal(2, dayRule.Month);

            var inWeek = new YearlyRecurrenceViewModel { YearRepeat = YearlyRecurrenceType.InWeek };
            inWeek.InWeek.WeekNumber = WeekOfMonth.Second;
            inWeek.InWeek.DayOfWeek = WeekDays.WorkDays;
            inWeek.InWeek.EveryMonth = MonthOfYear.November;
            var weekRule = Rule();
            inWeek.Populate(weekRule);

            Assert.Equal(WeekOfMonth.Second, weekRule.WeekOfMonth);
            Assert.Equal(WeekDays.WorkDays, weekRule.WeekDays);
            Assert.Equal(11, weekRule.Month);

            var reloaded = new YearlyRecurrenceViewModel();
            // weekRule's WeekOfMonth of Second makes Assign choose InWeek, and the rule's month 11
            // is copied into both sub-models.
            reloaded.Assign(weekRule);
            Assert.Equal(YearlyRecurrenceType.InWeek, reloaded.YearRepeat);
            Assert.Equal(MonthOfYear.November, reloaded.InWeek.EveryMonth);
            Assert.Equal(MonthOfYear.November, reloaded.InMonth.Month);
            Assert.Equal(WeekDays.WorkDays, reloaded.InWeek.DayOfWeek);
        }

        /// <summary>
        /// Range is written for every choice. OccurrenceCount is written only for the
        /// OccurrenceCount choice, clamped so that 0 becomes 1, and End only for EndByDate.
        /// Otherwise Rule()'s count of 5 and end of 2030-01-01 remain.
        /// </summary>
        [Theory]
        [InlineData(RecurrenceRange.OccurrenceCount, 0, 1, "2030-01-01")]
        [InlineData(RecurrenceRange.OccurrenceCount, 12, 12, "2030-01-01")]
        [InlineData(RecurrenceRange.EndByDate, 12, 5, "2026-03-31")]
        [InlineData(RecurrenceRange.NoEndDate, 12, 5, "2030-01-01")]
        public void Ending_choice_writes_only_its_own_field_and_always_the_range(RecurrenceRange choice, int occurrences, int expectedCount, string expectedEnd)
        {
            var ending = new RecurrenceEndingViewModel
            {
                EndAfterType = choice,
                EndAfterOccurrences = occurrences,
                EndAfterDate = new DateTime(2026, 3, 31)
            };
            var rule = Rule();

            ending.Populate(rule);

            Assert.Equal(choice, rule.Range);
            Assert.Equal(expectedCount, rule.OccurrenceCount);
            Assert.Equal(DateTime.Parse(expectedEnd), rule.End);
        }

        [Fact]
        public void Never_choice_leaves_the_rule_as_it_was()
        {
            var rule = Rule();
            var before = rule.ToString();

            // Both Populate and Assign are called, so neither direction of the never choice may
            // change the rule.
            new NeverRecurrenceViewModel().Populate(rule);
            new NeverRecurrenceViewModel().Assign(rule);

            Assert.Equal(before, rule.ToString());
        }

        [Fact]
        public void Switching_the_monthly_mode_announces_the_selected_sub_model()
        {
            var monthly = new MonthlyRecurrenceViewModel();
            var changed = new System.Collections.Generic.List<string>();
            monthly.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            monthly.MonthRecurrenceType = MonthlyRecurrenceType.OnDayOfWeek;

            // Exactly two notifications are expected, MonthRecurrenceType first and
            // SelectedRecurrence second, so anything bound to SelectedRecurrence refreshes when
            // the mode changes.
            Assert.Equal(new[] { nameof(MonthlyRecurrenceViewModel.MonthRecurrenceType), nameof(MonthlyRecurrenceViewModel.SelectedRecurrence) }, changed);
            Assert.Same(monthly.OnDayOfWeek, monthly.SelectedRecurrence);
        }
    }
}
