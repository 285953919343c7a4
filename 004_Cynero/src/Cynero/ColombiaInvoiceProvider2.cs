/*
 * Builds an electronic invoice, credit note or debit note as a JSON object and posts it to a web
 * service, implementing the receipt-printer overrides of NoCopyReceiptPrinter. SaveReceipt must
 * run first. It replaces the shared invoice object, fills in the header and customer, and creates
 * the InvoiceLines list. PrintTicket then appends one line per item, merging each tax into
 * invoice-level tax groups and adding to running decimal sums held in fields. TryAddField adds
 * payment forms, and ComputeTotal writes the monetary totals from either those sums or the
 * caller's figures. IsValidRate sends the document and stores the returned number and uuid. Most
 * remaining overrides are stubs that return constants or do nothing.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using DorriNix;
using FenviNia;

namespace Cynero
{
    class ColombiaInvoiceProvider2 : NoCopyReceiptPrinter
    {
        /// <summary>
        /// Returns the error text that IsValidRate stores in StatusMessage when sending fails or
        /// throws.
        /// </summary>
        internal override string ReadInput()
        {
            return StatusMessage;
        }
        /// <summary>
        /// Created by SaveReceipt and attached by reference to exactly one of the invoice,
        /// debit-note or credit-note line properties, so items PrintTicket adds later appear in the
        /// sent document. PrintTicket and AddTax always work on the last element of this list, so
        /// SaveReceipt must have run first.
        /// </summary>
        public List<DorriNix.InvoiceLine> InvoiceLines;
        DorriNix.FacturaColombia invoice = new DorriNix.FacturaColombia();
        int lineCount;
        int paymentCount;
        /// <summary>
        /// Running sums filled by PrintTicket and AddTax. ComputeSpecialTotals reads lineTotal,
        /// itemVatTotal and itemOtherTaxTotal. ComputeLegacyTotals reads taxBaseTotal and
        /// taxableTotal, and taxableTotal grows only for taxes with a non-zero rate.
        /// </summary>
        decimal lineTotal, discountTotal, grossTotal, taxBaseTotal, undiscountedTotal, vatTotal, otherTaxTotal, taxableTotal, paymentTotal, itemVatTotal, itemOtherTaxTotal;
        internal string StatusMessage = "";
        /// <summary>
        /// Sum, rounded to cents, of the amounts of total-price lines flagged exempt in
        /// PrintTicket. Both totals methods subtract it from the tax-exclusive amount.
        /// </summary>
        internal decimal ItemWeakenerTotal;

        internal ColombiaInvoiceProvider2()
        {
        }

        /// <summary>
        /// Starts a new document: the invoice object and the line list are replaced, while the
        /// decimal sums in the fields are not touched here. Returns true on every path that does
        /// not throw.
        /// </summary>
        internal override bool SaveReceipt(string customerName, string taxId, string checkDigit, string reference, DateTime referenceDate, string code, string number, string note, bool printCopy, bool isCredit, PrinterStatus customerType, decimal amount)
        {
            IsPaid = true;
            IsActive2 = true;
            invoice = new DorriNix.FacturaColombia();
            if (checkDigit == "00") checkDigit = "";
            invoice.USEJSON_date = IssueDate.ToString("yyyy-MM-dd");
            invoice.USEJSON_time = IssueDate.ToString("HH:mm:ss");
            // The document number keeps only what KeepDigits leaves; Int64.Parse throws if that
            // result is empty or not numeric.
            invoice.USEJSON_number = Int64.Parse(FenviNia.AppHelper.KeepDigits(number));
            invoice.resolution_number = Int64.Parse(Norletia.ConfigForm.GetSettingOrDefault("elecColAuth", "0"));
            invoice.currency_type_code = "COP";
            invoice.operation_type_code = 
            Customer == PrinterOption.Invoice ? "10" : Customer == PrinterOption.CreditNote ? (reference != "" ? "20" : "22"): (reference != "" ? "30" : "32");
            // Debit notes and invoices get their own codes, and every other kind falls to the last
            // code.
            invoice.document_type_code = Customer == PrinterOption.DebitNote ? "92" : (Customer == PrinterOption.Invoice ? "01" : "91");
            if (Customer != PrinterOption.Invoice)
            {
                // Notes carry a period from the issue date and time to 23:59:59 on the last day of
                // the issue month.
                invoice.invoice_period = new InvoicePeriod2();
                invoice.invoice_period.start_date = invoice.USEJSON_date;
                invoice.invoice_period.end_date = GetEndOfMonth(IssueDate).ToString("yyyy-MM-dd");
                invoice.invoice_period.start_time = invoice.USEJSON_time;
                invoice.invoice_period.end_time = "23:59:59";
            }
			
			// A tax id containing "CC" (dots removed, case ignored) forces the final-consumer path
			// whatever customerType was passed.
			if (taxId.Replace(".", "").ToUpper().IndexOf("CC") != -1) customerType = PrinterStatus.FinalConsumer;

            // Appending the cashier gives a reference of the form "number|uuid", which the billing
            // reference below splits. For example, reference "A100" with Cashier "u-1" becomes
            // "A100|u-1", giving number A100 and uuid u-1.
            if (reference != "" && Cashier != "") reference += "|" + Cashier;

            // A billing reference is built only for notes whose reference holds a "|"; invoices
            // and notes without one get null.
            if (Customer != PrinterOption.Invoice && reference.IndexOf("|") != -1)
            {
                invoice.billing_reference = new DorriNix.BillingReference();
                invoice.billing_reference.issue_date = referenceDate.ToString("yyyy-MM-dd");
                string[] referenceParts = FenviNia.AppHelper.SplitNonEmpty(reference, "|");
                invoice.billing_reference.USEJSON_number = referenceParts[0];
                invoice.billing_reference.USEJSON_uuid = referenceParts[1];
            }
            else invoice.billing_reference = null;

            invoice.USEJSON_customer = new DorriNix.CCustomer();
			// Clearing taxId makes the parse below yield 0, so the fixed default identification is
			// used.
			if (customerType == PrinterStatus.FinalConsumer)
            {
                taxId = "";
                checkDigit = "-11";
            }

            long identification = 0L;
            string[] idParts = FenviNia.AppHelper.SplitNonEmpty(taxId, " DV ");
            if (idParts.Length >= 1) taxId = idParts[0];
            if (idParts.Length >= 2 && checkDigit == "") checkDigit = idParts[1];
            long.TryParse(taxId, out identification);
            // A tax id that fails to parse or parses to 0 is replaced by this fixed number.
            if (identification == 0L) identification = 222222222222L;
            invoice.USEJSON_customer.identification_number = identification;
            invoice.USEJSON_customer.USEJSON_dv = FenviNia.AppHelper.ComputeCheckDigit(invoice.USEJSON_customer.identification_number);
            if (customerName == "") customerName = "No definido";
            invoice.USEJSON_customer.USEJSON_name = customerName;
            long phone = 0L;
            // Phone, address and email come from ClientId, ClientName and Terminal. Empty values
            // are replaced with placeholders written back into those fields, so IsValidRate later
            // sees the email placeholder in Terminal.
            long.TryParse(ClientId, out phone);
            if (phone == 0L) phone = 9999999L;
            invoice.USEJSON_customer.USEJSON_phone = phone;
            if (ClientName == "") ClientName = "No definido";
            invoice.USEJSON_customer.USEJSON_address = ClientName;
            if (Terminal == "") Terminal = "no@definido";
            invoice.USEJSON_customer.USEJSON_email = Terminal;
            invoice.USEJSON_customer.merchant_registration = "No tiene";
            // The identification type, organization type and regime codes are all chosen from
            // customerType. Company gives organization 1, anything else 2. Company or Person gives
            // regime "48", and the rest "49".
            invoice.USEJSON_customer.identification_type_code = customerType == PrinterStatus.FinalConsumer ? "13" : "31";
			invoice.USEJSON_customer.language_code = "es";
            invoice.USEJSON_customer.organization_type_code = customerType == PrinterStatus.Company ? 1 : 2;
            invoice.USEJSON_customer.country_code = "CO";
            invoice.USEJSON_customer.liability_type_code = "R-99-PN";
            invoice.USEJSON_customer.regime_type_code = customerType == PrinterStatus.Company || customerType == PrinterStatus.Person ? "48" : "49";
            if (customerType != PrinterStatus.FinalConsumer)
            {
                // The station string with dashes removed is used as the municipality code, so
                // "05-001" becomes "05001".
                invoice.USEJSON_customer.municipality_code = Station.Replace("-", "");
            }
            else
            {
                // This branch runs after the generic customer fields are set, so its fixed name,
                // phone, municipality and null address and registration replace them.
                FenviNia.AppHelper.WriteLog("Pasó por area B");
                invoice.USEJSON_customer.municipality_code = "05001";
                invoice.USEJSON_customer.USEJSON_name = "consumidor final";
                invoice.USEJSON_customer.USEJSON_phone = -11L;
                invoice.USEJSON_customer.USEJSON_address = null;
                invoice.USEJSON_customer.merchant_registration = null;
            }

            invoice.USEJSON_send = true;
            // Fresh lists per document. AddTax fills tax_totals, and the totals methods replace
            // allowance_charges when a global discount exists.
            invoice.tax_totals = new List<TaxTotal>();
            invoice.allowance_charges = new List<DescTotal>();
            InvoiceLines = new List<DorriNix.InvoiceLine>();
            // The document kind picks which lines property receives InvoiceLines and which setting
            // supplies the prefix. IsValidRate later picks the endpoint by testing
            // debit_note_lines and then credit_note_lines for non-null.
            if (Customer == PrinterOption.Invoice)
            {
                invoice.invoice_lines = InvoiceLines;
                invoice.USEJSON_prefix = Norletia.ConfigForm.GetSetting("elecColFix");
            }
            else if (Customer == PrinterOption.DebitNote)
            {
                invoice.debit_note_lines = InvoiceLines;
                invoice.USEJSON_prefix = Norletia.ConfigForm.GetSetting("elecColFixDol");
            }
            else
            {
                invoice.credit_note_lines = InvoiceLines;
                invoice.USEJSON_prefix = Norletia.ConfigForm.GetSetting("elecColFixCol");
            }
            return true;
        }
		
		/// <summary>
		/// Takes the first of the month, adds one month and steps back one day. Any day of February
		/// in a leap year thus gives the 29th. The result has no time part.
		/// </summary>
		public static DateTime GetEndOfMonth(DateTime date)
        {
            DateTime firstDay = new DateTime(date.Year, date.Month, 1);
            return firstDay.AddMonths(1).AddDays(-1);
        }

		/// <summary>
		/// Adds one item as a document line, attaches its taxes and line discount, and adds its
		/// amounts to the running sums. It always returns true, but it throws if SaveReceipt has
		/// not created InvoiceLines.
		/// </summary>
		internal override bool PrintTicket(string code, string[] description, List<string> extraLines, decimal price, decimal discount, decimal quantity, string unit, decimal vatRate, decimal otherTax, decimal specialTax, bool isTotalPrice, bool isSpecialTax, decimal specialRate, decimal otherTaxRate, string note)
        {
            // The code may embed a unit after "$$$", and "///" is stripped first. For example,
            // "AB///C$$$XY" gives code "ABC" with unit "XY"; without "$$$" the unit stays "94".
            string unitCode = "94";
            code = code.Replace("///", "");
            if (code.IndexOf("$$$") != -1)
            {
                string[] codeParts = FenviNia.AppHelper.SplitNonEmpty(code, "$$$");
                code = codeParts[0]; if (codeParts.Length > 1) unitCode = codeParts[1];
            }
			
            price = FenviNia.AppHelper.RoundAwayFromZeroTo(price, 6); discount = FenviNia.AppHelper.RoundAwayFromZeroTo(discount, 6);
            InvoiceLines.Add(new DorriNix.InvoiceLine());
            InvoiceLines[InvoiceLines.Count - 1].unit_measure_code = unitCode;
            InvoiceLines[InvoiceLines.Count - 1].invoiced_quantity = quantity;
            // This is left unrounded: price 10, quantity 3, discount 5 gives 25.
            InvoiceLines[InvoiceLines.Count - 1].line_extension_amount = price * quantity - discount;
            InvoiceLines[InvoiceLines.Count - 1].free_of_charge_indicator = false;
            InvoiceLines[InvoiceLines.Count - 1].USEJSON_description = FenviNia.AppHelper.JoinStrings(description, " ");
            InvoiceLines[InvoiceLines.Count - 1].USEJSON_code = code;
            InvoiceLines[InvoiceLines.Count - 1].item_identification_type_code = "999";
            // For total-price items the price amount is price × quantity; otherwise it is the unit
            // price.
            InvoiceLines[InvoiceLines.Count - 1].price_amount = price * (isTotalPrice ? quantity : 1);
            InvoiceLines[InvoiceLines.Count - 1].base_quantity = quantity;
            // A line with zero extension amount gets reference price code "3".
            if (InvoiceLines[InvoiceLines.Count - 1].line_extension_amount == 0) InvoiceLines[InvoiceLines.Count - 1].reference_price_code = "3";
            decimal amt = FenviNia.AppHelper.RoundAwayFromZeroTo(price * quantity - discount, 2);
            lineTotal += amt;
            discountTotal += discount;
            // VAT is computed on the discounted unit price, rounded to six places, then multiplied
            // by quantity. With rate 19, price 10, discount 5 and quantity 3, the unit net is
            // 8.333333…, which gives 1.583333 and then 4.749999. A zero quantity throws here,
            // since the discount is divided by it.
            decimal vat = FenviNia.AppHelper.RoundAwayFromZeroTo(FenviNia.AppHelper.RoundAwayFromZeroTo(vatRate / 100 * (price - discount / quantity), 6) * quantity, 6);
            decimal gross = FenviNia.AppHelper.RoundAwayFromZeroTo(amt + vat, 4);
            bool exempt = false;
            // For total-price items the tax base becomes the undiscounted price amount instead of
            // the rounded net amount.
            amt = isTotalPrice ? InvoiceLines[InvoiceLines.Count - 1].price_amount : amt;
            taxBaseTotal += amt;
            undiscountedTotal += FenviNia.AppHelper.RoundAwayFromZeroTo(price * quantity, 2);
            vatTotal += FenviNia.AppHelper.RoundAwayFromZeroTo(vat, 2);
            otherTaxTotal += otherTax + specialTax;
            if (vatRate != 0 || otherTax != 0 || specialTax != 0)
            {
                // Each tax first appends an empty TaxTotal to the line, and AddTax then fills that
                // last entry. The append must come before each AddTax call.
                InvoiceLines[InvoiceLines.Count - 1].tax_totals = new List<TaxTotal>();
                amt = isTotalPrice ? InvoiceLines[InvoiceLines.Count - 1].price_amount : amt;
                if (vatRate != 0)
                {
                    InvoiceLines[InvoiceLines.Count - 1].tax_totals.Add(new TaxTotal() { });
                    // For total-price items VAT is recomputed unrounded from the price amount,
                    // replacing the per-unit figure above.
                    if (isTotalPrice) vat = amt * vatRate / 100;
                    // The cast truncates the rate, so 19.5 is passed as "19".
                    AddTax((int)vatRate + "", amt, vat, 0, false, ref exempt);
                }
                if (otherTax != 0)
                {
                    InvoiceLines[InvoiceLines.Count - 1].tax_totals.Add(new TaxTotal() { });
                    // Math.Round on a decimal rounds halves to even, so 2.5 becomes "2".
                    AddTax("" + Math.Round(otherTaxRate, 0), amt, otherTax, quantity, false, ref exempt);
                }
                if (specialTax != 0)
                {
                    InvoiceLines[InvoiceLines.Count - 1].tax_totals.Add(new TaxTotal() { });
                    // The rate string is compared to "0" in AddTax, so a specialRate of 0.00
                    // formats as "0.00" and takes the percentage branch rather than the per-unit
                    // one.
                    AddTax("" + specialRate, amt, specialTax, quantity, isSpecialTax, ref exempt);
                }
            }
            else exempt = true;
            // A line-level discount entry is written only for items that are not total-price. Its
            // base is the undiscounted price × quantity.
            if (discount != 0 && !isTotalPrice)
            {
                InvoiceLines[InvoiceLines.Count - 1].allowance_charges = new List<DescTotal>();
                InvoiceLines[InvoiceLines.Count - 1].allowance_charges.Add(new DescTotal());
                InvoiceLines[InvoiceLines.Count - 1].allowance_charges[0].discount_code = "01";
                InvoiceLines[InvoiceLines.Count - 1].allowance_charges[0].allowance_charge_reason = "Descuento simple";
                InvoiceLines[InvoiceLines.Count - 1].allowance_charges[0].USEJSON_amount = discount;
                InvoiceLines[InvoiceLines.Count - 1].allowance_charges[0].charge_indicator = false;
                InvoiceLines[InvoiceLines.Count - 1].allowance_charges[0].base_amount = price * quantity;
            }
            // Exemption survives only for total-price items, so ItemWeakenerTotal collects only
            // those with no tax or a tax coded "02".
            if (!isTotalPrice) exempt = false;
            if (exempt) ItemWeakenerTotal += FenviNia.AppHelper.RoundAwayFromZeroTo(amt, 2);
            grossTotal += FenviNia.AppHelper.RoundAwayFromZeroTo(gross, 2);
            itemVatTotal += FenviNia.AppHelper.RoundAwayFromZeroTo(vat, 2);
            itemOtherTaxTotal += otherTax + specialTax;

            lineCount++;
            return true;
        }
        /// <summary>
        /// Fills the last TaxTotal of the last line and merges it into the invoice-level group with
        /// the same tax code and percent. A new group is created when none matches.
        /// </summary>
        void AddTax(string rate, decimal taxableAmount, decimal taxAmount, decimal quantity, bool isSpecial, ref bool isExempt)
        {
            // Special taxes get "34" when the rate is "0" and "35" otherwise. Other taxes get "02"
            // for "0", "04" when the rate is listed in IncludedTaxes, and "01" otherwise.
            InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].tax_code = isSpecial ? (rate == "0" ? "34" : "35") : (rate == "0" ? "02" : (Inventory.TaxDataTables.IncludedTaxes.Contains(decimal.Parse(rate)) ? "04" : "01"));
            if (InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].tax_code == "02") isExempt = true;
            // Zero-rate entries keep a null percent, so they group with any other null-percent
            // entry of the same code.
            if (rate != "0") InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].USEJSON_percent = rate;
            TaxTotal total = null;
            // Linear search over the groups; if several match, the last one wins.
            foreach (var existing in invoice.tax_totals) if (existing.tax_code == InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].tax_code)
                    if (existing.USEJSON_percent == InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].USEJSON_percent)
                        total = existing;
            if (total == null)
            {
                total = new TaxTotal();
                invoice.tax_totals.Add(total);
            }
            total.tax_code = InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].tax_code;
            if (rate != "0") total.USEJSON_percent = InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].USEJSON_percent;
            // The rounded tax is stored on the line and the same value is added to the group
            // total.
            total.tax_amount += InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].tax_amount = FenviNia.AppHelper.RoundAwayFromZeroTo(taxAmount, 2);
            // Taxable amounts are kept as strings and re-parsed on each merge: a group holding
            // "100" plus a line of 50.5 becomes "150.5". A null group value counts as 0.
            total.taxable_amount = "" + (decimal.Parse(total.taxable_amount == null ? "0" : total.taxable_amount) + decimal.Parse(InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].taxable_amount = taxableAmount + ""));
            if (rate == "0")
            {
                // Zero-rate taxes are per unit: a tax of 600 over quantity 4 gives "150". The
                // group's per-unit fields take the last line's values rather than a sum, and
                // taxable amounts are nulled on both.
                InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].per_unit_amount = total.per_unit_amount = "" + FenviNia.AppHelper.RoundAwayFromZeroTo(InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].tax_amount / quantity, 2);
                InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].base_unit_measure = total.base_unit_measure = "" + quantity;
                InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].taxable_amount = total.taxable_amount = null;
            }
            else
            {
                // Only percentage taxes add to taxableTotal and clear the group's per-unit fields.
                taxableTotal += taxableAmount;
                total.per_unit_amount = total.base_unit_measure = null;
            }
        }

        /// <summary>
        /// Appends one payment form mapped from the line kind, defaulting to method "10" when the
        /// kind matches none of the listed ones. It always returns true.
        /// </summary>
        internal override bool TryAddField(ReceiptBase.LineKind kind, string text, decimal amount)
        {
            bool forceCash = false; string methodCode = "10";
            if (kind == ReceiptBase.LineKind.CreditCard) methodCode = "48";
            if (kind == ReceiptBase.LineKind.Check) methodCode = "20";
            if (kind == ReceiptBase.LineKind.Credit) methodCode = "2";
            if (kind == ReceiptBase.LineKind.DebitCard) methodCode = "49";
            if (kind == ReceiptBase.LineKind.Transfer) methodCode = "47";
            if (kind == ReceiptBase.LineKind.Other) methodCode = "ZZZ";
			// A "COL_FORCER::" marker in the text overrides the method code with the text between
			// the marker and the next space. A space is appended first so that a token at the end
			// of the text still ends.
			if (text.Contains("COL_FORCER::")) 
			{
				text = FenviNia.AppHelper.ExtractBetween(text + " ", "COL_FORCER::", " ");
				methodCode = text;
			}
			// The list is created lazily, and IsValidRate tests it for null to decide whether to
			// add a default cash payment.
			if (invoice.payment_forms == null) invoice.payment_forms = new List<PaymentForm>();
			PaymentForm payment = new PaymentForm();
			invoice.payment_forms.Add(payment);
            // Credit payments get form "2" with a 30-day term; everything else gets form "1" with
            // no term.
            payment.payment_form_code = (kind == ReceiptBase.LineKind.Credit && !forceCash) ? "2" : "1";
			payment.payment_method_code = forceCash ? "1" : methodCode;
            if (kind == ReceiptBase.LineKind.Credit && !forceCash)
            {
                payment.duration_measure = "30";
                // Formatting and re-parsing drops the time of day before the 30 days are added.
                payment.payment_due_date = DateTime.Parse(IssueDate.ToString("yyyy-MM-dd")).AddDays(30).ToString("yyyy-MM-dd");
            }
            else payment.duration_measure = payment.payment_due_date =  null;
            paymentTotal += amount;
            IsReprint = false;
            paymentCount++;
            return true;
        }

        /// <summary>
        /// A non-zero superDiscount or a negative subtotal selects the path that rebuilds totals
        /// from the running sums, with a negative subtotal treated as a full courtesy discount.
        /// Otherwise the caller's figures are used. Both paths return 0.
        /// </summary>
        internal override decimal ComputeTotal(decimal total, decimal payable, decimal discount, decimal subtotal, decimal vatAmount, decimal otherTaxAmount, decimal exemptAmount, bool includeTip, decimal tip, bool isCredit, bool isCopy, decimal superDiscount, decimal baseAmount, decimal change, decimal rounding)
        {
            bool useSpecial = superDiscount != 0 || subtotal < 0;
            if (useSpecial) return ComputeSpecialTotals(superDiscount, subtotal < 0);
            return ComputeLegacyTotals(total, payable, discount, subtotal, vatAmount, otherTaxAmount, exemptAmount, includeTip, tip, isCredit, isCopy, superDiscount, baseAmount, change, rounding);
        }

        /// <summary>
        /// Calcula los totales legales de la factura a partir del superDescuento y de
        /// las líneas ya escritas en el documento; con isFullDiscount (cortesía)
        /// el cliente no paga nada.
        /// </summary>
        private decimal ComputeSpecialTotals(decimal superDiscount, bool isFullDiscount)
        {
            FenviNia.AppHelper.WriteLog("subtotal_Special: INICIO - superDescuento=" + superDiscount + " isFullDiscount=" + isFullDiscount);
            // Figures come from the running sums, not from arguments. For example, lineTotal 100
            // and item VAT 19 give taxes 19 and a tax-inclusive amount of 119.
            decimal lineExtension = FenviNia.AppHelper.RoundAwayFromZeroTo(lineTotal, 2); // LineExtensionAmount
            decimal totalTaxes = FenviNia.AppHelper.RoundAwayFromZeroTo(itemVatTotal + itemOtherTaxTotal, 2);
            decimal tax_inclusive = FenviNia.AppHelper.RoundAwayFromZeroTo(lineExtension + totalTaxes, 2);
            FenviNia.AppHelper.WriteLog("subtotal_Special: lineExtension=" + lineExtension + " totalTaxes=" + totalTaxes + " taxInclusive=" + tax_inclusive);

            // Suma de base gravable por impuesto (para TaxExclusiveAmount)
            decimal taxExclusive = 0;
            // Only groups with a taxable amount count, so per-unit groups, whose taxable amount
            // AddTax set to null, add nothing.
            if (invoice.tax_totals != null)
            {
                foreach (var tax in invoice.tax_totals)
                {
                    if (tax.taxable_amount != null) { decimal tmp = 0; decimal.TryParse(tax.taxable_amount, out tmp); taxExclusive += tmp; }
                }
            }
            if (ItemWeakenerTotal != 0) taxExclusive -= FenviNia.AppHelper.RoundAwayFromZeroTo(ItemWeakenerTotal, 2);
            taxExclusive = FenviNia.AppHelper.RoundAwayFromZeroTo(taxExclusive, 2);
            FenviNia.AppHelper.WriteLog("subtotal_Special: taxExclusive=" + taxExclusive + " weakenerForItems=" + ItemWeakenerTotal);

            // En cortesía se fuerza descuento == total para que el cliente no pague nada.
            if (isFullDiscount)
            {
                superDiscount = tax_inclusive;
                FenviNia.AppHelper.WriteLog("subtotal_Special: Cortesía 100% - superDescuento forzado a " + superDiscount);
            }

            // With the 119 above and superDiscount 20, payable is 99. A discount larger than the
            // total clamps payable to 0.
            decimal t_payable = FenviNia.AppHelper.RoundAwayFromZeroTo(tax_inclusive - superDiscount, 2);
			if (t_payable < 0) t_payable = 0;
            FenviNia.AppHelper.WriteLog("subtotal_Special: payable=" + t_payable);

            invoice.legal_monetary_totals = new LegalMonetaryTotals();
            invoice.legal_monetary_totals.line_extension_amount = lineExtension;
            // When there are no taxes at all, the tax-exclusive amount is 0 regardless of the sum.
            invoice.legal_monetary_totals.tax_exclusive_amount = (totalTaxes == 0) ? 0 : taxExclusive;
            invoice.legal_monetary_totals.tax_inclusive_amount = tax_inclusive;
            invoice.legal_monetary_totals.allowance_total_amount = superDiscount;
            invoice.legal_monetary_totals.charge_total_amount = 0;
            invoice.legal_monetary_totals.payable_amount = t_payable;

            // The global discount replaces the allowance list, with the tax-inclusive amount as
            // its base.
            if (superDiscount != 0)
            {
                invoice.allowance_charges = new List<DescTotal>();
                invoice.allowance_charges.Add(new DescTotal());
                invoice.allowance_charges[0].discount_code = "01";
                invoice.allowance_charges[0].allowance_charge_reason = isFullDiscount ? "Descuento por Cortesía" : "Descuento global";
                invoice.allowance_charges[0].charge_indicator = false;
                invoice.allowance_charges[0].base_amount = tax_inclusive;
                invoice.allowance_charges[0].USEJSON_amount = superDiscount;
            }

            // Debit notes carry these totals under requested_monetary_totals, with
            // legal_monetary_totals set to null.
            if (Customer == PrinterOption.DebitNote)
            {
                invoice.requested_monetary_totals = invoice.legal_monetary_totals;
                invoice.legal_monetary_totals = null;
            }
            FenviNia.AppHelper.WriteLog("subtotal_Special: FIN OK");
            return 0;
        }

        [System.Obsolete("Usar subtotal_Special para nuevos flujos. Este método se conserva para compatibilidad con documentos sin superDescuento.")]
        private decimal ComputeLegacyTotals(decimal total, decimal payable, decimal discount, decimal subtotal, decimal vatAmount, decimal otherTaxAmount, decimal exemptAmount, bool includeTip, decimal tip, bool isCredit, bool isCopy, decimal superDiscount, decimal baseAmount, decimal change, decimal rounding)
        {
            // When a superDiscount is given, payable is replaced by the total.
            if (superDiscount != 0) payable = total; 
			
			if (subtotal < 0) subtotal = 0; if (payable < 0) payable = 0;
            // The ratio scales pre-discount figures to post-discount ones: subtotal 90 with
            // discount 10 gives 0.9. A zero subtotal gives 1, which also avoids dividing by zero.
            decimal ratio = subtotal == 0 ? 1 : subtotal / (subtotal + discount);
            invoice.legal_monetary_totals = new LegalMonetaryTotals();
            invoice.legal_monetary_totals.line_extension_amount = FenviNia.AppHelper.RoundAwayFromZeroTo(subtotal + discount, 2);
            // The tax-exclusive amount is 0 when there are no taxes. Otherwise the first entry of
            // Settings.Gross selects between taxBaseTotal and taxableTotal.
            if (vatAmount + otherTaxAmount == 0) invoice.legal_monetary_totals.tax_exclusive_amount = 0; //BASE GRABABLE
            else if (Settings.Gross[0] == 0) invoice.legal_monetary_totals.tax_exclusive_amount = FenviNia.AppHelper.RoundAwayFromZeroTo(taxBaseTotal, 2);
            else invoice.legal_monetary_totals.tax_exclusive_amount = FenviNia.AppHelper.RoundAwayFromZeroTo(taxableTotal, 2);
            if (invoice.legal_monetary_totals.tax_exclusive_amount != 0 && ItemWeakenerTotal != 0)
            {
                // The exempt total is scaled by the ratio before subtraction: 50 × 0.9 removes 45.
                decimal amt = FenviNia.AppHelper.RoundAwayFromZeroTo(ItemWeakenerTotal * ratio, 2);
                invoice.legal_monetary_totals.tax_exclusive_amount -= amt;
            }
            // The tax-inclusive amount adds the discount back: 90 + 10 + 19 gives 119.
            invoice.legal_monetary_totals.tax_inclusive_amount = FenviNia.AppHelper.RoundAwayFromZeroTo(subtotal + (superDiscount == 0 ? discount : superDiscount) + vatAmount + otherTaxAmount, 2);
            // A zero total with a discount is the courtesy case. The tax-inclusive amount becomes
            // the discount, and taxes are taken out of the line extension.
            if (total == 0 && discount != 0)
            {
                invoice.legal_monetary_totals.tax_inclusive_amount = discount;
                invoice.legal_monetary_totals.line_extension_amount = FenviNia.AppHelper.RoundAwayFromZeroTo(invoice.legal_monetary_totals.line_extension_amount - (vatAmount + otherTaxAmount), 2);
            }
            invoice.legal_monetary_totals.allowance_total_amount = discount;
            invoice.legal_monetary_totals.charge_total_amount = 0;
            invoice.legal_monetary_totals.payable_amount = FenviNia.AppHelper.RoundAwayFromZeroTo(payable, 2);
            if (discount != 0)
            {
                invoice.allowance_charges = new List<DescTotal>();
                invoice.allowance_charges.Add(new DescTotal());
                invoice.allowance_charges[0].discount_code = "01";
                // In the courtesy case the allowance equals the whole tax-inclusive amount;
                // otherwise it is the discount on a base of subtotal plus discount.
                invoice.allowance_charges[0].allowance_charge_reason = total == 0 ? "Descuento por Cortesía" : "Descuento global";
                invoice.allowance_charges[0].charge_indicator = false;
                invoice.allowance_charges[0].base_amount = total == 0 ? invoice.legal_monetary_totals.tax_inclusive_amount : subtotal + discount;
                invoice.allowance_charges[0].USEJSON_amount = total == 0 ? invoice.legal_monetary_totals.tax_inclusive_amount : discount;
                if (total != 0 && superDiscount != 0)
                {
                    invoice.allowance_charges[0].base_amount = invoice.legal_monetary_totals.tax_inclusive_amount;
                    invoice.legal_monetary_totals.allowance_total_amount = invoice.allowance_charges[0].USEJSON_amount = superDiscount;
                }
            }
            // Without a superDiscount, each percentage group is scaled by the ratio and its tax
            // recomputed: "100" at 19% with ratio 0.9 becomes 90 and 17.10. Per-unit groups have a
            // null percent and are left alone.
            foreach (TaxTotal tax in invoice.tax_totals)
            {
                if (superDiscount == 0 && tax.USEJSON_percent != null)
                {
                    tax.taxable_amount = "" + FenviNia.AppHelper.RoundAwayFromZeroTo(ratio * decimal.Parse(tax.taxable_amount), 2);
                    tax.tax_amount = FenviNia.AppHelper.RoundAwayFromZeroTo(decimal.Parse(tax.taxable_amount) * (decimal.Parse(tax.USEJSON_percent) / 100), 2);
                }
            }
            if (Customer == PrinterOption.DebitNote)
            {
                invoice.requested_monetary_totals = invoice.legal_monetary_totals;
                invoice.legal_monetary_totals = null;
            }
            return 0;
        }

        /// <summary>
        /// Finishes and sends the document, and stores the returned number and uuid in Sequence and
        /// AuthorizationCode. It returns false, with the message in StatusMessage, on any rejection
        /// or exception.
        /// </summary>
        internal override bool IsValidRate(decimal amount)
        {
            string response = "";
            try
            {
                // Documents without payments get one cash payment of 0.
                if (invoice.payment_forms == null) this.TryAddField(ReceiptBase.LineKind.Cash, "", 0);
                // An empty tax list is sent as null.
                if(invoice.tax_totals.Count == 0) invoice.tax_totals = null;
                if (Memo != "")
                {
                    invoice.USEJSON_notes = new List<Note>();
                    // Each non-empty CRLF-separated line of Memo becomes one note.
                    string[] noteLines = FenviNia.AppHelper.SplitByString(Memo, "\r\n");
                    foreach (string noteLine in noteLines)
                        if (noteLine != "")
                            invoice.USEJSON_notes.Add(new Note() { USEJSON_text = noteLine });
                }
                FenviNia.AppHelper.EnableTls12();
                // The endpoint path follows whichever lines property is set, and a test host is
                // used when the demo configuration is active. The token comes from a setting, and
                // the raw response text is returned in response.
                DorriNix.FacturaColombia result = FenviNia.AppHelper.SendRequest<DorriNix.FacturaColombia>(
                    "https://" +
                    (Norletia.ConfigForm.IsDemoConfig() ? "test." : "") + "endpoint.emision.co/api/v1/service/" +
                    (invoice.debit_note_lines != null ? "debit-note" : invoice.credit_note_lines != null ? "credit-note" : "invoice"),
					invoice,
					Norletia.ConfigForm.GetSetting("elecColToken"), false, out response);
                FenviNia.AppHelper.WriteLog("Selecta4434535");
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                if (result == null)
                {
                    // With no parsed result, an empty, unauthenticated or HTML response is
                    // reported as a connection error. Other responses fall through to be parsed as
                    // an error document.
                    if (response == null || response.Contains("Unauthenticated") || response == "" || response.ToUpper().IndexOf("<!DOCTYPE HTML>") == 0)
                    {
                        FenviNia.AppHelper.ShowNotification(StatusMessage = "Error de conección. Verifique el Login", true);
                        return false;
                    }
                }
                FenviNia.AppHelper.WriteLog("Selecta44554");
                DorriNix.ResultDocument document = serializer.Deserialize<DorriNix.ResultDocument>(response);
                // A rejection stating that the document was already processed counts as success:
                // number and uuid are taken from that response. The error text must match exactly.
                if (document != null && document.document != null && document.document.uuid != "" && document.document.errors[0] == "Regla: 90, Rechazo: Documento procesado anteriormente.")
                {
                    FenviNia.AppHelper.WriteLog("Selecta441");
                    Sequence = document.document.number;
                    AuthorizationCode = document.document.uuid;

                    if (Terminal == "") Terminal = "no@definido";

                    FenviNia.AppHelper.WriteLog("Selecta44455");

                    // When the email setting is non-empty and Terminal holds a valid address,
                    // Title is set to it.
                    if (Norletia.ConfigForm.GetSetting("elecColEMail") != "")
                    {
                        bool validEmail = FenviNia.AppHelper.IsValidEmail(Terminal);
                        if (validEmail)
                            Title = Terminal;
                    }
                }
                else
                {
                    if (result == null)
                    {
                        // Any other failure reports the first error message, or a generic
                        // authorization text when the response has no document.
                        FenviNia.AppHelper.ShowNotification(StatusMessage = document.document == null ? "Error de Autorización" : document.document.errors[0], true);
                        return false;
                    }
                    FenviNia.AppHelper.WriteLog("Selecta44");
                    Sequence = result.document.number;
                    FenviNia.AppHelper.WriteLog("Selecta443");
                    AuthorizationCode = result.document.uuid;
                }
                FenviNia.AppHelper.WriteLog(Sequence);
                FenviNia.AppHelper.WriteLog(AuthorizationCode);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from parsing the response, returns false with its
                // message and stack trace.
                FenviNia.AppHelper.ShowNotification(StatusMessage = ex.Message + "; " + ex.StackTrace, true);
                return false;
            }
        }
        /// <summary>
        /// The receipt number, cashier and terminal getters all return the same constant.
        /// </summary>
        internal override string GetReceiptNumber()
        {
            return "COL_ELECTRONICA";
        }

        internal override string GetCashierName()
        {
            return "COL_ELECTRONICA";
        }

        internal override string GetTerminalId()
        {
            return "COL_ELECTRONICA";
        }

        internal override void CutPaper()
        {
        }

        /// <summary>
        /// Returns an empty string for every input text.
        /// </summary>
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

        /// <summary>
        /// Returns the integer as text, so 19 gives "19".
        /// </summary>
        internal override string GetRateLabel(int value)
        {
            return value + "";
        }

        internal override bool IsPrinterReady()
        {
            return true;
        }

        /// <summary>
        /// Makes no copy. It calls ReportMessage with an empty message and returns false only if
        /// that call throws.
        /// </summary>
        internal override bool PrintCopy(PrinterOption option, string text)
        {
		   try
		   {
			  FenviNia.AppHelper.ReportMessage("", true);
			  return true;
		   }
		   catch (Exception ex)
		   {
			   FenviNia.AppHelper.ShowNotification(ex.Message, true);
			  return false;
		   }
        }

        /// <summary>
        /// Always reports zero items, whatever the option.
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

        /// <summary>
        /// Does no work and reports success.
        /// </summary>
        internal override bool PrintZReport()
        {
             return true;
        }
    }
}
