/*
 * Sets up catalogue items from the Settings tab and checks them in the server's product store:
 * products with cost and price, a service and a consumable, stock taken in and out, and a printed
 * barcode label. Each test seeds the garage with SeedGarage, logs its owner in and waits until the
 * app's main page is MainPage before navigating. Every form goes through SaveConfirmed's confirm
 * and saved dialogs, and AddProduct returns to a list refreshed by an empty search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Views;
using SydaRel.Infopoint.Mobile.Views.Settings;
using ServicesPage = SydaRel.Infopoint.Mobile.Views.Settings.ServicesPage;
using SydaRel.Infopoint.Phone;
using Xunit;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// The catalogue from the Settings tab: products set up, their stock changed and their barcode
    /// label printed.
    /// </summary>
    [Collection("Phone")]
    public class CatalogueTests
    {
        /// <summary>
        /// Joined with +91 at login, this matches the seeded owner.
        /// </summary>
        private const string OwnerMobile = "9876500017";

        [Fact]
        public async Task TwoProductsAreSetUpTheirStockChangedAndALabelPrinted()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedGarage(harness);
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+91", OwnerMobile);
            // Login has finished once the application's main page is MainPage.
            phone.WaitUntil(_ => phone.Run(() => Xamarin.Forms.Application.Current.MainPage) is MainPage);

            phone.Tab("Settings");
            phone.Tap(phone.WaitForText("Spares Setup").Find("Spares Setup"));
            phone.WaitForPage<ProductsPage>();
            // Cost and price are typed as text and stored as decimals.
            AddProduct(phone, "Brake pad", "BP-01", "120", "180");
            AddProduct(phone, "Oil filter", "OF-02", "40", "75");

            var stored = harness.Server.Store.Typed<Product>("biz-garage");
            // Sorted, as the order of the list is not what is checked.
            Assert.Equal(new[] { "BP-01", "OF-02" }, stored.Select(p => p.Code).OrderBy(c => c));
            Assert.Equal(180m, stored.Single(p => p.Code == "BP-01").Price);

            // Five units come in, then seven go out: more than on hand, so the code refuses.
            var list = phone.WaitForText("Oil filter");
            // Three offered first and declined leave the count as it was.
            phone.Tap(list.Elements.Where(e => e.Kind == "image" && e.Text == "\uf216").ElementAt(1));
            phone.Type(phone.WaitForText("No of Units").FindField("No of Units", "entry"), "3");
            phone.Tap("Save");
            // Answering No drops the 3 units without saving them.
            phone.Answer("No");
            phone.Tap(list.Elements.Where(e => e.Kind == "image" && e.Text == "\uf216").ElementAt(1));
            phone.Type(phone.WaitForText("No of Units").FindField("No of Units", "entry"), "5");
            phone.Tap("Save");
            // Yes saves, and a second dialog reports it.
            phone.Answer("Yes");
            Assert.Contains("Changes saved.", phone.WaitForDialog().Text);
            phone.Answer("Ok");
            // The store is polled until the 5 units have landed.
            phone.WaitUntil(_ => harness.Server.Store.Typed<Product>("biz-garage").Single(p => p.Code == "OF-02").OnHandQuantity == 5);

            list = phone.WaitForText("Oil filter");
            // The other icon takes units out.
            phone.Tap(list.Elements.Where(e => e.Kind == "image" && e.Text == "\uf207").ElementAt(1));
            phone.Type(phone.WaitForText("No of Units").FindField("No of Units", "entry"), "7");
            phone.Tap("Save");
            // 7 asked against 5 on hand is refused, and the next check shows nothing was saved.
            Assert.Contains("No of Units cannot be more than On Hand.", phone.WaitForDialog().Text);
            phone.Answer("Ok");
            Assert.Equal(5, harness.Server.Store.Typed<Product>("biz-garage").Single(p => p.Code == "OF-02").OnHandQuantity);
            // Close leaves the stock panel; the wait below confirms its field is gone.
            phone.Tap("Close");

            // The label shows the barcode the server draws for the product's code.
            list = phone.WaitUntil(s => s.Shows("Oil filter") && !s.Shows("No of Units"));
            // The second PRINT belongs to the Oil filter row; the last one on the popup then
            // prints.
            phone.Tap(list.FindAll("PRINT").ElementAt(1));
            var popup = phone.WaitForPage<PrintProductCode>();
            phone.Type(MoneyTests.EntryTitled(popup, "Number of Copies"), "2");
            phone.Type(MoneyTests.EntryTitled(popup, "Width"), "200");
            phone.Type(MoneyTests.EntryTitled(popup, "Height"), "60");
            // The mark keeps earlier output out of what is read back.
            var mark = phone.OutputMark;
            phone.Tap(phone.ReadScreen().FindAll("PRINT").Last());
            // One label is an image line from the server's barcode path for the code, a line
            // break, then code and name.
            var label = $"[image {harness.Server.Url}/images/barcode/OF-02]{Environment.NewLine}OF-02 Oil filter";
            var printed = ReportsTests.WaitForOutput(phone, mark, label);
            // Split yields one piece more than there are labels: two copies give three pieces, so
            // 2.
            Assert.Equal(2, printed.Split(label).Length - 1);
        }

        [Fact]
        public async Task AServiceAndAMaterialAreSetUp()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedGarage(harness);
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+91", OwnerMobile);
            phone.WaitUntil(_ => phone.Run(() => Xamarin.Forms.Application.Current.MainPage) is MainPage);

            phone.Tab("Settings");
            phone.Tap(phone.WaitForText("Service Labour Setup").Find("Service Labour Setup"));
            // The services list's first tap target adds a new item.
            phone.Tap(phone.WaitForPage<ServicesPage>().Elements.First(e => e.Kind == "tap"));
            phone.WaitForPage<ServiceSetupPage>();
            phone.Type("Short Description", "Wheel alignment");
            phone.Type("Description", "Four-wheel alignment");
            phone.Type("Code", "WA-1");
            phone.Type("Category", "Tyres");
            phone.Type("Price", "450");
            // The Category typed here is stored as the product's Class, as the check below
            // expects.
            SaveConfirmed(phone);
            phone.WaitForPage<ServicesPage>();

            // Consumables open the same list page type, but its add leads to MaterialSetupPage.
            phone.Back();
            phone.Tap(phone.WaitForText("Consumables Setup").Find("Consumables Setup"));
            phone.Tap(phone.WaitForPage<ServicesPage>().Elements.First(e => e.Kind == "tap"));
            phone.WaitForPage<MaterialSetupPage>();
            phone.Type("Short Description", "Engine oil");
            phone.Type("Description", "Engine oil 1 litre");
            phone.Type("Code", "EO-1");
            SaveConfirmed(phone);
            phone.WaitForPage<ServicesPage>();

            var stored = harness.Server.Store.Typed<Product>("biz-garage");
            var service = stored.Single(p => p.Code == "WA-1");
            // The service page stores its item as a product flagged Service.
            Assert.True(service.Service);
            Assert.Equal(450m, service.Price);
            Assert.Equal("Tyres", service.Class);
            // The consumable page flags its product IsMaterial.
            Assert.True(stored.Single(p => p.Code == "EO-1").IsMaterial);
        }

        /// <summary>
        /// Save asks first and then reports; both dialogs' texts are checked, so a changed wording
        /// fails every caller.
        /// </summary>
        internal static void SaveConfirmed(StandInPhone phone)
        {
            phone.Tap("Save");
            Assert.Contains("Save the changes?", phone.WaitForDialog().Text);
            phone.Answer("Yes");
            Assert.Contains("Changes saved.", phone.WaitForDialog().Text);
            phone.Answer("Ok");
        }

        /// <summary>
        /// From the products list: Add, the form's fields, Save, confirmed, back on the list.
        /// </summary>
        internal static void AddProduct(StandInPhone phone, string name, string code, string cost, string price)
        {
            // Waiting for Add keeps the tap from running before the list has drawn its button.
            phone.Tap(phone.WaitForText("Add").Find("Add", "button"));
            phone.WaitForPage<ProductSetupPage>();
            phone.Type("Short Description", name);
            phone.Type("Code", code);
            phone.Type("Description", name + " for two-wheelers");
            phone.Type("Cost", cost);
            phone.Type("Price", price);
            SaveConfirmed(phone);
            phone.WaitForPage<ProductsPage>();
            // The list shows what a search finds; an empty search finds every product.
            phone.Enter("Search");
            phone.WaitForText(name);
        }

        /// <summary>
        /// A garage in India with one branch and its owner, who may add, edit and delete products.
        /// </summary>
        internal static void SeedGarage(JobHarness harness)
        {
            harness.Seed(new BusinessEntity
            {
                Id = "biz-garage",
                BusinessId = "biz-garage",
                CompanyName = "Speed Garage",
                Category = BusinessCategories.Garage,
                Currency = "INR",
                AuthMode = AuthModes.OTP,
                TrialEndDate = DateTime.UtcNow.AddDays(-30),
                SubscriptionEndDate = DateTime.UtcNow.Date.AddDays(60),
                BranchLocations = new List<BranchLocation> { new BranchLocation { BranchId = "br-garage", BranchName = "Ring Road", CountryCode = "+91" } },
                Tiers = new List<Tier> { new Tier { Name = "Silver", Default = true } }
            });
            harness.Seed(new UserProfile
            {
                Id = "user-arun",
                BusinessId = "biz-garage",
                BranchId = "br-garage",
                CountryCode = "+91",
                MobileNumber = OwnerMobile,
                UserName = "Arun Das",
                FirstName = "Arun",
                Active = true,
                Role = UserRoles.BranchAdmin,
                CanAddProduct = true,
                CanEditProduct = true,
                CanDeleteProduct = true
            });
        }
    }
}
