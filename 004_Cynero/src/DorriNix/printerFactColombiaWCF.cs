/*
 * Turns the receipt-printer interface into a Colombian electronic invoice: instead of printing,
 * each override feeds one shared InvoiceBuilder. SaveReceipt starts a document by resetting the
 * builder and payment count, fixing the issue date and time, reading settings and normalizing
 * customer data into the header. PrintTicket then adds items with encoded tax categories,
 * TryAddField adds payments and ComputeTotal sets the global discount. IsValidRate closes and
 * sends the document, filling Sequence and AuthorizationCode. That order matters because later
 * steps read fields set in SaveReceipt. Failures are kept in lastError, which ReadInput returns;
 * the remaining overrides return fixed values or do nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DorriNix
{
    class printerFactColombiaWCF : Cynero.NoCopyReceiptPrinter
    {
        /// <summary>
        /// Filled by CloseDocument's out parameter or by the exception handler in IsValidRate, and
        /// exposed through ReadInput.
        /// </summary>
        internal String lastError = "";

        internal printerFactColombiaWCF()
        { }

        internal override String ReadInput()
        {
            return lastError;
        }

        // Cantidad de formas de pago registradas en la factura actual
        int paymentCount = 0;

        /// <summary>
        /// Set on every SaveReceipt call and passed to CloseDocument when the document is sent.
        /// </summary>
        private String _settCertPath;
        private String _settCertPassword;
        private bool _isDemoEnvironment;

        // Fecha/hora para la fecha de expedición de la factura
        private DateTime _docTime;
        /// <summary>
        /// Kept from SaveReceipt so the header and every payment share the same issue date string.
        /// </summary>
        private String _issueDate;
        private String _issueTime;
        private String _customerEmail;
        private String _configEmailToSend;

        /// <summary>
        /// Replaced with a new builder in each SaveReceipt, so items and payments of a previous
        /// document never carry over.
        /// </summary>
        private Cynero.InvoiceBuilder invoiceBuilder = new Cynero.InvoiceBuilder();

        internal override Boolean SaveReceipt(String customerName, String customerId, String checkDigit,
            String affectedDocument, DateTime affectedDate, String reserved, String customerCode, String prefix,
            Boolean isCredit, Boolean isCash, Cynero.PrinterStatus customerKind, Decimal amount)
        {
            IsPaid = true;
            IsActive2 = true;

            // Resetting here starts a new document; calling PrintTicket or TryAddField before
            // SaveReceipt would add to the previous document's builder.
            invoiceBuilder = new Cynero.InvoiceBuilder();
            paymentCount = 0;

            _docTime = IssueDate;
            _issueDate = IssueDate.ToString("yyyy-MM-dd");
            // The time is written in 24-hour form with a fixed "-05:00" offset appended, e.g.
            // 14:05:09 becomes "14:05:09-05:00".
            _issueTime = IssueDate.ToString("HH:mm:ss") + "-05:00";

            _settCertPath = "Certificado.p12";
            _settCertPassword = "YOUR_CERT_PASSWORD";
            _isDemoEnvironment = Norletia.ConfigForm.IsDemoConfig();
            _configEmailToSend = Norletia.ConfigForm.GetSetting("elecColEMail");

            string ncColFix = "";
            string docType;

            // Invoices read the elecColFix setting while credit and debit notes read
            // elecColFixCol; any option other than Invoice or CreditNote is sent as a debit note.
            switch (Customer)
            {
                case Cynero.PrinterOption.Invoice: // Factura
                    docType = "FACTURA";
                    ncColFix = Norletia.ConfigForm.GetSetting("elecColFix");
                    break;
                case Cynero.PrinterOption.CreditNote: // Nota de crédito
                    docType = "NOTA_CREDITO";
                    ncColFix = Norletia.ConfigForm.GetSetting("elecColFixCol");
                    break;
                default: // Nota de débito
                    docType = "NOTA_DEBITO";
                    ncColFix = Norletia.ConfigForm.GetSetting("elecColFixCol");
                    break;
            }

            // Compatibilidad con la actual implementación
            if (checkDigit == "00")
            {
                // Clearing "00" lets a check digit embedded in the ID after " DV " take its place
                // further down.
                checkDigit = "";
            }

            // Dots are removed and case ignored, so an ID such as "cc.123" becomes "CC123" and
            // forces the final-consumer path.
            if (customerId.Replace(".", "").ToUpper().IndexOf("CC") != -1)
            {
                customerKind = Cynero.PrinterStatus.FinalConsumer;
            }

            // Datos del documento afectado (notas crédito / débito)
            string referenceData = null;
            string referenceDate = null;
            string referenceType = null;

            // A non-empty cashier value is appended to the affected document, e.g. "FV-100" and
            // "X" give "FV-100|X", which creates the separator the reference check below looks
            // for.
            if ((Cashier != "") && (affectedDocument != ""))
            {
                affectedDocument = affectedDocument + "|" + Cashier;
            }

            // Reference data is filled only for credit or debit notes whose affected document
            // contains "|"; the whole joined string is kept as referenceData and the second piece
            // becomes referenceType, "X" in the example above.
            if ((Customer != Cynero.PrinterOption.Invoice) &&
                 (affectedDocument != null) &&
                 (affectedDocument.IndexOf("|") != -1))
            {
                string[] referenceParts = FenviNia.AppHelper.SplitNonEmpty(affectedDocument, "|");
                referenceData = affectedDocument;
                referenceDate = affectedDate.ToString("yyyy-MM-dd");  // Fecha de la factura afectada

                if (referenceParts.Length >= 2)
                {
                    referenceType = referenceParts[1];
                }
                else
                {
                    // With fewer than two pieces the type is an empty string rather than null.
                    referenceType = "";
                }
            }

            //
            // Customer
            //

            string clientId = ClientId;
            // Local copies let the consumer branch override these values without changing the base
            // properties; email comes from Terminal and location from Station.
            string clientName = ClientName;
            String email = Terminal;
            string location = Station;

            // If the ID contains a DV value, we must split the value
            String[] idParts = FenviNia.AppHelper.SplitNonEmpty(customerId, " DV ");
            // An ID like "900123456 DV 7" becomes "900123456", and "7" is used as the check digit
            // only when none was given.
            if (idParts.Length >= 1)
            {
                customerId = idParts[0];
            }
            if (idParts.Length >= 2)
            {
                if (checkDigit == "")
                {
                    checkDigit = idParts[1];
                }
            }

            // For "Consumidor" declare "222222222222" as number
            Int64 li = 0;
            // li stays 0 when the ID is empty or not numeric, e.g. "ABC", which in the
            // non-consumer branch replaces the ID with "222222222222".
            Int64.TryParse(customerId, out li);
            bool isConsumo = (customerKind == Cynero.PrinterStatus.FinalConsumer);
            // Final consumers get a fixed identity regardless of the customer data passed in, and
            // clientName is set to null rather than empty.
            if (isConsumo)
            {
                customerId = "222222222222";
                checkDigit = "-11";
                customerName = "consumidor final";
                clientId = "";
                clientName = null;
                email = "no@definido";
                location = "05001";
            }
            else
            {
                // Non-consumers keep their data, but blank fields are replaced by placeholders so
                // the header never carries empty name or e-mail values.
                if (li == 0)
                {
                    customerId = "222222222222";
                }

                if (customerName == "")
                {
                    customerName = "No definido";
                }

                if (clientName == "")
                {
                    clientName = "No definido";
                }

                if (email == "")
                {
                    email = "no@definido";
                }

                // The null check must come first because the Replace call below would throw on
                // null.
                if (location == null)
                {
                    location = "";
                }

                location = location.Replace("-", "");
            }

            // Stored for IsValidRate, which uses it for sending and to decide whether Title is
            // set.
            _customerEmail = email;

            // The authorization setting defaults to "0" when it is not configured; IsValidRate
            // reads the same key again.
            string nColAuth = Norletia.ConfigForm.GetSettingOrDefault("elecColAuth", "0");

            // The final argument is true only for credit or debit notes with no reference data,
            // i.e. notes not linked to an affected document.
            invoiceBuilder.PopulateHeader(
                docType,            // Invoice Type
                customerName,       // Customer Name
                customerId,         // Customer ID (number)
                checkDigit,         // Customer DV

                referenceData,      // Datos del documento afectado
                referenceDate,      // Fecha del documento afectado
                referenceType,      // Tipo del documento afectado

                FenviNia.AppHelper.KeepNumeric(customerCode),   // Customer ID (code)
                prefix,             // Prefix
                isCredit,           // Credit operation
                isCash,             // Cash sale
                isConsumo,          // Consumer Final
                customerKind == Cynero.PrinterStatus.Foreign,
                customerKind == Cynero.PrinterStatus.Company,
                amount,             // Invoice amount

                _issueDate,         // Date of the issue
                _issueTime,         // Time of the issue

                Cashier,

                clientId,
                clientName,
                email,
                location,
                nColAuth,
                ncColFix,
                Customer != Cynero.PrinterOption.Invoice && FenviNia.AppHelper.ToStringSafe(referenceData) == ""
            );

            return true;
        }

        internal override Boolean PrintTicket(String description,
            String[] detailLines, List<String> notes, Decimal price,
            Decimal lineTotal, Decimal quantity, String code, Decimal percentTax,
            Decimal fixedTax, Decimal specificTax, Boolean isExempt, Boolean isDeductible,
            Decimal specificRate, Decimal fixedRate, String unit)
        {
            try
            {
                // "///" is stripped from the description, and a "$$$" suffix splits it into item
                // code and rate, e.g. "Arroz$$$01" gives "Arroz" and rate "01".
                String titem2 = (description ?? "").Replace("///", "");

                // Producto$$$NN : los dígitos después de "$$$" son la tarifa DIAN
                String colTarifaDIAN = "94"; // default is 94

                if (titem2.IndexOf("$$$") != -1)
                {
                    String[] atema = FenviNia.AppHelper.SplitNonEmpty(titem2, "$$$");

                    titem2 = atema[0];
                    if (atema.Length > 1)
                    {
                        // When nothing follows "$$$" the default rate of 94 is kept.
                        if (!String.IsNullOrEmpty(atema[1]))
                        {
                            colTarifaDIAN = atema[1];
                        }
                    }
                }

                // Detail lines joined by spaces form the item name; "Producto" is used when there
                // are none.
                String productOrServiceName = FenviNia.AppHelper.JoinStrings((IEnumerable<String>)detailLines, " ");
                if (String.IsNullOrEmpty(productOrServiceName))
                {
                    productOrServiceName = "Producto";
                }

                Decimal itemPrice = price;

                Decimal itemTotal = lineTotal;

                // Exempt items are sent with a zero total while the unit price is kept.
                if (isExempt)
                {
                    itemTotal = 0;
                }

                // Each tax is encoded as "scheme;rate;amount;flag" and all are joined with "|",
                // e.g. a 19 percent tax not listed in IncludedTaxes gives "01;19;0;false".
                var taxEntries = new List<String>();

                // Impuesto porcentual (IVA 01 / INC 04)
                if (percentTax != 0)
                {
                    string scheme = resolveLegacyPercentTaxScheme(percentTax);
                    taxEntries.Add(scheme + ";" + fmtDec(percentTax) + ";0;false");
                }

                // Impuesto de valor fijo
                if (fixedTax != 0)
                {
                    // The fixed-tax rate is rounded to a whole number and never treated as
                    // deductible, unlike the specific tax below, which keeps its rate and uses
                    // isDeductible.
                    String texto = buildFixedTaxEncoded(fixedTax, Math.Round(fixedRate, 0), quantity, false);
                    if (!String.IsNullOrEmpty(texto))
                    {
                        taxEntries.Add(texto);
                    }
                }

                // Impuesto específico
                if (specificTax != 0)
                {
                    String rejh = buildFixedTaxEncoded(specificTax, specificRate, quantity, isDeductible);
                    if (!String.IsNullOrEmpty(rejh))
                    {
                        taxEntries.Add(rejh);
                    }
                }

                String tax_categories = String.Join("|", taxEntries.ToArray());

                invoiceBuilder.AddItem(titem2, productOrServiceName, colTarifaDIAN,
                    quantity, itemPrice, itemTotal, tax_categories);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception makes the item fail: it is logged and false is returned, and
                // nothing is added to the builder.
                FenviNia.AppHelper.WriteLog("addItem error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Rates found in IncludedTaxes map to scheme "04"; all others map to "01".
        /// </summary>
        private static String resolveLegacyPercentTaxScheme(Decimal percentRate)
        {
            if (Inventory.TaxDataTables.IncludedTaxes.Contains(percentRate))
            {
                return "04";
            }

            return "01";
        }

        private static String buildFixedTaxEncoded(Decimal totalFixedTaxAmount, Decimal rateIdentifier, Decimal quantity, bool deductible)
        {
            // A zero rate means a per-unit amount: a total of 300 over quantity 4 is sent as 75
            // per unit with a true flag, and quantity 0 sends the total unchanged, avoiding a
            // division by zero.
            bool isZeroRate = rateIdentifier == 0;

            if (isZeroRate)
            {
                // Impuesto por unidad: se envía el valor unitario
                String scheme = deductible ? "34" : "02";
                Decimal perUnit = quantity != 0
                    ? Math.Round(totalFixedTaxAmount / quantity, 2, MidpointRounding.AwayFromZero)
                    : totalFixedTaxAmount;
                return scheme + ";0;" + fmtDec(perUnit) + ";true";
            }

            // With a non-zero rate a deductible tax uses "35"; otherwise the scheme is chosen as
            // for a percentage tax, and the amount field is 0.
            String rateScheme;
            if (deductible)
            {
                rateScheme = "35";
            }
            else
            {
                rateScheme = resolveLegacyPercentTaxScheme(rateIdentifier);
            }

            return rateScheme + ";" + fmtDec(rateIdentifier) + ";0;false";
        }

        private static String fmtDec(Decimal value)
        {
            // The invariant culture always uses '.' as the decimal point; the decimal's own scale
            // is kept, so 19.00 prints as "19.00".
            return value.ToString(CultureInfo.InvariantCulture);
        }

        internal override Boolean TryAddField(Cynero.ReceiptBase.LineKind kind,
            string reference, Decimal amount)
        {
            String aff = "";
            // Unknown payment kinds fall back to "efectivo", the same as cash.
            switch (kind)
            {
                case Cynero.ReceiptBase.LineKind.Cash:
                    aff = "efectivo";
                    break;
                case Cynero.ReceiptBase.LineKind.Credit:
                    aff = "credito";
                    break;
                case Cynero.ReceiptBase.LineKind.Check:
                    aff = "cheque";
                    break;
                case Cynero.ReceiptBase.LineKind.NoPayment:
                    aff = "noPago";
                    break;
                case Cynero.ReceiptBase.LineKind.Debit:
                    aff = "debito";
                    break;
                case Cynero.ReceiptBase.LineKind.Transfer:
                    aff = "transfer";
                    break;
                case Cynero.ReceiptBase.LineKind.Other:
                    aff = "otrosPagos";
                    break;
                default:
                    aff = "efectivo";
                    break;
            }

            // A "COL_FORCER::" marker overrides the mapped payment name with the text up to the
            // next space, e.g. "ref COL_FORCER::47 x" gives "FORCE:47"; the appended space ends a
            // marker that sits at the very end.
            if (reference != null && reference.Contains("COL_FORCER::"))
            {
                var dep = (FenviNia.AppHelper.ExtractBetween(reference + " ", "COL_FORCER::", " "));
                aff = "FORCE:" + dep;
            }

            invoiceBuilder.AddPayment(
                aff,
                reference,
                amount,
                _issueDate);

            IsReprint = false;
            // The count lets IsValidRate detect a document with no payments.
            paymentCount++;
            return true;
        }

        internal override Decimal ComputeTotal(Decimal total, Decimal subtotal, Decimal discount,
            Decimal tax, Decimal exempt, Decimal tip, Decimal change,
            bool isCredit, Decimal rounding, bool isForeign, bool isConsumer, Decimal uvt,
            Decimal uvtTotal, Decimal otherTax, Decimal otherTotal)
        {
            // Only the discount is forwarded: with uvt 0 the discount is passed and the flag is
            // true, otherwise uvt is passed with the flag false; the method always returns 0.
            invoiceBuilder.SetGlobalDiscount(uvt == 0 ? discount : uvt, uvt == 0);
            return 0;
        }

        internal override Boolean IsValidRate(decimal rate)
        {
            try
            {
                // Si no se registró ninguna forma de pago se agrega una en efectivo
                if (paymentCount == 0)
                {
                    // This goes through TryAddField, so the zero cash payment also increments
                    // paymentCount.
                    TryAddField(Cynero.ReceiptBase.LineKind.Cash, "", 0);
                }

                //
                // Sending the invoice
                //

                String memo = Memo;
                // Null values are replaced before sending: an empty memo, the placeholder e-mail
                // and an empty configured e-mail.
                if (memo == null)
                {
                    memo = "";
                }

                String customerEmail = _customerEmail;
                if (customerEmail == null)
                {
                    customerEmail = "no@definido";
                }

                String emailToSend = _configEmailToSend;
                if (emailToSend == null)
                {
                    emailToSend = "";
                }

                string jsonResponse;
                // Sends the built document with the certificate values set in SaveReceipt and
                // fixed literal issuer and software arguments; it outputs the sequence, the
                // authorization code and lastError.
                Boolean sent = invoiceBuilder.CloseDocument(memo, customerEmail, emailToSend, Norletia.ConfigForm.IsDemoConfig(), _settCertPath, _settCertPassword,
                    IssueDate, "900000000", "YOUR_SOFTWARE_ID",
                    "YOUR_SOFTWARE_PIN", "YOUR_TECHNICAL_KEY",
                    "000", Norletia.ConfigForm.GetSettingOrDefault("elecColAuth", "0"),
                    "2025-07-14", "2027-07-14", "1", "1000", "MI EMPRESA DE PRUEBA SAS", "05001", "ANTIOQUIA", "MEDELLIN", "CALLE 1 # 2-3", "111211", "4774", "R-99-PN", "00000000", "5550000", "facturas@empresa-prueba.example",
                    out Sequence,
                    out AuthorizationCode,
                    out jsonResponse,
                    out lastError);

                // On a failed send the error is shown to the user and false is returned, leaving
                // Sequence and AuthorizationCode as CloseDocument set them.
                if (sent == false)
                {
                    FenviNia.AppHelper.ShowNotification(lastError, true);
                    return false;
                }

                // Se envía usando el correo del cliente
                if (!FenviNia.AppHelper.IsBlank(_configEmailToSend) && FenviNia.AppHelper.IsValidEmail(_customerEmail))
                {
                    Title = _customerEmail;
                }

                FenviNia.AppHelper.WriteLog("DIAN OK: " + Sequence);
                FenviNia.AppHelper.WriteLog("CUFE: " + AuthorizationCode);

                return true;
            }
            catch (Exception e)
            {
                // The message and stack trace are stored in lastError as well as shown, so
                // ReadInput can return them afterwards.
                FenviNia.AppHelper.ShowNotification(lastError = e.Message + "; " + e.StackTrace, true);
                return false;
            }
        }

        /// <summary>
        /// Goes to the first of the next month and steps back one day, so any day of February in a
        /// leap year gives the 29th.
        /// </summary>
        public static DateTime LastDayOfMonth(DateTime date)
        {
            DateTime firstDay = new DateTime(date.Year, date.Month, 1);
            return firstDay.AddMonths(1).AddDays(-1);
        }

        /// <summary>
        /// This and the next two overrides return the same constant marker instead of device data.
        /// </summary>
        internal override String GetReceiptNumber()
        {
            return "COL_ELECTRONICA";
        }

        internal override String GetCashierName()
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

        internal override String ToPrintableText(String text)
        {
            return "";
        }

        internal override void PrintHeader()
        {
        }

        internal override Boolean IsValidCode(String code)
        {
            return true;
        }

        internal override Boolean CanPrintTip()
        {
            return true;
        }

        internal override String GetRateLabel(int value)
        {
            return "" + value;
        }

        internal override Boolean IsPrinterReady()
        {
            return true;
        }

        /// <summary>
        /// Nothing is printed; only an empty message is reported, and a failure there is shown and
        /// returns false.
        /// </summary>
        internal override Boolean PrintCopy(Cynero.PrinterOption option, string text)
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

        internal override int CountItems(Cynero.PrinterOption option)
        {
            return 0;
        }

        internal override Boolean HasTaxId()
        {
            return true;
        }

        internal override Boolean IsOnline()
        {
            return true;
        }

        internal override Boolean PrintZReport()
        {
            return true;
        }
    }
}
