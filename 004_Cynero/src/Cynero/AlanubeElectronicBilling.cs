/*
 * Builds one electronic invoice or credit note as an in-memory document and sends it to a remote
 * billing API instead of driving a physical printer. The constructor creates the empty document
 * with its item, payment and information containers. PrintTicket appends one line item per call,
 * TryAddField appends payment entries, ComputeTotal adds the global discount, and IsValidRate
 * sends the accumulated document and reads back the authorization data. The index and
 * running-total fields carry state between these calls, and nothing in the class resets them, so
 * each instance accumulates a single document. Printer-only operations are stubs that return fixed
 * values.
 */
using System;
using System.Collections.Generic;

namespace Cynero
{
    internal class AlanubeElectronicBilling : NoCopyReceiptPrinter
    {
        /// <summary>
        /// Request root that every call below fills in; IsValidRate sends it whole.
        /// </summary>
        private DorriNix.NubeRoot document;
        /// <summary>
        /// Count of items added so far, which is also the list position of the item PrintTicket is
        /// building, because only PrintTicket grows Items.
        /// </summary>
        private int itemIndex;
        private decimal subtotal;
        private decimal total;
        private int paymentIndex;
        private decimal discount;
        private decimal paid;
        private decimal grossTotal;
        private decimal taxTotal;

        /// <summary>
        /// Holds the API or exception message from the last failed send, and ReadInput returns it.
        /// </summary>
        internal string lastError = "";

        internal AlanubeElectronicBilling()
        {
            // The nested collections are created up front so PrintTicket and TryAddField can add
            // to them without null checks.
            this.document = new DorriNix.NubeRoot() { Items = new List<DorriNix.NubeItem>(), totals = new DorriNix.NubeTotals() { paymentMethods = new List<DorriNix.NubePaymentMethod>() }, information = new DorriNix.NubeInformation() };
        }

        internal override string ReadInput()
        {
            return this.lastError;
        }

        /// <summary>
        /// Appends one line item, pulling the optional category and VAT codes out of the product
        /// code, and adds its amount and tax to the running totals.
        /// </summary>
        internal override bool PrintTicket(string code, string[] lines, List<string> notes, decimal price, decimal lineDiscount, decimal quantity, string unit, decimal taxRate, decimal taxRate2, decimal taxRate3, bool flag1, bool flag2, decimal extra1, decimal extra2, string comment)
        {
            this.document.Items.Add(new DorriNix.NubeItem());

            this.document.Items[this.itemIndex].ItemCode = FenviNia.AppHelper.JoinStrings(lines, " ");

            string vat_code = null;
            string cat_code = "und";

            // The category marker is split off before the VAT marker, so "ABC///V1$$$CAT" gives
            // code "ABC", VAT "V1" and category "CAT", while "ABC$$$CAT///V1" leaves "CAT///V1" as
            // the category. Without a category marker the label stays "und".
            if (code.IndexOf("$$$") != -1)
            {
                string[] _Data = FenviNia.AppHelper.SplitNonEmpty(code, "$$$");
                code = _Data[0];
                if (_Data.Length > 1) cat_code = _Data[1];
            }

            if (code.IndexOf("///") != -1)
            {
                string[] _Data = FenviNia.AppHelper.SplitNonEmpty(code, "///");
                code = _Data[0];
                if (_Data.Length > 1) vat_code = _Data[1];
            }


            this.document.Items[this.itemIndex].USEJSON_code = Iris.InvoicePrintService.NormalizeDateText(FenviNia.AppHelper.ReplaceNonAlnum(code), 20);
            
            if (vat_code != null) this.document.Items[this.itemIndex].cpbs = new DorriNix.NubeCpbs() { USEJSON_code = vat_code };
            this.document.Items[this.itemIndex].ItemLabel = cat_code;
            // The round trip through "N6" text rounds the quantity to six decimals.
            this.document.Items[this.itemIndex].ItemAmount = decimal.Parse(quantity.ToString("N6"));


            // The document carries a per-unit discount: a line discount of 0.75 on quantity 3 is
            // sent as 0.2500.
            this.document.Items[this.itemIndex].prices = new DorriNix.NubePrices() { PriceValue = decimal.Parse(price.ToString("N6")), discount = decimal.Parse((lineDiscount / quantity).ToString("N4")) };

            // Example: price 2.50, quantity 3 and discount 0.75 give 7.50 - 0.75 = 6.75; at a 7
            // rate the tax is 0.4725 and the line total 7.2225.
            decimal lineAmount = FenviNia.AppHelper.RoundAwayFromZeroTo(FenviNia.AppHelper.RoundAwayFromZeroTo(price, 6) * FenviNia.AppHelper.RoundAwayFromZeroTo(quantity, 6) - lineDiscount, 4);

            this.subtotal += lineAmount;

            decimal lineTax = FenviNia.AppHelper.RoundAwayFromZeroTo(taxRate / 100 * lineAmount, 5);
           
            // The tax field is "0" followed by whatever FindRateIndex returns for this rate.
            this.document.Items[this.itemIndex].itbms = new DorriNix.NubeItbms() { ItbmsText = "0" + this.FindRateIndex(taxRate) };
            
            decimal lineTotal = FenviNia.AppHelper.RoundAwayFromZeroTo(lineAmount + lineTax, 5);

            
            this.total += lineTotal;
            this.taxTotal += lineTax;
            this.itemIndex++;
            // itemIndex has already been incremented, so the stored number is 1-based and padded
            // to four characters.
            this.document.Items[this.itemIndex - 1].number = Iris.InvoicePrintService.FormatIntPadded(this.itemIndex, 4);
            return true;
        }

        /// <summary>
        /// Maps the numeric value of the line kind to a payment-type code and appends a payment
        /// entry. Kinds 2 and 6 become "99" with a descriptive other-type text, 1, 3, 4 and 7 get
        /// their own codes, and any other kind stays "02".
        /// </summary>
        internal override bool TryAddField(ReceiptBase.LineKind kind, string description, decimal amount)
        {

            string v = "02";
            string w = "";

            if (Enum.Format(typeof(ReceiptBase.LineKind), kind, "d").ToString() == "1") v = "03";
            if (Enum.Format(typeof(ReceiptBase.LineKind), kind, "d").ToString() == "2")
            {
                w = "Pago Cheque";
            }
            if (Enum.Format(typeof(ReceiptBase.LineKind), kind, "d").ToString() == "3") v = "01";
            if (Enum.Format(typeof(ReceiptBase.LineKind), kind, "d").ToString() == "4") v = "04";
            if (Enum.Format(typeof(ReceiptBase.LineKind), kind, "d").ToString() == "7") v = "08";
            if (Enum.Format(typeof(ReceiptBase.LineKind), kind, "d").ToString() == "6")
            {
                w = "Otros Pagos";
            }
            // A set text overrides any code chosen above, so both kinds that set a text end up as
            // "99".
            if (w != "") v = "99";

            this.document.totals.paymentMethods.Add(new DorriNix.NubePaymentMethod());
            this.document.totals.paymentMethods[this.paymentIndex].PaymentText = v;
            if (w != "")
                this.document.totals.paymentMethods[this.paymentIndex].otherType = w;
            // The amount is passed through FormatCursor and parsed back, so the stored value
            // follows that formatting, while paid keeps the unformatted amount.
            this.document.totals.paymentMethods[this.paymentIndex].amount = decimal.Parse(Iris.InvoicePrintService.FormatCursor(amount));
            this.paid += amount;

            this.paymentIndex++;

            return true;
        }



        /// <summary>
        /// Records the global discount and payment time on the document. It always returns 0, and
        /// of its arguments only totalAmount and discountAmount are read.
        /// </summary>
        internal override decimal ComputeTotal(decimal totalAmount, decimal subtotalAmount, decimal discountAmount, decimal netAmount, decimal surcharge, decimal amount6, decimal amount7, bool flag8, decimal amount9, bool flag10, bool flag11, decimal amount12, decimal amount13, decimal amount14, decimal amount15)
        {


            // The discount is rounded to two decimals before it is stored or compared with zero,
            // so 0.004 counts as no discount.
            this.discount = discountAmount = FenviNia.AppHelper.RoundAwayFromZeroTo(discountAmount, 2);
            this.grossTotal = totalAmount;

            if (discountAmount != 0)
            {

                // A zero discount leaves totals.discounts unset, and the single entry is labelled
                // with the text padded to 500 using dots.
                this.document.totals.discounts = new List<DorriNix.NubeDiscount>();
                this.document.totals.discounts.Add(new DorriNix.NubeDiscount());
                this.document.totals.discounts[0].amount = discountAmount;
                this.document.totals.discounts[0].DiscountText = Iris.InvoicePrintService.PadTextWithChar("Descuento Global", 500, ".");
                
            }

            this.document.totals.paymentTime = 1;





            return 0;
        }


        /// <summary>
        /// Sends the document and, on success, stores the returned code and QR content on the
        /// receipt. The rate argument is not read.
        /// </summary>
        internal override bool IsValidRate(decimal rate)
        {


            try
            {

                // Memo lines are joined with spaces because the information field is a single
                // line.
                this.document.information.information = this.Memo.Replace("\r\n", " ");

                FenviNia.AppHelper.EnableTls12();

                string error = "";
                // Demo configuration selects the sandbox host, and the receipt's Customer option
                // picks the invoices or credit-notes endpoint.
                var alanube_result = FenviNia.AppHelper.SendRequest<DorriNix.PanamaDocumentResult>("https://" + 
                                                               (Norletia.ConfigForm.IsDemoConfig() ? "sandbox-" : "" ) + 
                                                               "api.alanube.co/pan/v1/" + 
                                                               (this.Customer == PrinterOption.Invoice ? "invoices" : "credit-notes"), this.document, Norletia.ConfigForm.GetTfhkaPassword(), false, out error);

                // A missing result or an empty code counts as rejection. The user sees the text
                // between `message":"` and `"}` in the raw error response.
                if (alanube_result == null || alanube_result.document.cufe == "")
                {
                    this.lastError = FenviNia.AppHelper.ExtractBetween(error, "message\":\"", "\"}");

                    FenviNia.AppHelper.ShowNotification(this.lastError, true);

                    return false;
                }

                // The returned code becomes the receipt Sequence.
                this.Sequence = alanube_result.document.cufe;

               
               

                System.Net.WebClient _Web = new System.Net.WebClient();
               

                // The QR payload is only in the signed XML, so it is downloaded from the URL the
                // API returns, and the text inside dQRCode becomes AuthorizationCode.
                string xml = _Web.DownloadString(alanube_result.document.xml);
                this.AuthorizationCode = FenviNia.AppHelper.ExtractBetween(xml, "<dQRCode>", "</dQRCode>");

                return true;

            }
            catch (Exception exception)
            {
                // Any exception, including a failed XML download, is stored in lastError and
                // shown, and the send counts as failed.
                FenviNia.AppHelper.ShowNotification(this.lastError = exception.Message, true);
                return false;
            }
        }


        /// <summary>
        /// Fixed identifiers stand in for receipt number and cashier because the remote service has
        /// no device to query.
        /// </summary>
        internal override string GetReceiptNumber()
        {
            return "ALANUBE_ELECTRONICA";
        }

        internal override string GetCashierName()
        {
            return "ALANUBE_ELECTRONICA";
        }


        internal override string GetTerminalId()
        {
            // The configured token, upper-cased, serves as the terminal identifier.
            return Norletia.ConfigForm.GetTfhkaToken().ToUpper();
        }

          /// <summary>
          /// Paper and header operations do nothing and ToPrintableText returns empty text, since
          /// nothing is printed.
          /// </summary>
          internal override void CutPaper()
        {

        }

          internal override string ToPrintableText(string text)
        {
            return "";
        }

          internal override void PrintHeader()
        {

        }

        /// <summary>
        /// Code checks, readiness and report calls always succeed, and CountItems always reports
        /// zero.
        /// </summary>
        internal override bool IsValidCode(string code)
        {
            return true;
        }

        internal override bool CanPrintTip()
        {
            return true;
        }

        internal override string GetRateLabel(int number)
        {
            return number.ToString();
        }

        internal override bool IsPrinterReady()
        {
            return true;
        }

        internal override int CountItems(PrinterOption option)
        {
            return 0;
        }

        internal override bool HasTaxId()
        {
            return true;
        }

        internal override bool IsOnline()
        {
            return true;
        }

        internal override bool PrintZReport()
        {
            return true;
        }
    }
}
