/*
 * Builds an electronic invoice or credit note for a remote fiscal API and submits it instead of
 * printing. SaveReceipt must run first: it creates the fiscal document, attaches it to the request
 * root, and creates the Items list that PrintTicket appends to. TryAddField then adds payments,
 * ComputeTotal adds the global discount, and IsValidRate adds the memo lines, sends the request
 * and copies the authorization data onto the receipt. Running totals and counters build up in
 * fields across these calls and are never reset by this class. Operations that only make sense for
 * a physical printer are stubs returning fixed values.
 */
using System;
using System.Collections.Generic;

namespace Cynero
{
    internal class WebposElectronicBilling : ReceiptPrinter
    {
        /// <summary>
        /// Null until SaveReceipt runs. The same list object is the fiscal document's item list, so
        /// items added here are sent with it.
        /// </summary>
        public List<DorriNix.PanItem> Items;
        private int itemCount;
        /// <summary>
        /// Running sums and counters updated by PrintTicket and TryAddField.
        /// </summary>
        private decimal subtotal;
        private decimal discountTotal;
        private decimal total;
        private int paymentCount;
        private decimal paid;
        private decimal taxTotal;

        internal override string ReadInput()
        {
            return this.errorMessage;
        }

        /// <summary>
        /// Starts a new document: sets the receipt flags, creates the fiscal document and fills in
        /// branch, point of sale, document type and number, credit-note reference, customer type,
        /// RUC, address, name and email. Its return value is always true.
        /// </summary>
        internal override bool SaveReceipt(string customerName, string taxId, string checkDigit, string referenceNumber, DateTime referenceDate, string field6, string documentNumber, string field8, bool flag9, bool flag10, PrinterStatus status, decimal amount)
        {
            this.IsActive2 = false;
            TaxAccumulator.UseRounding = true;
            this.IsPaid = true;

            this.alanube_doc.USEJSON_fiscalDoc = this.fiscalDoc = new DorriNix.FiscalDoc();

            this.fiscalDoc.USEJSON_branchCod = Norletia.ConfigForm.GetElecSucursal();
            this.fiscalDoc.USEJSON_posCod = Norletia.ConfigForm.GetElecSucursalPunto();

            this.fiscalDoc.USEJSON_fepa = new DorriNix.Fepa();
            this.fiscalDoc.USEJSON_fepa.destCountry = "PA";



            this.fiscalDoc.USEJSON_docType = (this.Customer == PrinterOption.Invoice ? "F" : "C");
            this.fiscalDoc.USEJSON_docNumber = Iris.InvoicePrintService.FitText(documentNumber, 10);
            // Keeps the last 10 characters of the fitted number, so FitText must return at least
            // 10 characters.
            this.fiscalDoc.USEJSON_docNumber = this.fiscalDoc.USEJSON_docNumber.Substring(this.fiscalDoc.USEJSON_docNumber.Length - 10, 10);
            // A tax ID containing "CC", ignoring dots and case, forces the legal-entity customer
            // type whatever status was passed.
            if (taxId.Replace(".", "").ToUpper().IndexOf("CC") != -1) status = PrinterStatus.ContribuyenteJuridico;

            // An issue date three or more days old is replaced with the current time.
            if (DateTime.Now.Subtract(this.IssueDate).Days >= 3)
            {
                this.IssueDate = DateTime.Now;
            }

            // A credit-note reference is sent only when one is given. Its date is formatted
            // without an offset, and "-05:00" is added as fixed text.
            if (this.Customer == PrinterOption.CreditNote && referenceNumber != "")
            {
                this.fiscalDoc.invoiceNumber = referenceNumber;
                this.fiscalDoc.invoiceNumberRefDate = referenceDate.ToString("yyyy-MM-ddTHH:mm:ss") + "-05:00"; 
            }

            // Final consumer or status value 0 maps to "01", legal entity to "02", and every other
            // status to "03".
            this.fiscalDoc.USEJSON_customerType = (status == PrinterStatus.ContribuyenteFinal || Enum.Format(typeof(PrinterStatus), status, "d").ToString() == "0") ? "01" :
                                                  (status == PrinterStatus.ContribuyenteJuridico ? "02" : "03");


            checkDigit = FenviNia.AppHelper.ToStringSafe(checkDigit);


            // When no check digit is passed, a tax ID like "8-123-456 DV 12" is split into ID
            // "8-123-456" and check digit "12".
            if (checkDigit == "" && taxId != "")
            {
                string[] _Data = FenviNia.AppHelper.SplitNonEmpty(taxId, " DV ");
                taxId = _Data[0];
                if (_Data.Length == 2) checkDigit = _Data[1];
            }


            // Only an ID longer than five characters that contains a hyphen is sent. Anything else
            // is replaced by the placeholder "00000-0-00000".
            if (taxId.Trim().Length > 5 && taxId.IndexOf("-") != -1)
            {
                this.fiscalDoc.USEJSON_customerRUC = ((taxId == "") ? "00000-0-00000" : taxId);
            }
            else
            {
                this.fiscalDoc.USEJSON_customerRUC = "00000-0-00000";
            }
            
            // The address field is filled from ClientName only for customers that are not legal
            // entities.
            if (status != PrinterStatus.ContribuyenteJuridico)
            {
                Norletia.LocationCode.Find(this.Station);
                this.fiscalDoc.USEJSON_customerAddress = this.ClientName;
            }

            this.fiscalDoc.USEJSON_customerName = customerName;

            // An empty Terminal value is sent as null rather than as an empty email.
            this.fiscalDoc.USEJSON_email = this.Terminal == "" ? null : this.Terminal;

            this.fiscalDoc.USEJSON_items = this.Items = new List<DorriNix.PanItem>();


            return true;

        }

        /// <summary>
        /// Appends one item to the list created by SaveReceipt and adds its amount, discount and
        /// tax to the running totals.
        /// </summary>
        internal override bool PrintTicket(string code, string[] lines, List<string> notes, decimal price, decimal lineDiscount, decimal quantity, string unit, decimal taxRate, decimal taxRate2, decimal taxRate3, bool flag1, bool flag2, decimal extra1, decimal extra2, string comment)
        {

            // Any category suffix after "$$$" is cut off and dropped. Only the VAT code after
            // "///" is kept, in cat1Code.
            if (code.IndexOf("$$$") != -1)
            {
                string[] _Data = FenviNia.AppHelper.SplitNonEmpty(code, "$$$");
                code = _Data[0];
            }


            this.Items.Add(new DorriNix.PanItem());

            this.Items[this.Items.Count - 1].USEJSON_qty = quantity;
            this.Items[this.Items.Count - 1].USEJSON_desc = FenviNia.AppHelper.JoinStrings(lines, " ");


            string vat_code = null;
            if (code.IndexOf("///") != -1)
            {
                string[] _Data = FenviNia.AppHelper.SplitNonEmpty(code, "///");
                code = _Data[0];
                if (_Data.Length > 1) vat_code = _Data[1];
            }

            this.Items[this.Items.Count - 1].USEJSON_code = Iris.InvoicePrintService.NormalizeDateText(FenviNia.AppHelper.ReplaceNonAlnum(code), 20);
            if (vat_code != null) 
                this.Items[this.Items.Count - 1].cat1Code = vat_code;

            this.Items[this.Items.Count - 1].USEJSON_price = price;

            // Example: price 4.00, quantity 2 and discount 0.80 give 7.20. At a 7 rate the tax is
            // 0.504 and the line total 7.704.
            decimal item_amt = FenviNia.AppHelper.RoundAwayFromZeroTo(price * quantity - lineDiscount, 2);
            this.subtotal += item_amt;
            this.discountTotal += lineDiscount;

            decimal itbms = FenviNia.AppHelper.RoundAwayFromZeroTo(taxRate / 100 * item_amt, 4);
            decimal tot_amt = FenviNia.AppHelper.RoundAwayFromZeroTo(item_amt + itbms, 4);

            // Rates 15, 10 and 7 map to tax codes 3, 2 and 1. Any other rate, including zero, maps
            // to 0.
            this.Items[this.Items.Count - 1].USEJSON_tax = taxRate == 15 ? 3 : taxRate == 10 ? 2 : taxRate == 7 ? 1 : 0;

            if (lineDiscount != 0)
            {

                this.Items[this.Items.Count - 1].DiscountAmount = lineDiscount;
                // The discount share of the gross line, so 0.80 off 8.00 is 0.1. These fields are
                // set only when a line discount exists.
                this.Items[this.Items.Count - 1].dperc = lineDiscount / (price * quantity);

            };


            this.total += tot_amt;

            this.taxTotal += itbms;

            this.itemCount++;

            return true;
        }

        /// <summary>
        /// Maps the numeric value of the line kind to a payment-type code: 0, 1, 4, 2 and 3 get
        /// their own codes, and every other kind falls back to "09". The payment list is created on
        /// the first call.
        /// </summary>
        internal override bool TryAddField(ReceiptBase.LineKind kind, string description, decimal amount)
        {

            string v = "09";
          

            if (Enum.Format(typeof(ReceiptBase.LineKind), kind, "d").ToString() == "0") v = "01";
            if (Enum.Format(typeof(ReceiptBase.LineKind), kind, "d").ToString() == "1") v = "02";
            if (Enum.Format(typeof(ReceiptBase.LineKind), kind, "d").ToString() == "4") v = "03";
            if (Enum.Format(typeof(ReceiptBase.LineKind), kind, "d").ToString() == "2") v = "04";
            if (Enum.Format(typeof(ReceiptBase.LineKind), kind, "d").ToString() == "3") v = "08";
            



            if (this.fiscalDoc.USEJSON_payments == null)
            {
                this.fiscalDoc.USEJSON_payments = new List<DorriNix.PanPayment>();
            }

            DorriNix.PanPayment payment = new DorriNix.PanPayment();

            // The caller's description is sent with each payment, along with the code and the
            // amount as given.
            payment.USEJSON_desc1 = description;
            payment.USEJSON_type = v;
            payment.Amount = amount;

            this.fiscalDoc.USEJSON_payments.Add(payment);

            this.paid += amount;
            this.paymentCount++;

            return true;
        }

        /// <summary>
        /// Request root sent by IsValidRate. SaveReceipt links the fiscal document into it, and the
        /// memo step relies on that link.
        /// </summary>
        private DorriNix.PanamaDocument alanube_doc = new DorriNix.PanamaDocument();

        /// <summary>
        /// Replaced by SaveReceipt, so PrintTicket, TryAddField and ComputeTotal write to the
        /// document created there.
        /// </summary>
        private DorriNix.FiscalDoc fiscalDoc = new DorriNix.FiscalDoc();

        /// <summary>
        /// Set to the service's rejection message, and ReadInput returns it.
        /// </summary>
        internal string errorMessage = "";

        internal WebposElectronicBilling()
        {
        }

        /// <summary>
        /// Adds a global discount when one is given and always returns 0. The percentage is the
        /// discount over the pre-discount amount, so 10 off a net of 90 gives 10 / 100 = 0.1,
        /// stored as text.
        /// </summary>
        internal override decimal ComputeTotal(decimal totalAmount, decimal subtotalAmount, decimal discountAmount, decimal netAmount, decimal surcharge, decimal amount6, decimal amount7, bool flag8, decimal amount9, bool flag10, bool flag11, decimal amount12, decimal amount13, decimal amount14, decimal amount15)
        {

            if (discountAmount != 0)
            {
                this.fiscalDoc.USEJSON_discount = new DorriNix.PanDiscount();
                this.fiscalDoc.USEJSON_discount.USEJSON_amt = discountAmount;
                this.fiscalDoc.USEJSON_discount.USEJSON_perc = (discountAmount / (netAmount + discountAmount)).ToString();
            }

           




            return 0;
        }




        /// <summary>
        /// Adds memo lines as numbered extra information, sends the request, and on authorization
        /// copies the fiscal code, QR content, authorization number and date onto the receipt. The
        /// rate argument is not read.
        /// </summary>
        internal override bool IsValidRate(decimal rate)
        {


            string error = "";


            try
            {

                if (this.Memo != "")
                {


                    this.alanube_doc.USEJSON_fiscalDoc.USEJSON_addInfo = new List<DorriNix.PanAddInfo>();

                    // Blank memo lines are skipped without using a number, so "A\r\n\r\nB" becomes
                    // entries 1 "A" and 2 "B".
                    string[] _Data = FenviNia.AppHelper.SplitByString(this.Memo, "\r\n");
                    int no = 0;
                    foreach (string _t in _Data)
                    {
                        if (_t == "") continue;
                        this.alanube_doc.USEJSON_fiscalDoc.USEJSON_addInfo.Add(new DorriNix.PanAddInfo()
                        {
                            USEJSON_id = ++no,
                            USEJSON_value = _t
                        });
                    }

                }


                FenviNia.AppHelper.EnableTls12();


                // Demo configuration selects the test host. Token and password travel in the URL
                // path, so the authorization argument is empty.
                var result =  FenviNia.AppHelper.SendRequest<DorriNix.PanamaDocumentResult>((Norletia.ConfigForm.IsDemoConfig() ? 
                                                                                "https://fepatest-api.webposonline.com/api/fepa/ak/v1/test" : 
                                                                                "https://fepa-api.webposonline.com/api/fepa/ak/v1/prod") +
                                                                                "/sendFileToProcess/" +
                                                                                Norletia.ConfigForm.GetTfhkaToken() +
                                                                                "/" +
                                                                                Norletia.ConfigForm.GetTfhkaPassword(),
                                                                    this.alanube_doc, "", false, out error);

                // A response that is not authorized has its error message stored and shown, and
                // the send counts as failed.
                if (!result.authorized)
                {

                    FenviNia.AppHelper.ShowNotification(this.errorMessage = result.dgiErrMsg, true);
                    return false;

                }


                this.Sequence = result.cufe;
                this.AuthorizationCode = result.qrContent;
                this.Reference = result.authNumber;
                this.CreatedAt = result.authDate;

               

                return true;
            }
            catch (Exception)
            {

                return false;
            }

        }



        /// <summary>
        /// Fixed identifiers stand in for receipt number and cashier, and the configured token, as
        /// stored, serves as the terminal ID.
        /// </summary>
        internal override string GetReceiptNumber()
        {
            return "WEBPOS_ELECTRONICA";
        }


        internal override string GetCashierName()
        {
            return "WEBPOS_ELECTRONICA";
        }



        internal override string GetTerminalId()
        {
            return Norletia.ConfigForm.GetTfhkaToken();
        }


        /// <summary>
        /// Printing and header operations do nothing and ToPrintableText returns empty text,
        /// because the document is only sent, never printed.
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

        /// <summary>
        /// No copy is printed: only an empty message is reported. An exception raised while
        /// reporting is shown and returns false.
        /// </summary>
        internal override bool PrintCopy(PrinterOption option, string text)
        {
            try
            {
                FenviNia.AppHelper.ReportMessage("", true);
                return true;
            }
            catch (Exception exception)
            {
                FenviNia.AppHelper.ShowNotification(exception.Message, true);
                return false;
            }
        }

        /// <summary>
        /// CountItems always reports zero, and the tax-ID, online and report checks always succeed.
        /// </summary>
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
