using DevExpress.XamarinForms.Scheduler;
using DevExpress.XamarinForms.Scheduler.Internal;
using Xunit;

namespace SydaRel.Infopoint.Tests.Scheduler
{
    /// <summary>
    /// 001's yearly repeat writes its interval (every year) over the one an earlier choice left.
    /// </summary>
    public class YearlyRecurrenceIntervalTests
    {
        [Theory]
        [InlineData(YearlyRecurrenceType.InMonth)]
        [InlineData(YearlyRecurrenceType.InWeek)]
        public void A_yearly_choice_repeats_every_year(YearlyRecurrenceType choice)
        {
            var rule = new RecurrenceInfo { Type = RecurrenceType.Weekly, Periodicity = 3 };

            new YearlyRecurrenceViewModel { YearRepeat = choice }.Populate(rule);

            Assert.Equal(RecurrenceType.Yearly, rule.Type);
            Assert.Equal(1, rule.Periodicity);
        }
    }
}
