// Stand-in for the app's backend server: the business reports. The pages the app opens in the
// browser or a web view (/reports/…) are plain HTML computed from the stored data, behind the
// token the app builds with Utils.BuildToken; the report calls (/Reports/…) answer the same HTML
// or e-mail it (e-mails print a line).

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Data;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Routes
{
    /// <summary>
    /// Sales, expense, profit and loss, and jobcard reports, and the invoices of visits.
    /// </summary>
    public sealed class ReportRoutes
    {
        private readonly ServerContext _context;
        private readonly ReportFigures _reports;

        public ReportRoutes(ServerContext context)
        {
            _context = context;
            _reports = new ReportFigures(context.Figures);
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            routes.MapGet("/reports/GetSalesTransaction", httpContext => Page(httpContext, SalesTransactions));
            routes.MapGet("/reports/GetSalesSummary", httpContext => Page(httpContext, SalesSummaryPage));
            routes.MapGet("/reports/GetExpenseSummary", httpContext => Page(httpContext, period => ExpensePage(period, false)));
            routes.MapGet("/reports/GetExpenseDetailed", httpContext => Page(httpContext, period => ExpensePage(period, true)));
            routes.MapService(_context, "/Reports/EmailExpense", RouteAccess.Session, EmailExpense);
            routes.MapService(_context, "/Reports/ProfitandLossReport", RouteAccess.Session, ProfitAndLoss);
            routes.MapGet("/reports/GetJobcardReport", httpContext => Page(httpContext, period => JobcardPage(period, httpContext.Request.Query["summary"].ToString() == bool.TrueString)));
            routes.MapService(_context, "/Reports/GetJobcardReport", RouteAccess.Session, JobcardReport);
            routes.MapGet("/reports/EmployeeReport", httpContext => Page(httpContext, period => EmployeePage(period, httpContext.Request.Query["userId"].ToString())));
            routes.MapService(_context, "/Reports/EmployeeReport", RouteAccess.Session, EmployeeReport);
            routes.MapGet("/home/invoice", Invoice);
            routes.MapGet("/Reports/GetStaffSummaryReport", httpContext => Page(httpContext, period => StaffPage(period, httpContext.Request.Query["staffId"].ToString(), false)));
            routes.MapGet("/Reports/GetStaffDetailedReport", httpContext => Page(httpContext, period => StaffPage(period, httpContext.Request.Query["staffId"].ToString(), true)));
            routes.MapService(_context, "/Reports/StaffSummaryReport", RouteAccess.Session, call => StaffReport(call, false));
            routes.MapService(_context, "/Reports/StaffDetailedReport", RouteAccess.Session, call => StaffReport(call, true));
            routes.MapGet("/reports/AllJobcardsReport", AllJobcardsPage);
            routes.MapService(_context, "/Reports/AllJobcardsReport", RouteAccess.Session, AllJobcardsReport);
        }

        /// <summary>
        /// Reads the period from the query (businessId, branchId, startDate, endDate as UTC) and
        /// answers the page, or 401 when the token is not one the app built in the last minutes.
        /// </summary>
        private async Task Page(HttpContext httpContext, Func<ReportPeriod, string> render)
        {
            var query = httpContext.Request.Query;
            var path = httpContext.Request.Path.Value;
            if (_context.Tokens.ValidatePreLoginToken(query["token"].ToString()) == null)
            {
                _context.Log($"GET {path} -> 401 (report token not accepted)");
                httpContext.Response.StatusCode = StatusCodes.Status401Unauthorized;
                await httpContext.Response.WriteAsync("The report link has expired or is not valid.");
                return;
            }

            var period = new ReportPeriod
            {
                BusinessId = query["businessId"].ToString(),
                BranchId = query["branchId"].ToString(),
                StartUtc = ParseUtc(query["startDate"].ToString()) ?? DateTime.MinValue,
                EndUtc = ParseUtc(query["endDate"].ToString()) ?? DateTime.MaxValue
            };
            if (_context.Business(period.BusinessId) == null)
            {
                _context.Log($"GET {path} -> 404 (no business {period.BusinessId})");
                httpContext.Response.StatusCode = StatusCodes.Status404NotFound;
                await httpContext.Response.WriteAsync("No such business.");
                return;
            }

            _context.Log($"GET {path} business={period.BusinessId} branch={period.BranchId} -> ok");
            httpContext.Response.ContentType = "text/html; charset=utf-8";
            await httpContext.Response.WriteAsync(render(period));
        }

        /// <summary>
        /// A time the app sent as UTC without a zone ("yyyy-MM-ddTHH:mm:ss[.fff]").
        /// </summary>
        public static DateTime? ParseUtc(string text)
        {
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var value) ? value : null;
        }

        private string SalesTransactions(ReportPeriod period)
        {
            var sales = _reports.Sales(period);
            var total = ReportFigures.Summarise(sales);
            var html = new Html(Title("Sales transactions", period));
            html.Table(new[] { "Date", "Invoice", "Customer", "Cash", "Card", "UPI", "Amount" },
                sales.Select(v => new[] { Time(ReportFigures.SaleDate(v)), v.InvoiceNumber ?? v.Id, v.CustomerName, Money(v.CashPayment), Money(v.CardPayment), Money(v.UpiPayment), Money(ReportFigures.PaidOf(v)) }),
                new[] { "Total", total.Count + " sales", string.Empty, Money(total.Cash), Money(total.Card), Money(total.Upi), Money(total.Paid) });
            return html.ToString();
        }

        private string SalesSummaryPage(ReportPeriod period)
        {
            var total = ReportFigures.Summarise(_reports.Sales(period));
            var html = new Html(Title("Sales summary", period));
            html.Table(new[] { "Figure", "Value" }, new[]
            {
                new[] { "Sales", total.Count.ToString(CultureInfo.InvariantCulture) },
                new[] { "Gross sales", Money(total.Spend) },
                new[] { "Discounts", Money(total.Discount) },
                new[] { "Tax", Money(total.Tax) },
                new[] { "Tips", Money(total.Tip) },
                new[] { "Cash", Money(total.Cash) },
                new[] { "Card", Money(total.Card) },
                new[] { "UPI", Money(total.Upi) },
                new[] { "Net banking", Money(total.NetBanking) },
                new[] { "Other", Money(total.Other) }
            }, new[] { "Total paid", Money(total.Paid) });
            return html.ToString();
        }

        private string ExpensePage(ReportPeriod period, bool detailed)
        {
            var expenses = _reports.Expenses(period);
            var html = new Html(Title(detailed ? "Expenses (detailed)" : "Expenses (summary)", period));
            var total = new[] { "Total", Money(expenses.Sum(e => (decimal)e.Amount)) };
            if (detailed)
            {
                html.Table(new[] { "Date", "Category", "Description", "By", "Amount" },
                    expenses.Select(e => new[] { Time(Json.ToUtc(e.ExpenseDateUtc)), e.Category, e.Description, e.UserName, Money(e.Amount) }),
                    new[] { total[0], string.Empty, string.Empty, string.Empty, total[1] });
            }
            else
            {
                html.Table(new[] { "Category", "Count", "Amount" },
                    ReportFigures.ByCategory(expenses).Select(c => new[] { c.Category, c.Count.ToString(CultureInfo.InvariantCulture), Money(c.Amount) }),
                    new[] { total[0], expenses.Count.ToString(CultureInfo.InvariantCulture), total[1] });
            }

            return html.ToString();
        }

        /// <summary>
        /// E-mails the expense report of the request's period and branch (every branch for an
        /// admin who chose none) to each address.
        /// </summary>
        private ServiceReply EmailExpense(ServiceCall call)
        {
            var request = call.DataAs<SendEmailRequest>() ?? new SendEmailRequest();
            if (!_context.MayUseBusiness(call, request.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var addresses = (request.EmailIds ?? new List<string>()).Where(a => !string.IsNullOrWhiteSpace(a)).ToList();
            if (addresses.Count == 0)
            {
                return ServiceReply.Refuse("No e-mail address was given.");
            }

            var period = new ReportPeriod
            {
                BusinessId = request.BusinessId,
                BranchId = request.IsAdmin ? string.Empty : request.BranchId,
                StartUtc = Json.ToUtc(request.StartDate),
                EndUtc = Json.ToUtc(request.EndDate)
            };
            var text = Html.Text(ExpensePage(period, request.IsDetailed));
            foreach (var address in addresses)
            {
                _context.Outside.SendEmail(address, $"{request.CompanyName}: {text}");
            }

            return ServiceReply.Ok(new SendEmailResponse { Success = true });
        }

        /// <summary>
        /// Income (sales paid in the period) less expenses, as HTML; e-mailed when asked.
        /// </summary>
        private ServiceReply ProfitAndLoss(ServiceCall call)
        {
            var request = call.DataAs<ProfitandLossRequest>() ?? new ProfitandLossRequest();
            if (!_context.MayUseBusiness(call, request.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var period = new ReportPeriod
            {
                BusinessId = request.BusinessId,
                BranchId = request.IsAdmin ? string.Empty : request.BranchId,
                StartUtc = Json.ToUtc(request.StartDate),
                EndUtc = Json.ToUtc(request.EndDate)
            };
            var income = ReportFigures.Summarise(_reports.Sales(period));
            var expenses = _reports.Expenses(period);
            var spent = expenses.Sum(e => (decimal)e.Amount);
            var html = new Html(Title("Profit and loss", period));
            html.Table(new[] { "Item", "Amount" },
                new[] { new[] { "Income (" + income.Count + " sales)", Money(income.Paid) } }
                    .Concat(ReportFigures.ByCategory(expenses).Select(c => new[] { "Expense: " + c.Category, Money(-c.Amount) })),
                new[] { income.Paid >= spent ? "Profit" : "Loss", Money(income.Paid - spent) });
            var content = html.ToString();

            var emailSent = false;
            if (request.IsSendEmail && !string.IsNullOrWhiteSpace(request.EmailId))
            {
                _context.Outside.SendEmail(request.EmailId, $"{request.CompanyName}: {Html.Text(content)}");
                emailSent = true;
            }

            return ServiceReply.Ok(new ProfitandLossResponse { WebContent = content, IsEmail = request.IsSendEmail, EmailSent = emailSent });
        }

        /// <summary>
        /// The jobcard report of the request's period and branch (every branch when none), as HTML.
        /// </summary>
        private ServiceReply JobcardReport(ServiceCall call)
        {
            var request = call.DataAs<GetJobcardReportRequest>() ?? new GetJobcardReportRequest();
            if (!_context.MayUseBusiness(call, request.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var period = new ReportPeriod { BusinessId = request.BusinessId, BranchId = request.BranchId, StartUtc = Json.ToUtc(request.StartDT), EndUtc = Json.ToUtc(request.EndDT) };
            return ServiceReply.Ok(new Newtonsoft.Json.Linq.JValue(JobcardPage(period, request.Summary)));
        }

        /// <summary>
        /// Jobcards by status (summary), or one row each (detailed), with the amounts.
        /// </summary>
        private string JobcardPage(ReportPeriod period, bool summary)
        {
            var jobcards = _reports.Jobcards(period);
            var html = new Html(Title(summary ? "Jobcards (summary)" : "Jobcards (detailed)", period));
            var total = new[] { "Total", jobcards.Count.ToString(CultureInfo.InvariantCulture), Money(jobcards.Sum(j => j.Typed.Spend)) };
            if (summary)
            {
                html.Table(new[] { "Status", "Jobcards", "Amount" },
                    jobcards.GroupBy(j => string.IsNullOrEmpty(j.Status) ? "Open" : j.Status).OrderBy(g => g.Key, StringComparer.Ordinal)
                        .Select(g => new[] { g.Key, g.Count().ToString(CultureInfo.InvariantCulture), Money(g.Sum(j => j.Typed.Spend)) }),
                    total);
            }
            else
            {
                html.Table(new[] { "Date", "Jobcard", "Customer", "Vehicle", "Status", "Amount" },
                    jobcards.Select(j => new[] { Time(Json.ToUtc(BranchFigures.VisitDate(j.Typed))), j.Typed.JobcardNumber ?? j.Typed.Id, j.Typed.CustomerName, j.Typed.VehicleDetails?.Number, j.Status, Money(j.Typed.Spend) }),
                    new[] { total[0], total[1] + " jobcards", string.Empty, string.Empty, string.Empty, total[2] });
            }

            return html.ToString();
        }

        /// <summary>
        /// The employee report of the request's period, branch and technician (all when none), as HTML.
        /// </summary>
        private ServiceReply EmployeeReport(ServiceCall call)
        {
            var request = call.DataAs<EmployeeReportRequest>() ?? new EmployeeReportRequest();
            if (!_context.MayUseBusiness(call, request.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var period = new ReportPeriod { BusinessId = request.BusinessId, BranchId = request.BranchId, StartUtc = Json.ToUtc(request.StartDT), EndUtc = Json.ToUtc(request.EndDT) };
            return ServiceReply.Ok(new Newtonsoft.Json.Linq.JValue(EmployeePage(period, request.UserId)));
        }

        /// <summary>
        /// The jobcards of the period per technician (one technician when a user id is given),
        /// with their amounts; a jobcard with no technician counts as "Unassigned".
        /// </summary>
        private string EmployeePage(ReportPeriod period, string userId)
        {
            var jobcards = _reports.Jobcards(period)
                .Where(j => string.IsNullOrEmpty(userId) || j.Typed.VehicleServiceDetails?.TechnicianId == userId)
                .ToList();
            var html = new Html(Title("Employee report", period));
            html.Table(new[] { "Technician", "Jobcards", "Amount" },
                jobcards.GroupBy(j => string.IsNullOrEmpty(j.Typed.VehicleServiceDetails?.TechnicianName) ? "Unassigned" : j.Typed.VehicleServiceDetails.TechnicianName)
                    .OrderBy(g => g.Key, StringComparer.Ordinal)
                    .Select(g => new[] { g.Key, g.Count().ToString(CultureInfo.InvariantCulture), Money(g.Sum(j => j.Typed.Spend)) }),
                new[] { "Total", jobcards.Count.ToString(CultureInfo.InvariantCulture), Money(jobcards.Sum(j => j.Typed.Spend)) });
            return html.ToString();
        }

        /// <summary>
        /// The staff report of the request's period, branch and staff member (all when none), as HTML.
        /// </summary>
        private ServiceReply StaffReport(ServiceCall call, bool detailed)
        {
            var request = call.DataAs<StaffReportRequest>() ?? new StaffReportRequest();
            if (!_context.MayUseBusiness(call, request.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var period = new ReportPeriod { BusinessId = request.BusinessId, BranchId = request.BranchId, StartUtc = Json.ToUtc(request.StartDate), EndUtc = Json.ToUtc(request.EndDate) };
            return ServiceReply.Ok(new Newtonsoft.Json.Linq.JValue(StaffPage(period, request.StaffId, detailed)));
        }

        /// <summary>
        /// The services the staff sold in the period: per staff member (summary), or one row per
        /// service served (detailed), with quantities and amounts.
        /// </summary>
        private string StaffPage(ReportPeriod period, string staffId, bool detailed)
        {
            var services = _reports.StaffServices(period, staffId);
            var html = new Html(Title(detailed ? "Staff performance (detailed)" : "Staff performance (summary)", period));
            var total = new[] { "Total", Quantity(services.Sum(s => s.Item.Quantity)), Money(services.Sum(s => ItemAmount(s.Item))) };
            if (detailed)
            {
                html.Table(new[] { "Date", "Invoice", "Staff", "Service", "Quantity", "Amount" },
                    services.Select(s => new[] { Time(ReportFigures.SaleDate(s.Visit)), s.Visit.InvoiceNumber ?? s.Visit.Id, s.Staff.Name, s.Item.Description, Quantity(s.Item.Quantity), Money(ItemAmount(s.Item)) }),
                    new[] { total[0], string.Empty, string.Empty, string.Empty, total[1], total[2] });
            }
            else
            {
                html.Table(new[] { "Staff", "Quantity", "Amount" },
                    services.GroupBy(s => s.Staff.Name ?? string.Empty).OrderBy(g => g.Key, StringComparer.Ordinal)
                        .Select(g => new[] { g.Key, Quantity(g.Sum(s => s.Item.Quantity)), Money(g.Sum(s => ItemAmount(s.Item))) }),
                    total);
            }

            return html.ToString();
        }

        /// <summary>
        /// The all-business jobcard report of the enterprise for the request's period and status, as HTML.
        /// </summary>
        private ServiceReply AllJobcardsReport(ServiceCall call)
        {
            var request = call.DataAs<AllJobcardsReportRequest>() ?? new AllJobcardsReportRequest();
            var user = Json.ToTyped<UserProfile>(_context.SessionUser(call));
            if (!_context.Store.IsAdmin(call.SessionUserId) && !(user.IsEnterpriseAdmin && !string.IsNullOrEmpty(user.EnterpriseId) && user.EnterpriseId == request.EnterpriseId))
            {
                return ServiceReply.Refuse("You do not have access to this enterprise.");
            }

            return ServiceReply.Ok(new Newtonsoft.Json.Linq.JValue(AllJobcardsHtml(request.EnterpriseId, request.EnterpriseCode, Json.ToUtc(request.StartDT), Json.ToUtc(request.EndDT), request.Status)));
        }

        /// <summary>
        /// The same report in the browser (enterpriseId, enterpriseCode, startDate, endDate and
        /// visitStatus of the query), behind the token the app built in the last minutes.
        /// </summary>
        private async Task AllJobcardsPage(HttpContext httpContext)
        {
            var query = httpContext.Request.Query;
            if (_context.Tokens.ValidatePreLoginToken(query["token"].ToString()) == null)
            {
                _context.Log("GET /reports/AllJobcardsReport -> 401 (report token not accepted)");
                httpContext.Response.StatusCode = StatusCodes.Status401Unauthorized;
                await httpContext.Response.WriteAsync("The report link has expired or is not valid.");
                return;
            }

            _context.Log($"GET /reports/AllJobcardsReport enterprise={query["enterpriseId"]} -> ok");
            httpContext.Response.ContentType = "text/html; charset=utf-8";
            await httpContext.Response.WriteAsync(AllJobcardsHtml(query["enterpriseId"].ToString(), query["enterpriseCode"].ToString(),
                ParseUtc(query["startDate"].ToString()) ?? DateTime.MinValue, ParseUtc(query["endDate"].ToString()) ?? DateTime.MaxValue, query["visitStatus"].ToString()));
        }

        /// <summary>
        /// The jobcards of every business of the enterprise (and code, when one is given), one row
        /// each with its business, and the total.
        /// </summary>
        private string AllJobcardsHtml(string enterpriseId, string enterpriseCode, DateTime startUtc, DateTime endUtc, string status)
        {
            var businesses = _context.Store.All(nameof(BusinessEntity)).Select(Json.ToTyped<BusinessEntity>)
                .Where(b => !string.IsNullOrEmpty(enterpriseId) && b.EnterpriseId == enterpriseId && (string.IsNullOrEmpty(enterpriseCode) || b.EnterpriseCode == enterpriseCode))
                .ToDictionary(b => b.Id, StringComparer.OrdinalIgnoreCase);
            var jobcards = _reports.EnterpriseJobcards(businesses.Keys, startUtc, endUtc, status);
            var html = new Html($"All business jobcards{(string.IsNullOrEmpty(status) ? string.Empty : " (" + status + ")")}, {Time(startUtc)} to {Time(endUtc)} (UTC)");
            html.Table(new[] { "Business", "Date", "Jobcard", "Customer", "Status", "Amount" },
                jobcards.Select(j => new[] { businesses[j.Typed.BusinessId].CompanyName, Time(Json.ToUtc(BranchFigures.VisitDate(j.Typed))), j.Typed.JobcardNumber ?? j.Typed.Id, j.Typed.CustomerName, j.Status, Money(j.Typed.Spend) }),
                new[] { "Total", string.Empty, jobcards.Count + " jobcards", string.Empty, string.Empty, Money(jobcards.Sum(j => j.Typed.Spend)) });
            return html.ToString();
        }

        private static decimal ItemAmount(ServiceItem item)
        {
            return item.TotalPrice != 0 ? item.TotalPrice : item.Price * item.Quantity;
        }

        private static string Quantity(decimal quantity)
        {
            return quantity.ToString("0.##", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The invoice of a visit (bid, cid and vid, as the app's invoice links name them).
        /// </summary>
        private async Task Invoice(HttpContext httpContext)
        {
            var query = httpContext.Request.Query;
            var visit = Json.ToTyped<CustomerVisit>(_context.Store.Find(nameof(CustomerVisit), query["bid"].ToString(), query["vid"].ToString()));
            if (visit == null || visit.CustomerId != query["cid"].ToString())
            {
                _context.Log($"GET /home/invoice -> 404 (no visit {query["vid"]})");
                httpContext.Response.StatusCode = StatusCodes.Status404NotFound;
                await httpContext.Response.WriteAsync("No such invoice.");
                return;
            }

            _context.Log($"GET /home/invoice business={visit.BusinessId} visit={visit.Id} -> ok");
            httpContext.Response.ContentType = "text/html; charset=utf-8";
            await httpContext.Response.WriteAsync(InvoicePage(visit));
        }

        private string InvoicePage(CustomerVisit visit)
        {
            var business = Json.ToTyped<BusinessEntity>(_context.Business(visit.BusinessId));
            var html = new Html($"{business?.CompanyName}: invoice {visit.InvoiceNumber ?? visit.Id}");
            html.Table(new[] { "Customer", "Date", "Item", "Quantity", "Amount" },
                (visit.ServiceItems ?? new List<ServiceItem>()).Select(i => new[] { visit.CustomerName, Time(ReportFigures.SaleDate(visit)), i.Description, i.Quantity.ToString("0.##", CultureInfo.InvariantCulture), Money(i.TotalPrice != 0 ? i.TotalPrice : i.Price * i.Quantity) }),
                new[] { "Total", string.Empty, "Discount " + Money(visit.Discount) + ", tax " + Money(visit.Tax), string.Empty, Money(visit.PaymentAmount != 0 ? visit.PaymentAmount : visit.Spend) });
            return html.ToString();
        }

        private static string Title(string report, ReportPeriod period)
        {
            return $"{report}, {Time(period.StartUtc)} to {Time(period.EndUtc)} (UTC)";
        }

        private static string Time(DateTime utc)
        {
            return utc == DateTime.MinValue || utc == DateTime.MaxValue ? "-" : utc.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        }

        private static string Money(decimal amount)
        {
            return amount.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A plain HTML page: a heading and tables.
        /// </summary>
        public sealed class Html
        {
            private readonly StringBuilder _body = new StringBuilder();
            private readonly string _title;

            public Html(string title)
            {
                _title = title;
            }

            public void Table(string[] headings, IEnumerable<string[]> rows, string[] footer)
            {
                _body.Append("<table border=\"1\">\n");
                Row("th", headings);
                foreach (var row in rows)
                {
                    Row("td", row);
                }

                Row("th", footer);
                _body.Append("</table>\n");
            }

            public override string ToString()
            {
                var title = WebUtility.HtmlEncode(_title);
                return $"<html><head><meta charset=\"utf-8\"><title>{title}</title></head><body>\n<h3>{title}</h3>\n{_body}</body></html>";
            }

            /// <summary>
            /// The page as text (an e-mail's body): one line per heading, paragraph and table row,
            /// cells separated by " | ".
            /// </summary>
            public static string Text(string html)
            {
                var text = System.Text.RegularExpressions.Regex.Replace(html, "<title>.*?</title>", string.Empty);
                text = System.Text.RegularExpressions.Regex.Replace(text, "</t[dh]>\\s*(?=<t[dh])", " | ");
                text = System.Text.RegularExpressions.Regex.Replace(text, "<[^>]+>", string.Empty);
                return string.Join(" / ", WebUtility.HtmlDecode(text).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0));
            }

            private void Row(string cell, string[] values)
            {
                _body.Append("<tr>");
                foreach (var value in values)
                {
                    _body.Append('<').Append(cell).Append('>').Append(WebUtility.HtmlEncode(value ?? string.Empty)).Append("</").Append(cell).Append('>');
                }

                _body.Append("</tr>\n");
            }
        }
    }
}
