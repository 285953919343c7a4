/*
 * Turns a sale into an electronic invoice, credit note or debit note object and posts it as JSON
 * to an e-invoicing web API, using the printer-style hooks of its base class. SaveReceipt must run
 * first, because it creates the document, the customer block and the line list. PrintTicket fills
 * that list item by item, and AddLineTax merges each line tax into document-level tax totals.
 * TryAddField appends payment entries, and ComputeTotal writes the monetary totals and rescales
 * the tax totals. IsValidRate then sends the finished document and stores either the sequence and
 * authorization code or an error text. Municipality and unit codes come from two files in the
 * application directory and are cached in static dictionaries on first use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Inventory;
using Iris;
using KApplication3;
using FenviNia;
using Norletia;

namespace Cynero
{
    internal class ColombiaProvider : NoCopyReceiptPrinter
    {
        /// <summary>
        /// The flag only chooses which of the two API hosts IsValidRate posts to.
        /// </summary>
        internal ColombiaProvider(bool _newPropias)
        {
            this.useNewEndpoint = _newPropias;
        }

        /// <summary>
        /// Returns the last error text, which IsValidRate sets on a failed send; it stays empty
        /// until then.
        /// </summary>
        internal override string ReadInput()
        {
            return this.lastError;
        }

        /// <summary>
        /// Reads colombia_data.txt, one "key,value" pair of integers per line, into the shared
        /// static cache and also returns it. A line that isn't two comma-separated integers makes
        /// int.Parse throw, and a repeated key makes Dictionary.Add throw.
        /// </summary>
        internal static Dictionary<int, int> LoadCityCodes()
        {
            ColombiaProvider.municipalityCodes = new Dictionary<int, int>();
            string[] array = File.ReadAllLines(AppHelper.AppDirectory + "\\colombia_data.txt");
            foreach (string text in array)
            {
                string[] array3 = text.Split(new char[] { ',' });
                ColombiaProvider.municipalityCodes.Add(int.Parse(array3[0]), int.Parse(array3[1]));
            }
            return ColombiaProvider.municipalityCodes;
        }

        /// <summary>
        /// Looks up the municipality id for a station code and loads the file on the first call. A
        /// code absent from the file throws KeyNotFoundException from the dictionary indexer.
        /// </summary>
        internal static int GetMunicipalityId(int code)
        {
            if (ColombiaProvider.municipalityCodes == null)
            {
                ColombiaProvider.municipalityCodes = ColombiaProvider.LoadCityCodes();
            }
            return ColombiaProvider.municipalityCodes[code];
        }

        /// <summary>
        /// Builds the unit-of-measure cache from UnidMedida.csv. The third quoted field is the key
        /// and the first field is the value.
        /// </summary>
        internal static Dictionary<string, string> LoadUnitCodes()
        {
            ColombiaProvider.unitCodes = new Dictionary<string, string>();
            string[] array = File.ReadAllLines(AppHelper.AppDirectory + "\\UnidMedida.csv");
            foreach (string text in array)
            {
                // Prepending quote-semicolon gives the first field the same leading delimiter as
                // the others before the line is split on quote-semicolon-quote.
                string text2 = "\";" + text;
                string[] array3 = AppHelper.SplitNonEmpty(text2, "\";\"");
                // Skips the header row, whose third field is "code". For a repeated key the first
                // row seen is kept instead of throwing.
                if (!(array3[2] == "code") && !ColombiaProvider.unitCodes.ContainsKey(array3[2]))
                {
                    ColombiaProvider.unitCodes.Add(array3[2], array3[0]);
                }
            }
            return ColombiaProvider.unitCodes;
        }

        /// <summary>
        /// Loads the unit cache lazily, then maps a unit key to its id. PrintTicket passes either
        /// the default key or one carried in the item code, and an unknown key throws
        /// KeyNotFoundException.
        /// </summary>
        internal static string GetUnitMeasureId(string code)
        {
            if (ColombiaProvider.unitCodes == null)
            {
                ColombiaProvider.unitCodes = ColombiaProvider.LoadUnitCodes();
            }
            return ColombiaProvider.unitCodes[code];
        }

        /// <summary>
        /// Starts a new document for the current Customer kind and fills its header and customer
        /// block. Of the arguments it reads clientName, taxId, checkDigit, referenceNumber,
        /// referenceDate, documentNumber and status. It returns true when it completes, but
        /// int.Parse on the document number or on Station can throw out of it.
        /// </summary>
        internal override bool SaveReceipt(string clientName, string taxId, string checkDigit, string referenceNumber, DateTime referenceDate, string extra1, string documentNumber, string extra2, bool option1, bool option2, PrinterStatus status, decimal adjustment)
        {
            this.IsActive2 = true;
            this.IsPaid = true;
            this.invoice = new FacturaColombiaSyncro();
            // A check digit of "00" is cleared so that a digit written after " DV " in the tax id
            // can take its place further down.
            if (checkDigit == "00")
            {
                checkDigit = "";
            }
            // Customer picks the document kind. DebitNote gives type 5 with response code 3,
            // Invoice gives type 1 with no discrepancy fields, and any other value, such as
            // CreditNote, gives type 4 with response code 2.
            this.invoice.discrepancyresponsecode = ((this.Customer == PrinterOption.DebitNote) ? "3" : ((this.Customer == PrinterOption.Invoice) ? null : "2"));
            this.invoice.discrepancyresponsedescription = ((this.Customer == PrinterOption.DebitNote) ? "CREACIÓN DE NOTA DE DÉBITO" : ((this.Customer == PrinterOption.Invoice) ? null : "ANULACIÓN DE LA FACTURA"));
            // KeepDigits followed by an int round trip strips leading zeros, so digits 0042 are
            // sent as 42. A number with no digits, or one beyond int range, throws here.
            this.invoice.USEJSON_number = int.Parse(AppHelper.KeepDigits(documentNumber)).ToString();
            this.invoice.type_document_id = ((this.Customer == PrinterOption.DebitNote) ? "5" : ((this.Customer == PrinterOption.Invoice) ? "1" : "4"));
            this.invoice.resolution_number = ConfigForm.GetSettingOrDefault("elecColAuth", "0");
            this.invoice.USEJSON_date = this.IssueDate.ToString("yyyy-MM-dd");
            this.invoice.USEJSON_time = this.IssueDate.ToString("HH:mm:ss");
            this.invoice.sendmail = true;
            this.invoice.sendmailtome = false;
            // A tax id containing CC forces final-consumer treatment whatever status was passed
            // in. The check runs after dots are removed and the text is upper-cased.
            if (taxId.Replace(".", "").ToUpper().IndexOf("CC") != -1)
            {
                status = PrinterStatus.FinalConsumer;
            }
            // The Cashier value is appended as a second |-separated part. For a credit note that
            // part becomes the referenced document's uuid below.
            if (this.Cashier != "" && referenceNumber != "")
            {
                referenceNumber = referenceNumber + "|" + this.Cashier;
            }
            // Only a credit note whose reference contains | gets a billing reference. For example
            // "R-12|u1" gives number KeepNumeric("R-12") and uuid "u1". Without the separator the
            // billing reference stays null.
            if (this.Customer == PrinterOption.CreditNote && referenceNumber.IndexOf("|") != -1)
            {
                this.invoice.billing_reference = new BillingReference3();
                this.invoice.billing_reference.issue_date = referenceDate.ToString("yyyy-MM-dd");
                string[] array = AppHelper.SplitNonEmpty(referenceNumber, "|");
                this.invoice.billing_reference.USEJSON_number = AppHelper.KeepNumeric(array[0]);
                this.invoice.billing_reference.USEJSON_uuid = array[1];
            }
            else
            {
                this.invoice.billing_reference = null;
            }
            this.invoice.USEJSON_customer = new Customer3();
            // Final consumers lose their tax id, so the identification number below falls back to
            // the fixed number.
            if (status == PrinterStatus.FinalConsumer)
            {
                taxId = "";
                checkDigit = "-11";
            }
            long num = 0L;
            // A tax id written as "900123 DV 4" is split into the number "900123" and, when no
            // check digit was given, the check digit "4".
            string[] array2 = AppHelper.SplitNonEmpty(taxId, " DV ");
            if (array2.Length >= 1)
            {
                taxId = array2[0];
            }
            if (array2.Length >= 2 && checkDigit == "")
            {
                checkDigit = array2[1];
            }
            // A tax id that doesn't parse as a long, or that parses to zero, is replaced by
            // 222222222222.
            long.TryParse(taxId, out num);
            if (num == 0L)
            {
                num = 222222222222L;
            }
            this.invoice.USEJSON_customer.identification_number = num;
            // The dv that is sent is computed from the identification number by ComputeCheckDigit.
            this.invoice.USEJSON_customer.USEJSON_dv = AppHelper.ComputeCheckDigit(this.invoice.USEJSON_customer.identification_number);
            if (clientName == "")
            {
                clientName = "No definido";
            }
            this.invoice.USEJSON_customer.USEJSON_name = clientName;
            long num2 = 0L;
            // The ClientId property fills the phone field. It becomes 9999999 when ClientId is
            // empty, non-numeric or zero.
            long.TryParse(this.ClientId, out num2);
            if (num2 == 0L)
            {
                num2 = 9999999L;
            }
            this.invoice.USEJSON_customer.USEJSON_phone = num2.ToString();
            // The ClientName property, not the clientName argument, fills the address, and
            // Terminal fills the email. Empty values are replaced with fixed text and written back
            // to those properties.
            if (this.ClientName == "")
            {
                this.ClientName = "No definido";
            }
            this.invoice.USEJSON_customer.USEJSON_address = this.ClientName;
            if (this.Terminal == "")
            {
                this.Terminal = "no@definido";
            }
            this.invoice.USEJSON_customer.USEJSON_email = this.Terminal;
            this.invoice.USEJSON_customer.merchant_registration = "No tiene";
            // Identification type is 3 for final consumers and 6 otherwise. Organization type is 1
            // only for Company. Regime is 1 for Company or Regular and 2 for everything else.
            this.invoice.USEJSON_customer.type_document_identification_id = ((status == PrinterStatus.FinalConsumer) ? 3 : 6);
            this.invoice.USEJSON_customer.type_organization_id = ((status == PrinterStatus.Company) ? 1 : 2);
            this.invoice.USEJSON_customer.type_liability_id = 7;
            this.invoice.USEJSON_customer.type_regime_id = ((status == PrinterStatus.Company || status == PrinterStatus.Regular) ? 1 : 2);
            // Customers other than final consumers need a municipality id looked up from Station
            // with its dashes removed, so Station must then hold only digits and dashes and fit in
            // an int. Final consumers get municipality 1, a fixed name and phone, and a null
            // address and registration.
            if (status != PrinterStatus.FinalConsumer)
            {
                this.invoice.USEJSON_customer.municipality_id = ColombiaProvider.GetMunicipalityId(int.Parse(this.Station.Replace("-", "")));
            }
            else
            {
                AppHelper.WriteLog("Pasó por area B");
                this.invoice.USEJSON_customer.municipality_id = 1;
                this.invoice.USEJSON_customer.USEJSON_name = "consumidor final";
                this.invoice.USEJSON_customer.USEJSON_phone = "-11";
                this.invoice.USEJSON_customer.USEJSON_address = null;
                this.invoice.USEJSON_customer.merchant_registration = null;
            }
            this.invoice.tax_totals = new List<TaxTotal>();
            this.invoice.allowance_charges = new List<DescTotal>();
            // The same list instance is stored in the invoice under the property for the document
            // kind, so lines that PrintTicket adds later appear in the sent document. IsValidRate
            // picks its endpoint from whichever of these properties is non-null.
            this.invoiceLines = new List<InvoiceLine>();
            if (this.Customer == PrinterOption.DebitNote)
            {
                this.invoice.debit_note_lines = this.invoiceLines;
                this.invoice.USEJSON_prefix = null;
            }
            else
            {
                if (this.Customer == PrinterOption.Invoice)
                {
                    this.invoice.invoice_lines = this.invoiceLines;
                    // Invoices and credit notes take their numbering prefix from separate
                    // settings, and debit notes send none. IsValidRate builds Sequence from the
                    // prefix plus the number.
                    this.invoice.USEJSON_prefix = ConfigForm.GetSetting("elecColFix");
                }
                else
                {
                    this.invoice.credit_note_lines = this.invoiceLines;
                    this.invoice.USEJSON_prefix = ConfigForm.GetSetting("elecColFixCol");
                }
            }
            return true;
        }

        /// <summary>
        /// Moves to day 1 of the month, adds a month and steps back one day. That lands on the
        /// month's last day whatever the month's length, for example the 29th for February in a
        /// leap year.
        /// </summary>
        public static DateTime GetLastDayOfMonth(DateTime date)
        {
            DateTime dateTime = new DateTime(date.Year, date.Month, 1);
            return dateTime.AddMonths(1).AddDays(-1.0);
        }

        /// <summary>
        /// Adds one item line to the document begun by SaveReceipt and updates the running totals.
        /// quantity must be nonzero, because the tax formula divides the discount by it.
        /// </summary>
        internal override bool PrintTicket(string code, string[] descriptionLines, List<string> notes, decimal unitPrice, decimal discount, decimal quantity, string extra, decimal taxRate, decimal otherTaxAmount, decimal specialTaxAmount, bool isReferencePrice, bool isSpecialTax, decimal specialTaxRate, decimal otherTaxRate, string comment)
        {
            string text = "94";
            // The item code can carry a unit key after "$$$": "A12$$$XY" gives code "A12" and unit
            // key "XY". Without a key the unit key stays "94". Any "///" is removed first.
            code = code.Replace("///", "");
            if (code.IndexOf("$$$") != -1)
            {
                string[] array = AppHelper.SplitNonEmpty(code, "$$$");
                code = array[0];
                if (array.Length > 1)
                {
                    text = array[1];
                }
            }
            // Price and discount are rounded away from zero to 6 places before every amount below
            // is derived from them.
            unitPrice = AppHelper.RoundAwayFromZeroTo(unitPrice, 6);
            discount = AppHelper.RoundAwayFromZeroTo(discount, 6);
            this.invoiceLines.Add(new InvoiceLine());
            this.invoiceLines[this.invoiceLines.Count - 1].unit_measure_id = ColombiaProvider.GetUnitMeasureId(text);
            this.invoiceLines[this.invoiceLines.Count - 1].invoiced_quantity = quantity;
            // The line amount is price times quantity minus the whole-line discount. Price 100,
            // quantity 2 and discount 10 give 190.
            this.invoiceLines[this.invoiceLines.Count - 1].line_extension_amount = InvoicePrintService.FormatCursor(unitPrice * quantity - discount);
            this.invoiceLines[this.invoiceLines.Count - 1].free_of_charge_indicator = false;
            this.invoiceLines[this.invoiceLines.Count - 1].USEJSON_description = AppHelper.JoinStrings(descriptionLines, " ");
            this.invoiceLines[this.invoiceLines.Count - 1].USEJSON_code = code;
            this.invoiceLines[this.invoiceLines.Count - 1].type_item_identification_id = 4;
            // With isReferencePrice the price amount is the full price times quantity, 200 in the
            // example. Otherwise it is the unit price.
            this.invoiceLines[this.invoiceLines.Count - 1].price_amount = InvoicePrintService.FormatCursor(unitPrice * (isReferencePrice ? quantity : 1m));
            this.invoiceLines[this.invoiceLines.Count - 1].base_quantity = quantity;
            // amt is the discounted line amount rounded to cents. It feeds lineSubtotal and,
            // unless the reference price replaces it, the taxable base.
            decimal amt = AppHelper.RoundAwayFromZeroTo(unitPrice * quantity - discount, 2);
            this.lineSubtotal += amt;
            this.discountTotal += discount;
            // The rate is applied to the per-unit discounted price, that result is rounded, and it
            // is then multiplied by quantity. Rate 19, price 100, discount 10 and quantity 2 give
            // 0.19 × 95 = 18.05 per unit and 36.10 for the line, so lineTotal is 226.10.
            decimal num = AppHelper.RoundAwayFromZeroTo(AppHelper.RoundAwayFromZeroTo(taxRate / 100m * (unitPrice - discount / quantity), 6) * quantity, 6);
            decimal lineTotal = AppHelper.RoundAwayFromZeroTo(amt + num, 4);
            bool excluded = false;
            // For a reference-price line the taxable base becomes the parsed price_amount instead
            // of the discounted amount.
            amt = (isReferencePrice ? decimal.Parse(this.invoiceLines[this.invoiceLines.Count - 1].price_amount) : amt);
            this.taxableTotal += amt;
            // Each nonzero tax gets its own empty TaxTotal on the line before AddLineTax fills it,
            // because AddLineTax always writes to the last entry of the last line. A line with no
            // tax at all is flagged as excluded.
            if (taxRate != 0m || otherTaxAmount != 0m || specialTaxAmount != 0m)
            {
                this.invoiceLines[this.invoiceLines.Count - 1].tax_totals = new List<TaxTotal>();
                amt = (isReferencePrice ? decimal.Parse(this.invoiceLines[this.invoiceLines.Count - 1].price_amount) : amt);
                if (taxRate != 0m)
                {
                    this.invoiceLines[this.invoiceLines.Count - 1].tax_totals.Add(new TaxTotal());
                    if (isReferencePrice)
                    {
                        // On a reference-price line the main tax is recomputed on that base, so
                        // 200 at rate 19 gives 38.
                        num = amt * taxRate / 100m;
                    }
                    // Quantity 0 is passed because the main tax always has a nonzero rate here, so
                    // AddLineTax never reaches its per-unit branch, which divides by quantity.
                    this.AddLineTax(taxRate, amt, num, 0m, false, ref excluded);
                }
                if (otherTaxAmount != 0m)
                {
                    this.invoiceLines[this.invoiceLines.Count - 1].tax_totals.Add(new TaxTotal());
                    // The other and special taxes pass their own rate and the line quantity. When
                    // that rate is zero, AddLineTax records the tax as a fixed amount per unit.
                    this.AddLineTax(otherTaxRate, amt, otherTaxAmount, quantity, false, ref excluded);
                }
                if (specialTaxAmount != 0m)
                {
                    this.invoiceLines[this.invoiceLines.Count - 1].tax_totals.Add(new TaxTotal());
                    this.AddLineTax(specialTaxRate, amt, specialTaxAmount, quantity, isSpecialTax, ref excluded);
                }
            }
            else
            {
                excluded = true;
            }
            // Only a non-reference line with a discount gets a line-level allowance. Its base is
            // the undiscounted price times quantity.
            if (discount != 0m && !isReferencePrice)
            {
                this.invoiceLines[this.invoiceLines.Count - 1].allowance_charges = new List<DescTotal>();
                this.invoiceLines[this.invoiceLines.Count - 1].allowance_charges.Add(new DescTotal());
                this.invoiceLines[this.invoiceLines.Count - 1].allowance_charges[0].discount_id = 1;
                this.invoiceLines[this.invoiceLines.Count - 1].allowance_charges[0].allowance_charge_reason = "Descuento simple";
                this.invoiceLines[this.invoiceLines.Count - 1].allowance_charges[0].USEJSON_amount = InvoicePrintService.FormatCursor(discount);
                this.invoiceLines[this.invoiceLines.Count - 1].allowance_charges[0].charge_indicator = false;
                this.invoiceLines[this.invoiceLines.Count - 1].allowance_charges[0].base_amount = InvoicePrintService.FormatCursor(unitPrice * quantity);
            }
            // The excluded flag survives only on reference-price lines. So taxExclusiveTotal grows
            // only for reference-price lines that have no tax, or that have a zero-rate tax that
            // is not special.
            if (!isReferencePrice)
            {
                excluded = false;
            }
            if (excluded)
            {
                this.taxExclusiveTotal += AppHelper.RoundAwayFromZeroTo(amt, 2);
            }
            // Document-wide running totals, with each line's amount rounded to cents before it is
            // added.
            this.totalWithTax += AppHelper.RoundAwayFromZeroTo(lineTotal, 2);
            this.taxTotal += AppHelper.RoundAwayFromZeroTo(num, 2);
            this.otherTaxTotal += otherTaxAmount + specialTaxAmount;
            this.lineCount++;
            return true;
        }

        /// <summary>
        /// Fills the last TaxTotal of the last line and merges it into the document-level entry
        /// with the same tax id and percent, creating that entry on first use. Callers must add the
        /// empty line entry first. hasFixedTax is set when the computed id is 19.
        /// </summary>
        private void AddLineTax(decimal rate, decimal taxableAmount, decimal taxAmount, decimal quantity, bool isSpecial, ref bool hasFixedTax)
        {
            // The tax id is 35 for a special tax, 19 for a zero rate, 4 for a rate listed in
            // TaxDataTables.IncludedTaxes and 1 otherwise.
            this.invoiceLines[this.invoiceLines.Count - 1].tax_totals[this.invoiceLines[this.invoiceLines.Count - 1].tax_totals.Count - 1].tax_id = (isSpecial ? 35 : ((rate == 0m) ? 19 : (TaxDataTables.IncludedTaxes.Contains(rate) ? 4 : 1)));
            if (this.invoiceLines[this.invoiceLines.Count - 1].tax_totals[this.invoiceLines[this.invoiceLines.Count - 1].tax_totals.Count - 1].tax_id == 19)
            {
                hasFixedTax = true;
            }
            if (rate != 0m)
            {
                this.invoiceLines[this.invoiceLines.Count - 1].tax_totals[this.invoiceLines[this.invoiceLines.Count - 1].tax_totals.Count - 1].USEJSON_percent = rate;
            }
            TaxTotal taxTotal = null;
            // When several document entries match, the last one in the list wins. If none matches,
            // a new entry is appended.
            foreach (TaxTotal taxTotal2 in this.invoice.tax_totals)
            {
                if (taxTotal2.tax_id == this.invoiceLines[this.invoiceLines.Count - 1].tax_totals[this.invoiceLines[this.invoiceLines.Count - 1].tax_totals.Count - 1].tax_id && taxTotal2.USEJSON_percent == this.invoiceLines[this.invoiceLines.Count - 1].tax_totals[this.invoiceLines[this.invoiceLines.Count - 1].tax_totals.Count - 1].USEJSON_percent)
                {
                    taxTotal = taxTotal2;
                }
            }
            if (taxTotal == null)
            {
                taxTotal = new TaxTotal();
                this.invoice.tax_totals.Add(taxTotal);
            }
            taxTotal.tax_id = this.invoiceLines[this.invoiceLines.Count - 1].tax_totals[this.invoiceLines[this.invoiceLines.Count - 1].tax_totals.Count - 1].tax_id;
            if (rate != 0m)
            {
                taxTotal.USEJSON_percent = this.invoiceLines[this.invoiceLines.Count - 1].tax_totals[this.invoiceLines[this.invoiceLines.Count - 1].tax_totals.Count - 1].USEJSON_percent;
            }
            this.invoiceLines[this.invoiceLines.Count - 1].tax_totals[this.invoiceLines[this.invoiceLines.Count - 1].tax_totals.Count - 1].unit_measure_id = this.invoiceLines[this.invoiceLines.Count - 1].unit_measure_id;
            // The tax amount is rounded to cents and stored on the line, and that same rounded
            // value is added to the document total, so the two agree cent for cent.
            taxTotal.tax_amount += (this.invoiceLines[this.invoiceLines.Count - 1].tax_totals[this.invoiceLines[this.invoiceLines.Count - 1].tax_totals.Count - 1].tax_amount = AppHelper.RoundAwayFromZeroTo(taxAmount, 2));
            // The taxable base is stored on the line in the same way and added to the document
            // entry's base.
            taxTotal.taxable_amount = ((taxTotal.taxable_amount == 0m) ? 0m : taxTotal.taxable_amount) + (this.invoiceLines[this.invoiceLines.Count - 1].tax_totals[this.invoiceLines[this.invoiceLines.Count - 1].tax_totals.Count - 1].taxable_amount = taxableAmount);
            // A zero-rate tax is a fixed amount per unit, so 6.00 over quantity 3 gives 2.00 per
            // unit and base 3. The document entry takes these per-unit values from the latest such
            // line instead of summing them, and quantity must be nonzero here.
            if (rate == 0m)
            {
                this.invoiceLines[this.invoiceLines.Count - 1].tax_totals[this.invoiceLines[this.invoiceLines.Count - 1].tax_totals.Count - 1].per_unit_amount = (taxTotal.per_unit_amount = AppHelper.RoundAwayFromZeroTo(this.invoiceLines[this.invoiceLines.Count - 1].tax_totals[this.invoiceLines[this.invoiceLines.Count - 1].tax_totals.Count - 1].tax_amount / quantity, 2));
                this.invoiceLines[this.invoiceLines.Count - 1].tax_totals[this.invoiceLines[this.invoiceLines.Count - 1].tax_totals.Count - 1].base_unit_measure = (taxTotal.base_unit_measure = quantity);
                this.invoiceLines[this.invoiceLines.Count - 1].tax_totals[this.invoiceLines[this.invoiceLines.Count - 1].tax_totals.Count - 1].is_fixed_value = true;
                return;
            }
            // Percentage taxes carry no per-unit data at document level.
            taxTotal.per_unit_amount = 0m;
            taxTotal.base_unit_measure = 0m;
        }

        /// <summary>
        /// Appends one payment entry to the invoice and returns true. The method code defaults to
        /// "10" and is set from the line kind: CreditCard 48, Check 20, Credit 2, DebitCard 49,
        /// Transfer 47 and GiftCard 75.
        /// </summary>
        internal override bool TryAddField(ReceiptBase.LineKind kind, string description, decimal amount)
        {
            string text = "10";
            if (kind == ReceiptBase.LineKind.CreditCard)
            {
                text = "48";
            }
            if (kind == ReceiptBase.LineKind.Check)
            {
                text = "20";
            }
            if (kind == ReceiptBase.LineKind.Credit)
            {
                text = "2";
            }
            if (kind == ReceiptBase.LineKind.DebitCard)
            {
                text = "49";
            }
            if (kind == ReceiptBase.LineKind.Transfer)
            {
                text = "47";
            }
            if (kind == ReceiptBase.LineKind.GiftCard)
            {
                text = "75";
            }
            // A description containing COL_FORCER:: replaces the method code with the text after
            // the marker, up to the next space. For example "x COL_FORCER::31 y" gives "31", and
            // the appended space lets a marker at the very end still find a closing space.
            if (description.Contains("COL_FORCER::"))
            {
                description = AppHelper.ExtractBetween(description + " ", "COL_FORCER::", " ");
                text = description;
            }
            // The payment list is created on the first payment, so an invoice that gets no payment
            // calls keeps it null.
            if (this.invoice.payment_form == null)
            {
                this.invoice.payment_form = new List<PaymentForm>();
            }
            PaymentForm paymentForm = new PaymentForm();
            this.invoice.payment_form.Add(paymentForm);
            // Credit is payment form 2 with a 30-day term and a due date 30 days after IssueDate.
            // Every other kind is form 1 with no term. Any "Pago por " text is dropped from the
            // method code.
            paymentForm.payment_form_id = ((kind == ReceiptBase.LineKind.Credit) ? "2" : "1");
            paymentForm.payment_method_id = text.Replace("Pago por ", "");
            if (kind == ReceiptBase.LineKind.Credit)
            {
                paymentForm.duration_measure = "30";
                paymentForm.payment_due_date = this.IssueDate.AddDays(30.0).ToString("yyyy-MM-dd");
            }
            else
            {
                paymentForm.duration_measure = null;
                paymentForm.payment_due_date = null;
            }
            this.paidTotal += amount;
            this.paymentCount++;
            return true;
        }

        /// <summary>
        /// Writes the document's monetary totals and global allowance, then rescales the merged tax
        /// totals by the share of the gross amount left after discount. It reads taxableTotal,
        /// taxExclusiveTotal and invoice.tax_totals as PrintTicket built them, so it must follow
        /// the item lines. It always returns 0.
        /// </summary>
        internal override decimal ComputeTotal(decimal paidAmount, decimal total, decimal discount, decimal subtotal, decimal tax, decimal otherTax, decimal value7, bool flag8, decimal value9, bool flag10, bool flag11, decimal courtesyAmount, decimal value13, decimal value14, decimal value15)
        {
            decimal num = Settings.Gross[0];
            // num2 is the subtotal less Settings.Gross[0], rounded to cents.
            decimal num2 = AppHelper.RoundAwayFromZeroTo(subtotal - num, 2);
            // Ratio of net to gross: subtotal 900 with discount 100 gives 0.9. A zero subtotal
            // uses a ratio of 1.
            decimal num3 = (subtotal == 0m) ? 1m : (subtotal / (subtotal + discount));
            this.invoice.legal_monetary_totals = new LegalMonetaryTotals();
            this.invoice.legal_monetary_totals.line_extension_amount = InvoicePrintService.FormatCursor(subtotal + discount);
            // Without any tax the tax-exclusive amount is 0.00. Otherwise it is the taxable total
            // collected by PrintTicket when Settings.Gross[0] is zero, or num2 plus the discount
            // scaled by the ratio.
            if (tax + otherTax == 0m)
            {
                this.invoice.legal_monetary_totals.tax_exclusive_amount = "0.00";
            }
            else
            {
                if (Settings.Gross[0] == 0m)
                {
                    this.invoice.legal_monetary_totals.tax_exclusive_amount = InvoicePrintService.FormatCursor(AppHelper.RoundAwayFromZeroTo(this.taxableTotal, 2));
                }
                else
                {
                    decimal d2 = AppHelper.RoundAwayFromZeroTo(discount * num3, 2);
                    this.invoice.legal_monetary_totals.tax_exclusive_amount = InvoicePrintService.FormatCursor(AppHelper.RoundAwayFromZeroTo(num2 + d2, 2));
                }
            }
            // Excluded reference-price lines are then taken out of the tax-exclusive amount,
            // scaled by the same ratio, so 100 excluded at ratio 0.9 subtracts 90.
            if (decimal.Parse(this.invoice.legal_monetary_totals.tax_exclusive_amount) != 0m && this.taxExclusiveTotal != 0m)
            {
                decimal d3 = AppHelper.RoundAwayFromZeroTo(this.taxExclusiveTotal * num3, 2);
                this.invoice.legal_monetary_totals.tax_exclusive_amount = string.Concat(decimal.Parse(this.invoice.legal_monetary_totals.tax_exclusive_amount) - d3);
            }
            this.invoice.legal_monetary_totals.tax_inclusive_amount = InvoicePrintService.FormatCursor(subtotal + discount + tax + otherTax);
            this.invoice.legal_monetary_totals.allowance_total_amount = InvoicePrintService.FormatCursor(discount);
            this.invoice.legal_monetary_totals.charge_total_amount = "0.00";
            this.invoice.legal_monetary_totals.payable_amount = InvoicePrintService.FormatCursor(AppHelper.RoundAwayFromZeroTo(total, 2));
            // A nonzero discount becomes one document-level allowance. When paidAmount is zero it
            // is a courtesy discount, and both its base and its amount equal the tax-inclusive
            // amount.
            if (discount != 0m)
            {
                this.invoice.allowance_charges = new List<DescTotal>();
                this.invoice.allowance_charges.Add(new DescTotal());
                this.invoice.allowance_charges[0].discount_id = 1;
                this.invoice.allowance_charges[0].allowance_charge_reason = ((paidAmount == 0m) ? "Descuento por Cortesía" : "Descuento global");
                this.invoice.allowance_charges[0].charge_indicator = false;
                this.invoice.allowance_charges[0].base_amount = InvoicePrintService.FormatCursor((paidAmount == 0m) ? decimal.Parse(this.invoice.legal_monetary_totals.tax_inclusive_amount) : (subtotal + discount));
                this.invoice.allowance_charges[0].USEJSON_amount = InvoicePrintService.FormatCursor((paidAmount == 0m) ? decimal.Parse(this.invoice.legal_monetary_totals.tax_inclusive_amount) : discount);
                // A paid sale with a courtesyAmount instead uses the tax-inclusive amount as both
                // the allowance total and the base, with courtesyAmount as the allowance amount.
                if (paidAmount != 0m && courtesyAmount != 0m)
                {
                    this.invoice.legal_monetary_totals.allowance_total_amount = (this.invoice.allowance_charges[0].base_amount = this.invoice.legal_monetary_totals.tax_inclusive_amount);
                    this.invoice.allowance_charges[0].USEJSON_amount = InvoicePrintService.FormatCursor(courtesyAmount);
                }
            }
            // Percentage taxes are rebased on the discounted share and recomputed from that base.
            // Base 1000 at 19 percent with ratio 0.9 becomes base 900 and tax 171.00. Zero-percent
            // entries are marked as fixed values.
            foreach (TaxTotal taxTotal in this.invoice.tax_totals)
            {
                if (taxTotal.USEJSON_percent != 0m)
                {
                    taxTotal.taxable_amount = AppHelper.RoundAwayFromZeroTo(num3 * taxTotal.taxable_amount, 2);
                    taxTotal.tax_amount = AppHelper.RoundAwayFromZeroTo(taxTotal.taxable_amount * (taxTotal.USEJSON_percent / 100m), 2);
                }
                else
                {
                    taxTotal.is_fixed_value = true;
                }
            }
            // A debit note carries its totals as requested monetary totals instead of legal
            // monetary totals.
            if (this.Customer == PrinterOption.DebitNote)
            {
                this.invoice.requested_monetary_totals = this.invoice.legal_monetary_totals;
                this.invoice.legal_monetary_totals = null;
            }
            // Every document tax entry gets unit measure "70". Fixed per-unit taxes get their
            // per-unit amount recomputed from the rounded tax amount and the stored quantity.
            foreach (TaxTotal taxTotal2 in this.invoice.tax_totals)
            {
                taxTotal2.unit_measure_id = "70";
                if (taxTotal2.base_unit_measure > 0m)
                {
                    taxTotal2.per_unit_amount = taxTotal2.tax_amount / taxTotal2.base_unit_measure;
                }
            }
            return 0m;
        }

        /// <summary>
        /// Sends the built document and returns whether it was accepted. On success it sets
        /// Sequence and AuthorizationCode. On failure lastError holds the message, which is also
        /// shown as a notification.
        /// </summary>
        internal override bool IsValidRate(decimal amount)
        {
            string notice = "";
            bool result;
            try
            {
                // An empty tax list is set to null before sending, and a non-empty Memo becomes
                // the document notes.
                if (this.invoice.tax_totals.Count == 0)
                {
                    this.invoice.tax_totals = null;
                }
                if (this.Memo != "")
                {
                    this.invoice.USEJSON_notes = this.Memo;
                }
                AppHelper.EnableTls12();
                // The URL is built from the host chosen by useNewEndpoint, then the path for the
                // document kind, then an extra segment in demo configuration. The path is
                // debit-note, credit-note or invoice, taken from whichever line list SaveReceipt
                // set. The elecColToken setting is passed along with the document.
                FacturaColombiaSyncroResult facturaColombiaSyncroResult = AppHelper.SendRequest<FacturaColombiaSyncroResult>(((this.useNewEndpoint ? "https://api.einvoice-primary.example" : "https://einvoice-legacy.example:81") + "/api/ubl2.1/") + ((this.invoice.debit_note_lines != null) ? "debit-note" : ((this.invoice.credit_note_lines != null) ? "credit-note" : "invoice")) + (ConfigForm.IsDemoConfig() ? "/no_test_set_id" : ""), this.invoice, ConfigForm.GetSetting("elecColToken"), false, out notice);
                // A null result means the call failed. The message is cut out of the returned
                // notice text, between the errors marker and the next closing quote-bracket.
                if (facturaColombiaSyncroResult == null)
                {
                    string text;
                    this.lastError = (text = AppHelper.ExtractBetween(notice, "errors\":{", "\"]"));
                    AppHelper.ShowNotification(text, true);
                    result = false;
                }
                else
                {
                    // The document counts as accepted when the sync response is missing or its
                    // status code is "00". Any other status takes the first entry of the error
                    // array when present, and otherwise the single error string.
                    if (facturaColombiaSyncroResult.ResponseDian.Envelope.Body.SendBillSyncResponse == null || facturaColombiaSyncroResult.ResponseDian.Envelope.Body.SendBillSyncResponse.SendBillSyncResult.StatusCode == "00")
                    {
                        this.Sequence = this.invoice.USEJSON_prefix + this.invoice.USEJSON_number;
                        // The authorization code is cufe, or cude when cufe is null.
                        this.AuthorizationCode = ((facturaColombiaSyncroResult.cufe == null) ? facturaColombiaSyncroResult.cude : facturaColombiaSyncroResult.cufe);
                    }
                    else
                    {
                        string text2 = (facturaColombiaSyncroResult.ResponseDian.Envelope.Body.SendBillSyncResponse.SendBillSyncResult.ErrorMessage.USEJSON_ARRstring != null) ? facturaColombiaSyncroResult.ResponseDian.Envelope.Body.SendBillSyncResponse.SendBillSyncResult.ErrorMessage.USEJSON_ARRstring[0] : facturaColombiaSyncroResult.ResponseDian.Envelope.Body.SendBillSyncResponse.SendBillSyncResult.ErrorMessage.USEJSON_string;
                        string text;
                        this.lastError = (text = text2);
                        AppHelper.ShowNotification(text, true);
                        result = false;
                        return result;
                    }
                    AppHelper.WriteLog("docNumber: " + this.Sequence);
                    AppHelper.WriteLog("docQR: " + this.AuthorizationCode);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported the same way: lastError is set, a notification is
                // shown and false is returned.
                string text;
                this.lastError = (text = ex.Message);
                AppHelper.ShowNotification(text, true);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// The three identification getters return the same fixed marker instead of values read
        /// from a device.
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

        /// <summary>
        /// The paper and header hooks do nothing, and ToPrintableText yields an empty string.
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
        /// These validation and status hooks report success unconditionally, and CountItems reports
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

        internal override string GetRateLabel(int value)
        {
            return value.ToString();
        }

        internal override bool IsPrinterReady()
        {
            return true;
        }

        /// <summary>
        /// Reports an empty message and returns true. Only an exception from that call turns into a
        /// notification and false.
        /// </summary>
        internal override bool PrintCopy(PrinterOption option, string text)
        {
            bool result;
            try
            {
                AppHelper.ReportMessage("", true);
                result = true;
            }
            catch (Exception ex)
            {
                AppHelper.ShowNotification(ex.Message, true);
                result = false;
            }
            return result;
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

        /// <summary>
        /// SaveReceipt replaces this for each document, and the other methods write into that
        /// instance.
        /// </summary>
        private FacturaColombiaSyncro invoice = new FacturaColombiaSyncro();

        /// <summary>
        /// Set by IsValidRate on failure and returned by ReadInput.
        /// </summary>
        internal string lastError = "";

        /// <summary>
        /// Shared with whichever line property of invoice SaveReceipt chose. It is null until
        /// SaveReceipt runs, so calling PrintTicket before then throws.
        /// </summary>
        public List<InvoiceLine> invoiceLines;

        private int lineCount;

        private decimal lineSubtotal;

        private decimal discountTotal;

        private decimal totalWithTax;

        /// <summary>
        /// Sum of the reference-price lines flagged as excluded. ComputeTotal subtracts it, scaled,
        /// from the tax-exclusive amount.
        /// </summary>
        internal decimal taxExclusiveTotal;

        /// <summary>
        /// Sum of each line's taxable base. ComputeTotal uses it as the tax-exclusive amount when
        /// Settings.Gross[0] is zero.
        /// </summary>
        private decimal taxableTotal;

        private int paymentCount;

        private decimal chargeTotal;

        private decimal paidTotal;

        private decimal taxTotal;

        private decimal otherTaxTotal;

        private bool useNewEndpoint;

        /// <summary>
        /// Static caches shared by all instances and filled from files on the first lookup.
        /// </summary>
        private static Dictionary<int, int> municipalityCodes;

        private static Dictionary<string, string> unitCodes;
    }
}
