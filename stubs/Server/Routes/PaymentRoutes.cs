// Stand-in for the app's backend server: the counter's routes (/Payment/Book, /Payment/Cancel, the
// card reader's payment intent, the walk-in saved as a customer, the sidecar told of the booking, the pay-later page, and the receipts by SMS, WhatsApp and e-mail, which print a line).

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Data;
using SydaRel.Infopoint.Server.Hubs;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Routes
{
    /// <summary>
    /// Taking payment for a visit and sending its receipt.
    /// </summary>
    public sealed class PaymentRoutes
    {
        private readonly ServerContext _context;
        private IHubContext<ActionHub> _actionHub;

        public PaymentRoutes(ServerContext context)
        {
            _context = context;
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            _actionHub = routes.ServiceProvider.GetRequiredService<IHubContext<ActionHub>>();
            routes.MapService(_context, "/Payment/Book", RouteAccess.Session, Book);
            routes.MapService(_context, "/Payment/Cancel", RouteAccess.Session, Cancel);
            routes.MapService(_context, "/Payment/GetManualPaymentIntent", RouteAccess.Session, GetManualPaymentIntent);
            // The customer display sends its receipts with the token of its pairing.
            routes.MapService(_context, "/Customer/SMSInvoice", RouteAccess.SessionOrApp, SmsInvoice);
            routes.MapService(_context, "/Customer/SMSReceipt", RouteAccess.Session, SmsInvoice);
            routes.MapService(_context, "/Customer/WhatsAppInvoice", RouteAccess.Session, WhatsAppInvoice);
            routes.MapService(_context, "/Customer/EmailReceipt", RouteAccess.SessionOrApp, EmailReceipt);
            routes.MapService(_context, "/Customer/EmailInvoice", RouteAccess.Session, EmailReceipt);
            routes.MapService(_context, "/Customer/SaveAnonymousCustomer", RouteAccess.Session, SaveAnonymousCustomer);
            routes.MapGet("/home/paylater", PayLater);
        }

        /// <summary>
        /// Saves the visit (a new one, or the one VisitId names) with the items as the app sends
        /// them, its totals (spend, discounts, tax unless tax free, tip), the payment by method
        /// when Paid, and on the customer's pass the visit, the spend and the points earned and
        /// redeemed, and on the customer's AMC plan the benefits a paid visit redeems. A card taken for
        /// a payment intent pays the visit: the reader has charged it, the card form's card is charged
        /// here. A visit gets its invoice number when first booked. Answers the visit, the business, the branch's figures for today, its
        /// check-ins and reservations, and the pass.
        /// </summary>
        private ServiceReply Book(ServiceCall call)
        {
            var request = call.DataAs<BookPaymentRequest>() ?? new BookPaymentRequest();
            var businessId = string.IsNullOrEmpty(request.BusinessId) ? call.BusinessId : request.BusinessId;
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var business = Json.ToTyped<BusinessEntity>(_context.Business(businessId));
            var branchId = string.IsNullOrEmpty(request.BranchId) ? call.BranchId : request.BranchId;
            var branch = business?.GetBranch(branchId);
            if (branch == null)
            {
                return ServiceReply.Refuse("The branch was not found.");
            }

            if (request.ServiceItems == null || request.ServiceItems.Count == 0)
            {
                return ServiceReply.Refuse("There are no items to pay for.");
            }

            var now = DateTime.UtcNow;
            return _context.Store.Atomically(() =>
            {
                var pass = string.IsNullOrEmpty(request.PassId) ? null : Json.ToTyped<CustomerPass>(_context.Store.Find(nameof(CustomerPass), businessId, request.PassId));
                // A customer checked in on a reservation of this branch pays on that visit (its deposit counts, as on the app's payment page).
                var visitId = !string.IsNullOrEmpty(request.VisitId) ? request.VisitId
                    : pass != null && pass.ReservationBranch == branch.BranchId && pass.CheckOut == default ? pass.VisitId : null;
                var visit = string.IsNullOrEmpty(visitId) ? null : Json.ToTyped<CustomerVisit>(_context.Store.Find(nameof(CustomerVisit), businessId, visitId));
                if (visit == null)
                {
                    visit = new CustomerVisit { Id = Guid.NewGuid().ToString("N"), BusinessId = businessId, CreatedDT = now, CheckIn = now, VisitType = VisitType.Checkout };
                }
                else if (visit.Paid && !request.UpdateVisit)
                {
                    return ServiceReply.Refuse("This visit is paid already.");
                }

                visit.BranchId = branch.BranchId;
                visit.CustomerId = request.CustomerId ?? pass?.CustomerId;
                visit.CustomerName = pass?.UserName ?? visit.CustomerName;
                visit.CustomerEmailId = pass?.EmailId ?? visit.CustomerEmailId;
                visit.CustomerMobileNumber = pass?.MobileNumber ?? visit.CustomerMobileNumber;
                visit.CustomerCountryCode = pass?.CountryCode ?? visit.CustomerCountryCode;
                visit.BookingRef = request.BookingRef;
                visit.Comments = request.Comments;
                visit.PaymentReceivedBy = request.PaymentReceivedBy;
                visit.ServiceItems = request.ServiceItems;
                visit.Offers = request.Offers ?? new List<Discount>();
                visit.TaxFree = request.TaxFree;
                visit.IncludeFees = request.IncludeFees;
                visit.InvoiceLabelDescription = request.InvoiceLabelDescription;
                if (request.VehicleDetails != null)
                {
                    visit.VehicleDetails = request.VehicleDetails;
                }

                SetTotals(visit, request, pass, business);
                SetFees(visit, business, _context.Store.AppOptions.PaymentProviderPercent);
                visit.CheckOut = now;
                visit.CheckOutUser = call.SessionUserId;
                visit.LastModifiedDT = now;
                if (!string.IsNullOrEmpty(request.PaymentIntentId))
                {
                    var due = visit.PaymentAmount - (visit.Paid ? 0 : visit.PaidAmount);
                    if (request.CardPay && !_context.Outside.ChargeCard(visit.CustomerName, (long)Math.Round(due * 100), business.Currency))
                    {
                        return ServiceReply.Refuse("The card was declined.");
                    }

                    request.Paid = true;
                }

                if (request.Paid)
                {
                    SetPayment(visit, request, now);
                }

                var refusal = visit.Paid ? AmcRoutes.RedeemBenefits(_context, visit, request, pass) : null;
                if (refusal != null)
                {
                    return ServiceReply.Refuse(refusal);
                }

                if (string.IsNullOrEmpty(visit.InvoiceNumber))
                {
                    var counters = Json.ToTyped<BusinessEntity>(_context.Business(businessId));
                    NumberInvoice(visit, counters, counters.GetBranch(branch.BranchId));
                    _context.Store.Upsert(nameof(BusinessEntity), (JObject)Json.FromTyped(counters));
                }

                _context.Store.Upsert(nameof(CustomerVisit), (JObject)Json.FromTyped(visit));
                if (!string.IsNullOrEmpty(request.ConfirmationMessageId) && !string.IsNullOrEmpty(call.SidecarId))
                {
                    _ = _actionHub.Clients.User(SidecarRoutes.SidecarUser(businessId, branch.BranchId, call.SidecarId)).SendAsync("BookingComplete", visit);
                }

                if (pass != null)
                {
                    pass.VisitId = visit.Id;
                    pass.CheckOut = now;
                    pass.CheckOutBranch = branch.BranchId;
                    pass.Visits += 1;
                    pass.Spend += visit.PaymentAmount;
                    pass.PointsAccrued += visit.BasePoints;
                    pass.PointsRedeemed += visit.PointsRedeemed;
                    _context.Store.Upsert(nameof(CustomerPass), (JObject)Json.FromTyped(pass));
                }

                _context.Log($"visit {visit.Id} of {business.Id}: {visit.PaymentAmount} {(visit.Paid ? "paid by " + request.PaymentMethod : "not paid")}");
                AmcRoutes.SellPlans(_context, visit, request, pass);

                var (start, end) = BranchFigures.Today();
                var reply = new JObject
                {
                    ["Visit"] = Json.FromTyped(visit),
                    ["BusinessEntity"] = _context.Business(businessId),
                    ["Stats"] = Json.FromTyped(_context.Figures.Stats(business, branch.BranchId, start, end)),
                    ["CheckIns"] = new JArray(_context.Figures.CheckIns(businessId, branch.BranchId)),
                    ["Reservations"] = new JArray(_context.Figures.Reservations(businessId, branch.BranchId, branch.ReservationMaxDays)),
                    ["Pass"] = pass == null ? null : Json.FromTyped(pass)
                };
                return ServiceReply.Ok(reply);
            });
        }

        /// <summary>
        /// The visit's invoice number is the next of its invoice label's counter on the branch, or of
        /// the business's own counter where the branch has no such label; the counter keeps it.
        /// </summary>
        public static void NumberInvoice(CustomerVisit visit, BusinessEntity business, BranchLocation branch)
        {
            var label = branch.InvoiceLabels?.FirstOrDefault(l => l.Description == visit.InvoiceLabelDescription);
            visit.InvoiceNumber = (label != null ? ++label.InvoiceNumber : ++business.InvoiceNumber).ToString();
        }

        /// <summary>
        /// A payment intent for the card reader, of the amount and currency asked: its secret names
        /// them, and the card the reader takes for it is booked with the visit.
        /// </summary>
        private ServiceReply GetManualPaymentIntent(ServiceCall call)
        {
            var request = call.DataAs<PaymentIntentRequest>() ?? new PaymentIntentRequest();
            if (!_context.MayUseBusiness(call, request.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            if (request.Amount <= 0 || string.IsNullOrWhiteSpace(request.Currency))
            {
                return ServiceReply.Refuse("There is no amount to charge.");
            }

            var amount = (long)Math.Round(request.Amount * 100);
            return ServiceReply.Ok(new PaymentIntentResponse { Secret = $"pi_{Guid.NewGuid():N}_secret_{amount}_{request.Currency}" });
        }

        /// <summary>
        /// Spend is the items' total, the discount what the items' own discounts, the order comps
        /// and the points redeemed take off, tax the items' tax unless the sale is tax free; the
        /// amount to pay adds the tip. The customer earns the points of the tier's earn ratio on
        /// what is paid for the items.
        /// </summary>
        public static void SetTotals(CustomerVisit visit, BookPaymentRequest request, CustomerPass pass, BusinessEntity business)
        {
            var items = request.ServiceItems ?? new List<ServiceItem>();
            visit.Spend = items.Sum(i => i.TotalPrice);
            visit.Cost = items.Sum(i => i.Cost * i.Quantity);
            var points = request.PointsRedemption;
            visit.Discount = items.Sum(i => i.DiscountTotal)
                + (request.Comps ?? new List<Discount>()).Where(c => c.OrderLevel).Sum(c => c.DiscountTotal)
                + (points?.DiscountTotal ?? 0);
            visit.PointsRedeemed = points?.Quantity ?? 0;
            visit.PointsValue = points?.DiscountTotal ?? 0;
            visit.Tax = request.TaxFree ? 0 : items.Sum(i => i.TaxAmount);
            visit.Tip = request.Tip;
            visit.PaymentAmount = Math.Round(Math.Max(0, visit.Spend - visit.Discount) + visit.Tax + visit.Tip, 2);
            var tier = pass == null ? null : business.Tiers?.FirstOrDefault(t => t.Level == pass.TierLevel);
            visit.BasePoints = tier == null ? 0 : Math.Floor(Math.Max(0, visit.Spend - visit.Discount) * tier.PointsEarnRatio);
        }

        /// <summary>
        /// The card fee by the payment page's rule, on the amount with tax and tip whether or not
        /// they are added: none on a zero amount or without a Card fee method; a Fixed fee is the
        /// method's value, a Percent fee that percentage (plus a 0.04 share of the provider
        /// percent) plus the method's constant. An included fee is added to the amount due.
        /// </summary>
        public static void SetFees(CustomerVisit visit, BusinessEntity business, decimal providerPercent)
        {
            var method = business.FeeMethods?.FirstOrDefault(f => f.PaymentMethod == PaymentMethodTypes.Card);
            var amount = Math.Max(0, visit.Spend - visit.Discount) + visit.ServiceItems.Sum(i => i.TaxAmount) + visit.Tip;
            visit.Fees = method == null || amount <= 0 ? 0
                : method.Type == FeeTypes.Fixed ? method.Value
                : method.Type == FeeTypes.Percent ? Math.Round(amount * ((method.Value + 0.04M * providerPercent) / 100), 2) + method.Constant
                : 0;
            if (visit.IncludeFees)
            {
                visit.PaymentAmount += visit.Fees;
            }
        }

        /// <summary>
        /// The method takes what is still due: the whole amount, or on an unpaid visit with a part
        /// paid before (a reservation's deposit) the rest, the earlier part staying with its method.
        /// </summary>
        public static void SetPayment(CustomerVisit visit, BookPaymentRequest request, DateTime now)
        {
            var paidBefore = visit.Paid ? 0 : visit.PaidAmount;
            if (visit.Paid)
            {
                visit.CashPayment = visit.UpiPayment = visit.CardPayment = visit.NetBankingPayment = 0;
            }

            var due = visit.PaymentAmount - paidBefore;
            visit.Paid = true;
            visit.PaidDT = now;
            visit.PaidAmount = visit.PaymentAmount;
            switch (request.PaymentMethod)
            {
                case PaymentMethodTypes.Upi:
                    visit.UpiPayment += due;
                    break;
                case PaymentMethodTypes.Card:
                    visit.CardPayment += due;
                    visit.NameOnCard = request.NameOnCard;
                    visit.CardLast4 = request.CardLast4;
                    break;
                case PaymentMethodTypes.NetBanking:
                    visit.NetBankingPayment += due;
                    break;
                default:
                    visit.CashPayment += due;
                    break;
            }

            visit.PaymentDesc = paidBefore > 0 ? $"{visit.PaymentDesc} {paidBefore:0.00}, {request.PaymentMethod} {due:0.00}".Trim() : request.PaymentMethod.ToString();
        }

        /// <summary>
        /// The page the customer opens from the counter's pay-later code (data: the sale as the app
        /// compresses it): the sale is kept once per booking as an unpaid visit to be paid later, and
        /// the page shows what is owed.
        /// </summary>
        private async Task PayLater(HttpContext httpContext)
        {
            WalletPayRequest request;
            try
            {
                using var input = new GZipStream(new MemoryStream(Convert.FromBase64String(httpContext.Request.Query["data"].ToString())), CompressionMode.Decompress);
                using var reader = new StreamReader(input);
                request = Json.ToTyped<WalletPayRequest>(Json.Parse(await reader.ReadToEndAsync()));
            }
            catch (Exception exception) when (exception is FormatException || exception is InvalidDataException || exception is Newtonsoft.Json.JsonException)
            {
                request = null;
            }

            var business = request == null ? null : Json.ToTyped<BusinessEntity>(_context.Business(request.BusinessId));
            if (business?.GetBranch(request.BranchId) == null || request.ServiceItems == null || request.ServiceItems.Count == 0)
            {
                _context.Log("GET /home/paylater -> 404 (no sale in the code)");
                httpContext.Response.StatusCode = StatusCodes.Status404NotFound;
                await httpContext.Response.WriteAsync("No such sale.");
                return;
            }

            var visit = _context.Store.Atomically(() =>
            {
                var now = DateTime.UtcNow;
                var kept = _context.Store.InBusiness(nameof(CustomerVisit), business.Id).Select(Json.ToTyped<CustomerVisit>)
                    .FirstOrDefault(v => !string.IsNullOrEmpty(request.BookingRef) && v.BookingRef == request.BookingRef);
                if (kept != null)
                {
                    return kept;
                }

                var sale = new CustomerVisit { Id = Guid.NewGuid().ToString("N"), BusinessId = business.Id, BranchId = request.BranchId, CreatedDT = now, CheckIn = now, CheckOut = now, VisitType = VisitType.Checkout };
                sale.CustomerId = request.CustomerId;
                sale.BookingRef = request.BookingRef;
                sale.Comments = request.Comments;
                sale.ServiceItems = request.ServiceItems;
                sale.Offers = request.Offers ?? new List<Discount>();
                sale.FeeMethod = request.FeeMethod;
                sale.CheckOutUser = request.UserId;
                SetTotals(sale, new BookPaymentRequest { ServiceItems = request.ServiceItems, Comps = request.Comps, PointsRedemption = request.PointsRedemption, TaxFree = request.TaxFree, Tip = request.Tip }, null, business);
                sale.PaymentDesc = PaymentMethodTypes.PayLater.ToString();
                _context.Store.Upsert(nameof(CustomerVisit), (JObject)Json.FromTyped(sale));
                return sale;
            });

            _context.Log($"GET /home/paylater business={business.Id} visit={visit.Id} -> {visit.PaymentAmount:0.00} to pay later");
            httpContext.Response.ContentType = "text/html; charset=utf-8";
            await httpContext.Response.WriteAsync($"<html><body><h1>{System.Net.WebUtility.HtmlEncode(business.CompanyName)}</h1><p>To pay later: {visit.PaymentAmount:0.00} {System.Net.WebUtility.HtmlEncode(request.Currency)}</p></body></html>");
        }

        /// <summary>
        /// Voids an unpaid visit; the answer is empty when it is voided, else what stopped it.
        /// </summary>
        private ServiceReply Cancel(ServiceCall call)
        {
            var request = call.DataAs<BookPaymentRequest>() ?? new BookPaymentRequest();
            var businessId = string.IsNullOrEmpty(request.BusinessId) ? call.BusinessId : request.BusinessId;
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            return _context.Store.Atomically(() =>
            {
                var visit = Json.ToTyped<CustomerVisit>(_context.Store.Find(nameof(CustomerVisit), businessId, request.VisitId));
                if (visit == null)
                {
                    return ServiceReply.Ok("Nothing to cancel.");
                }

                if (visit.Paid)
                {
                    return ServiceReply.Refuse("A paid visit cannot be cancelled.");
                }

                visit.VoidedDT = DateTime.UtcNow;
                visit.VoidedUser = call.SessionUserId;
                _context.Store.Upsert(nameof(CustomerVisit), (JObject)Json.FromTyped(visit));
                return ServiceReply.Ok(string.Empty);
            });
        }

        private ServiceReply SmsInvoice(ServiceCall call)
        {
            var request = call.DataAs<SendSMSRequest>() ?? new SendSMSRequest();
            var visit = ReceiptVisit(call, request.BusinessId, request.VisitId, out var refusal);
            if (visit == null)
            {
                return refusal;
            }

            foreach (var number in Recipients(request.MobileNumbers))
            {
                _context.Outside.SendSms(WithCountryCode(request.CountryCode, number), ReceiptText(request.CompanyName, visit, request.ServiceUrl));
            }

            return ServiceReply.Ok(new JObject { ["Success"] = true });
        }

        private ServiceReply WhatsAppInvoice(ServiceCall call)
        {
            var request = call.DataAs<WhatsAppReceiptRequest>() ?? new WhatsAppReceiptRequest();
            var visit = ReceiptVisit(call, request.BusinessId, request.VisitId, out var refusal);
            if (visit == null)
            {
                return refusal;
            }

            foreach (var number in Recipients(request.MobileNumbers))
            {
                _context.Outside.SendWhatsApp(WithCountryCode(request.CountryCode, number), ReceiptText(request.CompanyName, visit, request.ServiceUrl));
            }

            return ServiceReply.Ok(true);
        }

        private ServiceReply EmailReceipt(ServiceCall call)
        {
            var request = call.DataAs<SendEmailRequest>() ?? new SendEmailRequest();
            var visits = new List<CustomerVisit>();
            foreach (var visitId in request.VisitIds ?? new List<string>())
            {
                var visit = ReceiptVisit(call, request.BusinessId, visitId, out var refusal);
                if (visit == null)
                {
                    return refusal;
                }

                visits.Add(visit);
            }

            if (visits.Count == 0)
            {
                return ServiceReply.Refuse("No visit to send.");
            }

            foreach (var emailId in Recipients(request.EmailIds))
            {
                foreach (var visit in visits)
                {
                    _context.Outside.SendEmail(emailId, ReceiptText(request.CompanyName, visit, request.ServiceUrl));
                }
            }

            return ServiceReply.Ok(new JObject { ["Success"] = true });
        }

        /// <summary>
        /// Makes the walk-in of a paid visit a customer of the business (a pass in the business's
        /// first tier, known by the e-mail or mobile number given, which finds an existing pass
        /// first) and puts the visit on that customer.
        /// </summary>
        private ServiceReply SaveAnonymousCustomer(ServiceCall call)
        {
            var request = call.DataAs<AnonymousCustomerRequest>() ?? new AnonymousCustomerRequest();
            var visitId = request.CustomerVisit?.Id;
            var businessId = request.CustomerVisit?.BusinessId ?? call.BusinessId;
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var emailId = request.EmailId?.Trim();
            var mobileNumber = DataStore.Digits(request.MobileNumber);
            if (string.IsNullOrEmpty(emailId) && string.IsNullOrEmpty(mobileNumber))
            {
                return ServiceReply.Refuse("An e-mail address or a mobile number is needed.");
            }

            return _context.Store.Atomically(() =>
            {
                var visit = string.IsNullOrEmpty(visitId) ? null : Json.ToTyped<CustomerVisit>(_context.Store.Find(nameof(CustomerVisit), businessId, visitId));
                if (visit == null)
                {
                    return ServiceReply.Refuse("The visit was not found.");
                }

                var business = Json.ToTyped<BusinessEntity>(_context.Business(businessId));
                var branch = business.GetBranch(visit.BranchId);
                var pass = _context.Store.Typed<CustomerPass>(businessId).FirstOrDefault(p => !p.Deleted
                    && ((!string.IsNullOrEmpty(emailId) && string.Equals(p.EmailId, emailId, StringComparison.OrdinalIgnoreCase))
                        || (!string.IsNullOrEmpty(mobileNumber) && DataStore.Digits(p.MobileNumber) == mobileNumber)));
                if (pass == null)
                {
                    var customerId = Guid.NewGuid().ToString("N");
                    var tier = business.Tiers?.FirstOrDefault(t => t.Default) ?? business.Tiers?.FirstOrDefault();
                    pass = new CustomerPass
                    {
                        Id = businessId + customerId,
                        BusinessId = businessId,
                        CustomerId = customerId,
                        CreatedDT = DateTime.UtcNow,
                        CreatedByBusiness = true,
                        CountryCode = branch?.CountryCode,
                        TierName = tier?.Name,
                        TierLevel = tier?.Level,
                        PointsEarnRatio = tier?.PointsEarnRatio ?? 0,
                        PointsRedemptionRatio = tier?.PointsRedemptionRatio ?? 0
                    };
                }

                pass.UserName = string.IsNullOrWhiteSpace(request.CustomerName) ? pass.UserName ?? emailId ?? request.MobileNumber : request.CustomerName.Trim();
                pass.EmailId = string.IsNullOrEmpty(emailId) ? pass.EmailId : emailId;
                pass.MobileNumber = string.IsNullOrEmpty(mobileNumber) ? pass.MobileNumber : request.MobileNumber.Trim();
                pass.Locality = request.AddressDetails?.Locality ?? pass.Locality;
                pass.VisitId = visit.Id;
                pass.CheckOut = visit.CheckOut;
                pass.CheckOutBranch = visit.BranchId;
                pass.Visits += 1;
                pass.Spend += visit.PaymentAmount;
                _context.Store.Upsert(nameof(CustomerPass), (JObject)Json.FromTyped(pass));

                visit.CustomerId = pass.CustomerId;
                visit.CustomerName = pass.UserName;
                visit.CustomerEmailId = pass.EmailId;
                visit.CustomerMobileNumber = pass.MobileNumber;
                visit.CustomerCountryCode = pass.CountryCode;
                _context.Store.Upsert(nameof(CustomerVisit), (JObject)Json.FromTyped(visit));

                return ServiceReply.Ok(new JObject { ["BusinessEntity"] = _context.Business(businessId) });
            });
        }

        private CustomerVisit ReceiptVisit(ServiceCall call, string requestBusinessId, string visitId, out ServiceReply refusal)
        {
            var businessId = string.IsNullOrEmpty(requestBusinessId) ? call.BusinessId : requestBusinessId;
            refusal = null;
            if (!_context.MayUseBusiness(call, businessId))
            {
                refusal = ServiceReply.Refuse("You do not have access to this business.");
                return null;
            }

            var visit = string.IsNullOrEmpty(visitId) ? null : Json.ToTyped<CustomerVisit>(_context.Store.Find(nameof(CustomerVisit), businessId, visitId));
            if (visit == null)
            {
                refusal = ServiceReply.Refuse("The visit was not found.");
            }

            return visit;
        }

        private static IEnumerable<string> Recipients(IEnumerable<string> values)
        {
            return (values ?? Enumerable.Empty<string>()).Select(v => v?.Trim()).Where(v => !string.IsNullOrEmpty(v)).Distinct();
        }

        private static string WithCountryCode(string countryCode, string number)
        {
            return number.StartsWith("+", StringComparison.Ordinal) ? number : (countryCode ?? string.Empty) + number;
        }

        /// <summary>
        /// The receipt's text: the business, the amount and how it was paid, and the link to the
        /// receipt on the server's site.
        /// </summary>
        private static string ReceiptText(string companyName, CustomerVisit visit, string serviceUrl)
        {
            var paid = visit.Paid ? $"paid {visit.PaidAmount:0.00} ({visit.PaymentDesc})" : "not paid yet";
            return $"{companyName}: receipt for {visit.PaymentAmount:0.00}, {paid}. {serviceUrl}/home/receipt?id={visit.Id}";
        }
    }
}
