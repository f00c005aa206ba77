/*
 * Loads one visit into JobcardDetailsPageViewModel under an automobile-category business. It
 * checks how the items are sorted into spares, services and consumables, which discount and refund
 * rows appear, and what the totals come to. The app's business and branch are set first and
 * restored in finally. The view model is created and initialized inside phone.Run, with an
 * Application created if none exists yet. Initialize receives the visit wrapped in a
 * CustomerVisitViewModel under the "Visit" navigation parameter.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Navigation;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.ViewModels.Customers;
using SydaRel.Infopoint.Phone;
using Xamarin.Forms;
using Xunit;

namespace SydaRel.Infopoint.Tests.Mobile
{
    /// <summary>
    /// The jobcard details page's sections, its rows' amounts with their tax, and its totals, from its own view model. In the phone
    /// collection, because the view models read the app's business and branch.
    /// </summary>
    [Collection("Phone")]
    public class JobcardTotalsTests
    {
        [Fact]
        public void ItemsAreSplitIntoSectionsWithTheirDiscountAndRefundRowsAndTheTotalAddsTaxAndTip()
        {
            // Spend 4750 is the five items' TotalPrice summed: 3600 + 400 + 500 + 250 + 90. The
            // Oil Filter is refunded in full, and item 5 is flagged as both service and material.
            var visit = new CustomerVisit
            {
                Spend = 4750m,
                Discount = 170m,
                Tax = 800m,
                Tip = 10m,
                ServiceItems = new List<ServiceItem>
                {
                    new ServiceItem
                    {
                        // Brake Pads carries one item-level discount (Loyalty), two order-level
                        // ones and a points redemption. Only Loyalty is expected as its own row
                        // under the item. The points row is expected nowhere, and the order-level
                        // discounts of all items become one row at the end.
                        Sequence = 1, Description = "Brake Pads", Quantity = 2, Price = 1800m, TotalPrice = 3600m, TaxPercent = 18m,
                        Discounts = new List<Discount>
                        {
                            new Discount { Description = "Loyalty", Quantity = 1, DiscountValue = 50m, DiscountTotal = 50m },
                            new Discount { Description = "Festival", DescriptionDetail = "5% off", OrderLevel = true, Quantity = 1, DiscountValue = 5m, DiscountTotal = 100m },
                            new Discount { Description = "Points", OrderLevel = true, PointsRedemption = true, Quantity = 1, DiscountTotal = 30m }
                        }
                    },
                    new ServiceItem
                    {
                        Sequence = 2, Description = "Oil Filter", Quantity = 1, Price = 400m, TotalPrice = 400m, RefundPrice = 400m,
                        Discounts = new List<Discount> { new Discount { Description = "Festival", OrderLevel = true, Quantity = 1, DiscountValue = 5m, DiscountTotal = 20m } }
                    },
                    new ServiceItem { Sequence = 3, Description = "Wheel Alignment", Service = true, Quantity = 1, Price = 500m, TotalPrice = 500m },
                    new ServiceItem { Sequence = 4, Description = "Coolant", Material = true, Quantity = 1, Price = 250m, TotalPrice = 250m },
                    new ServiceItem { Sequence = 5, Description = "Service and material", Service = true, Material = true, Quantity = 1, Price = 90m, TotalPrice = 90m }
                }
            };
            var previousBusiness = App.BusinessEntityConfiguration;
            var previousBranch = App.Branch;
            App.BusinessEntityConfiguration = new BusinessEntity { Id = "biz-garage", Category = BusinessCategories.Automobile };
            App.Branch = new BranchLocation { BranchId = "br-main" };
            try
            {
                using var phone = StandInPhone.Start();
                phone.Run(() => Application.Current ??= new Application());
                var viewModel = phone.Run(() => new JobcardDetailsPageViewModel(null, null, new StorageClient(new ServiceClient())));
                phone.Run(() => viewModel.Initialize(new NavigationParameters { { "Visit", new CustomerVisitViewModel(visit) } }));

                // Festival -120 merges the order-level discounts 100 and 20 from two items and
                // keeps the first one's detail text. The Oil Filter appears twice: once with its
                // price and once with its refund.
                Assert.Equal(
                    new[] { "Brake Pads 3600", "Loyalty -50", "Oil Filter 400", "Oil Filter -400", "Festival -120" },
                    viewModel.Spares.Select(row => $"{row.Description} {row.TotalPrice:0}"));
                Assert.Equal("5% off", viewModel.Spares.Last().DescriptionDetail);
                // 4248 is the Brake Pads 3600 with its 18% tax, 3600 × 1.18. The Loyalty row keeps
                // its -50.
                Assert.Equal(new[] { 4248m, -50m }, viewModel.Spares.Take(2).Select(row => row.TotalProductAmount));
                Assert.Equal(new[] { "Wheel Alignment" }, viewModel.Services.Select(row => row.Description));
                Assert.Equal(new[] { "Coolant" }, viewModel.Consumables.Select(row => row.Description));
                // The item flagged as both service and material is in neither Services nor
                // Consumables, yet it still counts among the five items.
                Assert.Equal(5, viewModel.ServiceItemsCount);
                // SparesTotal 4000 is 3600 + 400, so the Oil Filter's refund row does not reduce
                // it.
                Assert.Equal((4000m, 500m, 250m), (viewModel.SparesTotal, viewModel.ServicesTotal, viewModel.ConsumablesTotal));
                // 4580 is 4750 minus the 170 discount, and the Total 5390 is 4580 + 800 tax + 10
                // tip.
                Assert.Equal(4580m, viewModel.SubTotal);
                Assert.Equal(5390m, viewModel.Total);
            }
            finally
            {
                App.BusinessEntityConfiguration = previousBusiness;
                App.Branch = previousBranch;
            }
        }
    }
}
