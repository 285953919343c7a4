/*
 * Builds an electronic support document or credit/debit note from the receipt-printer calls and
 * posts it as JSON to a remote API instead of printing anything. SaveReceipt must run first: it
 * replaces the document object and the InvoiceLines list, and the later calls write into both.
 * After that, PrintTicket appends each item line and merges its taxes into document-level totals
 * through latMod. TryAddField adds payment forms, ComputeTotal sets the monetary totals and
 * rescales the percentage taxes, and IsValidRate sends the document and stores Sequence and
 * AuthorizationCode. Municipality and unit-of-measure codes come from two files that are loaded
 * lazily into static dictionaries shared by all instances.
 */
using Iris;
using KApplication3;
using Norletia;
using System;
using System.Collections.Generic;
using System.IO;

namespace Cynero
{    
    /// <summary>
    /// Uses the printer override calls to fill a FacturaColombiaSyncro; most hardware-related
    /// overrides at the end return constants or do nothing.
    /// </summary>
    internal class ColombiaInvoiceProvider : NoCopyReceiptPrinter
    {
        //
        // Pasa códigos internos de DIAN a valores de códigos para Colombia Syncro
        //
        private static Dictionary<int, int> municipalityCodes;

        //
        // Pasa unidades de medida de standardcode. 2021-08-20
        //
        private static Dictionary<string, string> unitMeasureCodes;

        //
        // Lines have to be added after we have 'seller'. 2021-07-30
        //
        public List<InvoiceLine> InvoiceLines;

        //
        // Número de items
        //
        int itemCount = 0;

        //
        // Total bruto de items.
        //
        decimal grossTotal;
        //
        // Total descuento de items.
        //
        decimal discountTotal;
        //
        // Total neto de items (incluye impustos)
        //
        decimal netTotal;

        //
        // Número de formas de pago
        //
        int paymentCount = 0;

        decimal lineTaxTotal;

        //
        // Monto de formas de pago
        //
        decimal paymentTotal;

        /// <summary>
        /// Sum of each line's main tax, rounded to two decimals per line before it is added.
        /// </summary>
        decimal mainTaxTotal;

        //
        // Impuesto renglon
        //
        decimal otherTaxTotal;

        /// <summary>
        /// Set only by the constructor; IsValidRate picks one of two base endpoints from it.
        /// </summary>
        bool useOwnServer;

        /// <summary>
        /// Reads colombia_data.txt as "key,value" integer pairs; int.Parse throws on a non-numeric
        /// or missing field, and Add throws on a repeated key.
        /// </summary>
        internal static Dictionary<int, int> LoadMunicipalityCodes()
        {
            municipalityCodes = new Dictionary<int, int>();
            string[] lines = File.ReadAllLines(FenviNia.AppHelper.AppDirectory + "\\colombia_data.txt");
            string[] fields;

            foreach (string line
                in lines)
            {
                fields = line.Split(',');
                municipalityCodes.Add(int.Parse(fields[0]), int.Parse(fields[1]));
            }

            return municipalityCodes;
        }

        /// <summary>
        /// Loads the table on first use; the indexer throws KeyNotFoundException for a code missing
        /// from the file.
        /// </summary>
        internal static int GetMunicipalityId(int code)
        {
            if (municipalityCodes == null)
                municipalityCodes = LoadMunicipalityCodes();
            return municipalityCodes[code];
        }

        /// <summary>
        /// Builds a map from the third column of UnidMedida.csv to its first column.
        /// </summary>
        internal static Dictionary<string, string> LoadUnitMeasureCodes()
        {
            unitMeasureCodes = new Dictionary<string, string>();
            string[] lines = File.ReadAllLines(FenviNia.AppHelper.AppDirectory + "\\UnidMedida.csv");
            string row;
            string[] fields;

            foreach (string line
                in lines)
            {
                // Prefixing the separator's tail makes a line that starts with a quote begin with
                // the full ";" separator, so the opening quote is split away like every other
                // delimiter.
                row = "\";" + line;
                fields = FenviNia.AppHelper.SplitNonEmpty(row, "\";\"");
                // Skips the header row, whose third field is "code", and keeps the first row when
                // a key repeats; a line with fewer than three fields throws
                // IndexOutOfRangeException.
                if (fields[2] != "code" && !unitMeasureCodes.ContainsKey(fields[2]))
                    unitMeasureCodes.Add(fields[2], fields[0]);
            }

            return unitMeasureCodes;
        }

        /// <summary>
        /// Loads lazily like GetMunicipalityId; an unknown unit code throws KeyNotFoundException,
        /// which makes PrintTicket fail for that line.
        /// </summary>
        internal static string GetUnitMeasureId(string code)
        {
            if (unitMeasureCodes == null)
                unitMeasureCodes = LoadUnitMeasureCodes();
            return unitMeasureCodes[code];
        }




        //**************************************
        //BEFORE SEND.
        //**************************************
        internal override bool SaveReceipt(string customerName, string taxId, string checkDigit, string reference, DateTime referenceDate, string phone, string documentNumber, string email, bool isCopy, bool isReprint, PrinterStatus status, decimal amount)
        {
            // Starts a new document, so every receipt must call this before PrintTicket,
            // TryAddField, ComputeTotal and IsValidRate; those write into the invoice object and
            // the InvoiceLines list created here.
            IsActive2 = true;
            IsPaid = true;
            invoice = new FacturaColombiaSyncro();
            // "00" is treated as no check digit, so a DV found inside taxId below can fill it.
            if (checkDigit == "00")
                checkDigit = "";
            // Discrepancy code and description are set only for documents that are not Invoice.
            invoice.discrepancyresponsecode = Customer == PrinterOption.Invoice ? null : "2";
            invoice.discrepancyresponsedescription = Customer == PrinterOption.Invoice ? null : "ANULACIÓN DE LA FACTURA";
            // Strips non-digits and parses the rest, which drops leading zeros: "A-000123" becomes
            // "123". It throws if no digits remain or the value exceeds int range.
            invoice.USEJSON_number = int.Parse(FenviNia.AppHelper.KeepDigits(documentNumber)).ToString();
            invoice.type_document_id = (Customer == PrinterOption.Invoice ? "11" : "13");
            invoice.resolution_number = ConfigForm.GetSettingOrDefault("elecColAuthSop", "0");
            invoice.USEJSON_date = IssueDate.ToString("yyyy-MM-dd");
            invoice.USEJSON_time = IssueDate.ToString("HH:mm:ss");
            invoice.sendmail = true;
            invoice.sendmailtome = false;
            // A tax id containing "CC" after dots are removed and the text is upper-cased, such as
            // "cc.123", forces the cc status. That status empties the id below.
            if (taxId.Replace(".", "").ToUpper().IndexOf("CC") != -1)
                status = PrinterStatus.cc;
            // Appends the cashier after a pipe, so reference "12" and Cashier "X9" become "12|X9".
            if (Cashier != "" && reference != "")
                reference = reference + "|" + Cashier;
            // Only a Credit document whose reference contains a pipe gets a billing reference. The
            // numeric part before the first pipe becomes the number and the text after it becomes
            // the uuid.
            if (Customer == PrinterOption.Credit && reference.IndexOf("|") != -1)
            {
                invoice.billing_reference = new BillingReference3();
                invoice.billing_reference.issue_date = referenceDate.ToString("yyyy-MM-dd");
                string[] referenceParts = FenviNia.AppHelper.SplitNonEmpty(reference, "|");
                invoice.billing_reference.USEJSON_number = FenviNia.AppHelper.KeepNumeric(referenceParts[0]);
                invoice.billing_reference.USEJSON_uuid = referenceParts[1];
            }
            else
                invoice.billing_reference = null;
            invoice.USEJSON_seller = new CustomerSeller3();

            // Emptying taxId makes the parse below fail, so the identification falls back to the
            // fixed number.
            if (status == PrinterStatus.cc)
            {
                taxId = "";
                checkDigit = "-11";
            }

            long identification = 0;

            // Splits a combined id such as "900123 DV 7" into id "900123" and check digit "7",
            // taking the digit only when none was given.
            string[] taxIdParts = FenviNia.AppHelper.SplitNonEmpty(taxId, " DV ");
            if (taxIdParts.Length >= 1) taxId = taxIdParts[0];
            if (taxIdParts.Length >= 2 && checkDigit == "") checkDigit = taxIdParts[1];

            // TryParse leaves 0 for empty, non-numeric or dotted text, and 0 is replaced by the
            // fixed identification.
            long.TryParse(taxId, out identification);
            if (identification == 0) identification = 222222222222;

            invoice.USEJSON_seller.identification_number = identification;
            // The DV sent is always computed from the identification number, not taken from
            // checkDigit.
            invoice.USEJSON_seller.USEJSON_dv = FenviNia.AppHelper.ComputeCheckDigit(invoice.USEJSON_seller.identification_number);
            if (customerName == "") customerName = "No definido";

            invoice.USEJSON_seller.USEJSON_name = customerName;

            long phoneNumber = 0;
            // The phone comes from ClientId; empty or non-numeric text gives the fixed 9999999.
            long.TryParse(ClientId, out phoneNumber);
            if (phoneNumber == 0) phoneNumber = 9999999;
            invoice.USEJSON_seller.USEJSON_phone = phoneNumber.ToString();

            // The defaults are written back into ClientName and Terminal, so those properties keep
            // "No definido" and "no@definido" after this call.
            if (ClientName == "")
                ClientName = "No definido";
            invoice.USEJSON_seller.USEJSON_address = ClientName;
            if (Terminal == "")
                Terminal = "no@definido";
            invoice.USEJSON_seller.USEJSON_email = Terminal;
            invoice.USEJSON_seller.merchant_registration = "No tiene";
            FenviNia.AppHelper.WriteLog("cgiTaxID: " + Operator);
            // Operator "31" selects identification type 3; any other value selects 6.
            invoice.USEJSON_seller.type_document_identification_id = (Operator == "31" ? 3 : 6);
            // consumidorFinal gives organization type 1; every other status gives 2.
            invoice.USEJSON_seller.type_organization_id = (status == PrinterStatus.consumidorFinal ? 1 : 2);
            invoice.USEJSON_seller.type_liability_id = 7;
            invoice.USEJSON_seller.type_regime_id = (status == PrinterStatus.consumidorFinal || status == PrinterStatus.Fisica ? 1 : 2); //1-Comun, 2-Simplificado.

            invoice.USEJSON_seller.postal_zone_code = 630001;
            if (status != PrinterStatus.cc)
            {
                // Dashes are removed before the lookup, so "63-001" is looked up as 63001. Empty
                // text gives municipality 1, and a code missing from the table throws.
                string stationCode = Station.Replace("-", "");
                if (stationCode == "")
                    invoice.USEJSON_seller.municipality_id = 1;
                else
                    invoice.USEJSON_seller.municipality_id = GetMunicipalityId(int.Parse(Station.Replace("-", "")));
            }
            else
            {
                // The cc branch overwrites the name, phone, address and registration already set
                // above with fixed values.
                FenviNia.AppHelper.WriteLog("Pasó por area B");
                invoice.USEJSON_seller.municipality_id = 1;
                invoice.USEJSON_seller.USEJSON_name = "consumidor final";
                invoice.USEJSON_seller.USEJSON_phone = "-11";
                invoice.USEJSON_seller.USEJSON_address = null;
                invoice.USEJSON_seller.merchant_registration = null;

            }
            // New per-document lists: latMod fills tax_totals, and ComputeTotal may replace
            // allowance_charges.
            invoice.tax_totals = new List<TaxTotal>();
            invoice.allowance_charges = new List<DescTotal>();

            // The same list object is assigned to exactly one of the three line properties, so
            // PrintTicket's additions appear there. IsValidRate picks its endpoint from whether
            // credit_note_lines is non-null.
            InvoiceLines = new List<InvoiceLine>();
            if (Customer == PrinterOption.Debit)
            {
                invoice.debit_note_lines = InvoiceLines;
                invoice.USEJSON_prefix = null;
            }
            else if (Customer == PrinterOption.Invoice)
            {
                invoice.invoice_lines = InvoiceLines;
                invoice.USEJSON_prefix = ConfigForm.GetSetting("elecColFixSoporte");
            }
            else
            {
                invoice.credit_note_lines = InvoiceLines;
                invoice.USEJSON_prefix = ConfigForm.GetSetting("elecColFixColSoporte");
            }

            return true;
        }

        /// <summary>
        /// Works for any month length because it goes back one day from the first of the next
        /// month; a day in a 30-day month gives the 30th.
        /// </summary>
        public static DateTime GetLastDayOfMonth(DateTime date)
        {
            // Start from the first of the month.
            DateTime firstDay = new DateTime(date.Year, date.Month, 1);

            // Add 1 month, then drop back 1 day.
            return firstDay.AddMonths(1).AddDays(-1);
        }

        //**************************************
        //PositionRowFiscalLine
        //**************************************
        internal override bool PrintTicket(string code, string[] descriptionLines, List<string> extraLines, decimal price, decimal discount, decimal quantity, string unitName, decimal taxRate, decimal tax2Amount, decimal tax3Amount, bool isGift, bool isSpecialTax, decimal tax3Rate, decimal tax2Rate, string taxName)
        {
            // Unit code used unless the item code carries an explicit one after "$$$".
            string unitCode = "94";

            //
            // Forced unit measure
            //
            code = code.Replace("///", "");
            // "///" is removed first, then "ABC$$$KGM" becomes code "ABC" with unit "KGM"; text
            // after a second "$$$" is ignored.
            if (code.IndexOf("$$$") != -1)
            {
                string[] codeParts = FenviNia.AppHelper.SplitNonEmpty(code, "$$$");
                code = codeParts[0];
                if (codeParts.Length > 1) unitCode = codeParts[1];
            }

            // Both values are rounded to six decimals before any line amount or tax is derived
            // from them.
            price = FenviNia.AppHelper.RoundAwayFromZeroTo(price, 6);
            discount = FenviNia.AppHelper.RoundAwayFromZeroTo(discount, 6);
            //
            // Fields from legacy 'InvoiceLine'
            //
            InvoiceLines.Add(new InvoiceLine());
            // Each field is set on the line just appended, and latMod also works on that last
            // line.
            InvoiceLines[InvoiceLines.Count - 1].unit_measure_id = GetUnitMeasureId(unitCode);
            InvoiceLines[InvoiceLines.Count - 1].invoiced_quantity = quantity;
            // Discount is subtracted from the extended price: price 100, quantity 2, discount 10
            // gives 190.
            InvoiceLines[InvoiceLines.Count - 1].line_extension_amount = InvoicePrintService.FormatCursor((price * quantity) - discount);
            InvoiceLines[InvoiceLines.Count - 1].free_of_charge_indicator = false;
            InvoiceLines[InvoiceLines.Count - 1].USEJSON_description = FenviNia.AppHelper.JoinStrings(descriptionLines, " ");
            InvoiceLines[InvoiceLines.Count - 1].USEJSON_code = code;
            InvoiceLines[InvoiceLines.Count - 1].type_item_identification_id = 4;
            // Gift lines report the full extended price as the unit price; other lines report the
            // unit price.
            InvoiceLines[InvoiceLines.Count - 1].price_amount = InvoicePrintService.FormatCursor(price * (isGift ? quantity : 1));
            InvoiceLines[InvoiceLines.Count - 1].base_quantity = quantity;
            InvoiceLines[InvoiceLines.Count - 1].type_generation_transmition_id = 1;
            // Reuses the document date, so SaveReceipt must already have run.
            InvoiceLines[InvoiceLines.Count - 1].start_date = invoice.USEJSON_date;

            //
            // Amount of line follows (suposedly) same formula as 
            // for POS. So we try emulate algorithm and avoid
            // many errors in the process.
            //
            decimal lineAmount = FenviNia.AppHelper.RoundAwayFromZeroTo((price * quantity) - discount, 2);
            // Rounded to cents: price 10.005 times quantity 3 is 30.015, which becomes 30.02.
            grossTotal += lineAmount;
            discountTotal += discount;

            // Tax is taken per unit after spreading the discount: rate 19, price 100, discount 10,
            // quantity 2 gives a unit base of 95, 18.05 per unit and 36.1 in all. Quantity zero
            // throws DivideByZeroException here.
            decimal lineTax = FenviNia.AppHelper.RoundAwayFromZeroTo(FenviNia.AppHelper.RoundAwayFromZeroTo((taxRate / 100) * (price - (discount / quantity)), 6) * quantity, 6);
            
            // With the numbers above, 190 plus 36.1 gives a line total of 226.1.
            decimal lineTotal = FenviNia.AppHelper.RoundAwayFromZeroTo(lineAmount + lineTax, 4);
            
            //
            // Expand the item here.
            //
            if (taxRate != 0 || tax2Amount != 0 || tax3Amount != 0)
            {
                InvoiceLines[InvoiceLines.Count - 1].tax_totals = new List<TaxTotal>();
                // For gift lines the taxable base is the formatted price_amount parsed back to
                // decimal, that is price times quantity.
                lineAmount = (isGift ? decimal.Parse(InvoiceLines[InvoiceLines.Count - 1].price_amount) : lineAmount);
                if (taxRate != 0)
                {
                    InvoiceLines[InvoiceLines.Count - 1].tax_totals.Add(new TaxTotal());
                    // Gift tax is recomputed from that base without the per-unit rounding used
                    // above.
                    if (isGift)
                        lineTax = lineAmount * taxRate / 100;
                    // Passing quantity 0 is harmless because latMod divides by quantity only when
                    // the rate is zero, and taxRate is non-zero here.
                    latMod(taxRate, lineAmount, lineTax, 0, false);
                }
                if (tax2Amount != 0)
                {
                    InvoiceLines[InvoiceLines.Count - 1].tax_totals.Add(new TaxTotal());
                    // When tax2Rate is zero, latMod treats tax2Amount as a per-unit tax and
                    // divides it by quantity.
                    latMod(tax2Rate, lineAmount, tax2Amount, quantity, false);
                }
                if (tax3Amount != 0)
                {
                    InvoiceLines[InvoiceLines.Count - 1].tax_totals.Add(new TaxTotal());
                    // isSpecialTax makes latMod assign tax id 35 whatever the rate is.
                    latMod(tax3Rate, lineAmount, tax3Amount, quantity, isSpecialTax);
                }
            }
            if (discount != 0)
            {
                // Gift lines carry no line-level discount entry even when discount is non-zero.
                if (!isGift)
                {
                    InvoiceLines[InvoiceLines.Count - 1].allowance_charges = new List<DescTotal> { new DescTotal() };
                    InvoiceLines[InvoiceLines.Count - 1].allowance_charges[0].discount_id = 1;
                    InvoiceLines[InvoiceLines.Count - 1].allowance_charges[0].allowance_charge_reason = "Descuento simple";
                    InvoiceLines[InvoiceLines.Count - 1].allowance_charges[0].USEJSON_amount = InvoicePrintService.FormatCursor(discount);
                    InvoiceLines[InvoiceLines.Count - 1].allowance_charges[0].charge_indicator = false;
                    // The base is the undiscounted extended price: 100 times 2 gives base 200 for
                    // a discount of 10.
                    InvoiceLines[InvoiceLines.Count - 1].allowance_charges[0].base_amount = InvoicePrintService.FormatCursor(price * quantity);
                }
            }
            // Running totals are added to on every line, and SaveReceipt does not reset them.
            netTotal += FenviNia.AppHelper.RoundAwayFromZeroTo(lineTotal, 2);
            mainTaxTotal += FenviNia.AppHelper.RoundAwayFromZeroTo(lineTax, 2);
            otherTaxTotal += tax2Amount + tax3Amount;

            
            itemCount++;

            return true;
        }

        /// <summary>
        /// Fills the tax entry just appended to the last line and merges it into the document-level
        /// tax_totals, keyed by tax id and percent. The id is 35 for a special tax, 2 for rate 0, 4
        /// for a rate in IncludedTaxes and 1 otherwise.
        /// </summary>
        private void latMod(decimal rate, decimal taxableAmount, decimal taxAmount, decimal quantity, bool isSpecialTax) // general
        {
            InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].tax_id = isSpecialTax ? 35 : rate == 0 ? 2 : Inventory.TaxDataTables.IncludedTaxes.Contains(rate) ? 4 : 1;
            if (rate != 0)
                InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].USEJSON_percent = rate;

            TaxTotal total = null;
            // Looks for a document total with the same id and percent; when none is found, a new
            // total is added below.
            foreach (TaxTotal existing
                in invoice.tax_totals)
                if (existing.tax_id == InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].tax_id && existing.USEJSON_percent == InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].USEJSON_percent)
                    total = existing;

            if (total == null)
            {
                total = new TaxTotal();
                invoice.tax_totals.Add(total);
            }

            total.tax_id = InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].tax_id;
            if (rate != 0)
                total.USEJSON_percent = InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].USEJSON_percent;

            InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].unit_measure_id = InvoiceLines[InvoiceLines.Count - 1].unit_measure_id;

            // The line's tax is rounded to cents, stored on the line and added to the matching
            // document total in one expression.
            total.tax_amount += InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].tax_amount = FenviNia.AppHelper.RoundAwayFromZeroTo(taxAmount, 2);
            // The taxable base accumulates across all lines that share the total.
            total.taxable_amount = (total.taxable_amount == 0 ? 0 : total.taxable_amount) + (InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].taxable_amount = taxableAmount);

            // A zero-rate tax is reported per unit. A tax of 1.50 on quantity 3 gives 0.50 per
            // unit and base 3, with the taxable amount zeroed. The total's per-unit and base
            // values are overwritten by each line rather than summed.
            if (rate == 0)
            {
                InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].per_unit_amount = total.per_unit_amount = FenviNia.AppHelper.RoundAwayFromZeroTo(InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].tax_amount / quantity, 2);
                InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].base_unit_measure = total.base_unit_measure = quantity;
                InvoiceLines[InvoiceLines.Count - 1].tax_totals[InvoiceLines[InvoiceLines.Count - 1].tax_totals.Count - 1].taxable_amount = total.taxable_amount = 0;

            }
            else
            {
                // Percentage totals carry no per-unit data, so ComputeTotal's per-unit step skips
                // them.
                total.per_unit_amount = 0;
                total.base_unit_measure = 0;
            }
        }

        //**************************************
        //FillPaymentMethod
        //**************************************
        internal override bool TryAddField(LineKind kind, string description, decimal amount)
        {
            // Payment method defaults to "10". The kinds checked below are distinct, so at most
            // one overrides the default.
            string methodCode = "10"; // "Debit"

            if (kind == LineKind.Credit)
                methodCode = "48";
            if (kind == LineKind.Check)
                methodCode = "20";
            if (kind == LineKind.Credit_note)
                methodCode = "2";
            if (kind == LineKind.Food_bonus)
                methodCode = "49";
            if (kind == LineKind.Account_deposit)
                methodCode = "47";
            if (kind == LineKind.Transfer)
                methodCode = "75";
            


            //
            // 202031013: Note that Debit is fixed in this mode.
            //
            if (description.Contains("COL_FORCER::"))
            {
                description = FenviNia.AppHelper.ExtractBetween(description + " ", "COL_FORCER::", " ");
                methodCode = description;
            }
            // The list is created on first use. SaveReceipt's new invoice object starts each
            // document without it.
            if (invoice.payment_form == null) invoice.payment_form = new List<PaymentForm>();
            PaymentForm payment = new PaymentForm();
            invoice.payment_form.Add(payment);
            // A credit-note payment gets form "2" and a 30-day term with its due date counted from
            // IssueDate; every other kind gets form "1" and no term.
            payment.payment_form_id = (kind == LineKind.Credit_note ? "2" : "1");
            // A leading "Pago por " is stripped from the method code, including a forced one.
            payment.payment_method_id = methodCode.Replace("Pago por ", "");
            if (kind == LineKind.Credit_note)
            {
                payment.duration_measure = "30";
                payment.payment_due_date = IssueDate.AddDays(30).ToString("yyyy-MM-dd");
            }
            else
            {
                payment.duration_measure = null;
                payment.payment_due_date = null;
            }
            paymentTotal += amount;
            paymentCount += 1;
            return true;

        }

        /// <summary>
        /// Replaced by SaveReceipt for each document; this initial instance is only what exists
        /// before the first call.
        /// </summary>
        private FacturaColombiaSyncro invoice = new FacturaColombiaSyncro();
        /// <summary>
        /// Set by IsValidRate on every failure and returned by ReadInput; a later success leaves it
        /// unchanged.
        /// </summary>
        internal string lastError = "";

        

        internal override string ReadInput()
        {
            return lastError;
        }

        /// <summary>
        /// The flag decides which server IsValidRate posts to.
        /// </summary>
        internal ColombiaInvoiceProvider(bool _newPropias)
        {
            useOwnServer = _newPropias;
        }

        //**************************************
        //FillLegalMonetaryTotal
        //**************************************
        internal override decimal ComputeTotal(decimal discountPercent, decimal payableAmount, decimal discountAmount, decimal subtotal, decimal taxAmount1, decimal taxAmount2, decimal taxAmount3, bool includesTax, decimal tipAmount, bool hasTip, bool isExempt, decimal serviceAmount, decimal otherTax1, decimal otherTax2, decimal otherTax3)
        {

            // The first Settings.Gross entry is subtracted from the subtotal to give the net base
            // used below.
            decimal settingsBase = Settings.Gross[0];
            decimal netBase = FenviNia.AppHelper.RoundAwayFromZeroTo(subtotal - settingsBase, 2);

            // Share of the subtotal that remains after the discount: subtotal 200 and discount 20
            // give 0.9. A zero subtotal gives 1, which avoids division by zero.
            decimal factor = subtotal == 0 ? 1 : (subtotal - discountAmount) / subtotal;

            invoice.legal_monetary_totals = new LegalMonetaryTotals();
            invoice.legal_monetary_totals.line_extension_amount = InvoicePrintService.FormatCursor(subtotal + discountAmount);
            // The tax-exclusive amount is "0.00" when the first two taxes are zero, and subtotal
            // plus discount when Gross[0] is zero. Otherwise it is the net base plus the discount
            // scaled by the factor, rounded to cents.
            if (taxAmount1 + taxAmount2 == 0) invoice.legal_monetary_totals.tax_exclusive_amount = "0.00";
            else
                if (Settings.Gross[0] == 0) invoice.legal_monetary_totals.tax_exclusive_amount = InvoicePrintService.FormatCursor(subtotal + discountAmount);
            else
            {
                decimal discountShare = FenviNia.AppHelper.RoundAwayFromZeroTo(discountAmount * factor, 2);
                invoice.legal_monetary_totals.tax_exclusive_amount = InvoicePrintService.FormatCursor(FenviNia.AppHelper.RoundAwayFromZeroTo(netBase + discountShare, 2));
            }

            invoice.legal_monetary_totals.tax_inclusive_amount = InvoicePrintService.FormatCursor(subtotal + discountAmount + taxAmount1 + taxAmount2);
            invoice.legal_monetary_totals.allowance_total_amount = InvoicePrintService.FormatCursor(discountAmount);
            invoice.legal_monetary_totals.charge_total_amount = "0.00";
            invoice.legal_monetary_totals.payable_amount = InvoicePrintService.FormatCursor(FenviNia.AppHelper.RoundAwayFromZeroTo(payableAmount, 2));

            //
            // 'AllowanceCharges' = Descuentos y Cargos a nivel global de factura.
            //
            if (discountAmount != 0)
            {
                invoice.allowance_charges = new List<DescTotal> { new DescTotal() };
                invoice.allowance_charges[0].discount_id = (discountPercent == 0 ? 12 : 1);
                invoice.allowance_charges[0].allowance_charge_reason = discountPercent == 0 ? "Descuento por Cortesía" : "Descuento global";
                invoice.allowance_charges[0].charge_indicator = false;
                invoice.allowance_charges[0].base_amount = InvoicePrintService.FormatCursor(subtotal + discountAmount);
                invoice.allowance_charges[0].USEJSON_amount = InvoicePrintService.FormatCursor(discountAmount);
            }

            // Rescales each percentage total by the factor and recomputes the tax from the rounded
            // base: taxable 190 at factor 0.9 gives 171, and 19% of that is 32.49.
            foreach (TaxTotal total in invoice.tax_totals)
            {
                if (total.USEJSON_percent != 0)
                {
                    total.taxable_amount = FenviNia.AppHelper.RoundAwayFromZeroTo(factor * total.taxable_amount, 2);
                    total.tax_amount = FenviNia.AppHelper.RoundAwayFromZeroTo(total.taxable_amount * (total.USEJSON_percent / 100), 2);
                }
            }

            // Every document total gets unit "70". Only zero-rate totals have a base_unit_measure
            // set, so only they get a recomputed per-unit amount.
            foreach (TaxTotal total in invoice.tax_totals)
            {
                total.unit_measure_id = "70";
                if (total.base_unit_measure > 0)
                    total.per_unit_amount = total.tax_amount / total.base_unit_measure;
            }
            // A debit document reports the same totals object as requested totals, with the legal
            // totals left null.
            if (Customer == PrinterOption.Debit)
            {
                invoice.requested_monetary_totals = invoice.legal_monetary_totals;
                invoice.legal_monetary_totals = null;
            }

            // The monetary figures are stored on the document, and the returned value is always 0.
            return 0;
        }

        internal override bool IsValidRate(decimal rate)
        {
            string response = "";
            try
            {
                // An empty tax list is set to null before the document is serialized.
                if (invoice.tax_totals.Count == 0)
                    invoice.tax_totals = null;
                if (Memo != "")
                    invoice.USEJSON_notes = Memo;

               

                // TLS 1.2 is enabled before the HTTPS request is made.
                FenviNia.AppHelper.EnableTls12();
                // The endpoint depends on useOwnServer, and the path is the credit-note one only
                // when credit_note_lines was set by SaveReceipt. The token comes from the
                // elecColToken setting.
                FacturaColombiaSyncroResult result = FenviNia.AppHelper.SendRequest<FacturaColombiaSyncroResult>(
            (useOwnServer ? "https://api.dian-gateway.example" : "https://test-gateway.example:81")
            + "/api/ubl2.1/"
            + (invoice.credit_note_lines != null ? "sd-credit-note" : "support-document"),
            invoice, ConfigForm.GetSetting("elecColToken"), false, out response);

                // When no result could be read, the message is cut from the raw response text
                // between the errors object's opening and the first closing quote-bracket.
                if (result == null)
                {
                    FenviNia.AppHelper.ShowNotification(lastError = FenviNia.AppHelper.ExtractBetween(response, "errors\":{", "\"]"), true);
                    return false;
                }

                // Status "00" means acceptance. Sequence becomes the prefix plus the number, and
                // AuthorizationCode becomes the first non-null of cuds, cufe and cude.
                if (result.ResponseDian.Envelope.Body.SendBillSyncResponse.SendBillSyncResult.StatusCode == "00")
                {
                    Sequence = (invoice.USEJSON_prefix == null ? "" : invoice.USEJSON_prefix) + invoice.USEJSON_number;
                    AuthorizationCode = (result.cuds == null ? (result.cufe == null ? result.cude : result.cufe) : result.cuds);
                }
                else
                {
                    // Uses the first array message when present and otherwise the single string
                    // message.
                    string errorMessage = result.ResponseDian.Envelope.Body.SendBillSyncResponse.SendBillSyncResult.ErrorMessage.USEJSON_ARRstring != null ? result.ResponseDian.Envelope.Body.SendBillSyncResponse.SendBillSyncResult.ErrorMessage.USEJSON_ARRstring[0] : result.ResponseDian.Envelope.Body.SendBillSyncResponse.SendBillSyncResult.ErrorMessage.USEJSON_string;
                    FenviNia.AppHelper.ShowNotification(lastError = errorMessage, true);
                    return false;
                }
                FenviNia.AppHelper.WriteLog(Sequence);
                FenviNia.AppHelper.WriteLog(AuthorizationCode);

                return true;

            }
            catch (Exception ex)
            {
                FenviNia.AppHelper.ShowNotification(lastError = ex.Message, true);
                return false;
            }
        }

        /// <summary>
        /// Returns the fixed marker text instead of a number read from a device.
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
        /// There is no paper to cut, so this does nothing.
        /// </summary>
        internal override void CutPaper()
        {
        }

        /// <summary>
        /// Always returns an empty string, whatever text is passed in.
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

        internal override string GetRateLabel(int value)
        {
            return value.ToString();
        }

        internal override bool IsPrinterReady()
        {
            return true;
        }

        /// <summary>
        /// Only reports an empty message; it returns false only if that report throws.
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
        /// Always reports zero items for every option.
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
        /// No Z report exists for this provider, so the call simply reports success.
        /// </summary>
        internal override bool PrintZReport()
        {
            return true;
        }
    }
}
