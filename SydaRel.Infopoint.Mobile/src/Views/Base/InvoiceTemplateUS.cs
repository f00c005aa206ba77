#pragma warning disable 1591

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    #line hidden
    using System;
    using System.IO;
    using System.Linq;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorTemplatePreprocessor", "17.6.0.251")]
    public class InvoiceTemplateUS : InvoiceTemplateUSBase
    {
        public SydaRel.Infopoint.Mobile.ViewModels.Base.InvoiceViewModel Model { get; set; }

        public override void Execute()
        {
            WriteLiteral(@"<!DOCTYPE html>
<html>
<head>
    <title>Infopoint</title>
    <link href=""https://fonts.googleapis.com/css2?family=Open+Sans:wght@400;600;800&display=swap"" rel=""stylesheet"">
    <style type=""text/css"">
        body {
	        font-family: 'Open Sans', sans-serif;
	        font-size: 14px;
	        font-weight: 600;
        }

        .main-tbl {
	        width: 768px;
	        margin: auto;
        }

        table {
	        border-collapse: collapse;
	        width: 100%;
        }

        .tbl td {
	        border: 1px solid #605c5c;
	        padding: 0px;
	        vertical-align: top;
        }

        .p-a-0 {
	        padding: 0 !important;
        }

        .b-a-0 {
	        border: 0px solid !important;
        }

        .b-t-0 {
	        border-top: 0px solid !important;
        }

        .b-l-0 {
	        border-left: 0px solid !important;
        }

        .b-r-0 {
	        border-right: 0px solid !important;
        }

        .b-b-0 {
	        border-bottom: 0px solid !important;
        }

        .address-box {
	        width: 90%;
	        height: 80px;
        }

        input, textarea {
	        border: 1px solid #cccccc;
	        resize: none;
	        font-family: 'Open Sans', sans-serif;
	        font-size: 14px;
        }

        .b-a-0-tbl,
        .b-a-0-tbl td {
	        border: 0;
        }

        .p-a-1-tbl td {
	        padding: 5px;
        }

        h2 {
	        font-weight: 800;
	        font-size: 22px;
        }

        p {
	        padding: 0 10px;
        }

        th {
	        background: #605c5c;
	        font-weight: 600;
	        color: #ffffff !important;
        }

        a {
	        text-decoration: none;
        }

        .blue-text,
        .blue-text a,
        th {
	        color: #605c5c;
        }

        .m-a-0 {
	        margin: 0;
        }

        .m-b-0 {
	        margin-bottom: 0;
        }

        .m-t-0 {
	        margin-top: 0;
        }

        .address-text {
	        font-size: 12px;
        }

        .ft-text {
            font-size: 9px;
            font-weight: 400;
            margin: 0;
            padding: 0px 0;
            color: #ffffff;
        }

        .ft-text span:nth-child(2) {
	        font-weight: 600;
	        color: #ffea00;
        }

        .ft-text span:nth-child(3) {
	        font-weight: 600;
	        color: #00ffc0;
        }

        .infopoint-logo {
	        position: relative;
        }

        .freight-btl td:nth-child(2) .cnt-box,
        .freight-btl td:nth-child(3) .cnt-box {
	        width: 30px;
	        overflow: hidden;
	        display: inline-block;
	        white-space: nowrap;
        }

        .freight-btl td:nth-child(2) .cnt-box {
	        width: 100px;
        }

        .prize-sec	 {
	        font-size: 13px;
        }

        .amt-tag {
	        font-size: 18px;
	        font-weight: 600;
        }

        .net-amt span {
	        display: inline-block;
	        padding: 5px 20px;
	        font-size: 20px;
	        background-color: #79a13d;
	        color: #ffffff;
        }

        .net-amt span strong {
	        font-size: 32px;
	        font-weight: 600;
        }

        .infopoint-logo:after {
            content: """";
            width: 134px;
            height: 134px;
            background: url(");
            Write(Model.Business.LogoUrl);
            WriteLiteral(@") no-repeat; /* change the logo dynamically */
            display: inline-block;
            position: absolute;
            top: 30%;
            left: 40%;
            opacity: 0.2;
        }

        ");
            WriteLiteral(@"@media print {
          footer {page-break-after: always;}
        }
    </style>
</head>
<body>
    <table class=""main-tbl tbl"">
        <tr>
            <td style=""vertical-align: middle; text-align: center; padding: 0 20px"">
                <img");
            
            #line 238 "Views/Base/InvoiceTemplateUS.cshtml"
            WriteAttribute("src", " src=\"", "\"", Tuple.Create<string, object, bool>("", Model.Business.LogoUrl, false));

            
            #line default
            #line hidden
            
            #line 238 "Views/Base/InvoiceTemplateUS.cshtml"
            WriteAttribute("alt", " alt=\"", "\"", Tuple.Create<string, object, bool>("", Model.Business.CompanyName, false));

            
            #line default
            #line hidden
            WriteLiteral(@" width=""80"">
            </td>
            <td class=""blue-text"" style=""vertical-align: middle; text-align: center; width: 620px"">
                <h2 class=""m-b-0"" style=""color: #79a13d"">");
            
            #line 241 "Views/Base/InvoiceTemplateUS.cshtml"
                                                     Write(Model.Business.CompanyName);

            
            #line default
            #line hidden
            WriteLiteral("</h2>\r\n                <p class=\"m-a-0\"><strong>");
            
            #line 242 "Views/Base/InvoiceTemplateUS.cshtml"
                                     Write(Model.Business.Currency == "USD" ? "EIN" : "GSTIN");

            
            #line default
            #line hidden
            WriteLiteral(".: <span>");
            
            #line 242 "Views/Base/InvoiceTemplateUS.cshtml"
                                                             Write(Model.Business.RegistrationId);

            
            #line default
            #line hidden
            WriteLiteral(@"</span></strong></p>
                <p class=""m-t-0 address-text"">
                    <strong>Address : </strong>
                    <span>");
            
            #line 245 "Views/Base/InvoiceTemplateUS.cshtml"
                     Write(Model.Branch.Address);

            
            #line default
            #line hidden
            WriteLiteral(@"</span>
                </p>
                <table class=""b-a-0-tbl blue-text"">
                    <tr>
                        <td style=""width: 50%; padding: 10px"" align=""left"">
                            <a>
                                <img src=""Email.png"" style=""width: 14px;"" alt=""Email : ""> <span>");
            
            #line 250 "Views/Base/InvoiceTemplateUS.cshtml"
                                                                                       Write(Model.Branch.ContactEmailId);

            
            #line default
            #line hidden
            WriteLiteral(@"</span>
                            </a>
                        </td>
                        <td style=""width: 50%; padding: 10px"" align=""right"">
                            <a>
                                <img src=""Phone.png"" style=""width: 14px;"" alt=""Phone : ""> <span>");
            
            #line 255 "Views/Base/InvoiceTemplateUS.cshtml"
                                                                                        Write(Model.Branch.ContactPhoneNumber);

            
            #line default
            #line hidden
            WriteLiteral(@"</span>
                            </a>
                        </td>
                    </tr>
                </table>
            </td>
        </tr>
        <tr>
            <td colspan=""2"">
                <table class=""b-a-0-tbl"">
                    <tr>
");
            WriteLiteral("\r\n                        <td style=\"width: 60%\">\r\n                            <table>\r\n                                <tr>\r\n");
            
            #line 274 "Views/Base/InvoiceTemplateUS.cshtml"
                                     if (Model.Customer != null)
                                    {
            
            #line default
            #line hidden
            WriteLiteral(@"                                        <td colspan=""2""><p><span class=""blue-text"">To :</span> <br> <textarea name="""" class=""address-box"">");
            
            #line 276 "Views/Base/InvoiceTemplateUS.cshtml"
                                                                                                                                                                       Write(Model.Customer?.UserName);

            
            #line default
            #line hidden
            WriteLiteral(" &#10; ");
            
            #line 276 "Views/Base/InvoiceTemplateUS.cshtml"
                                                                                                                                                                                                                Write(Model.Customer?.Locality);

            
            #line default
            #line hidden
            WriteLiteral(" &#10; ");
            
            #line 276 "Views/Base/InvoiceTemplateUS.cshtml"
                                                                                                                                                                                                                                                        Write(Model.Customer?.MobileNumber);

            
            #line default
            #line hidden
            WriteLiteral("</textarea> </p></td>\r\n");
            
            #line 277 "Views/Base/InvoiceTemplateUS.cshtml"
                                    }

            
            #line default
            #line hidden
            WriteLiteral(@"                                </tr>
                            </table>
                        </td>
                        <td style=""vertical-align: middle;"">
                            <table>
                                <tr>
");
            
            #line 283 "Views/Base/InvoiceTemplateUS.cshtml"
                                     if (Model.Customer != null)
                                    {
            
            #line default
            #line hidden
            WriteLiteral(@"                                        <td><p style=""margin: 6px 0;""><span class=""blue-text"">Customer Id :</span> <input type=""text"" name="""" style=""width: 60%; float: right;"" value=""");
            
            #line 285 "Views/Base/InvoiceTemplateUS.cshtml"
                                                                                                                                                              Write(Model.Customer?.CustomerId);

            
            #line default
            #line hidden
            WriteLiteral("\"> </p></td>\r\n");
            
            #line 286 "Views/Base/InvoiceTemplateUS.cshtml"
                                    }

            
            #line default
            #line hidden
            WriteLiteral("                                </tr>\r\n                                <tr>\r\n                                    <td><p style=\"margin: 6px 0;\"><span class=\"blue-text\">Invoice No :</span> <input type=\"text\" name=\"\" style=\"width: 60%; float: right;\"");
            
            #line 289 "Views/Base/InvoiceTemplateUS.cshtml"
            WriteAttribute("value", " value=\"", "\"", Tuple.Create<string, object, bool>("", Model.Visit.InvoiceNumber, false));

            
            #line default
            #line hidden
            WriteLiteral(@"> </p></td>
                                </tr>
                                <tr>
                                    <td><p style=""margin: 6px 0;""><span class=""blue-text"">Invoice Date :</span> <input type=""text"" name="""" style=""width: 60%; float: right;"" value=""");
            
            #line 292 "Views/Base/InvoiceTemplateUS.cshtml"
                                                                                                                                                                                                      Write(Model.Visit.CheckOut.ToString("MMM dd, yyyy"));

            
            #line default
            #line hidden
            WriteLiteral(@"""> </p></td>
                                </tr>
                                <tr>
                                    <td><p style=""margin: 6px 0;""><span class=""blue-text"">Invoice Time :</span> <input type=""text"" name="""" style=""width: 60%; float: right;"" value=""");
            
            #line 295 "Views/Base/InvoiceTemplateUS.cshtml"
                                                                                                                                                                                                      Write(Model.Visit.CheckOut.ToString("HH:mm"));

            
            #line default
            #line hidden
            WriteLiteral(@"""> </p></td>
                                </tr>
                            </table>
                        </td>
                    </tr>
                </table>
            </td>
        </tr>
        <tr>
            <td colspan=""2"" style=""border-bottom: 0;"" class=""infopoint-logo"">
                <table style=""height: 350px"">
                    <tr>
                        <th style=""height: 30px; width: 40px;"">#</th>
                        <th style=""width: 40%"">Description</th>
                        <th style=""width: 60px"">Qty</th>
                        <th style=""width: 100px"">Rate</th>
                        <th style=""width: 100px"">Discount</th>
                        <th style=""width: 100px"">Amount</th>
                    </tr>
");
            
            #line 314 "Views/Base/InvoiceTemplateUS.cshtml"
                     foreach (var consumable in this.Model.Visit.ServiceItems)
                    {

            
            #line default
            #line hidden
            WriteLiteral("        <tr>\r\n            <td contenteditable=\"true\" class=\"b-l-0\" style=\"padding: 10px 0; text-align: center;\">");
            
            #line 317 "Views/Base/InvoiceTemplateUS.cshtml"
                                                                                                Write(consumable.Sequence);

            
            #line default
            #line hidden
            WriteLiteral("</td>\r\n            <td contenteditable=\"true\" style=\"padding: 10px 5px;\">");
            
            #line 318 "Views/Base/InvoiceTemplateUS.cshtml"
                                                             Write(consumable.Description);

            
            #line default
            #line hidden
            WriteLiteral("</td>\r\n            <td contenteditable=\"true\" style=\"padding: 10px 5px; text-align: center;\">");
            
            #line 319 "Views/Base/InvoiceTemplateUS.cshtml"
                                                                                      Write(consumable.Quantity.ToString("0"));

            
            #line default
            #line hidden
            WriteLiteral("</td>\r\n            <td contenteditable=\"true\" style=\"padding: 10px 5px; text-align: right;\">");
            
            #line 320 "Views/Base/InvoiceTemplateUS.cshtml"
                                                                                     Write(consumable.Price.ToString("C2"));

            
            #line default
            #line hidden
            WriteLiteral(" </td>\r\n            <td contenteditable=\"true\" style=\"padding: 10px 5px; text-align: right;\">");
            
            #line 321 "Views/Base/InvoiceTemplateUS.cshtml"
                                                                                     Write(consumable.DiscountTotal.ToString("C2"));

            
            #line default
            #line hidden
            WriteLiteral(" </td>\r\n            <td contenteditable=\"true\" style=\"padding: 10px 5px; text-align: right;\">");
            
            #line 322 "Views/Base/InvoiceTemplateUS.cshtml"
                                                                                     Write((consumable.TotalPrice - consumable.DiscountTotal).ToString("C2"));

            
            #line default
            #line hidden
            WriteLiteral(" </td>\r\n        </tr>\r\n");
            
            #line 324 "Views/Base/InvoiceTemplateUS.cshtml"
                    }

            
            #line default
            #line hidden
            WriteLiteral("                    <tr>\r\n                        <td colspan=\"5\" class=\"prize-sec\" style=\"text-align: right; height: 20px; border: 0;\"><p style=\"margin: 0;\" class=\"blue-text\"><strong class=\"amt-tag\">");
            
            #line 326 "Views/Base/InvoiceTemplateUS.cshtml"
                                                                                                                                                                                                    Write(this.Model.Visit.ServiceItems.Sum(c => c.DiscountTotal).ToString("C2"));

            
            #line default
            #line hidden
            WriteLiteral("</strong></p></td>\r\n                        <td style=\"border: 0;text-align: right; padding: 0px 5px;\"><strong class=\"amt-tag\">");
            
            #line 327 "Views/Base/InvoiceTemplateUS.cshtml"
                                                                                                       Write(this.Model.Visit.Spend.ToString("C2"));

            
            #line default
            #line hidden
            WriteLiteral(" </strong></td>\r\n                    </tr>\r\n                </table>\r\n            </td>\r\n        </tr>\r\n        <tr>\r\n            <td style=\"width: 50%; vertical-align: bottom;\" class=\"b-r-0 b-t-0\">\r\n                <p><strong>");
            
            #line 334 "Views/Base/InvoiceTemplateUS.cshtml"
                       Write(Model.Branch.CountryCode == "+91" ? Helpers.Utils.ToIndianRupees(this.Model.Visit.PaymentAmount, true) : String.Empty);

            
            #line default
            #line hidden
            WriteLiteral("</strong></p>\r\n                <p><span class=\"blue-text\">Remarks :</span> <br> <textarea name=\"\" class=\"address-box\">");
            
            #line 335 "Views/Base/InvoiceTemplateUS.cshtml"
                                                                                                                                   Write(this.Model.Visit.Comments);

            
            #line default
            #line hidden
            WriteLiteral(@"</textarea> </p>
            </td>
            <td align=""right"" class=""prize-sec b-l-0 b-t-0"">
                <p class=""blue-text"">Total Discount : <strong class=""amt-tag"">");
            
            #line 337 "Views/Base/InvoiceTemplateUS.cshtml"
                                                                         Write(this.Model.Visit.Discount.ToString("C2"));

            
            #line default
            #line hidden
            WriteLiteral("</strong></p>\r\n                <p class=\"blue-text\">Sub total after Discount : <strong class=\"amt-tag\">");
            
            #line 338 "Views/Base/InvoiceTemplateUS.cshtml"
                                                                                  Write((this.Model.Visit.Spend - this.Model.Visit.Discount).ToString("C2"));

            
            #line default
            #line hidden
            WriteLiteral("</strong></p>\r\n                <p class=\"blue-text\">Tax : <strong class=\"amt-tag\">");
            
            #line 339 "Views/Base/InvoiceTemplateUS.cshtml"
                                                             Write(this.Model.Visit.Tax.ToString("C2"));

            
            #line default
            #line hidden
            WriteLiteral("</strong></p>\r\n                <p class=\"blue-text\">Tips : <strong class=\"amt-tag\">");
            
            #line 340 "Views/Base/InvoiceTemplateUS.cshtml"
                                                              Write(this.Model.Visit.Tip.ToString("C2"));

            
            #line default
            #line hidden
            WriteLiteral("</strong></p>\r\n");
            
            #line 341 "Views/Base/InvoiceTemplateUS.cshtml"
                 if (this.Model.Visit.IncludeFees)
                {

            
            #line default
            #line hidden
            WriteLiteral("                    <p class=\"blue-text\">Processing Fees : <strong class=\"amt-tag\">");
            
            #line 343 "Views/Base/InvoiceTemplateUS.cshtml"
                                                                                     Write(this.Model.Visit.Fees.ToString("C2"));

            
            #line default
            #line hidden
            WriteLiteral("</strong></p>");
            
            #line 344 "Views/Base/InvoiceTemplateUS.cshtml"
                }

            
            #line default
            #line hidden
            WriteLiteral("                <p class=\"blue-text net-amt\"><span>Net Amount: <strong>");
            
            #line 345 "Views/Base/InvoiceTemplateUS.cshtml"
                                                                 Write(this.Model.Visit.PaymentAmount.ToString("C2"));

            
            #line default
            #line hidden
            WriteLiteral(@"</strong></span></p>
            </td>
        </tr>
    </table>
    <footer style=""margin:0;padding:0;"">
        <div align=""center"" style=""margin:0;padding:0;background: #605c5c"">
            <p class=""ft-text"">Powered by Infopoint</p>
        </div>
    </footer>
</body>
</html>");
        }
    }
}
#pragma warning restore 1591
