using System;
using System.Linq;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Phone;
using Xunit;

namespace SydaRel.Infopoint.Tests.Mobile
{
    /// <summary>
    /// The calendar's rule for adding a blocked time: a new block is dropped when it starts before
    /// today, ends before it starts, or lies wholly inside a block of the same level; a block that
    /// only partly overlaps another is added.
    /// </summary>
    [Collection("Phone")]
    public class TimeBlockRulesTests
    {
        private static ReservationsPageViewModel Calendar(string level)
        {
            return new ReservationsPageViewModel(null, new ServiceClient(), new StorageClient(new ServiceClient())) { SelectedTimeBlockType = level, Description = "Closed" };
        }

        private static void Add(ReservationsPageViewModel calendar, DateTime start, DateTime end)
        {
            calendar.StartDT = start;
            calendar.EndDT = end;
            calendar.CommandAddTimeBlock.Execute();
        }

        [Theory]
        [InlineData("User")]
        [InlineData("Branch")]
        public void A_block_is_added_unless_it_is_in_the_past_reversed_or_inside_another(string level)
        {
            var tomorrow = DateTime.Today.AddDays(1);
            using var phone = StandInPhone.Start();
            var calendar = phone.Run(() => Calendar(level));

            Add(calendar, tomorrow.AddHours(12), tomorrow.AddHours(14));
            Add(calendar, tomorrow.AddHours(12).AddMinutes(30), tomorrow.AddHours(13));
            Add(calendar, tomorrow.AddHours(16), tomorrow.AddHours(15));
            Add(calendar, DateTime.Today.AddDays(-1).AddHours(9), DateTime.Today.AddDays(-1).AddHours(10));
            Add(calendar, tomorrow.AddHours(13), tomorrow.AddHours(15));

            Assert.Equal(new[] { tomorrow.AddHours(12), tomorrow.AddHours(13) }, calendar.BlockedTimes.Select(b => b.Start.ToLocalTime()).ToArray());
            Assert.Equal(new[] { tomorrow.AddHours(14), tomorrow.AddHours(15) }, calendar.BlockedTimes.Select(b => b.End.ToLocalTime()).ToArray());
        }
    }
}
