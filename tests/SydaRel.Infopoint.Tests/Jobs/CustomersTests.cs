/*
 * Drives the app on a launched phone through the Customers area of an automobile business, then
 * checks what the screen shows and what the harness's server stored. Each test starts a fresh
 * server harness and seeds a garage with SeedGarage, plus any customers, passes or visits it
 * needs. It then launches the phone with fingerprint login and logs the seeded admin in through
 * SavedLogin before it navigates. The helpers find controls by walking the screen's element list
 * from a label, so they depend on the order in which each page lays out its elements. The tests
 * belong to the "Phone" xUnit collection, so xUnit runs them one after another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Views;
using SydaRel.Infopoint.Phone;
using Xunit;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// The Customers area of an automobile business: add and edit customers with their vehicles,
    /// the driving-licence scan, delete, the vehicle picker of a new jobcard, and the dashboard's
    /// follow-ups, on the phone against the server stand-in.
    /// </summary>
    [Collection("Phone")]
    public class CustomersTests
    {
        /// <summary>
        /// Every seeded record and every store query uses this one business id, so
        /// Typed&lt;T&gt;(BusinessId) returns the records of that type the test seeded plus
        /// whatever the app saved.
        /// </summary>
        private const string BusinessId = "biz-garage";

        [Fact]
        public async Task AnOwnerAddsACustomerWithTwoVehicles()
        {
            // The harness is disposed asynchronously when the test ends, so each test gets its own
            // server and store and nothing seeded here reaches another test.
            await using var harness = await JobHarness.StartServerAsync();
            // "+1" makes the single branch a "+1" one and returns the admin's number, which the
            // login below uses.
            var owner = SeedGarage(harness, "+1");
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+1", owner);
            var screen = OpenNewCustomer(phone);

            // The form is empty: the code asks for its mandatory details before a vehicle, and
            // Save stays disabled until they are in (in the USA a last name too).
            phone.Tap("Add Vehicle");
            // Tapping Add Vehicle on the empty form brings up a dialog instead of the vehicle
            // page, and the dialog must be dismissed and the screen settled before Save's state is
            // read.
            Assert.Contains("mandatory details", phone.WaitForDialog().Text);
            phone.Answer("OK");
            phone.Settle();
            Assert.False(phone.ReadScreen().Find("Save", "button").IsEnabled);

            phone.Type("First Name", "Dana");
            phone.Tap("Female");
            // The date picker has no text of its own, so it is found as the first "date" element
            // at or after the "Date of Birth" label.
            phone.SetDate(ElementAfter(screen, "Date of Birth", "date"), new DateTime(1985, 3, 14));
            phone.Type("Mobile Number", "5551234567");
            phone.Type("Address", "12 Elm Street, Springfield, Illinois, 62701, US");
            phone.Settle();
            // Every detail except the last name is in, and the branch uses "+1", so Save must
            // still be disabled.
            Assert.False(phone.ReadScreen().Find("Save", "button").IsEnabled);
            phone.Type("Last Name", "Brooks");
            // WaitUntil polls instead of reading once, because the button becomes enabled only
            // after the app reacts to the typed last name.
            phone.WaitUntil(s => s.Find("Save", "button").IsEnabled);
            // AddVehicle returns only once the number shows in an entry back on the customer form,
            // so the second vehicle is started only after the first is listed.
            AddVehicle(phone, "IL4821", "Honda", "Civic");
            AddVehicle(phone, "IL7730", "Ford", "Focus");
            SaveCustomer(phone);

            phone.WaitUntil(s => s.Page is CustomersPage && s.Shows("Dana Brooks"));
            // Single also asserts that saving created exactly one pass. Its vehicles are expected
            // in the order they were added, and its tier is the garage's default.
            var pass = harness.Server.Store.Typed<CustomerPass>(BusinessId).Single();
            Assert.Equal(new[] { "IL4821", "IL7730" }, pass.VehicleDetails.Select(v => v.Number));
            Assert.Equal("Silver", pass.TierName);
            var customer = harness.Server.Store.Typed<Customer>(BusinessId).Single(c => c.Id == pass.CustomerId);
            Assert.Equal(("Female", new DateTime(1985, 3, 14)), (customer.Gender, customer.Dob));
            // No city is typed on the form, yet the stored City is expected to be Springfield, the
            // city named in the typed address.
            Assert.Equal("Springfield", customer.City);
        }

        [Fact]
        public async Task ANewCustomerWithTheMobileNumberOfAnotherIsRefused()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedGarage(harness, "+1");
            // The seeded customer has the same mobile number as the one typed below, while the
            // names differ, so only the number can cause the refusal.
            SeedCustomer(harness, "c-dana", "Dana", "Brooks", "5551234567", new DateTime(1985, 3, 14));
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+1", owner);
            OpenNewCustomer(phone);

            phone.Type("First Name", "Dan");
            phone.Type("Last Name", "Brook");
            phone.Type("Mobile Number", "5551234567");
            phone.Type("Address", "12 Elm Street, Springfield, Illinois, 62701, US");
            phone.Tap("Save");
            // The first dialog is the save confirmation, and the duplicate check answers only
            // after it is accepted.
            phone.WaitForDialog();
            phone.Answer("Ok");

            Assert.Contains("already exists", phone.WaitForDialog().Text);
            phone.Answer("OK");
            // After the refusal the form stays open with what was typed, and the store still holds
            // only the seeded pass.
            Assert.True(phone.WaitForText("New Customer").Shows("Dan"));
            Assert.Single(harness.Server.Store.Typed<CustomerPass>(BusinessId));
        }

        [Fact]
        public async Task RaisingAJobcardForACustomerWithTwoVehiclesAsksWhichAndWarnsOfOneOpenToday()
        {
            await using var harness = await JobHarness.StartServerAsync();
            // "+91" with jobcards enabled, so saving an automobile customer offers to raise a
            // jobcard, which this test accepts.
            var owner = SeedGarage(harness, "+91", jobcards: true);
            SeedCustomer(harness, "c-meena", "Meena", "Iyer", "9876511111", new DateTime(1988, 6, 20), Vehicle(1, "TN01AB1234", "White", default), Vehicle(2, "TN02CD5678", "Grey", default));
            // An open jobcard checked in now for the second vehicle, with its number written with
            // spaces. The dialog expected below names "TN02CD5678", so the app must match the two
            // numbers with the spaces ignored.
            harness.Seed(new CustomerVisit { Id = "v-open", BusinessId = BusinessId, BranchId = "br-main", CustomerId = "c-meena", VisitType = VisitType.Jobcard, CheckIn = DateTime.UtcNow, VehicleDetails = new VehicleDetails { Number = "TN 02 CD 5678" } });
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+91", owner);

            // Searching "meena" must find the seeded "Meena", and the results are detected by the
            // last name "Iyer".
            var screen = Search(phone, "meena", "Iyer");
            // Action 1 is the row's edit icon (see RowAction).
            phone.Tap(RowAction(screen, "Meena Iyer", 1));
            phone.WaitForText("Edit Customer");
            phone.Type("Address", "4 Mount Road, Chennai, Tamil Nadu, 600002, IN");
            phone.Tap("Save");
            phone.WaitForDialog();
            phone.Answer("Ok");
            // Answering Yes here, where SaveCustomer answers No, leads to the vehicle picker of
            // the new jobcard.
            Assert.Contains("Raise a jobcard", phone.WaitForDialog().Text);
            phone.Answer("Yes");

            // With two vehicles on the pass, the picker lists both instead of choosing one.
            screen = phone.WaitUntil(s => s.Page is VehiclesPage && s.Shows("TN01AB1234") && s.Shows("TN02CD5678"));
            phone.Tap(screen.Find("TN02CD5678", "tap"));
            Assert.Contains("TN02CD5678", phone.WaitForDialog().Text);
            // Cancelling the open-jobcard warning keeps the vehicle picker on screen.
            phone.Answer("Cancel");
            Assert.IsType<VehiclesPage>(phone.ReadScreen().Page);
        }

        [Fact]
        public async Task AVehicleOfAFutureYearIsNotAdded()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedGarage(harness, "+1");
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+1", owner);
            OpenNewCustomer(phone);
            phone.Type("First Name", "Dana");
            phone.Type("Last Name", "Brooks");
            phone.Type("Mobile Number", "5551234567");
            phone.Type("Address", "12 Elm Street, Springfield, Illinois, 62701, US");

            phone.Tap("Add Vehicle");
            phone.WaitForText("Vehicle number");
            phone.Type("Vehicle number", "IL4821");
            // Always one more than the current year, so the check holds whatever day the test
            // runs.
            phone.Type("Year", (DateTime.Today.Year + 1).ToString());
            phone.Tap("Save");
            Assert.Contains("cannot be in the future", phone.WaitForDialog().Text);
            phone.Answer("OK");
            // The refused vehicle form stays open with its number, so the year can be corrected.
            Assert.True(phone.WaitForText("Vehicle number").Shows("IL4821"));
        }

        [Fact]
        public async Task AnOwnerFindsACustomerAndEditsOneVehicle()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedGarage(harness, "+1");
            // Both vehicles have a default insurance expiry, and the edit below changes only the
            // second.
            SeedCustomer(harness, "c-dana", "Dana", "Brooks", "5551234567", new DateTime(1985, 3, 14), Vehicle(1, "IL4821", "Blue", default), Vehicle(2, "IL7730", "Red", default));
            SeedCustomer(harness, "c-lee", "Lee", "Park", "5557654321", new DateTime(1990, 1, 2));
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+1", owner);

            // Lee Park is seeded too, so the search can be shown to leave that customer out.
            var screen = Search(phone, "dana");
            Assert.False(screen.Shows("Lee Park"));
            phone.Tap(RowAction(screen, "Dana Brooks", 1));
            screen = phone.WaitForText("Edit Customer");
            // The Edit buttons on the customer form are taken in order, and the second is expected
            // to belong to the second vehicle, IL7730.
            phone.Tap(screen.FindAll("Edit").Where(e => e.Kind == "button").ElementAt(1));
            phone.WaitForText("Edit Vehicle");
            phone.Type("Color", "Silver");
            phone.Tap("Save");
            // Waiting for both texts confirms the edited vehicle is back on the customer form
            // before the customer is saved.
            phone.WaitUntil(s => s.Shows("Edit Customer") && s.Shows("Silver"));
            SaveCustomer(phone);

            phone.WaitUntil(s => s.Page is CustomersPage);
            var pass = harness.Server.Store.Typed<CustomerPass>(BusinessId).Single(p => p.CustomerId == "c-dana");
            // Sorting by number keeps the check independent of the order the pass stores vehicles
            // in, and only IL7730's colour may change.
            Assert.Equal(new[] { ("IL4821", "Blue"), ("IL7730", "Silver") }, pass.VehicleDetails.Select(v => (v.Number, v.Color)).OrderBy(v => v.Number));
            // Still two customers: the edit must update c-dana and not add a new one.
            Assert.Equal(2, harness.Server.Store.Typed<Customer>(BusinessId).Count);
        }

        [Fact]
        public async Task AnOwnerAddsACustomerFromAScannedDrivingLicence()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedGarage(harness, "+1");
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+1", owner);
            OpenNewCustomer(phone);

            // The button's label is matched exactly as the app spells it.
            phone.Tap("Scan Driving Lisence");
            phone.WaitForText("a camera scanning codes");
            // The scanned names are in capitals, yet the first name is awaited as "Alex" and the
            // last as "Morgan", so the app must return them in title case. The assertions further
            // down list the other fields expected from the scan.
            phone.Scan("@\r\nANSI 636014040002DL00410278\r\nDCSMORGAN\r\nDCTALEX\r\nDBB07041990\r\nDBC1\r\nDAG400 Oak Avenue\r\nDAISpringfield\r\nDAJIL\r\nDAK62704\r\nDCGUSA\r\nDAQD1234567");
            // The null-conditional lets the wait go on while the First Name entry is not yet on
            // the screen.
            var screen = phone.WaitUntil(s => s.Shows("New Customer") && s.Find("First Name", "entry")?.Text == "Alex");
            Assert.Equal("Morgan", screen.Find("Last Name", "entry").Text);
            // The mobile number is the only detail typed by hand, and everything else saved is
            // expected to come from the scan.
            phone.Type("Mobile Number", "5559876543");
            SaveCustomer(phone);

            phone.WaitUntil(s => s.Page is CustomersPage && s.Shows("Alex Morgan"));
            // Single asserts that the only customer in the store is the one just saved.
            var customer = harness.Server.Store.Typed<Customer>(BusinessId).Single();
            Assert.Equal(("D1234567", new DateTime(1990, 7, 4), "Male"), (customer.LicenseNumber, customer.Dob, customer.Gender));
            Assert.Equal("62704", customer.ZipCode);
        }

        [Fact]
        public async Task AnOwnerDeletesACustomer()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedGarage(harness, "+1");
            SeedCustomer(harness, "c-dana", "Dana", "Brooks", "5551234567", new DateTime(1985, 3, 14), Vehicle(1, "IL4821", "Blue", default));
            SeedCustomer(harness, "c-lee", "Lee", "Park", "5557654321", new DateTime(1990, 1, 2));
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+1", owner);

            var screen = Search(phone, "dana");
            // Action 2 is the row's delete icon.
            phone.Tap(RowAction(screen, "Dana Brooks", 2));
            Assert.Contains("Delete this customer?", phone.WaitForDialog().Text);
            phone.Answer("Yes");

            // Polls until the deleted row disappears, then checks that the other customer is still
            // listed.
            screen = phone.WaitUntil(s => !s.Shows("Dana Brooks"));
            Assert.True(screen.Shows("Lee Park"));
            // Deleting removes both the pass and the customer record, leaving only c-lee's.
            Assert.Equal(new[] { "c-lee" }, harness.Server.Store.Typed<CustomerPass>(BusinessId).Select(p => p.CustomerId));
            Assert.Equal(new[] { "c-lee" }, harness.Server.Store.Typed<Customer>(BusinessId).Select(c => c.Id));
        }

        [Fact]
        public async Task TheDashboardsFollowUpsListTheCustomersDueInTheRangeAndCallOne()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedGarage(harness, "+91");
            // Dana has a vehicle without insurance details listed first, then one whose insurance
            // ends in 10 days. Lee's insurance ends in 3 months.
            SeedCustomer(harness, "c-dana", "Dana", "Brooks", "9876512345", new DateTime(1985, 3, 14), new VehicleDetails { Id = 2, Number = "KA03EF9012" }, Vehicle(1, "KA01AB1234", "Blue", DateTime.Today.AddDays(10)));
            SeedCustomer(harness, "c-lee", "Lee", "Park", "9876554321", new DateTime(1992, 11, 2), Vehicle(1, "KA02CD5678", "Red", DateTime.Today.AddMonths(3)));
            // Dana's next service is due in 5 days and Lee's in 40, so a range ending 7 days from
            // today holds only Dana.
            SeedServicedVisit(harness, "v-dana", "c-dana", "Dana Brooks", "9876512345", "KA01AB1234", DateTime.Today.AddDays(5));
            SeedServicedVisit(harness, "v-lee", "c-lee", "Lee Park", "9876554321", "KA02CD5678", DateTime.Today.AddDays(40));
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+91", owner);

            // Waiting for the dashboard's Insurance Reminder text confirms the login reached the
            // dashboard.
            var screen = phone.WaitForText("Insurance Reminder");
            phone.Tap("Birthday");
            screen = phone.WaitForText("From Date");
            // The whole of 1985: Dana, born in 1985, falls inside the range and Lee, born in 1992,
            // does not.
            phone.SetDate(ElementAfter(screen, "From Date", "date"), new DateTime(1985, 1, 1));
            phone.SetDate(ElementAfter(screen, "To Date", "date"), new DateTime(1985, 12, 31));
            // The tap control after the To Date picker runs the search.
            phone.Tap(ElementAfter(screen, "To Date", "tap"));
            screen = phone.WaitForText("Dana Brooks");
            Assert.False(screen.Shows("Lee Park"));
            // Goes back to the dashboard before the next reminder is opened.
            phone.Back();

            phone.Tap(phone.WaitForText("Servicing Reminder").Find("Servicing Reminder", "button"));
            screen = phone.WaitForText("Submit");
            // Only the last date picker on the page is set, to a week from today, and the first
            // keeps the value the app opens it with.
            phone.SetDate(screen.Elements.Last(e => e.Kind == "date"), DateTime.Today.AddDays(7));
            phone.Tap("Submit");
            screen = phone.WaitForText("Dana Brooks");
            Assert.False(screen.Shows("Lee Park"));
            // ReadOutputSince sees only output written after this mark, so an earlier dial cannot
            // satisfy the wait.
            var mark = phone.OutputMark;
            // The tap control after the vehicle number is expected to dial the customer's mobile,
            // which appears as a "[dial]" line in the phone's output.
            phone.Tap(ElementAfter(screen, "KA01AB1234", "tap"));
            phone.WaitUntil(_ => phone.ReadOutputSince(mark).Contains("[dial] 9876512345"));
            phone.Back();

            phone.Tap(phone.WaitForText("Insurance Reminder").Find("Insurance Reminder", "button"));
            screen = phone.WaitForText("From Date");
            // Searched with the dates the app opens with: Dana's insurance, ending in 10 days,
            // must be listed and Lee's, ending in 3 months, must not.
            phone.Tap(ElementAfter(screen, "To Date", "tap"));
            screen = phone.WaitForText("KA01AB1234");
            Assert.False(screen.Shows("KA02CD5678"));
        }

        [Fact]
        public async Task AUserWhoseCustomerDetailsAreMaskedSeesOnlyMaskedNumbersOnTheInsuranceReminders()
        {
            await using var harness = await JobHarness.StartServerAsync();
            // masked sets MaskCustomerDetails on the admin's profile.
            var owner = SeedGarage(harness, "+91", masked: true);
            SeedCustomer(harness, "c-dana", "Dana", "Brooks", "9876512345", new DateTime(1985, 3, 14), Vehicle(1, "KA01AB1234", "Blue", DateTime.Today.AddDays(10)));
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+91", owner);

            phone.Tap(phone.WaitForText("Insurance Reminder").Find("Insurance Reminder", "button"));
            phone.Tap(ElementAfter(phone.WaitForText("From Date"), "To Date", "tap"));
            var screen = phone.WaitForText("KA01AB1234");
            // The ten-digit number 9876512345 becomes eight asterisks followed by its last two
            // digits, "45".
            Assert.True(screen.Shows("********45"));
            Assert.False(screen.Shows("9876512345"));
        }

        /// <summary>
        /// Opens the new-customer form from the Customers tab's title bar.
        /// </summary>
        private static Screen OpenNewCustomer(StandInPhone phone)
        {
            // Waiting for the dashboard's Birthday text ensures login has finished before the tab
            // is switched.
            phone.WaitForText("Birthday");
            phone.Tab("Customers");
            var screen = phone.WaitUntil(s => s.Page is CustomersPage);
            // The title bar's tap control comes after the "Customers" label, so ElementAfter finds
            // it there.
            phone.Tap(ElementAfter(screen, "Customers", "tap"));
            return phone.WaitForText("New Customer");
        }

        /// <summary>
        /// The search box is submitted with Enter. shown is text the results must include, and it
        /// defaults to "Brooks" for the Dana Brooks seeds.
        /// </summary>
        private static Screen Search(StandInPhone phone, string text, string shown = "Brooks")
        {
            phone.WaitForText("Birthday");
            phone.Tab("Customers");
            phone.WaitUntil(s => s.Page is CustomersPage);
            phone.Type("Name or Phone Number", text);
            phone.Enter("Name or Phone Number");
            return phone.WaitForText(shown);
        }

        /// <summary>
        /// A row's action icon: 0 visits, 1 edit, 2 delete.
        /// </summary>
        private static ScreenElement RowAction(Screen screen, string name, int index)
        {
            var label = screen.Find(name, "label");
            // The label's Number is used as its position in Elements, and the tap elements from
            // there are counted. For example, index 1 passes the visits icon and returns the edit
            // icon. ElementAt throws if the row has fewer taps.
            return screen.Elements.Skip(label.Number).Where(e => e.Kind == "tap").ElementAt(index);
        }

        private static void AddVehicle(StandInPhone phone, string number, string make, string model)
        {
            phone.Tap("Add Vehicle");
            phone.WaitForText("Vehicle number");
            phone.Type("Vehicle number", number);
            // The only switch showing "off" is toggled before make, model and policy number are
            // typed. The policy number is "POL-" plus the vehicle number.
            phone.Toggle(phone.ReadScreen().Find("off", "switch"));
            phone.Type("Vehicle make", make);
            phone.Type("Vehicle model", model);
            phone.Type("Policy number", "POL-" + number);
            phone.Tap("Save");
            // Finished once the number shows in an entry and Add Vehicle is visible again, which
            // means the customer form is back.
            phone.WaitUntil(s => s.Find(number, "entry") != null && s.Shows("Add Vehicle"));
        }

        /// <summary>
        /// Saves the form, confirms, and declines the jobcard the app offers for an automobile
        /// customer.
        /// </summary>
        private static void SaveCustomer(StandInPhone phone)
        {
            // Two dialogs follow in this order, and each is checked by its text before it is
            // answered, so an unexpected dialog fails the test here.
            phone.Tap("Save");
            Assert.Contains("Save this customer?", phone.WaitForDialog().Text);
            phone.Answer("Ok");
            Assert.Contains("Raise a jobcard", phone.WaitForDialog().Text);
            // Answering No sends the user to the customer list, which the callers then wait for.
            phone.Answer("No");
        }

        private static ScreenElement ElementAfter(Screen screen, string labelText, string kind)
        {
            // A label with the text is preferred, compared ignoring case, and otherwise any
            // element with that text is used. First throws if neither exists.
            var label = screen.Elements.FirstOrDefault(e => e.Kind == "label" && string.Equals(e.Text, labelText, StringComparison.OrdinalIgnoreCase))
                ?? screen.Elements.First(e => string.Equals(e.Text, labelText, StringComparison.OrdinalIgnoreCase));
            // Returns the first element of the kind from the label's Number onward. For example,
            // "To Date" with "tap" gives the search control after the To Date picker.
            return screen.Elements.Skip(label.Number).First(e => e.Kind == kind);
        }

        /// <summary>
        /// An automobile business with a paid-up subscription, one car branch in the country of
        /// this code, a default tier and its business admin, whose mobile number is returned.
        /// </summary>
        private static string SeedGarage(JobHarness harness, string countryCode, bool jobcards = false, bool masked = false)
        {
            // The trial ended 30 days ago and the subscription runs 6 months ahead, so the
            // business is paid up and not on trial.
            harness.Seed(new BusinessEntity
            {
                Id = BusinessId,
                BusinessId = BusinessId,
                CompanyName = "Pit Stop Garage",
                Category = BusinessCategories.Automobile,
                AuthMode = AuthModes.OTP,
                TrialEndDate = DateTime.UtcNow.AddDays(-30),
                SubscriptionEndDate = DateTime.UtcNow.Date.AddMonths(6),
                BranchLocations = new List<BranchLocation> { new BranchLocation { BranchId = "br-main", BranchName = "Pit Stop Main", CountryCode = countryCode, City = "Springfield", VehicleType = VehicleTypes.FourWheeler } },
                Tiers = new List<Tier> { new Tier { Name = "Silver", Level = "1", Default = true, PointsEarnRatio = 1, PointsRedemptionRatio = 1 } },
                EnabledModules = jobcards ? new List<AppModule> { new AppModule { Key = "Jobcard", IsAvailableOnTrial = true } } : new List<AppModule>()
            });

            // Any code other than "+1" gets the second number, and the same code goes on both the
            // branch and the profile.
            var mobileNumber = countryCode == "+1" ? "5550002222" : "9876500022";
            // The business admin of the main branch; the number returned for this profile is the
            // one the tests log in with.
            harness.Seed(new UserProfile
            {
                Id = "user-sam",
                BusinessId = BusinessId,
                BranchId = "br-main",
                FirstName = "Sam",
                UserName = "Sam Owner",
                CountryCode = countryCode,
                MobileNumber = mobileNumber,
                Role = UserRoles.BusinessAdmin,
                MaskCustomerDetails = masked,
                Active = true
            });

            return mobileNumber;
        }

        private static void SeedCustomer(JobHarness harness, string id, string firstName, string lastName, string mobile, DateTime born, params VehicleDetails[] vehicles)
        {
            // Every seeded customer is Female and has the same home location, whatever the
            // arguments. UserName joins the names with a space, as in "Dana Brooks", which is the
            // text the lists show.
            harness.Seed(new Customer { Id = id, BusinessId = BusinessId, FirstName = firstName, LastName = lastName, UserName = firstName + " " + lastName, MobileNumber = mobile, Dob = born, Gender = "Female", HomeLocation = "12 Elm Street, Springfield" });
            // The pass carries the vehicles, so with none given its list is empty. Its id is
            // "pass-" plus the customer id.
            harness.Seed(new CustomerPass { Id = "pass-" + id, BusinessId = BusinessId, CustomerId = id, UserName = firstName + " " + lastName, MobileNumber = mobile, TierName = "Silver", TierLevel = "1", CreatedByBusiness = true, VehicleDetails = vehicles.ToList() });
        }

        private static VehicleDetails Vehicle(int id, string number, string color, DateTime insuranceExpiry)
        {
            // A default insuranceExpiry leaves DateTime.MinValue as the expiry, as in the jobcard
            // and editing tests.
            return new VehicleDetails
            {
                Id = id,
                Number = number,
                Make = "Honda",
                Model = "Civic",
                Color = color,
                VehicleType = VehicleTypes.FourWheeler,
                VehicleInsuranceDetails = new VehicleInsuranceDetails { PolicyNumber = "POL-" + number, ExpiryDate = insuranceExpiry }
            };
        }

        /// <summary>
        /// A closed jobcard for the customer's vehicle whose next service is due on the given day.
        /// </summary>
        private static void SeedServicedVisit(JobHarness harness, string id, string customerId, string customerName, string mobile, string vehicleNumber, DateTime nextServiceOn)
        {
            // Checked in 60 days ago and checked out three hours later, so the visit is closed.
            var visit = new CustomerVisit
            {
                Id = id,
                BusinessId = BusinessId,
                BranchId = "br-main",
                CustomerId = customerId,
                CustomerName = customerName,
                CustomerMobileNumber = mobile,
                CheckIn = DateTime.UtcNow.AddDays(-60),
                CheckOut = DateTime.UtcNow.AddDays(-60).AddHours(3)
            };
            // Assigns into the visit's own vehicle and service detail objects instead of replacing
            // them, and sets only the vehicle number and the next service day.
            visit.VehicleDetails.Number = vehicleNumber;
            visit.VehicleServiceDetails.NextServiceOn = nextServiceOn;
            // Seeded after both assignments, so the stored visit carries them.
            harness.Seed(visit);
        }
    }
}
