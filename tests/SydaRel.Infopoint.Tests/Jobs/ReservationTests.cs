/*
 * Drives the reservation screens of the app on a phone or tablet and checks both what the screen
 * shows and what the server's store keeps. Each test seeds a business with SeedBusiness and its
 * visits with SeedReservation, then navigates through a chain of helpers: OpenCalendar logs in and
 * opens the month, OpenDay calls it and opens one day, and OpenReservation calls OpenDay and opens
 * one row. Stored documents are read back as JSON, either raw or converted with Json<T>. Seeded
 * times are local times turned into UTC, and every stored time is compared in UTC.
 */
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
        /// <summary>
        /// Used for the branch, the owner, every customer pass and the login, so all of them share
        /// one country prefix.
        /// </summary>
        private const string CountryCode = "+1";
        /// <summary>
        /// Also the prefix of each customer pass id, which is BusinessId + customerId; for example,
        /// "c-ana" gives "biz-bloomc-ana". The check-in and deposit tests look passes up by that
        /// id.
        /// </summary>
        private const string BusinessId = "biz-bloom";
        private const string BranchId = "br-main";
        /// <summary>
        /// The month lists rows as "HH:mm name", and the day lists "HH:mm-HH:mm name". The end time
        /// is one hour after the start because SeedReservation gives each visit a ServiceTime of
        /// 60.
        /// </summary>
        [Fact]
        public async Task TheMonthShowsTheReservationsAndPickingADayShowsItsTimes()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedBusiness(harness);
            var day = DateTime.Today.AddDays(1);
            SeedReservation(harness, "v-ana", "c-ana", "Ana Lopez", day.AddHours(10));
            SeedReservation(harness, "v-ben", "c-ben", "Ben Stone", day.AddDays(1).AddHours(14));
            var phone = OpenCalendar(harness, owner);

            // Trim is applied before StartsWith so that whitespace around a month row's text does
            // not stop the match.
            var screen = phone.WaitUntil(s => s.Elements.Any(e => e.Text.Trim().StartsWith("10:00 Ana Lopez")));
            Assert.Contains(screen.Elements, e => e.Text.Trim().StartsWith("14:00 Ben Stone"));

            // The day label is formatted with the current culture as "ddd dd", for example "Tue
            // 05", so it must match the label the month page builds the same way.
            phone.Tap(screen.Find(day.ToString("ddd dd"), "label"));
            screen = phone.WaitUntil(s => s.Page?.GetType().Name == "ReservationsPage");
            Assert.True(screen.Shows(day.ToString("D")), screen.Text);
            Assert.Contains(screen.Elements, e => e.Text.StartsWith("10:00-11:00 Ana Lopez"));
            // Ben's reservation is a day later, so the day page must leave it out even though the
            // month showed it.
            Assert.DoesNotContain(screen.Elements, e => e.Text.Contains("Ben Stone"));
            // The seeded branch is open 09:00-17:00, so 16:00 falls inside its working hours while
            // no reservation covers it.
            Assert.True(screen.Shows("16:00"), "The day should list the branch's working hours.");
        }

        [Fact]
        public async Task BookingAReservationForACustomerAtAFreeTimePutsItOnTheDay()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedBusiness(harness);
            var day = DateTime.Today.AddDays(1);
            SeedReservation(harness, "v-ben", "c-ben", "Ben Stone", day.AddHours(10));
            // The past visit seeds a customer pass for Ana, so the search below can find her while
            // tomorrow stays free. The new visit is later told apart from this one by its id.
            SeedReservation(harness, "v-old", "c-ana", "Ana Lopez", DateTime.Today.AddDays(-3).AddHours(10));
            var phone = OpenDay(harness, owner, day, "10:00-11:00 Ben Stone");

            // The day page's tap elements are taken by position: index 2 starts a booking here,
            // and index 1 adds a blocked time in another test. Reordering those elements breaks
            // both tests.
            var titleButtons = phone.ReadScreen().Elements.Where(e => e.Kind == "tap").ToList();
            phone.Tap(titleButtons[2]);
            phone.Type(phone.WaitForText("Search here...").FindField("Search here...", "entry"), "Ana");
            phone.Enter("Search here...");
            phone.Tap(phone.WaitForText("Ana Lopez").Find("Ana Lopez"));

            // Ben holds 10:00, one reservation a slot: it is not offered.
            phone.WaitUntil(s => s.Page?.GetType().Name == "ReservationPage" && s.Shows("11:00 AM"));
            phone.Settle();
            var screen = phone.ReadScreen();
            // With ReservationCountPerSlot = 1 and Ben already at 10:00, the 10:00 AM slot must
            // not be offered as a tap target.
            Assert.Null(screen.Find("10:00 AM", "tap"));
            phone.Tap(screen.Find("11:00 AM", "tap"));
            phone.Tap(phone.ReadScreen().Find("Confirm", "button"));
            Assert.Contains("Save this reservation?", phone.WaitForDialog().Message);
            phone.Answer("OK");

            phone.WaitUntil(s => s.Elements.Any(e => e.Text.StartsWith("11:00-12:00 Ana Lopez")));
            // The new visit is the one for c-ana whose id is not "v-old". Single fails if the
            // booking stored no visit or more than one.
            var visit = Json<CustomerVisit>(harness.Server.Store.InBusiness(nameof(CustomerVisit), BusinessId).Single(v => v.Value<string>("CustomerId") == "c-ana" && v.Value<string>("Id") != "v-old"));
            // day.AddHours(11) is 11:00 local time tomorrow. Both sides are put in UTC because
            // seeded and stored times are kept in UTC.
            Assert.Equal(day.AddHours(11).ToUniversalTime(), visit.ReservationDT.ToUniversalTime());
            // This is the Id of the owner profile seeded by SeedBusiness, who made the booking.
            Assert.Equal("user-owner", visit.ReservationByUserId);
        }

        [Fact]
        public async Task BlockingATimeShowsItOnTheDayAndStoresItForTheUser()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedBusiness(harness);
            var day = DateTime.Today.AddDays(1);
            var phone = OpenDay(harness, owner, day, null);

            var screen = phone.ReadScreen();
            var titleButtons = screen.Elements.Where(e => e.Kind == "tap").ToList();
            // Index 1 among the day page's tap elements opens the blocked-time form.
            phone.Tap(titleButtons[1]);
            screen = phone.WaitForText("Add");
            phone.Type(screen.Elements.First(e => e.Kind == "entry"), "Staff training");
            // The first time picker sets the start and the second sets the end, giving
            // 12:00-13:00.
            var times = screen.Elements.Where(e => e.Kind == "time").ToList();
            phone.SetTime(times[0], TimeSpan.FromHours(12));
            phone.SetTime(times[1], TimeSpan.FromHours(13));
            phone.Tap("Add");
            screen = phone.WaitUntil(s => s.Shows("Staff training"));
            // Add only places the entry on the form; Save sends it.
            phone.Tap(screen.Find("Save", "button"));

            phone.WaitUntil(s => s.Elements.Any(e => e.Text == "12:00-13:00 Staff training"));
            // The day shows the time before the server has stored it.
            phone.WaitUntil(_ => harness.Server.Store.FindUser("user-owner")["BlockedTimes"]?.Any() == true);
            // A blocked time made from the day is kept in the owner's profile under BlockedTimes,
            // not on the branch. The branch test below checks the reverse case.
            var blocked = harness.Server.Store.FindUser("user-owner")["BlockedTimes"].Single();
            Assert.Equal("Staff training", blocked.Value<string>("Description"));
            // day.AddHours(12) is 12:00 local time tomorrow, compared in UTC like the stored
            // Start.
            Assert.Equal(day.AddHours(12).ToUniversalTime(), blocked.Value<DateTime>("Start").ToUniversalTime());
        }

        [Fact]
        public async Task ABranchsBlockedTimeIsEditedOnTheBranch()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedBusiness(harness);
            var day = DateTime.Today.AddDays(1);
            // The stored business is read back, its branch is given a blocked time, and it is
            // seeded again under the same Id. The test later expects exactly one document for this
            // business.
            var business = harness.Server.Store.Typed<BusinessEntity>(BusinessId).Single();
            // Start and End are stored in UTC, as SeedBusiness does for service hours, so the day
            // shows the entry as "12:00-13:00".
            business.BranchLocations[0].ReservationBlockedTimes = new List<Timeframe> { new Timeframe { Id = 7, Description = "Lunch", Start = day.AddHours(12).ToUniversalTime(), End = day.AddHours(13).ToUniversalTime() } };
            harness.Seed(business);
            var phone = OpenDay(harness, owner, day, "12:00-13:00 Lunch");

            phone.Tap(phone.ReadScreen().Elements.First(e => e.Text.StartsWith("12:00-13:00 Lunch")));
            var screen = phone.WaitUntil(s => s.Find("Save", "button") != null);
            phone.Type(screen.Elements.First(e => e.Kind == "entry"), "Team lunch");
            phone.Tap(screen.Find("Save", "button"));
            // After the form's Save, the screen holds more than one Save button; the last one is
            // tapped to send the change.
            phone.Tap(phone.ReadScreen().Elements.Last(e => e.Kind == "button" && e.Text == "Save"));

            // The edit is polled for in the store because the server saves it after the tap. It
            // must land in the branch's ReservationBlockedTimes.
            phone.WaitUntil(_ => harness.Server.Store.Typed<BusinessEntity>(BusinessId).Single().BranchLocations[0].ReservationBlockedTimes.Single().Description == "Team lunch");
            // The owner is the only seeded user, so Single finds them; their BlockedTimes must
            // stay empty, showing the branch entry is not copied to the user.
            Assert.Empty(harness.Server.Store.Typed<UserProfile>(BusinessId).Single().BlockedTimes);
        }

        [Fact]
        public async Task MovingAReservationToAnotherTimeSavesTheNewTimeAfterAskingForAMissingOne()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedBusiness(harness);
            var day = DateTime.Today.AddDays(1);
            SeedReservation(harness, "v-ana", "c-ana", "Ana Lopez", day.AddHours(10));
            var phone = OpenReservation(harness, owner, day, "10:00-11:00 Ana Lopez");

            // Another day, with no time picked: the page asks for a time.
            var otherDay = day.AddDays(1);
            var screen = phone.ReadScreen();
            // When tomorrow is the last day of a month, the day after falls in the next month; for
            // example, Jan 31 leads to Feb 1. The calendar must then be paged with ">" and its
            // "MMMM yyyy" header awaited before that day's button exists.
            if (otherDay.Month != day.Month)
            {
                phone.Tap(screen.Find(">", "button"));
                screen = phone.WaitForText(otherDay.ToString("MMMM yyyy"));
            }
            // Day buttons are labelled with the unpadded day number, such as "1" or "15".
            phone.Tap(screen.Find(otherDay.Day.ToString(), "button"));
            phone.Settle();
            // A new day is picked but no time is chosen, so Change must refuse and ask for a time.
            phone.Tap(phone.ReadScreen().Find("Change", "button"));
            Assert.Contains("Please select a time for the reservation.", phone.WaitForDialog().Message);
            phone.Answer("OK");

            // Back on the first day, 2 PM.
            screen = phone.ReadScreen();
            // This is the same month-crossing case in reverse: "<" pages back to the first day's
            // month.
            if (otherDay.Month != day.Month)
            {
                phone.Tap(screen.Find("<", "button"));
                screen = phone.WaitForText(day.ToString("MMMM yyyy"));
            }
            phone.Tap(screen.Find(day.Day.ToString(), "button"));
            phone.Settle();
            // The reservation page lists times in 12-hour form ("02:00 PM"), while the day view
            // shows "14:00-15:00".
            phone.Tap(phone.WaitForText("02:00 PM").Find("02:00 PM", "tap"));
            ConfirmTheMoveToTwoPm(harness, phone, day);
        }

        [Fact]
        public async Task CheckingInTodaysReservationMakesItAVisit()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedBusiness(harness);
            // The start is the current hour today so the reservation is today's; for example, at
            // 15:42 it is 15:00 and the row reads "15:00-16:00 Ana Lopez".
            var start = DateTime.Today.AddHours(DateTime.Now.Hour);
            SeedReservation(harness, "v-ana", "c-ana", "Ana Lopez", start);
            var phone = OpenReservation(harness, owner, DateTime.Today, start.ToString("HH:mm") + "-" + start.AddHours(1).ToString("HH:mm") + " Ana Lopez");

            phone.Tap(phone.ReadScreen().Find("Check In", "button"));
            Assert.Contains("Check in this reservation?", phone.WaitForDialog().Message);
            phone.Answer("Yes");
            Assert.Contains("Ana Lopez has been checked in.", phone.WaitForDialog().Message);
            phone.Answer("OK");

            phone.WaitUntil(s => s.Page?.GetType().Name == "ReservationsPage");
            var visit = Json<CustomerVisit>(harness.Server.Store.Find(nameof(CustomerVisit), BusinessId, "v-ana"));
            // The status is derived from the visit by GetReservationStatus, not read from a stored
            // field here.
            Assert.Equal(ReservationStatuses.CheckedIn, visit.GetReservationStatus());
            // Checking in links the customer's pass to the visit through the pass's VisitId.
            var pass = harness.Server.Store.Find(nameof(CustomerPass), BusinessId, BusinessId + "c-ana");
            Assert.Equal("v-ana", pass.Value<string>("VisitId"));
        }

        [Fact]
        public async Task CancellingAReservationTakesItOffTheCalendar()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedBusiness(harness);
            var day = DateTime.Today.AddDays(1);
            SeedReservation(harness, "v-ana", "c-ana", "Ana Lopez", day.AddHours(10));
            SeedReservation(harness, "v-ben", "c-ben", "Ben Stone", day.AddHours(11));
            // Ben at 11:00 is the row cancelled; Ana at 10:00 must stay on the day.
            var phone = OpenReservation(harness, owner, day, "11:00-12:00 Ben Stone");

            phone.Tap(phone.ReadScreen().Find("Cancel", "button"));
            Assert.Contains("Delete this reservation?", phone.WaitForDialog().Message);
            phone.Answer("OK");

            var screen = phone.WaitUntil(s => s.Page?.GetType().Name == "ReservationsPage" && !s.Shows("Ben Stone"));
            Assert.Contains(screen.Elements, e => e.Text.StartsWith("10:00-11:00 Ana Lopez"));
            var visit = Json<CustomerVisit>(harness.Server.Store.Find(nameof(CustomerVisit), BusinessId, "v-ben"));
            // The cancelled visit stays in the store with the Canceled status instead of being
            // removed.
            Assert.Equal(ReservationStatuses.Canceled, visit.GetReservationStatus());
        }

        [Fact]
        public async Task AReservationMadeOutsideTheAppShowsItsVehicleAndDetails()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedBusiness(harness);
            var day = DateTime.Today.AddDays(1);
            // Passing vehicle details makes SeedReservation mark the visit as an
            // ExternalReservation.
            SeedReservation(harness, "v-ana", "c-ana", "Ana Lopez", day.AddHours(10), new VehicleServiceDetails
            {
                VehicleType = "Hatchback",
                AdditionalData = new List<SydaRel.Infopoint.Base.Struct.Integration.AdditionalServiceData>
                {
                    new SydaRel.Infopoint.Base.Struct.Integration.AdditionalServiceData { Name = "Pick-up", Description = "From the office at 9" }
                }
            });
            var phone = OpenReservation(harness, owner, day, "10:00-11:00 Ana Lopez");

            // The Details button shows the vehicle type and each additional service entry's name
            // and description.
            phone.Tap(phone.ReadScreen().Find("Details", "button"));
            var screen = phone.WaitForText("Hatchback");
            Assert.True(screen.Shows("Pick-up") && screen.Shows("From the office at 9"), screen.Text);
        }

        [Fact]
        public async Task OnATabletBookingOffersTheFreeTimesOfTheDayTappedOnTheCalendar()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedBusiness(harness);
            var day = DateTime.Today.AddDays(1);
            SeedReservation(harness, "v-ben", "c-ben", "Ben Stone", day.AddHours(10));
            SeedReservation(harness, "v-old", "c-ana", "Ana Lopez", DateTime.Today.AddDays(-3).AddHours(10));
            var phone = OpenDay(harness, owner, day, "10:00-11:00 Ben Stone", tablet: true);

            // This is the same third tap element of the day page that starts a booking on the
            // phone.
            phone.Tap(phone.ReadScreen().Elements.Where(e => e.Kind == "tap").ElementAt(2));
            phone.Type(phone.WaitForText("Search here...").FindField("Search here...", "entry"), "Ana");
            phone.Enter("Search here...");
            phone.Tap(phone.WaitForText("Ana Lopez").Find("Ana Lopez"));

            // The tablet's page loads the day's times when a day is tapped on its calendar.
            var screen = phone.WaitUntil(s => s.Page?.GetType().Name == "ReservationPageTablet" && s.Elements.Any(e => e.Kind == "picker"));
            phone.Settle();
            // Before a day is tapped on the tablet's calendar, no times are listed.
            Assert.False(phone.ReadScreen().Shows("11:00 AM"));
            // Tapping tomorrow's unpadded day number loads that day's times, which already take
            // Ben's 10:00 slot into account.
            phone.Tap(phone.ReadScreen().Find(day.Day.ToString(), "button"));
            phone.WaitUntil(s => s.Shows("11:00 AM"));
            phone.Settle();
            screen = phone.ReadScreen();
            Assert.Null(screen.Find("10:00 AM", "tap"));
            phone.Tap(screen.Find("11:00 AM", "tap"));
            phone.Tap(phone.ReadScreen().Find("Confirm", "button"));
            Assert.Contains("Save this reservation?", phone.WaitForDialog().Message);
            phone.Answer("OK");

            phone.WaitUntil(s => s.Elements.Any(e => e.Text.StartsWith("11:00-12:00 Ana Lopez")));
            var visit = Json<CustomerVisit>(harness.Server.Store.InBusiness(nameof(CustomerVisit), BusinessId).Single(v => v.Value<string>("CustomerId") == "c-ana" && v.Value<string>("Id") != "v-old"));
            Assert.Equal(day.AddHours(11).ToUniversalTime(), visit.ReservationDT.ToUniversalTime());
        }

        [Fact]
        public async Task OnATabletMovingAReservationTakesTheDayTappedAndItsTime()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedBusiness(harness);
            var day = DateTime.Today.AddDays(1);
            SeedReservation(harness, "v-ana", "c-ana", "Ana Lopez", day.AddHours(10));
            var phone = OpenReservation(harness, owner, day, "10:00-11:00 Ana Lopez", tablet: true);

            // The tablet lists no times until the day is tapped, so 02:00 PM is absent at first.
            Assert.False(phone.ReadScreen().Shows("02:00 PM"));
            phone.Tap(phone.ReadScreen().Find(day.Day.ToString(), "button"));
            phone.WaitUntil(s => s.Shows("02:00 PM"));
            phone.Settle();
            phone.Tap(phone.ReadScreen().Find("02:00 PM", "tap"));
            ConfirmTheMoveToTwoPm(harness, phone, day);
        }

        [Fact]
        public async Task OnATabletADepositPaidByCardIsRecordedWithTheReservationOnceTheCardIsApproved()
        {
            await using var harness = await JobHarness.StartServerAsync();
            // A deposit percent above zero also turns on ReservationPaymentRequired and
            // ReserveProducts for the branch in SeedBusiness.
            var owner = SeedBusiness(harness, depositPercent: 20);
            // The deposit is 20% of this service's price of 50, which is 10, and the card page
            // shows it as "$10.00".
            harness.Seed(new Product { Id = "p-cut", BusinessId = BusinessId, ShortDesc = "Haircut", Service = true, Active = true, Price = 50, ServiceTime = 60 });
            harness.Seed(new Customer { Id = "c-ana", BusinessId = BusinessId, FirstName = "Ana", LastName = "Lopez" });
            var day = DateTime.Today.AddDays(1);
            SeedReservation(harness, "v-ana", "c-ana", "Ana Lopez", day.AddHours(10));
            var phone = OpenReservation(harness, owner, day, "10:00-11:00 Ana Lopez", tablet: true);

            phone.Tap(phone.ReadScreen().Find(day.Day.ToString(), "button"));
            // The tablet lists the day's times once they are loaded for the tapped day.
            phone.WaitUntil(s => s.Shows("10:00 AM"));
            phone.Settle();
            // The only check box awaited here belongs to the Haircut product, which sets the
            // service and therefore the deposit.
            phone.Toggle(phone.WaitUntil(s => s.Shows("Haircut")).Elements.First(e => e.Kind == "check"));
            phone.Tap(phone.ReadScreen().Find("Change", "button"));
            // The card payment page appears as a web element whose text starts with the page's
            // file name and includes the amount.
            var card = phone.WaitUntil(s => s.Elements.Any(e => e.Kind == "web" && e.Text.StartsWith("stripecardpay.html")));
            Assert.Contains("$10.00", card.Elements.First(e => e.Kind == "web").Text);
            // The first posted payment is declined, and PaidAmount stays 0. Once
            // ApproveCardCharges is set, the same post goes through.
            phone.Post("{\"Name\":\"Ana Lopez\"}");
            Assert.Contains("The card was declined.", phone.WaitForDialog().Message);
            phone.Answer("OK");
            Assert.Equal(0, harness.Server.Store.Find(nameof(CustomerVisit), BusinessId, "v-ana").Value<decimal>("PaidAmount"));

            harness.Server.Context.Outside.ApproveCardCharges = true;
            phone.Post("{\"Name\":\"Ana Lopez\"}");
            phone.WaitUntil(s => s.Page?.GetType().Name == "ReservationsPage");
            var visit = Json<CustomerVisit>(harness.Server.Store.Find(nameof(CustomerVisit), BusinessId, "v-ana"));
            // 20% of 50 is 10, recorded on the visit with the Haircut service description.
            Assert.Equal(10m, visit.PaidAmount);
            Assert.Equal("Haircut", visit.ServiceDesc);
            // The deposit is also stored on the customer's pass, found by BusinessId + customerId.
            Assert.Equal(10m, harness.Server.Store.Find(nameof(CustomerPass), BusinessId, BusinessId + "c-ana").Value<decimal>("ReservationPayment"));
        }

        private static StandInPhone OpenDay(JobHarness harness, string owner, DateTime day, string reservation, bool tablet = false)
        {
            var phone = OpenCalendar(harness, owner, tablet);
            // The month shows "HH:mm name" while the argument is the day's "HH:mm-HH:mm name".
            // Substring(0, 5) + Substring(11) rebuilds the month form; for example, "10:00-11:00
            // Ben Stone" becomes "10:00 Ben Stone". A null argument waits only for the day label.
            var screen = phone.WaitUntil(s => s.Find(day.ToString("ddd dd"), "label") != null && (reservation == null || s.Elements.Any(e => e.Text.Trim().StartsWith(reservation.Substring(0, 5) + reservation.Substring(11)))));
            phone.Tap(screen.Find(day.ToString("ddd dd"), "label"));
            // The day page is waited for with the full day-form row, unless the argument is null.
            phone.WaitUntil(s => s.Page?.GetType().Name == "ReservationsPage" && (reservation == null || s.Elements.Any(e => e.Text.StartsWith(reservation))));
            return phone;
        }

        /// <summary>
        /// Opens the reservation whose row on the day starts with this text, and waits until its
        /// times are loaded.
        /// </summary>
        private static StandInPhone OpenReservation(JobHarness harness, string owner, DateTime day, string reservation, bool tablet = false)
        {
            var phone = OpenDay(harness, owner, day, reservation, tablet);
            phone.Tap(phone.ReadScreen().Elements.First(e => e.Text.StartsWith(reservation)));
            // A picker on the page signals that the times are loaded; the page type differs
            // between tablet and phone.
            phone.WaitUntil(s => s.Page?.GetType().Name == (tablet ? "ReservationPageTablet" : "ReservationPage") && s.Elements.Any(e => e.Kind == "picker"));
            phone.Settle();
            return phone;
        }

        private static T Json<T>(Newtonsoft.Json.Linq.JObject document)
        {
            // Stored documents are converted with the server protocol's own converter, so fields
            // are read the same way the server reads them.
            return SydaRel.Infopoint.Server.Protocol.Json.ToTyped<T>(document);
        }

        /// <summary>
        /// Logs the owner in and opens the calendar from the dashboard's reservations figure.
        /// </summary>
        private static StandInPhone OpenCalendar(JobHarness harness, string owner, bool tablet = false)
        {
            // The app is launched and the owner logged in through SavedLogin with the branch's
            // country code and the mobile number from SeedBusiness.
            var phone = harness.Launch(tablet, fingerprint: true);
            SavedLogin.LogIn(harness, CountryCode, owner);
            var screen = phone.WaitForText("Bloom Main Street");
            // The dashboard's reservations figure is the first tap element whose text starts with
            // "RESERVATION".
            phone.Tap(screen.Elements.First(e => e.Kind == "tap" && e.Text.StartsWith("RESERVATION")));
            phone.WaitUntil(s => s.Page?.GetType().Name == "ReservationsMonthPage");
            return phone;
        }

        /// <summary>
        /// A business with a paid-up subscription and one US branch open 09:00-17:00 for
        /// reservations every 30 minutes, one per slot, 30 days ahead; its owner (who serves
        /// customers) and two customers. The owner's mobile number is returned.
        /// </summary>
        private static string SeedBusiness(JobHarness harness, int depositPercent = 0)
        {
            // SubscriptionEndDate is six months from today in UTC, so the subscription is still
            // running when the tests log in.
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
                        // With one reservation per slot, any booked 30-minute start time is
                        // withheld from new bookings, as the booking tests check.
                        BranchId = BranchId,
                        BranchName = "Bloom Main Street",
                        CountryCode = CountryCode,
                        City = "Springfield",
                        ServiceStartTime = DateTime.Today.AddHours(9).ToUniversalTime(),
                        ServiceEndTime = DateTime.Today.AddHours(17).ToUniversalTime(),
                        ReservationTimeInterval = 30,
                        ReservationCountPerSlot = 1,
                        ReservationMaxDays = 30,
                        ReservationPaymentRequired = depositPercent > 0,
                        ReservationPaymentPercent = depositPercent,
                        ReserveProducts = depositPercent > 0
                    }
                }
            });
            // The Id "user-owner" is what tests expect as ReservationByUserId and where blocked
            // times are stored; ServiceStaff marks the owner as someone who serves customers.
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
            // The returned mobile number must equal the owner's MobileNumber above, because
            // OpenCalendar logs in with it.
            return "5550001234";
        }

        /// <summary>
        /// A customer's pass and a reservation (a visit with its reservation time) at the branch.
        /// </summary>
        private static void SeedReservation(JobHarness harness, string visitId, string customerId, string name, DateTime localStart, VehicleServiceDetails external = null)
        {
            // The pass mobile number is "5550100" plus the visit id's length; "v-ana" gives
            // "55501005", so visits with ids of the same length share a number.
            harness.Seed(new CustomerPass
            {
                Id = BusinessId + customerId,
                BusinessId = BusinessId,
                CustomerId = customerId,
                UserName = name,
                CountryCode = CountryCode,
                MobileNumber = "5550100" + visitId.Length
            });
            // ReservationDT is stored in UTC, and ServiceTime = 60 makes each row span one hour.
            // Without external details, an empty VehicleServiceDetails is stored instead of null.
            harness.Seed(new CustomerVisit
            {
                Id = visitId,
                BusinessId = BusinessId,
                BranchId = BranchId,
                CustomerId = customerId,
                CustomerName = name,
                ReservationDT = localStart.ToUniversalTime(),
                ReservationCode = "R-" + visitId,
                ServiceTime = 60,
                ExternalReservation = external != null,
                VehicleServiceDetails = external ?? new VehicleServiceDetails()
            });
        }

        /// <summary>
        /// Confirms the change of Ana Lopez's reservation to 2 PM on the day, once the time is picked,
        /// and checks the day view and the stored reservation time.
        /// </summary>
        private static void ConfirmTheMoveToTwoPm(JobHarness harness, StandInPhone phone, DateTime day)
        {
            phone.Tap(phone.ReadScreen().Find("Change", "button"));
            Assert.Contains("Save this reservation?", phone.WaitForDialog().Message);
            phone.Answer("OK");

            phone.WaitUntil(s => s.Elements.Any(e => e.Text.StartsWith("14:00-15:00 Ana Lopez")));
            var visit = harness.Server.Store.Find(nameof(CustomerVisit), BusinessId, "v-ana");
            // The stored time is read from the raw JSON field and compared in UTC;
            // day.AddHours(14) is 14:00 local time on the day.
            Assert.Equal(day.AddHours(14).ToUniversalTime(), visit.Value<DateTime>("ReservationDT").ToUniversalTime());
        }
    }
}
