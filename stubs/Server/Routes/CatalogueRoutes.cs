// Stand-in for the app's backend server: the catalogue and money routes of the settings and
// dashboard screens (products, services and materials with their barcode images, payout accounts
// and the UPI id, payouts, expenses).

using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Data;
using SydaRel.Infopoint.Server.Protocol;
using ZXing;

namespace SydaRel.Infopoint.Server.Routes
{
    /// <summary>
    /// Catalogue and money writes and reads.
    /// </summary>
    public sealed class CatalogueRoutes
    {
        private const string BarcodePath = "/images/barcode";

        private readonly ServerContext _context;

        public CatalogueRoutes(ServerContext context)
        {
            _context = context;
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            routes.MapService(_context, "/Product/SaveProduct", RouteAccess.Session, SaveProduct);
            routes.MapService(_context, "/Product/DeleteProduct", RouteAccess.Session, DeleteProduct);
            routes.MapGet(BarcodePath + "/{code}", Barcode);
            routes.MapService(_context, "/Payout/SetupPayout", RouteAccess.Session, SetupPayout);
            routes.MapService(_context, "/Payout/SetupUPI", RouteAccess.Session, SetupUpi);
        }

        #region Products

        /// <summary>
        /// Stores a new product (a new id) or replaces a stored one, its code trimmed and unique
        /// in the business, with the address of its barcode image; answers the business's
        /// products.
        /// </summary>
        private ServiceReply SaveProduct(ServiceCall call)
        {
            var request = call.DataAs<ProductRequest>() ?? new ProductRequest();
            var businessId = string.IsNullOrEmpty(request.BusinessId) ? call.BusinessId : request.BusinessId;
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var product = request.Product;
            if (product == null || string.IsNullOrWhiteSpace(product.Code))
            {
                return ServiceReply.Refuse("A product needs a code.");
            }

            return _context.Store.Atomically(() =>
            {
                var stored = _context.Store.Typed<Product>(businessId);
                if (request.NewProduct)
                {
                    product.Id = "product-" + Guid.NewGuid().ToString("N");
                }
                else if (!stored.Any(p => DataStore.SameId(p.Id, product.Id)))
                {
                    return ServiceReply.Refuse("The product was not found.");
                }

                product.Code = product.Code.Trim();
                if (stored.Any(p => !DataStore.SameId(p.Id, product.Id) && string.Equals(p.Code, product.Code, StringComparison.OrdinalIgnoreCase)))
                {
                    return ServiceReply.Refuse($"Another product has the code {product.Code}.");
                }

                product.BusinessId = businessId;
                product.BarcodeUrl = _context.Url.TrimEnd('/') + BarcodePath + "/" + Uri.EscapeDataString(product.Code);
                product.LastModifiedDT = DateTime.UtcNow;
                if (request.NewProduct)
                {
                    product.CreatedDT = product.LastModifiedDT;
                }

                _context.Store.Upsert(nameof(Product), (JObject)Json.FromTyped(product));

                return ServiceReply.Ok(Products(businessId));
            });
        }

        /// <summary>
        /// Removes the product from the business; answers the products left.
        /// </summary>
        private ServiceReply DeleteProduct(ServiceCall call)
        {
            var request = call.DataAs<ProductRequest>() ?? new ProductRequest();
            var businessId = string.IsNullOrEmpty(request.BusinessId) ? call.BusinessId : request.BusinessId;
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            if (request.Product == null || !_context.Store.Remove(nameof(Product), businessId, request.Product.Id))
            {
                return ServiceReply.Refuse("The product was not found.");
            }

            return ServiceReply.Ok(Products(businessId));
        }

        private ProductResponse Products(string businessId)
        {
            return new ProductResponse { Products = _context.Store.Typed<Product>(businessId) };
        }

        /// <summary>
        /// The code as a Code 128 barcode, an SVG image (a label's image needs no login).
        /// </summary>
        private async Task Barcode(HttpContext httpContext)
        {
            var code = httpContext.Request.RouteValues["code"]?.ToString() ?? string.Empty;
            var writer = new BarcodeWriterSvg
            {
                Format = BarcodeFormat.CODE_128,
                Options = new ZXing.Common.EncodingOptions { Width = 300, Height = 100, PureBarcode = false }
            };

            httpContext.Response.ContentType = "image/svg+xml";
            await httpContext.Response.WriteAsync(writer.Write(code).Content);
        }

        #endregion

        #region Payout accounts

        /// <summary>
        /// Keeps the branch's payout accounts (one per payout type, each with its name, number and
        /// bank code); answers the business.
        /// </summary>
        private ServiceReply SetupPayout(ServiceCall call)
        {
            var request = call.DataAs<PayoutSetupRequest>() ?? new PayoutSetupRequest();
            var payouts = request.Payouts ?? new System.Collections.Generic.List<PayoutSettings>();
            if (payouts.Count == 0 || payouts.Any(p => string.IsNullOrWhiteSpace(p.PayoutType) || string.IsNullOrWhiteSpace(p.PayoutAccountName)
                || string.IsNullOrWhiteSpace(p.PayoutAccountNumber) || string.IsNullOrWhiteSpace(p.PayoutAccountFICode)))
            {
                return ServiceReply.Refuse("Each payout account needs its type, name, number and bank code.");
            }

            if (payouts.GroupBy(p => p.PayoutType).Any(g => g.Count() > 1))
            {
                return ServiceReply.Refuse("Each payout type takes one account.");
            }

            return ChangeBranch(call, request.BusinessId, request.BranchId, branch => branch["Payout"] = Json.FromTyped(payouts));
        }

        /// <summary>
        /// Keeps the branch's UPI id and payee name; answers the business.
        /// </summary>
        private ServiceReply SetupUpi(ServiceCall call)
        {
            var request = call.DataAs<UPISetupRequest>() ?? new UPISetupRequest();
            if (string.IsNullOrWhiteSpace(request.UPIId) || string.IsNullOrWhiteSpace(request.UPIPayeeName))
            {
                return ServiceReply.Refuse("A UPI id and a payee name are needed.");
            }

            return ChangeBranch(call, request.BusinessId, request.BranchId, branch => branch["UPI"] = Json.FromTyped(new UPI { UPIId = request.UPIId.Trim(), UPIPayeeName = request.UPIPayeeName.Trim() }));
        }

        /// <summary>
        /// Changes the stored branch of the business and answers the business as PayoutSetupResponse.
        /// </summary>
        private ServiceReply ChangeBranch(ServiceCall call, string businessId, string branchId, Action<JObject> change)
        {
            businessId = string.IsNullOrEmpty(businessId) ? call.BusinessId : businessId;
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            return _context.Store.Atomically(() =>
            {
                var business = _context.Business(businessId);
                var branch = (business?["BranchLocations"] as JArray)?.OfType<JObject>().FirstOrDefault(b => b.Value<string>("BranchId") == branchId);
                if (branch == null)
                {
                    return ServiceReply.Refuse("The branch was not found.");
                }

                change(branch);
                _context.Store.Upsert(nameof(BusinessEntity), business);

                return ServiceReply.Ok(new JObject { ["Business"] = business });
            });
        }

        #endregion
    }
}
