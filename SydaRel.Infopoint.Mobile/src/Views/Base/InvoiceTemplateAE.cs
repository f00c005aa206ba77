namespace SydaRel.Infopoint.Mobile.Views.Base
{
    using System;
    using System.IO;
    using System.Linq;

#line 1 "InvoiceTemplateAE.cshtml"
using SydaRel.Infopoint.Mobile.ViewModels.Base;

#line default
#line hidden

    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorTemplatePreprocessor", "17.4.0.312")]
    public class InvoiceTemplateAE : InvoiceTemplateAEBase
    {
#line hidden

        #line 2 "InvoiceTemplateAE.cshtml"
public InvoiceViewModel Model { get; set; }

#line default
#line hidden

        public override void Execute()
        {
            WriteLiteral("<!DOCTYPE html>\r\n<html>\r\n<head>\r\n    <title>Infopoint</title>\r\n    <link");
            WriteLiteral(" href=\"https://fonts.googleapis.com/css2?family=Open+Sans:wght@400;600;800&d" +
"isplay=swap\"");
            WriteLiteral(" rel=\"stylesheet\"");
            WriteLiteral(">\r\n    <style");
            WriteLiteral(" type=\"text/css\"");
            WriteLiteral(@">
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

        .prize-sec {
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

        ");
            WriteLiteral(@"@media print {
            input,
            textarea {
                border: 0;
            }
        }
    </style>
</head>
<body>
    <table");
            WriteLiteral(" class=\"main-tbl tbl\"");
            WriteLiteral(">\r\n        <tr>\r\n            <td");
            WriteLiteral(" style=\"vertical-align: middle; text-align: center; padding: 0 20px\"");
            WriteLiteral(">\r\n                <img");
            WriteAttribute("src", " src=\"", "\"", new System.Tuple<string, object, bool>[]
            {
            System.Tuple.Create<string, object, bool>("", (object)Model.Business.LogoUrl, false)
            });
            WriteAttribute("alt", " alt=\"", "\"", new System.Tuple<string, object, bool>[]
            {
            System.Tuple.Create<string, object, bool>("", (object)Model.Business.CompanyName, false)
            });
            WriteLiteral(" width=\"80\"");
            WriteLiteral(">\r\n            </td>\r\n            <td");
            WriteLiteral(" class=\"blue-text\"");
            WriteLiteral(" style=\"vertical-align: middle; text-align: center; width: 620px\"");
            WriteLiteral(">\r\n                <h2");
            WriteLiteral(" class=\"m-b-0\"");
            WriteLiteral(" style=\"color: #79a13d\"");
            WriteLiteral(">");
            Write(Model.Business.CompanyName);
            WriteLiteral("</h2>\r\n");
#line 168 "InvoiceTemplateAE.cshtml"
                 if (!string.IsNullOrWhiteSpace(Model.Business?.RegistrationId))
                {

#line default
#line hidden
            WriteLiteral("                    <p");
            WriteLiteral(" class=\"m-a-0\"");
            WriteLiteral("><strong>GSTIN.: <span>");
            Write(Model.Business.RegistrationId);
            WriteLiteral("</span></strong></p>\r\n");
#line 170 "InvoiceTemplateAE.cshtml"
                }

#line default
#line hidden
            WriteLiteral("                <p");
            WriteLiteral(" class=\"m-t-0 address-text\"");
            WriteLiteral(">\r\n                    <strong>Address : </strong>\r\n                    <span>");
            Write(Model.Branch.Address);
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
            Write(Model.Branch.ContactEmailId);
            WriteLiteral("</span>\r\n                            </a>\r\n                        </td>\r\n              " +
"          <td");
            WriteLiteral(" style=\"width: 50%; padding: 10px\"");
            WriteLiteral(" align=\"right\"");
            WriteLiteral(">\r\n                            <a>\r\n                                <img");
            WriteLiteral(" src=\"Phone.png\"");
            WriteLiteral(" style=\"width: 14px;\"");
            WriteLiteral(" alt=\"Phone : \"");
            WriteLiteral("> <span>");
            Write(Model.Branch.ContactPhoneNumber);
            WriteLiteral("</span>\r\n                            </a>\r\n                        </td>\r\n  " +
"                  </tr>\r\n                </table>\r\n            </td>\r\n        </tr>\r\n   " +
"     <tr>\r\n            <td");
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
            Write(Model.Customer.UserName);
            WriteLiteral(" &#10; ");
            Write(Model.Customer.Locality);
            WriteLiteral(" &#10; ");
            Write(Model.Customer.MobileNumber);
            WriteLiteral("</textarea> </p></td>\r\n                                </tr>\r\n             " +
"               </table>\r\n                        </td>\r\n                        <td");
            WriteLiteral(" style=\"vertical-align: middle;\"");
            WriteLiteral(">\r\n                            <table>\r\n                                <tr>\r\n " +
"                                   <td><p");
            WriteLiteral(" style=\"margin: 6px 0;\"");
            WriteLiteral("><span");
            WriteLiteral(" class=\"blue-text\"");
            WriteLiteral(">Customer Id :</span> <input");
            WriteLiteral(" type=\"text\"");
            WriteLiteral(" name=\"\"");
            WriteLiteral(" style=\"width: 60%; float: right;\"");
            WriteAttribute("value", " value=\"", "\"", new System.Tuple<string, object, bool>[]
            {
            System.Tuple.Create<string, object, bool>("", (object)Model.Customer.CustomerId, false)
            });
            WriteLiteral("> </p></td>\r\n                                </tr>\r\n                           " +
"     <tr>\r\n                                    <td><p");
            WriteLiteral(" style=\"margin: 6px 0;\"");
            WriteLiteral("><span");
            WriteLiteral(" class=\"blue-text\"");
            WriteLiteral(">Invoice No :</span> <input");
            WriteLiteral(" type=\"text\"");
            WriteLiteral(" name=\"\"");
            WriteLiteral(" style=\"width: 60%; float: right;\"");
            WriteAttribute("value", " value=\"", "\"", new System.Tuple<string, object, bool>[]
            {
            System.Tuple.Create<string, object, bool>("", (object)Model.Visit.InvoiceNumber, false)
            });
            WriteLiteral("> </p></td>\r\n                                </tr>\r\n                     " +
"           <tr>\r\n                                    <td><p");
            WriteLiteral(" style=\"margin: 6px 0;\"");
            WriteLiteral("><span");
            WriteLiteral(" class=\"blue-text\"");
            WriteLiteral(">Invoice Date :</span> <input");
            WriteLiteral(" type=\"text\"");
            WriteLiteral(" name=\"\"");
            WriteLiteral(" style=\"width: 60%; float: right;\"");
            WriteAttribute("value", " value=\"", "\"", new System.Tuple<string, object, bool>[]
            {
            System.Tuple.Create<string, object, bool>("", (object)Model.Visit.CheckOut.ToString("MMM dd, yyyy"), false)
            });
            WriteLiteral("> </p></td>\r\n                                </tr>\r\n                     " +
"           <tr>\r\n                                    <td><p");
            WriteLiteral(" style=\"margin: 6px 0;\"");
            WriteLiteral("><span");
            WriteLiteral(" class=\"blue-text\"");
            WriteLiteral(">Invoice Time :</span> <input");
            WriteLiteral(" type=\"text\"");
            WriteLiteral(" name=\"\"");
            WriteLiteral(" style=\"width: 60%; float: right;\"");
            WriteAttribute("value", " value=\"", "\"", new System.Tuple<string, object, bool>[]
            {
            System.Tuple.Create<string, object, bool>("", (object)Model.Visit.CheckOut.ToString("HH:mm"), false)
            });
            WriteLiteral("> </p></td>\r\n                                </tr>\r\n                     " +
"       </table>\r\n                        </td>\r\n                    </tr>\r\n                <" +
"/table>\r\n            </td>\r\n        </tr>\r\n        <tr>\r\n            <td");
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
#line 309 "InvoiceTemplateAE.cshtml"
                     foreach (var item in Model.Visit.ServiceItems)
                    {

#line default
#line hidden
            WriteLiteral("                        <tr>\r\n                            <td");
            WriteLiteral(" contenteditable=\"true\"");
            WriteLiteral(" class=\"b-l-0\"");
            WriteLiteral(" style=\"padding: 10px 0; text-align: center;\"");
            WriteLiteral(">");
            Write(item.Sequence);
            WriteLiteral("</td>\r\n                            <td");
            WriteLiteral(" contenteditable=\"true\"");
            WriteLiteral(" style=\"padding: 10px 5px;\"");
            WriteLiteral(">");
            Write(item.Description);
            WriteLiteral("</td>\r\n                            <td");
            WriteLiteral(" contenteditable=\"true\"");
            WriteLiteral(" style=\"padding: 10px 5px; text-align: center;\"");
            WriteLiteral(">");
            Write(item.Quantity.ToString("0"));
            WriteLiteral("</td>\r\n                            <td");
            WriteLiteral(" contenteditable=\"true\"");
            WriteLiteral(" style=\"padding: 10px 5px; text-align: right;\"");
            WriteLiteral(">");
            Write(item.Price.ToString("C2"));
            WriteLiteral(" </td>\r\n                            <td");
            WriteLiteral(" contenteditable=\"true\"");
            WriteLiteral(" style=\"padding: 10px 5px; text-align: right;\"");
            WriteLiteral(">");
            Write(item.ProductHSN);
            WriteLiteral("</td>\r\n                            <td");
            WriteLiteral(" contenteditable=\"true\"");
            WriteLiteral(" style=\"padding: 10px 5px; text-align: right;\"");
            WriteLiteral(">");
            Write((item.TaxPercent / 100).ToString("P01"));
            WriteLiteral(" </td>\r\n                            <td");
            WriteLiteral(" contenteditable=\"true\"");
            WriteLiteral(" style=\"padding: 10px 5px; text-align: right;\"");
            WriteLiteral(">");
            Write(item.DiscountTotal.ToString("C2"));
            WriteLiteral(" </td>\r\n                            <td");
            WriteLiteral(" contenteditable=\"true\"");
            WriteLiteral(" style=\"padding: 10px 5px; text-align: right;\"");
            WriteLiteral(">");
            Write((item.TotalPrice - item.DiscountTotal).ToString("C2"));
            WriteLiteral(" </td>\r\n                        </tr>\r\n");
#line 323 "InvoiceTemplateAE.cshtml"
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
            Write(Model.Visit.ServiceItems.Sum(c=>c.DiscountTotal).ToString("C2"));
            WriteLiteral("</strong></p></td>\r\n                        <td");
            WriteLiteral(" style=\"border: 0;text-align: right; padding: 0px 5px;\"");
            WriteLiteral("><strong");
            WriteLiteral(" class=\"amt-tag\"");
            WriteLiteral(">");
            Write(Model.Visit.Spend.ToString("C2"));
            WriteLiteral(" </strong></td>\r\n                    </tr>\r\n                </table>\r\n");
            WriteLiteral("            </td>\r\n        </tr>\r\n        <tr>\r\n            <td");
            WriteLiteral(" style=\"width: 50%; vertical-align: bottom;\"");
            WriteLiteral(" class=\"b-r-0 b-t-0\"");
            WriteLiteral(">\r\n                <p><span");
            WriteLiteral(" class=\"blue-text\"");
            WriteLiteral(">Remarks :</span> <br> <textarea");
            WriteLiteral(" name=\"\"");
            WriteLiteral(" class=\"address-box\"");
            WriteLiteral(">");
            Write(Model.Visit.Comments);
            WriteLiteral("</textarea> </p>\r\n            </td>\r\n            <td");
            WriteLiteral(" align=\"right\"");
            WriteLiteral(" class=\"prize-sec b-l-0 b-t-0\"");
            WriteLiteral(">\r\n                <p");
            WriteLiteral(" class=\"blue-text\"");
            WriteLiteral(">Total Discount : <strong");
            WriteLiteral(" class=\"amt-tag\"");
            WriteLiteral(">");
            Write(Model.Visit.Discount.ToString("C2"));
            WriteLiteral("</strong></p>\r\n                <p");
            WriteLiteral(" class=\"blue-text\"");
            WriteLiteral(">Sub total after Discount : <strong");
            WriteLiteral(" class=\"amt-tag\"");
            WriteLiteral(">");
            Write((Model.Visit.Spend - Model.Visit.Discount).ToString("C2"));
            WriteLiteral("</strong></p>\r\n                <p");
            WriteLiteral(" class=\"blue-text\"");
            WriteLiteral(">CGST : <strong");
            WriteLiteral(" class=\"amt-tag\"");
            WriteLiteral(">");
            Write((Model.Visit.Tax / 2).ToString("C2"));
            WriteLiteral("</strong></p>\r\n                <p");
            WriteLiteral(" class=\"blue-text\"");
            WriteLiteral(">SGST : <strong");
            WriteLiteral(" class=\"amt-tag\"");
            WriteLiteral(">");
            Write((Model.Visit.Tax / 2).ToString("C2"));
            WriteLiteral("</strong></p>\r\n                <p");
            WriteLiteral(" class=\"blue-text\"");
            WriteLiteral(">Tips : <strong");
            WriteLiteral(" class=\"amt-tag\"");
            WriteLiteral(">");
            Write(Model.Visit.Tip.ToString("C2"));
            WriteLiteral("</strong></p>\r\n");
#line 352 "InvoiceTemplateAE.cshtml"
                 if (Model.Visit.IncludeFees)
                {

#line default
#line hidden
            WriteLiteral("                    <p");
            WriteLiteral(" class=\"blue-text\"");
            WriteLiteral(">Processing Fees : <strong");
            WriteLiteral(" class=\"amt-tag\"");
            WriteLiteral(">");
            Write(Model.Visit.Fees.ToString("C2"));
            WriteLiteral("</strong></p>\r\n");
#line 354 "InvoiceTemplateAE.cshtml"
                }

#line default
#line hidden
            WriteLiteral("\r\n\r\n                <p");
            WriteLiteral(" class=\"blue-text net-amt\"");
            WriteLiteral("><span>Net Amount: <strong>");
            Write(Model.Visit.PaymentAmount.ToString("C2"));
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
    }
}
