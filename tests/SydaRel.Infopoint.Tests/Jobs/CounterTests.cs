/*
 * Drives a sale at the counter on a launched phone or tablet against the harness's server. Each
 * test seeds a business with SeedBusiness and products with SeedProduct, logs the owner in with a
 * saved login, fills the cart on the check-out page, and settles it on the payment page by cash,
 * card reader, card form, pay-later code or UPI code. Results are checked in the server's store
 * (its CustomerVisit and CustomerPass records), in its outbox of mail and SMS, and in the text the
 * phone writes out for printing and devices. Several tests flip static switches such as
 * StripeTerminalService.ApproveCharges or Port.DevicesInReach, so they rely on the Phone
 * collection, whose tests xUnit does not run in parallel with each other. The customer-display
 * test instead acts as the paired counter and calls the server over HTTP through CounterCallAsync.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using Prism.Ioc;
using StarIoWrapper;
using SydaRel.Infopoint.Phone;
using Xamarin.Essentials;
using Xamarin.Stripe.Terminal.Forms;
using Xunit;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// The counter: a sale built on the check-out page and paid on the payment page, on the phone
    /// against the server stand-in.
    /// </summary>
    [Collection("Phone")]
    public class CounterTests
    {
        /// <summary>
        /// The default country code for SeedBusiness and for the owner's login; the Indian test
        /// passes "+91" instead.
        /// </summary>
        private const string CountryCode = "+1";

        [Fact]
        public async Task TwoProductsAndAServiceAreSoldForCashAndTheReceiptIsMailedAndPrinted()
        {
            await using var harness = await JobHarness.StartServerAsync();
            // SeedBusiness returns the owner's mobile number, which the saved login then uses.
            var owner = SeedBusiness(harness, "biz-bloom", "Bloom Salon", "br-main");
            SeedProduct(harness, "biz-bloom", "p-shampoo", "Shampoo", 12.50m, service: false);
            SeedProduct(harness, "biz-bloom", "p-comb", "Comb", 4m, service: false);
            SeedProduct(harness, "biz-bloom", "p-haircut", "Haircut", 30m, service: true);

            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, CountryCode, owner);
            // The branch name on the dashboard shows that login has finished.
            var screen = phone.WaitForText("Bloom Main Street");
            phone.Tap(screen.Find("Check Out", "button"));

            // Waiting for the service's tile makes sure the products have loaded before any tap.
            phone.WaitForText("Haircut");
            // For each item: tap its tile, tap Add once it is enabled, then wait until Add is
            // gone, so the next tile is not tapped while the previous editor is still open.
            foreach (var name in new[] { "Shampoo", "Comb", "Haircut" })
            {
                phone.Tap(phone.ReadScreen().Find(name));
                phone.Tap(phone.WaitUntil(s => s.Find("Add", "button")?.IsEnabled == true).Find("Add", "button"));
                phone.WaitUntil(s => s.Find("Add", "button") == null);
            }

            // 12.50 + 4.00 + 30.00 = 46.50.
            screen = phone.WaitUntil(s => s.Shows("46.50"));
            phone.Tap(screen.Find("Payment", "button"));

            screen = phone.WaitForText("Amount due 46.50");
            phone.Tap(screen.Find("Book", "button"));
            phone.Tap(phone.WaitForText("Cash").Find("Cash", "button"));

            screen = phone.WaitForText("Receipt");
            // Store.All returns JSON records; Single asserts that the sale stored exactly one
            // visit.
            var visit = harness.Server.Store.All(nameof(CustomerVisit)).Select(v => v.ToObject<CustomerVisit>()).Single();
            Assert.True(visit.Paid);
            Assert.Equal(46.50m, visit.PaymentAmount);
            Assert.Equal(46.50m, visit.CashPayment);
            // Descriptions are sorted, so the order in which items were added does not matter.
            Assert.Equal(new[] { "Comb", "Haircut", "Shampoo" }, visit.ServiceItems.Select(i => i.Description).OrderBy(d => d));

            // FindField with kind "entry" takes the E-mail text field, not the E-mail button
            // tapped next.
            phone.Type(screen.FindField("E-mail", "entry"), "ana@example.com");
            phone.Tap(screen.Find("E-mail", "button"));
            phone.WaitForDialog();
            phone.Answer("OK");
            // The mail must go to the typed address and carry the total.
            Assert.Contains(harness.Server.Outbox, m => m.Channel == "email" && m.Recipient == "ana@example.com" && m.Text.Contains("46.50"));

            // OutputMark records how far the phone's output has run, so ReadOutputSince then sees
            // only what the Print tap writes.
            var mark = phone.OutputMark;
            phone.Tap(phone.ReadScreen().Find("Print", "button"));
            phone.WaitUntil(s => phone.ReadOutputSince(mark).Contains("[print]"));

            phone.Tap(phone.ReadScreen().Find("Done", "button"));
            phone.WaitUntil(s => !s.Shows("Receipt") && s.Shows("Bloom Main Street"));
            // No CustomerPass is seeded, so the only one here was made during this sale and must
            // carry the typed e-mail; the visit's CustomerId must link to it.
            var customer = harness.Server.Store.All(nameof(CustomerPass)).Select(p => p.ToObject<CustomerPass>()).Single();
            Assert.Equal("ana@example.com", customer.EmailId);
            Assert.Equal(customer.CustomerId, harness.Server.Store.All(nameof(CustomerVisit)).Single().Value<string>("CustomerId"));

            // The visit is numbered from the branch's invoice label, whose counter keeps the number.
            Assert.Equal("1", visit.InvoiceNumber);
            // The counter lives on the business record, at the first label of the first branch,
            // and now holds 1.
            Assert.Equal(1, harness.Server.Store.All(nameof(BusinessEntity)).Single().ToObject<BusinessEntity>().BranchLocations[0].InvoiceLabels[0].InvoiceNumber);
            // Visits is tapped only once its TapTarget is enabled.
            phone.Tap(phone.WaitUntil(s => s.Find("Visits")?.TapTarget?.IsEnabled == true).Find("Visits"));
            // The list shows the label's description "Invoice" joined to the number.
            phone.WaitUntil(s => s.Page is SydaRel.Infopoint.Mobile.Views.VisitsPage && s.Shows("Invoice-1"));
        }

        [Fact]
        public async Task TwoScannedProductsAreAddedAtTheirOwnPrices()
        {
            await using var harness = await JobHarness.StartServerAsync();
            // The branch charges 10% tax, which the last scan's price shows.
            var owner = SeedBusiness(harness, "biz-bloom", "Bloom Salon", "br-main", branchTaxPercent: 10);
            SeedProduct(harness, "biz-bloom", "p-shampoo", "Shampoo", 12.50m, service: false);
            SeedProduct(harness, "biz-bloom", "p-comb", "Comb", 4m, service: false);

            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, CountryCode, owner);
            phone.Tap(phone.WaitForText("Bloom Main Street").Find("Check Out", "button"));
            phone.WaitForText("Comb");
            // The barcodes are the product ids in upper case, the Code that SeedProduct gives each
            // product.
            foreach (var code in new[] { "P-SHAMPOO", "P-COMB" })
            {
                phone.Type("Barcode", code);
                phone.Enter("Barcode");
                // The barcode field is emptied once a scan has been taken, so the next code is
                // typed into a clear field.
                phone.WaitUntil(s => s.FindField("Barcode", "entry").Text == "");
            }

            // A single Add puts both scanned items in the cart.
            phone.Tap(phone.ReadScreen().Find("Add", "button"));
            // 12.50 + 4.00 = 16.50.
            phone.WaitUntil(s => s.Shows("16.50"));

            // The next scan starts a new selection, priced with its own tax (4.00 at the branch's 10%).
            phone.Type("Barcode", "P-COMB");
            phone.Enter("Barcode");
            // The wait accepts either outcome so that the assertion can tell them apart: "Comb +"
            // would mean the scan was added to the earlier selection, and "= 4.40" means a new
            // selection at 4.00 × 1.10.
            var screen = phone.WaitUntil(s => s.Shows("= 4.40") || s.Shows("Comb +"));
            Assert.Equal((false, true), (screen.Shows("Comb +"), screen.Shows("= 4.40")));
        }

        [Fact]
        public async Task AProductPickedInTheLookupKeepsItsOwnClass()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedBusiness(harness, "biz-bloom", "Bloom Salon", "br-main");
            SeedProduct(harness, "biz-bloom", "p-shampoo", "Shampoo", 12.50m, service: false);
            SeedProduct(harness, "biz-bloom", "p-haircut", "Haircut", 30m, service: true);

            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, CountryCode, owner);
            phone.Tap(phone.WaitForText("Bloom Main Street").Find("Check Out", "button"));
            // The Haircut tile loads the editor with its class before the lookup.
            phone.Tap(phone.WaitForText("Haircut").Find("Haircut"));
            // The lookup is opened from the editor while the Haircut is still loaded in it.
            phone.Tap(phone.ReadScreen().Find("Lookup", "button"));
            phone.WaitForText("Search here...");
            phone.Type("Search here...", "Shampoo");
            phone.Enter("Search here...");
            // The search result is picked by its code label P-SHAMPOO.
            phone.Tap(phone.WaitUntil(s => s.Find("P-SHAMPOO", "label") != null).Find("P-SHAMPOO", "label"));
            phone.Tap(phone.WaitUntil(s => s.Find("Ok", "button").IsEnabled).Find("Ok", "button"));

            // The view model is taken once CheckOutPage shows the shampoo's 12.50.
            var checkOut = (SydaRel.Infopoint.Mobile.ViewModels.CheckOutPageViewModel)phone.WaitUntil(s => s.Page is SydaRel.Infopoint.Mobile.Views.CheckOutPage && s.Shows("12.50")).Page.BindingContext;
            // The single cart line must have RETAIL, the shampoo's class from SeedProduct, and not
            // SERVICES from the Haircut loaded before.
            Assert.Equal("RETAIL", phone.Run(() => checkOut.ServiceItems.Single().ProductClass));
        }

        [Fact]
        public async Task ACardPaymentWithItsFixedFeeAndNoReaderAsksToPairOneAndThePairedReadersChargeIsDeclinedUntilApproved()
        {
            await using var harness = await JobHarness.StartServerAsync();
            // The card's fixed fee of 1.50 is paid by the customer.
            var owner = SeedBusiness(harness, "biz-bloom", "Bloom Salon", "br-main", cardFee: new FeeMethod { PaymentMethod = PaymentMethodTypes.Card, Type = FeeTypes.Fixed, Value = 1.50m, PaidByCustomer = true });
            SeedProduct(harness, "biz-bloom", "p-haircut", "Haircut", 30m, service: true);

            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, CountryCode, owner);
            var screen = phone.WaitForText("Bloom Main Street");
            phone.Tap(screen.Find("Check Out", "button"));
            BookOnePiece(phone, "Haircut", "31.50");
            phone.Tap(phone.WaitForText("Card reader").Find("Card reader", "button"));

            // No reader in reach: the search ends with the code's question.
            var dialog = phone.WaitForDialog();
            Assert.Contains("No payment terminals found", dialog.Message);
            // The reader is added only after the first search has failed, so the search that
            // "Find" starts again is the one that finds it.
            var reader = new StripeTerminalReader("CHB20X0012345", 0.8f);
            // ConfiguredReaders is static, so the reader stays listed for the rest of the test.
            StripeTerminalService.ConfiguredReaders.Add(reader);
            phone.Answer("Find");

            screen = phone.WaitForText("CHB20X0012345");
            phone.Tap(screen.Find("CHB20X0012345"));
            // The payment page is back, with the reader list closed and the amount unchanged.
            phone.WaitUntil(s => s.Shows("Amount due 31.50") && !s.Shows("Select Payment Terminal"));
            // The terminal service is resolved from the app's container inside phone.Run.
            var terminal = phone.Run(() => harness.App.Container.Resolve<IStripeTerminalService>());
            Assert.True(terminal.IsTerminalConnected);

            phone.Tap(phone.ReadScreen().Find("Card reader", "button"));
            // Charges are declined while ApproveCharges is off.
            Assert.Contains("The card was declined.", phone.WaitForDialog().Message);
            phone.Answer("Ok");
            // A declined charge must store no visit.
            Assert.Empty(harness.Server.Store.All(nameof(CustomerVisit)));

            // The static switch lets the reader's next charge go through.
            StripeTerminalService.ApproveCharges = true;
            phone.Tap(phone.ReadScreen().Find("Card reader", "button"));
            phone.WaitForText("Receipt");
            var visit = harness.Server.Store.All(nameof(CustomerVisit)).Single().ToObject<CustomerVisit>();
            // CardPayment includes the 1.50 fee, which is also recorded on its own in Fees.
            Assert.Equal((true, 31.50m, 1.50m, "Card"), (visit.Paid, visit.CardPayment, visit.Fees, visit.PaymentDesc));
        }

        [Fact]
        public async Task ACardPostedOnThePaymentPagesCardFormIsDeclinedUntilTheProcessorApprovesIt()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedBusiness(harness, "biz-bloom", "Bloom Salon", "br-main");
            SeedProduct(harness, "biz-bloom", "p-haircut", "Haircut", 30m, service: true);

            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, CountryCode, owner);
            phone.Tap(phone.WaitForText("Bloom Main Street").Find("Check Out", "button"));
            BookOnePiece(phone, "Haircut", "30.00");
            phone.Tap(phone.WaitForText("Card").Find("Card", "button"));

            // The card form is the first "web" element, and its Text holds the page name and the
            // amount.
            var form = phone.WaitUntil(s => s.Elements.Any(e => e.Kind == "web")).Elements.First(e => e.Kind == "web");
            Assert.StartsWith("stripecardpay.html", form.Text);
            Assert.Contains("$30.00", form.Text);
            // The form submits the cardholder's name and a payment method id as JSON.
            phone.Post("{\"Name\":\"Ana Lopez\",\"MethodId\":\"pm_card\"}");
            Assert.Contains("The card was declined.", phone.WaitForDialog().Message);
            phone.Answer("OK");
            // As with the reader, a declined card must store no visit.
            Assert.Empty(harness.Server.Store.All(nameof(CustomerVisit)));

            // Once the server's outside processor approves charges, the same post completes the
            // sale.
            harness.Server.Context.Outside.ApproveCardCharges = true;
            phone.Post("{\"Name\":\"Ana Lopez\",\"MethodId\":\"pm_card\"}");
            phone.WaitForText("Receipt");
            var visit = harness.Server.Store.All(nameof(CustomerVisit)).Single().ToObject<CustomerVisit>();
            Assert.Equal((true, 30m, "Card"), (visit.Paid, visit.CardPayment, visit.PaymentDesc));
        }

        [Fact]
        public async Task ACashSaleOpensTheInstalledDrawerBeforeBookingAndTheDashboardButtonOpensItAgain()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedBusiness(harness, "biz-bloom", "Bloom Salon", "br-main");
            SeedProduct(harness, "biz-bloom", "p-comb", "Comb", 4m, service: false);

            var phone = harness.Launch(fingerprint: true);
            // The preference is set before login, so the drawer counts as installed from the
            // start.
            phone.Run(() => Preferences.Set("CashDrawerInstalled", true));
            // Port.DevicesInReach is static; this drawer device can be found from now on.
            Port.DevicesInReach.Add(new PortInfo("BT:mPOP-drawer", "mPOP"));
            // Device traffic is logged to the console, so console output is redirected to a
            // StringWriter for the test. TextWriter.Synchronized keeps writes from other threads
            // from clashing.
            var console = Console.Out;
            var deviceOutput = new System.IO.StringWriter();
            Console.SetOut(System.IO.TextWriter.Synchronized(deviceOutput));
            try
            {
                SavedLogin.LogIn(harness, CountryCode, owner);
                var screen = phone.WaitForText("Bloom Main Street");
                phone.Tap(screen.Find("Check Out", "button"));
                BookOnePiece(phone, "Comb", "4.00");
                phone.Tap(phone.WaitForText("Cash").Find("Cash", "button"));

                phone.WaitForText("Receipt");
                // By the time the receipt shows, the drawer device has received data.
                Assert.Contains("[star device BT:mPOP-drawer] received", deviceOutput.ToString());
                Assert.True(harness.Server.Store.All(nameof(CustomerVisit)).Single().ToObject<CustomerVisit>().Paid);
                phone.Tap(phone.ReadScreen().Find("Done", "button"));

                screen = phone.WaitUntil(s => !s.Shows("Receipt") && s.Find("Cash drawer", "button") != null);
                // Lines are counted before the dashboard tap, so the wait below needs exactly one
                // more.
                var opened = deviceOutput.ToString().Split('\n').Count(line => line.Contains("[star device BT:mPOP-drawer] received"));
                phone.Tap(screen.Find("Cash drawer", "button"));
                phone.WaitUntil(s => deviceOutput.ToString().Split('\n').Count(line => line.Contains("[star device BT:mPOP-drawer] received")) == opened + 1);
            }
            finally
            {
                // The original console writer is restored even if an assertion fails.
                Console.SetOut(console);
            }
        }

        [Fact]
        public async Task TheBusinessQRCodeIsShownFromTheDashboard()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedBusiness(harness, "biz-bloom", "Bloom Salon", "br-main");

            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, CountryCode, owner);
            var screen = phone.WaitForText("Bloom Main Street");
            // The dashboard's QR picture is found by its source path.
            phone.Tap(screen.Find("qrcodes/br-main.png", "image"));

            // The stand-in screen lists no picture without a tap; the page's image shows the branch's code.
            screen = phone.WaitForPage<SydaRel.Infopoint.Mobile.Views.QRCodePage>();
            // FindImage walks the page's logical tree inside phone.Run and takes the first Image
            // it meets.
            var shown = phone.Run(() => FindImage(screen.Page)?.Source as Xamarin.Forms.UriImageSource);
            // The URL is the QRCodeUrl that SeedBusiness gives the branch.
            Assert.Equal("http://127.0.0.1/qrcodes/br-main.png", shown?.Uri.ToString());
            phone.Tap(screen.Find("Close", "button"));
            // Close leaves the QR page and returns to the dashboard.
            phone.WaitUntil(s => s.Page is not SydaRel.Infopoint.Mobile.Views.QRCodePage && s.Shows("Bloom Main Street"));
        }

        [Fact]
        public async Task AReservationsDepositIsTakenOffTheRestIsPaidInCashOnTheSameVisitAndItsInvoiceNamesTheCustomer()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedBusiness(harness, "biz-bloom", "Bloom Salon", "br-main");
            var now = DateTime.UtcNow;
            // A checked-in visit for a ₹30 haircut, of which 10 is already paid by card as a
            // deposit.
            harness.Seed(new CustomerVisit
            {
                Id = "v-maya", BusinessId = "biz-bloom", BranchId = "br-main", CustomerId = "cus-maya", ReservationDT = now, CheckIn = now.AddMinutes(-10),
                PaidAmount = 10m, CardPayment = 10m, PaymentDesc = "Card",
                ServiceItems = new System.Collections.Generic.List<ServiceItem> { new ServiceItem { ProductId = "p-haircut", Description = "Haircut", Quantity = 1, Price = 30m, TotalPrice = 30m, Service = true } }
            });
            // The pass links the customer to the visit through VisitId and records the 10 deposit.
            harness.Seed(new CustomerPass
            {
                Id = "pass-maya", BusinessId = "biz-bloom", CustomerId = "cus-maya", UserName = "Maya Lee", CountryCode = CountryCode, MobileNumber = "5550002001", TierName = "Member", TierLevel = "1",
                CheckIn = now.AddMinutes(-10), CheckInBranch = "br-main", Reservation = now, ReservationBranch = "br-main", ReservationPayment = 10m, VisitId = "v-maya"
            });

            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, CountryCode, owner);
            // The visit is reached through the dashboard's Checked In list, not through check-out.
            phone.Tap(phone.WaitForText("Checked In").Find("Checked In"));
            phone.Tap(phone.WaitForText("Maya Lee").Find("Maya Lee"));
            phone.Tap(phone.WaitUntil(s => s.Find("Payment", "button")?.IsEnabled == true).Find("Payment", "button"));

            // 30 − 10 deposit = 20.00 due.
            var screen = phone.WaitForText("Amount due 20.00");
            Assert.True(screen.Shows("Haircut"));
            phone.Tap(screen.Find("Book", "button"));
            phone.Tap(phone.WaitForText("Cash").Find("Cash", "button"));

            phone.WaitForText("Receipt");
            var visit = harness.Server.Store.All(nameof(CustomerVisit)).Select(v => v.ToObject<CustomerVisit>()).Single();
            // There is still one visit, the seeded one, so paying updated it in place.
            Assert.Equal("v-maya", visit.Id);
            Assert.True(visit.Paid);
            Assert.Equal(30m, visit.PaidAmount);
            Assert.Equal(10m, visit.CardPayment);
            // 10 by card + 20 in cash = 30 paid.
            Assert.Equal(20m, visit.CashPayment);

            var mark = phone.OutputMark;
            phone.Tap(phone.ReadScreen().Find("Print", "button"));
            phone.WaitUntil(s => phone.ReadOutputSince(mark).Contains("[print]"));
            // The printed text since the mark must name the customer, its id and invoice 1.
            var printed = phone.ReadOutputSince(mark);
            Assert.Contains("Maya Lee", printed);
            Assert.Contains("Customer Id : cus-maya", printed);
            Assert.Contains("Invoice No : 1", printed);
        }

        [Fact]
        public async Task AnInvoiceLabelWithoutTaxKeepsBothLinesOfOneTaxedProduct()
        {
            await using var harness = await JobHarness.StartServerAsync();
            // The invoice label has TaxIncluded false.
            var owner = SeedBusiness(harness, "biz-bloom", "Bloom Salon", "br-main", taxIncluded: false);
            var now = DateTime.UtcNow;
            // Two lines of the taxed shampoo on the checked-in visit: one bottle and two more.
            var lines = new[] { 1, 2 }.Select(n => new ServiceItem { ProductId = "p-shampoo", Description = "Shampoo", Quantity = n, Price = 12.50m, TotalPrice = n * 12.50m, TaxPercent = 8m, TaxAmount = n * 1m, Sequence = n }).ToList();
            // The visit has the two lines and no payment yet.
            harness.Seed(new CustomerVisit { Id = "v-maya", BusinessId = "biz-bloom", BranchId = "br-main", CustomerId = "cus-maya", ReservationDT = now, CheckIn = now.AddMinutes(-10), ServiceItems = lines });
            harness.Seed(new CustomerPass
            {
                Id = "pass-maya", BusinessId = "biz-bloom", CustomerId = "cus-maya", UserName = "Maya Lee", CountryCode = CountryCode, MobileNumber = "5550002001", TierName = "Member", TierLevel = "1",
                CheckIn = now.AddMinutes(-10), CheckInBranch = "br-main", Reservation = now, ReservationBranch = "br-main", VisitId = "v-maya"
            });

            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, CountryCode, owner);
            phone.Tap(phone.WaitForText("Checked In").Find("Checked In"));
            phone.Tap(phone.WaitForText("Maya Lee").Find("Maya Lee"));
            phone.Tap(phone.WaitUntil(s => s.Find("Payment", "button")?.IsEnabled == true).Find("Payment", "button"));

            // The label leaves the tax out: both lines stay, untaxed, and 3 × 12.50 is due.
            var screen = phone.WaitForText("Amount due 37.50");
            // Each item reads quantity · description · unit price · line total, and exactly these
            // two lines must be listed, in this order.
            Assert.Equal(new[] { "1.0 · Shampoo · 12.50 · 12.50", "2.0 · Shampoo · 12.50 · 25.00" }, screen.Elements.Where(e => e.Kind == "item").Select(e => e.Text));
        }

        [Fact]
        public async Task TheTabletsCheckoutSellsAProductForCash()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedBusiness(harness, "biz-bloom", "Bloom Salon", "br-main");
            SeedProduct(harness, "biz-bloom", "p-comb", "Comb", 4m, service: false);

            // The tablet launch gets the tablet layout of check-out.
            var phone = harness.Launch(tablet: true, fingerprint: true);
            SavedLogin.LogIn(harness, CountryCode, owner);
            phone.Tap(phone.WaitUntil(s => s.Find("Check Out", "button") != null).Find("Check Out", "button"));
            // CheckOutPageTablet takes the phone's CheckOutPage place, and BookOnePiece works the
            // same on it.
            var screen = phone.WaitForPage<SydaRel.Infopoint.Mobile.Views.CheckOutPageTablet>();
            BookOnePiece(phone, "Comb", "4.00");
            phone.Tap(phone.WaitForText("Cash").Find("Cash", "button"));

            phone.WaitForText("Receipt");
            Assert.Equal(4m, harness.Server.Store.All(nameof(CustomerVisit)).Single().ToObject<CustomerVisit>().CashPayment);
        }

        [Fact]
        public async Task TheCustomerDisplayShowsTheCountersCartAndTheCustomersConfirmation()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedBusiness(harness, "biz-bloom", "Bloom Salon", "br-main");
            // No fingerprint is given here. The preferences turn the app into display "side-1",
            // logged in as Pos.
            var phone = harness.Launch();
            phone.Run(() => { Preferences.Set("SidecarEnabled", true); Preferences.Set("SidecarId", "side-1"); Preferences.Set("LoggedInWith", "Pos"); });
            // The stored POSData pairs the display with the business and branch;
            // SaveLocalGenericAsync returns a task that is awaited below.
            var paired = phone.Run(() => new SydaRel.Infopoint.Mobile.Core.StorageClient(new SydaRel.Infopoint.Mobile.Core.ServiceClient()).SaveLocalGenericAsync("POSData",
                new SydaRel.Infopoint.Mobile.Models.POSData { BusinessId = "biz-bloom", BranchId = "br-main", CompanyName = "Bloom Salon", CountryCode = CountryCode, SidecarId = "side-1" }));
            // WaitAsync throws TimeoutException if saving takes longer than ten seconds.
            await paired.WaitAsync(TimeSpan.FromSeconds(10));

            // After a terminal's login the login page opens the paired display by itself.
            phone.Run(() => harness.App.Container.Resolve<Prism.Navigation.INavigationService>().NavigateAsync("/LaunchPage"));
            phone.WaitForPage<SydaRel.Infopoint.Mobile.Views.SidecarPage>();
            // The display is ready once its action hub is connected.
            phone.WaitUntil(_ => phone.Run(() => SydaRel.Infopoint.Mobile.Core.LocalSettings.IsActionHubConnected));

            // The counter (its SidecarId set to the display's) sends its cart.
            var item = new ServiceItem { ProductId = "p-haircut", Description = "Haircut", Quantity = 1, Price = 30m, TotalPrice = 30m, Service = true };
            // CounterCallAsync sends SidecarId "side-1", the display's id, so the cart reaches
            // this display.
            var sent = await CounterCallAsync(harness, "/Customer/ConfirmVisitRequest", new WalletPayRequest { BusinessId = "biz-bloom", BranchId = "br-main", BookingRef = "ref-1", ServiceItems = new System.Collections.Generic.List<ServiceItem> { item }, FeeMethod = new FeeMethod(), AcceptPayLater = true });
            // The response's Error flag must be false.
            Assert.False(sent.Value<bool>("Error"));
            var screen = phone.WaitForText("Haircut");
            Assert.True(screen.Shows("Total 30.00"));

            // The business has no pay-later fee method: "Pay later" still shows the cart's code.
            phone.Tap(screen.Find("Pay later", "button"));
            // Two Close buttons are listed while the code is shown, and one once it is closed.
            phone.WaitUntil(s => s.FindAll("Close").Count == 2);
            Assert.Contains("/home/paylater?data=", phone.Run(() => ((SydaRel.Infopoint.Mobile.ViewModels.SidecarPageViewModel)screen.Page.BindingContext).PayLaterQRCode.BarcodeValue));
            phone.Tap(phone.ReadScreen().Find("Close", "button"));
            screen = phone.WaitUntil(s => s.FindAll("Close").Count == 1);

            // 15% of 30.00 is 4.50, so the total becomes 34.50.
            phone.Tap(screen.Find("15%", "button"));
            phone.Tap(phone.WaitForText("Total 34.50").Find("Confirm", "button"));
            // The customer's confirmation stores the tip and the new amount on the visit.
            phone.WaitUntil(_ => harness.Server.Store.All(nameof(CustomerVisit)).Single().ToObject<CustomerVisit>() is { Tip: 4.50m, PaymentAmount: 34.50m });

            // The visit id comes from the confirm call's Data.
            var visitId = sent["Data"].Value<string>("Id");
            // The counter then books cash with the same tip. ConfirmationMessageId is the business
            // id joined to the branch id.
            var booked = await CounterCallAsync(harness, "/Payment/Book", new BookPaymentRequest { BusinessId = "biz-bloom", BranchId = "br-main", VisitId = visitId, ServiceItems = new System.Collections.Generic.List<ServiceItem> { item }, Tip = 4.50m, Paid = true, PaymentMethod = PaymentMethodTypes.Cash, ConfirmationMessageId = "biz-bloombr-main" });
            Assert.Equal(34.50m, booked["Data"]["Visit"].Value<decimal>("CashPayment"));
            // The display's receipt takes a mobile number, and Done sends an SMS that carries the
            // total.
            phone.Type(phone.WaitForText("Receipt").FindField("Mobile number", "entry"), "5550002001");
            phone.Tap(phone.ReadScreen().Find("Done", "button"));
            phone.WaitForDialog();
            Assert.Contains(harness.Server.Outbox, m => m.Channel == "sms" && m.Text.Contains("34.50"));
        }

        [Fact]
        public async Task APayLaterSaleIsKeptUnpaidWhenTheCustomerOpensItsCode()
        {
            await using var harness = await JobHarness.StartServerAsync();
            // With payLater, the business has a Card and a PayLater fee method.
            var owner = SeedBusiness(harness, "biz-bloom", "Bloom Salon", "br-main", payLater: true);
            SeedProduct(harness, "biz-bloom", "p-haircut", "Haircut", 30m, service: true);

            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, CountryCode, owner);
            phone.Tap(phone.WaitForText("Bloom Main Street").Find("Check Out", "button"));
            BookOnePiece(phone, "Haircut", "30.00");
            phone.Tap(phone.WaitForText("Pay later").Find("Pay later", "button"));

            var screen = phone.WaitForText("Scan the code to pay later");
            // The code's value is a URL that an HttpClient can open, as the customer's phone
            // would.
            var code = phone.Run(() => ((SydaRel.Infopoint.Mobile.ViewModels.PaymentPageViewModel)screen.Page.BindingContext).PayLaterQRCode.BarcodeValue);
            using (var customersPhone = new System.Net.Http.HttpClient())
            {
                // The page behind the code shows the sum still to pay.
                Assert.Contains("To pay later: 30.00", await customersPhone.GetStringAsync(code));
            }

            var visit = harness.Server.Store.All(nameof(CustomerVisit)).Select(v => v.ToObject<CustomerVisit>()).Single();
            // The visit is stored, but unpaid, with PaymentDesc "PayLater".
            Assert.False(visit.Paid);
            Assert.Equal((30m, "PayLater"), (visit.PaymentAmount, visit.PaymentDesc));
            // Done asks for confirmation, and OK leaves the payment page for the dashboard.
            phone.Tap(screen.Find("Done", "button"));
            phone.WaitForDialog();
            phone.Answer("OK");
            phone.WaitUntil(s => s.Page is not SydaRel.Infopoint.Mobile.Views.PaymentPage && s.Shows("Bloom Main Street"));
        }

        [Fact]
        public async Task AnIndianSaleIsPaidByUpiAfterTheCodeIsShown()
        {
            await using var harness = await JobHarness.StartServerAsync();
            // With "IN" the business's currency is INR.
            var owner = SeedBusiness(harness, "biz-bloom", "Bloom Salon", "br-main", "+91", "IN");
            SeedProduct(harness, "biz-bloom", "p-haircut", "Haircut", 300m, service: true, taxPercent: 18m);

            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+91", owner);
            phone.Tap(phone.WaitForText("Bloom Main Street").Find("Check Out", "button"));
            phone.Tap(phone.WaitForText("Haircut").Find("Haircut"));
            // The "+" raises the quantity from one to two.
            phone.Tap(phone.WaitUntil(s => s.Find("+", "button") != null).Find("+", "button"));
            phone.Tap(phone.WaitUntil(s => s.Find("Add", "button")?.IsEnabled == true).Find("Add", "button"));
            // Two haircuts with 18% tax: the cart and the payment page both ask 708.00.
            phone.Tap(phone.WaitUntil(s => s.Shows("708.00") && s.Find("Payment", "button")?.IsEnabled == true).Find("Payment", "button"));
            phone.WaitForText("Amount due 708.00");
            phone.Tap(phone.WaitForText("Book").Find("Book", "button"));
            phone.Tap(phone.WaitForText("UPI").Find("UPI", "button"));
            var screen = phone.WaitForText("Payment received");
            Assert.True(screen.Shows("Bloom Salon"));
            var code = phone.Run(() => ((SydaRel.Infopoint.Mobile.ViewModels.PaymentPageViewModel)screen.Page.BindingContext).UpiQRCode);
            // The payee after "pa=" is the branch's UPI id.
            Assert.StartsWith("upi://pay?pa=bloom@okbank", code.BarcodeValue);
            // The code's view must be on the page and not hidden inside any invisible parent.
            Assert.True(phone.Run(() => IsShownOn(screen.Page, code)));
            phone.Tap(phone.ReadScreen().Find("Payment received", "button"));

            phone.WaitForText("Receipt");
            var visit = harness.Server.Store.All(nameof(CustomerVisit)).Select(v => v.ToObject<CustomerVisit>()).Single();
            Assert.True(visit.Paid);
            // The whole amount is recorded as UPI.
            Assert.Equal((visit.PaymentAmount, "Upi"), (visit.UpiPayment, visit.PaymentDesc));
        }

        /// <summary>
        /// A call of the counter's app (the owner, paired with sidecar "side-1") to the server.
        /// </summary>
        /// <summary>
        /// On the check-out page: one of the item into the cart, on to payment, and Book once the amount due shows.
        /// </summary>
        private static void BookOnePiece(StandInPhone phone, string item, string amountDue)
        {
            // The item's tile is tapped by its text.
            phone.Tap(phone.WaitForText(item).Find(item));
            phone.Tap(phone.WaitUntil(s => s.Find("Add", "button")?.IsEnabled == true).Find("Add", "button"));
            phone.Tap(phone.WaitUntil(s => s.Find("Payment", "button")?.IsEnabled == true).Find("Payment", "button"));
            // Book is tapped on the screen that shows the expected amount due, which also checks
            // the total.
            phone.Tap(phone.WaitForText("Amount due " + amountDue).Find("Book", "button"));
        }

        /// <summary>
        /// Posts data inside an envelope with the business, the branch and SidecarId "side-1",
        /// using a bearer session token for "user-biz-bloom", the owner id SeedBusiness makes for
        /// biz-bloom. The body is parsed as JSON whatever the status code, and callers read its
        /// Error and Data.
        /// </summary>
        private static async Task<Newtonsoft.Json.Linq.JObject> CounterCallAsync(JobHarness harness, string path, object data)
        {
            using var client = new System.Net.Http.HttpClient();
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", harness.Server.Context.Tokens.IssueSessionToken("user-biz-bloom"));
            var envelope = new Newtonsoft.Json.Linq.JObject { ["BusinessId"] = "biz-bloom", ["BranchId"] = "br-main", ["SidecarId"] = "side-1", ["Data"] = Newtonsoft.Json.Linq.JToken.FromObject(data) };
            var response = await client.PostAsync(harness.Server.Url + path, new System.Net.Http.StringContent(envelope.ToString(), System.Text.Encoding.UTF8, "application/json"));

            return Newtonsoft.Json.Linq.JObject.Parse(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Whether the view is on the page with it and every element holding it visible.
        /// </summary>
        private static bool IsShownOn(Xamarin.Forms.Page page, Xamarin.Forms.VisualElement view)
        {
            // The walk goes up through the parents from the view. It skips elements that are not
            // visual and stops at the page, at a hidden element, or at null.
            Xamarin.Forms.Element element = view;
            while (element != null && element != page && (element is not Xamarin.Forms.VisualElement visual || visual.IsVisible))
            {
                element = element.Parent;
            }

            // If a parent Grid has IsVisible false the walk stops there and the result is false,
            // and a view outside the page ends at null, which is also false.
            return element == page;
        }

        /// <summary>
        /// Depth first: the element itself, then each logical child in order; it returns null if
        /// there is no Image.
        /// </summary>
        private static Xamarin.Forms.Image FindImage(Xamarin.Forms.Element element)
        {
            if (element is Xamarin.Forms.Image image)
            {
                return image;
            }

            return ((Xamarin.Forms.IElementController)element).LogicalChildren.Select(FindImage).FirstOrDefault(found => found != null);
        }

        /// <summary>
        /// A US salon with a paid-up subscription, one loyalty tier and one branch (with the invoice
        /// label the payment page totals under), and its owner
        /// (a super dealer) whose mobile number is returned.
        /// </summary>
        private static string SeedBusiness(JobHarness harness, string businessId, string companyName, string branchId, string countryCode = CountryCode, string country = "US", bool payLater = false, FeeMethod cardFee = null, bool taxIncluded = true, decimal branchTaxPercent = 0)
        {
            // One business with a single tier and a single branch; the branch carries the UPI id,
            // the QR URL and one active invoice label.
            harness.Seed(new BusinessEntity
            {
                Id = businessId,
                BusinessId = businessId,
                CompanyName = companyName,
                Category = BusinessCategories.Salon,
                AuthMode = AuthModes.OTP,
                SubscriptionEndDate = DateTime.UtcNow.Date.AddMonths(6),
                Currency = country == "IN" ? "INR" : "USD",
                FeeMethods = payLater ? new System.Collections.Generic.List<FeeMethod> { new FeeMethod { PaymentMethod = PaymentMethodTypes.Card }, new FeeMethod { PaymentMethod = PaymentMethodTypes.PayLater } } : new System.Collections.Generic.List<FeeMethod> { cardFee }.Where(fee => fee != null).ToList(),
                Tiers = new System.Collections.Generic.List<Tier> { new Tier { Name = "Member", Level = "1", PointsEarnRatio = 1, Default = true } },
                BranchLocations = new System.Collections.Generic.List<BranchLocation>
                {
                    new BranchLocation { BranchId = branchId, BranchName = "Bloom Main Street", CountryCode = countryCode, Country = country, City = "Springfield", TaxPercent = branchTaxPercent,
                        UPI = new UPI { UPIId = "bloom@okbank", UPIPayeeName = "Bloom Salon" },
                        QRCodeUrl = "http://127.0.0.1/qrcodes/br-main.png",
                        InvoiceLabels = new System.Collections.Generic.List<InvoiceLabel> { new InvoiceLabel { Description = "Invoice", Active = true, TaxIncluded = taxIncluded } } }
                }
            });

            // The same number is returned for any business id.
            var mobileNumber = "5550102030";
            // The owner's Id is "user-" plus the business id, the id CounterCallAsync signs its
            // token for.
            harness.Seed(new UserProfile
            {
                Id = "user-" + businessId,
                BusinessId = businessId,
                BranchId = branchId,
                FirstName = "Sam",
                UserName = "Sam Owner",
                CountryCode = countryCode,
                MobileNumber = mobileNumber,
                Role = UserRoles.SuperDealer,
                Active = true
            });

            return mobileNumber;
        }

        private static void SeedProduct(JobHarness harness, string businessId, string productId, string name, decimal price, bool service, decimal taxPercent = 0)
        {
            // Code is the id in upper case, which is what the barcode tests scan. The class
            // follows the service flag, and each product is marked Default.
            harness.Seed(new Product
            {
                Id = productId,
                BusinessId = businessId,
                Code = productId.ToUpperInvariant(),
                ShortDesc = name,
                Description = name,
                Class = service ? "SERVICES" : "RETAIL",
                ClassDescription = service ? "Services" : "Retail",
                Price = price,
                TaxPercent = taxPercent,
                Service = service,
                Default = true
            });
        }
    }
}
