using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Views.Settings;
using SydaRel.Infopoint.Phone;
using Xunit;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// The dashboard's expenses of an automobile service centre, on the phone against the server
    /// stand-in.
    /// </summary>
    [Collection("Phone")]
    public class ExpenseTests
    {
        /// <summary>
        /// Used for every seeded record and for every store query, so the assertions only see this
        /// test's business.
        /// </summary>
        private const string BusinessId = "biz-lake";
        private const string OwnerMobile = "5550171717";

        [Fact]
        public async Task TwoExpensesAreRecordedOneForAJobcardAndOneWithItsReceiptPhoto()
        {
            // Disposing the harness at the end of the method closes the phone and server that
            // StartAsync started.
            await using var harness = await StartAsync();
            var phone = harness.Phone;
            // Puts a file in the phone's camera folder so that "Select Photo" later in this test
            // has a newest photo to pick up.
            File.WriteAllBytes(Path.Combine(harness.Folder, "phone", "camera", "receipt.jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });

            // The business has no categories yet: the page starts with a new one to type.
            var list = OpenExpenses(phone);
            phone.Tap(AddButton(list));
            var form = phone.WaitForPage<ExpenseManagementSetupPage>();
            phone.Type(form.FindField("Expense Amount", "entry"), "250");
            phone.Type(form.FindField("Enter Category", "entry"), "Supplies");
            // With the description empty the page offers no Save.
            Assert.Null(phone.ReadScreen().Find("Save", "button"));
            phone.Type(form.FindField("Description", "entry"), "Engine oil");
            // Toggles the first switch numbered after the "Assign to Jobcard" label, so it must be
            // laid out after that label.
            phone.Toggle(phone.ReadScreen().Elements.First(e => e.Kind == "switch" && e.Number > phone.ReadScreen().Find("Assign to Jobcard").Number));
            // The jobcard options may not be filled in at once, so this waits until the picker
            // lists JC00007 and picks it from that newer screen.
            phone.Pick(phone.WaitUntil(s => s.FindField("Job Card", "picker")?.Options.Contains("JC00007") == true).FindField("Job Card", "picker"), "JC00007");
            phone.Tap("Save");
            Assert.Equal("Expense created.", phone.WaitForDialog().Message);
            phone.Answer("Ok");

            // The second takes the category the first one added, and the newest photo of the phone.
            phone.Tap(AddButton(phone.WaitUntil(s => s.Page is ExpenseManagementPage && s.Shows("Engine oil"))));
            form = phone.WaitForPage<ExpenseManagementSetupPage>();
            phone.Type(form.FindField("Expense Amount", "entry"), "40");
            phone.Type(form.FindField("Description", "entry"), "Receipt paper");
            // "Supplies" now appears in a picker instead of a free entry, because the first save
            // added it to the business's categories.
            phone.Pick(form.FindField("Category", "picker"), "Supplies");
            phone.Tap("Select Photo");
            // The selected photo counts as attached only once an image element shows a path under
            // /photos/expense-.
            phone.WaitUntil(s => s.Elements.Any(e => e.Kind == "image" && e.Text.Contains("/photos/expense-")));
            phone.Tap("Save");
            Assert.Equal("Expense created.", phone.WaitForDialog().Message);
            phone.Answer("Ok");

            list = phone.WaitUntil(s => s.Page is ExpenseManagementPage && s.Shows("Receipt paper"));
            // The total is 250 + 40 = 290, shown as "$290.00".
            Assert.True(list.Shows("$290.00"), list.Text);
            // Sorting by amount makes expenses[0] the 250 jobcard expense and expenses[1] the 40
            // photo expense.
            var expenses = harness.Server.Store.Typed<Expense>(BusinessId).OrderByDescending(e => e.Amount).ToList();
            Assert.Equal((250, "Supplies", "JC00007", ExpenseStatus.Active), (expenses[0].Amount, expenses[0].Category, expenses[0].JobCardId, expenses[0].Status));
            Assert.Equal((40, "Supplies", "Receipt paper"), (expenses[1].Amount, expenses[1].Category, expenses[1].Description));
            // The stored image data ends in a file name, and that file must exist in the harness's
            // photos folder.
            Assert.True(File.Exists(Path.Combine(harness.Folder, "photos", Path.GetFileName(expenses[1].ExpenseImageData))));
            // The single entry shows that picking an existing category on the second expense did
            // not add a duplicate.
            Assert.Equal(new[] { "Supplies" }, harness.Server.Store.Typed<BusinessEntity>(BusinessId).Single().ExpenseCategories);
        }

        [Fact]
        public async Task AVoidedExpenseLeavesTheTotal()
        {
            await using var harness = await StartAsync();
            // Seeds two active expenses of 700 and 12, so the list total starts at 712.
            SeedExpense(harness, "e-rent", "Workshop rent", 700);
            SeedExpense(harness, "e-tea", "Tea and milk", 12);
            var phone = harness.Phone;

            var list = OpenExpenses(phone);
            // Waits for both the row and the "$712.00" total, so the list has fully loaded before
            // a row is tapped.
            list = phone.WaitUntil(s => s.Shows("Workshop rent") && s.Shows("$712.00"));
            phone.Tap(list.Elements.First(e => e.Kind == "tap" && e.Text.Contains("Workshop rent")));
            phone.WaitForPage<ExpenseManagementSetupPage>();
            phone.Tap("Void");
            Assert.Equal("Void this expense?", phone.WaitForDialog().Message);
            phone.Answer("OK");
            Assert.Equal("Expense voided.", phone.WaitForDialog().Message);
            phone.Answer("Ok");

            // After the void only the 12 expense still counts toward the total, so the list shows
            // "$12.00".
            phone.WaitUntil(s => s.Page is ExpenseManagementPage && s.Shows("$12.00"));
            // The voided expense stays in the store and only its status changes.
            Assert.Equal(ExpenseStatus.Void, harness.Server.Store.Typed<Expense>(BusinessId).Single(e => e.Id == "e-rent").Status);
        }

        /// <summary>
        /// The garage with a completed jobcard, its owner logged in on the dashboard.
        /// </summary>
        private static async Task<JobHarness> StartAsync()
        {
            var harness = await JobHarness.StartServerAsync();
            harness.Seed(new BusinessEntity
            {
                Id = BusinessId,
                BusinessId = BusinessId,
                CompanyName = "Lakeside Garage",
                Category = BusinessCategories.Automobile,
                AuthMode = AuthModes.OTP,
                SubscriptionEndDate = DateTime.UtcNow.Date.AddMonths(6),
                BranchLocations = new List<BranchLocation> { new BranchLocation { BranchId = "br-lake", BranchName = "Lakeside", CountryCode = "+1", Country = "US" } }
            });
            harness.Seed(new UserProfile { Id = "user-lake", BusinessId = BusinessId, BranchId = "br-lake", FirstName = "Lee", UserName = "Lee Owner", CountryCode = "+1", MobileNumber = OwnerMobile, Role = UserRoles.SuperDealer, Active = true });
            // A completed jobcard from two days ago, so JC00007 can be assigned to an expense in
            // the first test.
            harness.Seed(new CustomerVisit { Id = "jc-7", BusinessId = BusinessId, BranchId = "br-lake", VisitType = VisitType.CustomerVehicle, JobcardNumber = "JC00007", Status = "Completed", CreatedDT = DateTime.UtcNow.AddDays(-2) });

            harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+1", OwnerMobile);
            // Returns only once "Lakeside" is on screen, so each test begins on the logged-in
            // dashboard.
            harness.Phone.WaitForText("Lakeside");
            return harness;
        }

        private static void SeedExpense(JobHarness harness, string id, string description, int amount)
        {
            // Dated at nine this morning, local time, and stored as UTC.
            harness.Seed(new Expense { Id = id, BusinessId = BusinessId, BranchId = "br-lake", ExpenseDateUtc = DateTime.Today.AddHours(9).ToUniversalTime(), Category = "Shop", Description = description, Amount = amount, UserName = "Lee Owner", Status = ExpenseStatus.Active });
        }

        private static Screen OpenExpenses(StandInPhone phone)
        {
            // Waits for "Expenses" text, then taps the first tap element whose text starts with
            // it.
            phone.Tap(phone.WaitForText("Expenses").Elements.First(e => e.Kind == "tap" && e.Text.StartsWith("Expenses")));
            return phone.WaitForPage<ExpenseManagementPage>();
        }

        /// <summary>
        /// The title bar's add icon, after the page's title.
        /// </summary>
        private static ScreenElement AddButton(Screen list)
        {
            // Picks the first tap element numbered after the "Expense Management" title.
            return list.Elements.First(e => e.Kind == "tap" && e.Number > list.Find("Expense Management").Number);
        }
    }
}
