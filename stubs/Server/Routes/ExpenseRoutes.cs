// Stand-in for the app's backend server: the Expense routes of the expense screens (the list of a
// date range, the jobcards an expense can be linked to, saving and voiding an expense with its new
// category, and the receipt photos, kept beside the data file with the vehicle photos).

using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Routes
{
    /// <summary>
    /// Expenses are Expense documents of the business, in the branch the app sends.
    /// </summary>
    public sealed class ExpenseRoutes
    {
        private const string PhotosPath = "/photos/";

        private readonly ServerContext _context;

        public ExpenseRoutes(ServerContext context)
        {
            _context = context;
        }

        /// <summary>
        /// The folder beside the data file where uploaded photos are kept (served at /photos/).
        /// </summary>
        private string PhotosFolder => Path.Combine(Path.GetDirectoryName(Path.GetFullPath(_context.Store.FilePath)), "photos");

        public void Map(IEndpointRouteBuilder routes)
        {
            routes.MapGet("/Expense/GetExpenseListByDateFilter", httpContext => ServeGet(httpContext, ExpensesOfRange));
            routes.MapGet("/Expense/GetJobCardByStatus", httpContext => ServeGet(httpContext, JobcardsByStatus));
            routes.MapService(_context, "/Expense/SaveExpense", RouteAccess.Session, SaveExpense);
            routes.MapService(_context, "/Expense/UploadExpenseDocuments", RouteAccess.Session, UploadDocument);
            routes.MapService(_context, "/Expense/RemoveExpenseDocuments", RouteAccess.Session, RemoveDocument);
        }

        /// <summary>
        /// A GET the app reads as the ServiceResponse itself; it takes only a session token.
        /// </summary>
        private async Task ServeGet(HttpContext httpContext, Func<string, IQueryCollection, ServiceReply> handler)
        {
            var userId = _context.Tokens.ValidateSessionToken(ServiceEndpoints.BearerToken(httpContext.Request));
            if (userId == null || _context.Store.FindUser(userId) == null)
            {
                _context.Log($"{httpContext.Request.Path} -> 401");
                httpContext.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }

            var businessId = httpContext.Request.Query["businessId"].ToString();
            var reply = _context.MayUserUseBusiness(userId, businessId) ? handler(businessId, httpContext.Request.Query) : ServiceReply.Refuse("You do not have access to this business.");
            _context.Log($"{httpContext.Request.Path} user={userId} business={businessId} -> {(reply.Error ? "refused: " + reply.ErrorMessage : "ok")}");
            httpContext.Response.ContentType = "application/json; charset=utf-8";
            await httpContext.Response.WriteAsync(reply.ToJson());
        }

        /// <summary>
        /// The business's expenses dated from expenseStartDate to expenseEndDate (UTC), every
        /// status; the app keeps the ones the user's role may see.
        /// </summary>
        private ServiceReply ExpensesOfRange(string businessId, IQueryCollection query)
        {
            var start = ReportRoutes.ParseUtc(query["expenseStartDate"].ToString()) ?? DateTime.MinValue;
            var end = ReportRoutes.ParseUtc(query["expenseEndDate"].ToString()) ?? DateTime.MaxValue;
            var expenses = _context.Store.InBusiness(nameof(Expense), businessId)
                .Where(d =>
                {
                    var expense = Json.ToTyped<Expense>(d);
                    var date = Json.ToUtc(expense.ExpenseDateUtc);
                    return !expense.Deleted && date >= start && date <= end;
                });

            return ServiceReply.Ok(new JObject { [nameof(ExpenseSearchResponse.ExpenseList)] = new JArray(expenses) });
        }

        /// <summary>
        /// The branch's jobcards (visits with a jobcard number) of the asked status.
        /// </summary>
        private ServiceReply JobcardsByStatus(string businessId, IQueryCollection query)
        {
            var branchId = query["branchId"].ToString();
            var status = query["status"].ToString();
            var jobcards = _context.Store.InBusiness(nameof(CustomerVisit), businessId)
                .Where(d => !string.IsNullOrEmpty(d.Value<string>(nameof(CustomerVisit.JobcardNumber)))
                    && d.Value<string>(nameof(CustomerVisit.BranchId)) == branchId
                    && string.Equals(d.Value<string>(nameof(CustomerVisit.Status)), status, StringComparison.OrdinalIgnoreCase));

            return ServiceReply.Ok(new JObject { [nameof(CustomerVisitResponse.CustomerVisitList)] = new JArray(jobcards) });
        }

        /// <summary>
        /// A request with no expense id records a new expense (its new category joins the
        /// business's categories); one with an id changes that expense's status (Void). Answers
        /// the business's categories.
        /// </summary>
        private ServiceReply SaveExpense(ServiceCall call)
        {
            var request = call.DataAs<ExpenseRequest>() ?? new ExpenseRequest();
            var businessDocument = _context.Business(call.BusinessId);
            if (businessDocument == null || !_context.MayUseBusiness(call, call.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            Expense expense;
            if (string.IsNullOrWhiteSpace(request.ExpenseId))
            {
                var user = Json.ToTyped<UserProfile>(_context.SessionUser(call));
                expense = new Expense
                {
                    Id = Guid.NewGuid().ToString("N"),
                    BusinessId = call.BusinessId,
                    BranchId = string.IsNullOrEmpty(call.BranchId) ? user.BranchId : call.BranchId,
                    CreatedByUserId = user.Id,
                    CreatedDT = DateTime.UtcNow,
                    ExpenseDateUtc = Json.ToUtc(request.ExpenseDate),
                    Amount = request.Amount,
                    Description = request.Description,
                    Category = request.Category,
                    JobCardId = request.JobCardId,
                    ExpenseImageData = request.ExpenseImageData,
                    UserName = request.UserName,
                    Status = request.Status
                };
            }
            else
            {
                expense = Json.ToTyped<Expense>(_context.Store.Find(nameof(Expense), call.BusinessId, request.ExpenseId));
                if (expense == null)
                {
                    return ServiceReply.Ok(new ExpenseResponse { IsResponseSaved = false });
                }

                expense.Status = request.Status;
            }

            expense.LastModifiedDT = DateTime.UtcNow;
            _context.Store.Upsert(nameof(Expense), (JObject)Json.FromTyped(expense));

            var business = Json.ToTyped<BusinessEntity>(businessDocument);
            if (request.IsNewCategory && !string.IsNullOrWhiteSpace(request.Category) && !business.ExpenseCategories.Contains(request.Category))
            {
                business.ExpenseCategories.Add(request.Category);
                businessDocument[nameof(BusinessEntity.ExpenseCategories)] = new JArray(business.ExpenseCategories);
                _context.Store.Upsert(nameof(BusinessEntity), businessDocument);
            }

            return ServiceReply.Ok(new ExpenseResponse { IsResponseSaved = true, Expense = expense, AllCategories = business.ExpenseCategories });
        }

        /// <summary>
        /// Keeps the base64 receipt photo as a file and answers its address on this server.
        /// </summary>
        private ServiceReply UploadDocument(ServiceCall call)
        {
            var request = call.DataAs<UploadDocumentsRequest>() ?? new UploadDocumentsRequest();
            byte[] bytes;
            try
            {
                bytes = Convert.FromBase64String(request.DocumentImageData ?? string.Empty);
            }
            catch (FormatException)
            {
                return ServiceReply.Refuse("The image is not readable.");
            }

            if (bytes.Length == 0)
            {
                return ServiceReply.Refuse("The image is empty.");
            }

            Directory.CreateDirectory(PhotosFolder);
            var name = "expense-" + Guid.NewGuid().ToString("N") + ".jpg";
            File.WriteAllBytes(Path.Combine(PhotosFolder, name), bytes);

            return ServiceReply.Ok(new UploadDocumentsResponse { DocumentImageUrl = _context.Url + PhotosPath + name });
        }

        /// <summary>
        /// Removes a receipt photo this server keeps, by its address.
        /// </summary>
        private ServiceReply RemoveDocument(ServiceCall call)
        {
            var request = call.DataAs<DeletePhotoRequest>() ?? new DeletePhotoRequest();
            var name = Path.GetFileName(request.ImageUrl ?? string.Empty);
            var file = Path.Combine(PhotosFolder, name);
            var kept = (request.ImageUrl ?? string.Empty).StartsWith(_context.Url + PhotosPath + "expense-", StringComparison.Ordinal) && File.Exists(file);
            if (kept)
            {
                File.Delete(file);
            }

            return ServiceReply.Ok(new DeletePhotoResponse { IsDeleted = kept });
        }
    }
}
