using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Phone;
using Xunit;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// The reservations calendar (month and day), blocked times, and changing, checking in and
    /// cancelling a reservation, on the phone against the server stand-in.
    /// </summary>
    [Collection("Phone")]
    public class ReservationTests
    {
        private const string CountryCode = "+1";
        private const string BusinessId = "biz-bloom";
        private const string BranchId = "br-main";
        [Fact]
        public async Task TheMonthShowsTheReservationsAndPickingADayShowsItsTimes()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedBusiness(harness);
            var day = DateTime.Today.AddDays(1);
            SeedReservation(harness, "v-ana", "c-ana", "Ana Lopez", day.AddHours(10));
            SeedReservation(harness, "v-ben", "c-ben", "Ben Stone", day.AddDays(1).AddHours(14));
            var phone = OpenCalendar(harness, owner);

            var screen = phone.WaitUntil(s => s.Elements.Any(e => e.Text.Trim().StartsWith("10:00 Ana Lopez")));
            Assert.Contains(screen.Elements, e => e.Text.Trim().StartsWith("14:00 Ben Stone"));

            phone.Tap(screen.Find(day.ToString("ddd dd"), "label"));
            screen = phone.WaitUntil(s => s.Page?.GetType().Name == "ReservationsPage");
            Assert.True(screen.Shows(day.ToString("D")), screen.Text);
            Assert.Contains(screen.Elements, e => e.Text.StartsWith("10:00-11:00 Ana Lopez"));
            Assert.DoesNotContain(screen.Elements, e => e.Text.Contains("Ben Stone"));
            Assert.True(screen.Shows("16:00"), "The day should list the branch's working hours.");
        }

        /// <summary>
        /// Logs the owner in and opens the calendar from the dashboard's reservations figure.
        /// </summary>
        private static StandInPhone OpenCalendar(JobHarness harness, string owner)
        {
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, CountryCode, owner);
            var screen = phone.WaitForText("Bloom Main Street");
            phone.Tap(screen.Elements.First(e => e.Kind == "tap" && e.Text.StartsWith("RESERVATION")));
            phone.WaitUntil(s => s.Page?.GetType().Name == "ReservationsMonthPage");
            return phone;
        }

        /// <summary>
        /// A business with a paid-up subscription and one US branch open 09:00-17:00 for
        /// reservations every 30 minutes, one per slot, 30 days ahead; its owner (who serves
        /// customers) and two customers. The owner's mobile number is returned.
        /// </summary>
        private static string SeedBusiness(JobHarness harness)
        {
            harness.Seed(new BusinessEntity
            {
                Id = BusinessId,
                BusinessId = BusinessId,
                CompanyName = "Bloom Salon",
                Category = BusinessCategories.Salon,
                AuthMode = AuthModes.OTP,
                SubscriptionEndDate = DateTime.UtcNow.Date.AddMonths(6),
                BranchLocations = new List<BranchLocation>
                {
                    new BranchLocation
                    {
                        BranchId = BranchId,
                        BranchName = "Bloom Main Street",
                        CountryCode = CountryCode,
                        City = "Springfield",
                        ServiceStartTime = DateTime.Today.AddHours(9).ToUniversalTime(),
                        ServiceEndTime = DateTime.Today.AddHours(17).ToUniversalTime(),
                        ReservationTimeInterval = 30,
                        ReservationCountPerSlot = 1,
                        ReservationMaxDays = 30
                    }
                }
            });
            harness.Seed(new UserProfile
            {
                Id = "user-owner",
                BusinessId = BusinessId,
                BranchId = BranchId,
                FirstName = "Sam",
                UserName = "Sam Owner",
                CountryCode = CountryCode,
                MobileNumber = "5550001234",
                Role = UserRoles.SuperDealer,
                ServiceStaff = true,
                Active = true
            });
            return "5550001234";
        }

        /// <summary>
        /// A customer's pass and a reservation (a visit with its reservation time) at the branch.
        /// </summary>
        private static void SeedReservation(JobHarness harness, string visitId, string customerId, string name, DateTime localStart)
        {
            harness.Seed(new CustomerPass
            {
                Id = BusinessId + customerId,
                BusinessId = BusinessId,
                CustomerId = customerId,
                UserName = name,
                CountryCode = CountryCode,
                MobileNumber = "5550100" + visitId.Length
            });
            harness.Seed(new CustomerVisit
            {
                Id = visitId,
                BusinessId = BusinessId,
                BranchId = BranchId,
                CustomerId = customerId,
                CustomerName = name,
                ReservationDT = localStart.ToUniversalTime(),
                ReservationCode = "R-" + visitId,
                ServiceTime = 60
            });
        }
    }
}
