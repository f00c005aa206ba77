namespace SydaRel.Infopoint.Mobile.Views.Base
{
#line 1 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
using System;

#line default
#line hidden
#line 2 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
using System.Linq;

#line default
#line hidden
#line 3 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
using SydaRel.Infopoint.Mobile.Helpers;

#line default
#line hidden
    using System;
    using System.Linq;

#line 1 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
using SydaRel.Infopoint.Mobile.ViewModels.Base;

#line default
#line hidden
    
    #line 5 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorTemplatePreprocessor", "17.6.0.251")]
    public class InvoiceTemplateIN : InvoiceTemplateINBase
    {
#line hidden

#line 7 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
 
    public InvoiceViewModel Model { get; set; }


#line default
#line hidden
#line 12 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
 
    public override void Execute()
    {

#line default
#line hidden

WriteLiteral("<!DOCTYPE html>\r\n<html>\r\n<head>\r\n    <title>Infopoint</title>\r\n    <link");

WriteLiteral(" href=\"https://fonts.googleapis.com/css2?family=Open+Sans:wght@400;600;800&display=swap" +
"\"");

WriteLiteral(" rel=\"stylesheet\"");

WriteLiteral(">\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n        body {\r\n            font-family: \'Open Sans\', sans-serif;\r\n            font-" +
"size: 14px;\r\n            font-weight: 600;\r\n        }\r\n\r\n        .main-tbl {\r\n      " +
"      width: 768px;\r\n            margin: auto;\r\n        }\r\n\r\n        table {\r\n         " +
"   border-collapse: collapse;\r\n            width: 100%;\r\n        }\r\n\r\n        .tbl td {\r\n  " +
"          border: 1px solid #605c5c;\r\n            padding: 0px;\r\n            vertical-align: " +
"top;\r\n        }\r\n\r\n        .p-a-0 {\r\n            padding: 0 !important;\r\n        }\r\n\r\n  " +
"      .b-a-0 {\r\n            border: 0px solid !important;\r\n        }\r\n\r\n        .b-t-0 {\r\n  " +
"          border-top: 0px solid !important;\r\n        }\r\n\r\n        .b-l-0 {\r\n            border-" +
"left: 0px solid !important;\r\n        }\r\n\r\n        .b-r-0 {\r\n            border-right: 0px s" +
"olid !important;\r\n        }\r\n\r\n        .b-b-0 {\r\n            border-bottom: 0px solid !impor" +
"tant;\r\n        }\r\n\r\n        .address-box {\r\n            width: 90%;\r\n            height: 80" +
"px;\r\n        }\r\n\r\n        input, textarea {\r\n            border: 1px solid #cccccc;\r\n       " +
"     resize: none;\r\n            font-family: \'Open Sans\', sans-serif;\r\n            font-size: 14p" +
"x;\r\n        }\r\n\r\n        .b-a-0-tbl,\r\n        .b-a-0-tbl td {\r\n            border: 0;\r\n        " +
"}\r\n\r\n        .p-a-1-tbl td {\r\n            padding: 5px;\r\n        }\r\n\r\n        h2 {\r\n          " +
"  font-weight: 800;\r\n            font-size: 22px;\r\n        }\r\n\r\n        p {\r\n            padd" +
"ing: 0 10px;\r\n        }\r\n\r\n        th {\r\n            background: #605c5c;\r\n            font-" +
"weight: 600;\r\n            color: #ffffff !important;\r\n        }\r\n\r\n        a {\r\n            te" +
"xt-decoration: none;\r\n        }\r\n\r\n        .blue-text,\r\n        .blue-text a,\r\n        th {\r\n" +
"            color: #605c5c;\r\n        }\r\n\r\n        .m-a-0 {\r\n            margin: 0;\r\n        }" +
"\r\n\r\n        .m-b-0 {\r\n            margin-bottom: 0;\r\n        }\r\n\r\n        .m-t-0 {\r\n         " +
"   margin-top: 0;\r\n        }\r\n\r\n        .address-text {\r\n            font-size: 12px;\r\n      " +
"  }\r\n\r\n        .ft-text {\r\n            font-size: 9px;\r\n            font-weight: 400;\r\n       " +
"     margin: 0;\r\n            padding: 0px 0;\r\n            color: #ffffff;\r\n        }\r\n\r\n      " +
"      .ft-text span:nth-child(2) {\r\n                font-weight: 600;\r\n                color: #" +
"ffea00;\r\n            }\r\n\r\n            .ft-text span:nth-child(3) {\r\n                font-weight" +
": 600;\r\n                color: #00ffc0;\r\n            }\r\n\r\n        .infopoint-logo {\r\n      " +
"      position: relative;\r\n        }\r\n\r\n        .freight-btl td:nth-child(2) .cnt-box,\r\n      " +
"  .freight-btl td:nth-child(3) .cnt-box {\r\n            width: 30px;\r\n            overflow: " +
"hidden;\r\n            display: inline-block;\r\n            white-space: nowrap;\r\n        }\r\n\r" +
"\n        .freight-btl td:nth-child(2) .cnt-box {\r\n            width: 100px;\r\n        }\r\n\r\n    " +
"    .prize-sec {\r\n            font-size: 13px;\r\n        }\r\n\r\n        .amt-tag {\r\n            " +
"font-size: 18px;\r\n            font-weight: 600;\r\n        }\r\n\r\n        .net-amt span {\r\n      " +
"      display: inline-block;\r\n            padding: 5px 20px;\r\n            font-size: 20px;\r\n    " +
"        background-color: #79a13d;\r\n            color: #ffffff;\r\n        }\r\n\r\n            .ne" +
"t-amt span strong {\r\n                font-size: 32px;\r\n                font-weight: 600;\r\n      " +
"      }\r\n\r\n        ");

WriteLiteral("@media print {\r\n            input,\r\n            textarea {\r\n                border: 0" +
";\r\n            }\r\n        }\r\n    </style>\r\n</head>\r\n<body>\r\n    <table");

WriteLiteral(" class=\"main-tbl tbl\"");

WriteLiteral(">\r\n        <tr>\r\n            <td");

WriteLiteral(" style=\"vertical-align: middle; text-align: center; padding: 0 20px\"");

WriteLiteral(">\r\n                <img");

WriteAttribute("src", " src=\"", "\"", new System.Tuple<string, object, bool>[]{System.Tuple.Create<string, object, bool>("", (object)Model.Business.LogoUrl, false)
});

WriteAttribute("alt", " alt=\"", "\"", new System.Tuple<string, object, bool>[]{System.Tuple.Create<string, object, bool>("", (object)Model.Business.CompanyName, false)
});

WriteLiteral(" width=\"80\"");

WriteLiteral(">\r\n            </td>\r\n            <td");

WriteLiteral(" class=\"blue-text\"");

WriteLiteral(" style=\"vertical-align: middle; text-align: center; width: 620px\"");

WriteLiteral(">\r\n                <h2");

WriteLiteral(" class=\"m-b-0\"");

WriteLiteral(" style=\"color: #79a13d\"");

WriteLiteral(">");

#line 156 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                        Write(Model.Business.CompanyName);

#line default
#line hidden

WriteLiteral("</h2>\r\n                <p");

WriteLiteral(" class=\"m-a-0\"");

WriteLiteral("><strong>");

#line 157 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                    Write(Model.Business.Currency == "USD" ? "EIN" : "GSTIN");

#line default
#line hidden

WriteLiteral(".: <span>");

#line 157 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                                          Write(Model.Business.RegistrationId);

#line default
#line hidden

WriteLiteral("</span></strong></p>\r\n                <p");

WriteLiteral(" class=\"m-t-0 address-text\"");

WriteLiteral(">\r\n                    <strong>Address : </strong>\r\n                    <span>");

#line 160 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                           Write(Model.Branch.Address);

#line default
#line hidden

WriteLiteral("</span>\r\n                </p>\r\n                <table");

WriteLiteral(" class=\"b-a-0-tbl blue-text\"");

WriteLiteral(">\r\n                    <tr>\r\n                        <td");

WriteLiteral(" style=\"width: 50%; padding: 10px\"");

WriteLiteral(" align=\"left\"");

WriteLiteral(">\r\n                            <a>\r\n                                <img");

WriteLiteral(" src=\"Email.png\"");

WriteLiteral(" style=\"width: 14px;\"");

WriteLiteral(" alt=\"Email : \"");

WriteLiteral("> <span>");

#line 167 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                       Write(Model.Branch.ContactEmailId);

#line default
#line hidden

WriteLiteral("</span>\r\n                            </a>\r\n                        </td>\r\n           " +
"             <td");

WriteLiteral(" style=\"width: 50%; padding: 10px\"");

WriteLiteral(" align=\"right\"");

WriteLiteral(">\r\n                            <a>\r\n                                <img");

WriteLiteral(" src=\"Phone.png\"");

WriteLiteral(" style=\"width: 14px;\"");

WriteLiteral(" alt=\"Phone : \"");

WriteLiteral("> <span>");

#line 174 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                       Write(Model.Branch.ContactPhoneNumber);

#line default
#line hidden

WriteLiteral("</span>\r\n                            </a>\r\n                        </td>\r\n          " +
"          </tr>\r\n                </table>\r\n            </td>\r\n        </tr>\r\n        <tr" +
">\r\n            <td");

WriteLiteral(" colspan=\"2\"");

WriteLiteral(">\r\n                <table");

WriteLiteral(" class=\"b-a-0-tbl\"");

WriteLiteral(">\r\n                    <tr>\r\n                        <td");

WriteLiteral(" style=\"width: 60%\"");

WriteLiteral(">\r\n                            <table>\r\n                                <tr>\r\n   " +
"                                 <td");

WriteLiteral(" colspan=\"2\"");

WriteLiteral("><p><span");

WriteLiteral(" class=\"blue-text\"");

WriteLiteral(">To :</span> <br> <textarea");

WriteLiteral(" name=\"\"");

WriteLiteral(" class=\"address-box\"");

WriteLiteral(">");

#line 195 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                                                                        Write(Model.Customer.UserName);

#line default
#line hidden

WriteLiteral(" &#10; ");

#line 195 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                                                                                                  Write(Model.Customer.Locality);

#line default
#line hidden

WriteLiteral(" &#10; ");

#line 195 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                                                                                                                              Write(Model.Customer.MobileNumber);

#line default
#line hidden

WriteLiteral("</textarea> </p></td>\r\n                                </tr>\r\n                      " +
"      </table>\r\n                        </td>\r\n                        <td");

WriteLiteral(" style=\"vertical-align: middle;\"");

WriteLiteral(">\r\n                            <table>\r\n                                <tr>\r\n   " +
"                                 <td><p");

WriteLiteral(" style=\"margin: 6px 0;\"");

WriteLiteral("><span");

WriteLiteral(" class=\"blue-text\"");

WriteLiteral(">Customer Id :</span> <input");

WriteLiteral(" type=\"text\"");

WriteLiteral(" name=\"\"");

WriteLiteral(" style=\"width: 60%; float: right;\"");

WriteAttribute("value", " value=\"", "\"", new System.Tuple<string, object, bool>[]{System.Tuple.Create<string, object, bool>("", (object)Model.Customer.CustomerId, false)
});

WriteLiteral("> </p></td>\r\n                                </tr>\r\n                                <tr>\r" +
"\n                                    <td><p");

WriteLiteral(" style=\"margin: 6px 0;\"");

WriteLiteral("><span");

WriteLiteral(" class=\"blue-text\"");

WriteLiteral(">Invoice No :</span> <input");

WriteLiteral(" type=\"text\"");

WriteLiteral(" name=\"\"");

WriteLiteral(" style=\"width: 60%; float: right;\"");

WriteAttribute("value", " value=\"", "\"", new System.Tuple<string, object, bool>[]{System.Tuple.Create<string, object, bool>("", (object)Model.Visit.InvoiceNumber, false)
});

WriteLiteral("> </p></td>\r\n                                </tr>\r\n                                <tr>\r" +
"\n                                    <td><p");

WriteLiteral(" style=\"margin: 6px 0;\"");

WriteLiteral("><span");

WriteLiteral(" class=\"blue-text\"");

WriteLiteral(">Invoice Date :</span> <input");

WriteLiteral(" type=\"text\"");

WriteLiteral(" name=\"\"");

WriteLiteral(" style=\"width: 60%; float: right;\"");

WriteAttribute("value", " value=\"", "\"", new System.Tuple<string, object, bool>[]{System.Tuple.Create<string, object, bool>("", (object)Model.Visit.CheckOut.ToString("MMM dd, yyyy"), false)
});

WriteLiteral("> </p></td>\r\n                                </tr>\r\n                                <tr>\r" +
"\n                                    <td><p");

WriteLiteral(" style=\"margin: 6px 0;\"");

WriteLiteral("><span");

WriteLiteral(" class=\"blue-text\"");

WriteLiteral(">Invoice Time :</span> <input");

WriteLiteral(" type=\"text\"");

WriteLiteral(" name=\"\"");

WriteLiteral(" style=\"width: 60%; float: right;\"");

WriteAttribute("value", " value=\"", "\"", new System.Tuple<string, object, bool>[]{System.Tuple.Create<string, object, bool>("", (object)Model.Visit.CheckOut.ToString("HH:mm"), false)
});

WriteLiteral("> </p></td>\r\n                                </tr>\r\n                            </table>" +
"\r\n                        </td>\r\n                    </tr>\r\n                </table>\r\n" +
"            </td>\r\n        </tr>\r\n        <tr>\r\n            <td");

WriteLiteral(" colspan=\"2\"");

WriteLiteral(" style=\"border-bottom: 0;\"");

WriteLiteral(" class=\"infopoint-logo\"");

WriteLiteral(">\r\n                <table");

WriteLiteral(" style=\"height: 350px\"");

WriteLiteral(">\r\n                    <tr>\r\n                        <th");

WriteLiteral(" style=\"height: 30px; width: 40px;\"");

WriteLiteral(">#</th>\r\n                        <th");

WriteLiteral(" style=\"width: 40%\"");

WriteLiteral(">Description</th>\r\n                        <th");

WriteLiteral(" style=\"width: 60px\"");

WriteLiteral(">Qty</th>\r\n                        <th");

WriteLiteral(" style=\"width: 100px\"");

WriteLiteral(">Rate</th>\r\n                        <th");

WriteLiteral(" style=\"width: 100px\"");

WriteLiteral(">HSN</th>\r\n                        <th");

WriteLiteral(" style=\"width: 100px\"");

WriteLiteral(">Tax</th>\r\n                        <th");

WriteLiteral(" style=\"width: 100px\"");

WriteLiteral(">Discount</th>\r\n                        <th");

WriteLiteral(" style=\"width: 100px\"");

WriteLiteral(">Amount</th>\r\n                    </tr>\r\n");

#line 254 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                     foreach (var d in Model.Visit.ServiceItems)
                    {

#line default
#line hidden

WriteLiteral("                        <tr>\r\n                            <td");

WriteLiteral(" contenteditable=\"true\"");

WriteLiteral(" class=\"b-l-0\"");

WriteLiteral(" style=\"padding: 10px 0; text-align: center;\"");

WriteLiteral(">");

#line 256 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                                               Write(d.Sequence);

#line default
#line hidden

WriteLiteral("</td>\r\n                            <td");

WriteLiteral(" contenteditable=\"true\"");

WriteLiteral(" style=\"padding: 10px 5px;\"");

WriteLiteral(">");

#line 257 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                       Write(d.Description);

#line default
#line hidden

WriteLiteral("</td>\r\n                            <td");

WriteLiteral(" contenteditable=\"true\"");

WriteLiteral(" style=\"padding: 10px 5px; text-align: center;\"");

WriteLiteral(">");

#line 258 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                                          Write(d.Quantity.ToString("0"));

#line default
#line hidden

WriteLiteral("</td>\r\n                            <td");

WriteLiteral(" contenteditable=\"true\"");

WriteLiteral(" style=\"padding: 10px 5px; text-align: right;\"");

WriteLiteral(">");

#line 259 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                                       Write(d.Price.ToString("C2"));

#line default
#line hidden

WriteLiteral(" </td>\r\n                            <td");

WriteLiteral(" contenteditable=\"true\"");

WriteLiteral(" style=\"padding: 10px 5px; text-align: right;\"");

WriteLiteral(">");

#line 260 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                                       Write(d.ProductHSN);

#line default
#line hidden

WriteLiteral("</td>\r\n                            <td");

WriteLiteral(" contenteditable=\"true\"");

WriteLiteral(" style=\"padding: 10px 5px; text-align: right;\"");

WriteLiteral(">");

#line 261 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                                       Write((d.TaxPercent / 100m).ToString("P01"));

#line default
#line hidden

WriteLiteral(" </td>\r\n                            <td");

WriteLiteral(" contenteditable=\"true\"");

WriteLiteral(" style=\"padding: 10px 5px; text-align: right;\"");

WriteLiteral(">");

#line 262 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                                       Write(d.DiscountTotal.ToString("C2"));

#line default
#line hidden

WriteLiteral(" </td>\r\n                            <td");

WriteLiteral(" contenteditable=\"true\"");

WriteLiteral(" style=\"padding: 10px 5px; text-align: right;\"");

WriteLiteral(">");

#line 263 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                                       Write((d.TotalPrice - d.DiscountTotal).ToString("C2"));

#line default
#line hidden

WriteLiteral(" </td>\r\n                        </tr>\r\n");

#line 265 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                    }

#line default
#line hidden

WriteLiteral("                    <tr>\r\n                        <td");

WriteLiteral(" colspan=\"7\"");

WriteLiteral(" class=\"prize-sec\"");

WriteLiteral(" style=\"text-align: right; height: 20px; border: 0;\"");

WriteLiteral("><p");

WriteLiteral(" style=\"margin: 0;\"");

WriteLiteral(" class=\"blue-text\"");

WriteLiteral("><strong");

WriteLiteral(" class=\"amt-tag\"");

WriteLiteral(">");

#line 267 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                                                                                                               Write(Model.Visit.ServiceItems.Sum(c => c.DiscountTotal).ToString("C2"));

#line default
#line hidden

WriteLiteral("</strong></p></td>\r\n                        <td");

WriteLiteral(" style=\"border: 0;text-align: right; padding: 0px 5px;\"");

WriteLiteral("><strong");

WriteLiteral(" class=\"amt-tag\"");

WriteLiteral(">");

#line 268 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                                                                                          Write(Model.Visit.Spend.ToString("C2"));

#line default
#line hidden

WriteLiteral(" </strong></td>\r\n                    </tr>\r\n                </table>\r\n            </" +
"td>\r\n        </tr>\r\n        <tr>\r\n            <td");

WriteLiteral(" style=\"width: 50%; vertical-align: bottom;\"");

WriteLiteral(" class=\"b-r-0 b-t-0\"");

WriteLiteral(">\r\n                <p><strong>");

#line 273 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                      Write(Model.Branch.CountryCode == "+91" ? Model.Visit.PaymentAmount.ToIndianRupees(true) : "");

#line default
#line hidden

WriteLiteral("</strong></p>\r\n                <p><span");

WriteLiteral(" class=\"blue-text\"");

WriteLiteral(">Remarks :</span> <br> <textarea");

WriteLiteral(" name=\"\"");

WriteLiteral(" class=\"address-box\"");

WriteLiteral(">");

#line 274 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                                                                                         Write(Model.Visit.Comments);

#line default
#line hidden

WriteLiteral("</textarea> </p>\r\n            </td>\r\n            <td");

WriteLiteral(" align=\"right\"");

WriteLiteral(" class=\"prize-sec b-l-0 b-t-0\"");

WriteLiteral(">\r\n                <p");

WriteLiteral(" class=\"blue-text\"");

WriteLiteral(">Total Discount : <strong");

WriteLiteral(" class=\"amt-tag\"");

WriteLiteral(">");

#line 276 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                                                                                               Write(Model.Visit.Discount.ToString("C2"));

#line default
#line hidden

WriteLiteral("</strong></p>\r\n                <p");

WriteLiteral(" class=\"blue-text\"");

WriteLiteral(">Sub total after Discount : <strong");

WriteLiteral(" class=\"amt-tag\"");

WriteLiteral(">");

#line 277 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                                                                                                         Write((Model.Visit.Spend - Model.Visit.Discount).ToString("C2"));

#line default
#line hidden

WriteLiteral("</strong></p>\r\n                <p");

WriteLiteral(" class=\"blue-text\"");

WriteLiteral(">CGST : <strong");

WriteLiteral(" class=\"amt-tag\"");

WriteLiteral(">");

#line 278 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                                                                                     Write((Model.Visit.Tax / 2m).ToString("C2"));

#line default
#line hidden

WriteLiteral("</strong></p>\r\n                <p");

WriteLiteral(" class=\"blue-text\"");

WriteLiteral(">SGST : <strong");

WriteLiteral(" class=\"amt-tag\"");

WriteLiteral(">");

#line 279 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                                                                                     Write((Model.Visit.Tax / 2m).ToString("C2"));

#line default
#line hidden

WriteLiteral("</strong></p>\r\n                <p");

WriteLiteral(" class=\"blue-text\"");

WriteLiteral(">Tips : <strong");

WriteLiteral(" class=\"amt-tag\"");

WriteLiteral(">");

#line 280 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                                                                                    Write(Model.Visit.Tip.ToString("C2"));

#line default
#line hidden

WriteLiteral("</strong></p>\r\n");

#line 281 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
 if (Model.Visit.IncludeFees)
                {

#line default
#line hidden

WriteLiteral("                    <p");

WriteLiteral(" class=\"blue-text\"");

WriteLiteral(">Processing Fees : <strong");

WriteLiteral(" class=\"amt-tag\"");

WriteLiteral(">");

#line 283 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                                                                                                                                   Write(Model.Visit.Fees.ToString("C2"));

#line default
#line hidden

WriteLiteral("</strong></p>");

#line 283 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                                                                                                                                                                       
                }

#line default
#line hidden

WriteLiteral("\r\n\r\n                <p");

WriteLiteral(" class=\"blue-text net-amt\"");

WriteLiteral("><span>Net Amount: <strong>");

#line 286 "..\..\Views\Base\InvoiceTemplateIN.cshtml"
                                                                                            Write(Model.Visit.PaymentAmount.ToString("C2"));

#line default
#line hidden

WriteLiteral("</strong></span></p>\r\n            </td>\r\n        </tr>\r\n    </table>\r\n    <footer" +
"");

WriteLiteral(" style=\"margin:0;padding:0;\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" align=\"center\"");

WriteLiteral(" style=\"margin:0;padding:0;background: #605c5c\"");

WriteLiteral(">\r\n            <p");

WriteLiteral(" class=\"ft-text\"");

WriteLiteral(">Powered by Infopoint</p>\r\n        </div>\r\n    </footer>\r\n</body>\r\n</html>");

    }

#line default
#line hidden
    }
}
