/*
 * Builds a receipt as text lines and either renders it through a Windows PrintDocument or forwards
 * each line to a proxy ReceiptBase. A sale runs in order: SaveReceipt prints the header and resets
 * totals, PrintTicket adds each item, ComputeTotal prints subtotals, taxes and the total,
 * TryAddField prints each payment, and IsValidRate prints change or the pending balance, adds the
 * footer and sends the job. runningTotal is the balance shared across these steps: items raise it,
 * payments lower it, and its sign at the end chooses between a pending-error line and a change
 * line. Without a proxy, lines collect in the lines buffer and OnPrintPage splits them into pages,
 * optionally ending with a QR code of the receipt number.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using DorriNix;
using FenviNia;
using Iris;

namespace Cynero
{
    class ReceiptPrinter : ReceiptBase {
        /// <summary>
        /// Set in SaveReceipt from ShouldShowValues; with a proxy present it decides whether this
        /// class still prints totals, payments and change itself instead of leaving them to the
        /// proxy.
        /// </summary>
        internal bool UseLocalPrinter;
        PrintDocument printDocument;
        /// <summary>
        /// When non-null, every line goes to this printer's PrintRawLine and printing is handed to
        /// its OpenDrawer; when null, the local PrintDocument path is used.
        /// </summary>
        protected ReceiptBase proxyPrinter;
        private string currencySymbol;
        private decimal itemTaxTotal;
        internal bool isOrder;
        /// <summary>
        /// True for Guatemala, or Chile with no tax id; item prices, discounts and subtotals are
        /// then printed with tax added in, and the per-rate tax lines are left out.
        /// </summary>
        private bool pricesIncludeTax;
        internal decimal lastTotal;
        /// <summary>
        /// Balance of the current sale: items add their net amount, ComputeTotal may reset or
        /// adjust it, payments subtract, and IsValidRate reads its sign to print pending or change.
        /// </summary>
        internal decimal runningTotal;
        internal decimal taxTotal;
        internal decimal taxAmount;
        /// <summary>
        /// Set by SaveReceipt so that only the first PrintTicket afterwards prints the column
        /// header.
        /// </summary>
        private bool columnHeaderPending;
        /// <summary>
        /// discountTotal sums the per-item discounts from PrintTicket and feeds the Honduras
        /// discounts line in ComputeTotal.
        /// </summary>
        decimal discountTotal, roundingAdjustment, changeAdjustment;
        Font printFont;
        /// <summary>
        /// Index of the next buffered line to draw; kept across PrintPage events so each page
        /// continues where the last one stopped, and reset for each copy in PrintReceipt.
        /// </summary>
        int currentLine;
        /// <summary>
        /// Keeps the QR code from being drawn twice when its placement forces an extra page.
        /// </summary>
        private bool barcodePrinted;

        /// <summary>
        /// Tries the format with a UTC offset first and falls back to the same format without one;
        /// if both fail, the exception from the second attempt reaches the caller.
        /// </summary>
        internal static DateTime ParseTimestamp(string text) {
            try { return DateTime.ParseExact(text, "yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture); } catch (Exception) {
                return DateTime.ParseExact(text, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Paper cut, printable-text conversion and header hooks do nothing here; the header is
        /// printed by SaveReceipt.
        /// </summary>
        internal override void CutPaper() { }
        internal override string ToPrintableText(string text) {
            return "";
        }
        internal override void PrintHeader() { }

        /// <summary>
        /// Initializes the printer and queues a marker line, then OpenDrawer sends the whole buffer
        /// through PrintReceipt, so the marker prints together with anything already queued.
        /// </summary>
        internal override void OpenCashDrawer() {
            HasPaper();
            PrintRawLine("[APERTURA DE GAVETA]");
            OpenDrawer();
        }

        internal override string ReadInput() {
            return "";
        }

        internal override string GetRateLabel(int value) {
            return value.ToString();
        }

        internal override bool CanPrintTip() { return true; }

        internal RepresentacionGraficaBuilder graphicBuilder = new RepresentacionGraficaBuilder();

        /// <summary>
        /// Rendered rows for the local path, each already cut to the configured line width by
        /// PrintLine; OnPrintPage reads from it.
        /// </summary>
        internal List<string> lines = new List<string>();

        /// <summary>
        /// Local-only printer: with no proxy, InitializePrinter will create a PrintDocument. The
        /// static overrides are cleared here, so any printer name or copy count must be set after
        /// construction.
        /// </summary>
        internal ReceiptPrinter () {
            HasFooterLine = true;
            printerNameOverride = "";
            copyCountOverride = 0;
        }

        /// <summary>
        /// A configuration flag replaces the given proxy with a new PanamaFiscalInvoicer; otherwise
        /// the argument is used, and a null argument means local printing.
        /// </summary>
        internal ReceiptPrinter(ReceiptBase _proxyPrinter) {
            if(Norletia.ConfigForm.IsFlagSet("useBanescoPrinter")) {
                proxyPrinter = new PanamaFiscalInvoicer();
            } else
            proxyPrinter = _proxyPrinter;
            printerNameOverride = "";
            copyCountOverride = 0;
        }
       
        internal override bool IsValidCode(string code) { return true; }

        /// <summary>
        /// Without a proxy, each call builds a fresh PrintDocument, takes the override name if set
        /// or else the configured printer for legacy or normal mode, wires OnPrintPage, and
        /// captures the main currency symbol used by WriteAmountLine. With a proxy it only returns
        /// the proxy's HasPaper result.
        /// </summary>
        internal virtual bool InitializePrinter() {
            if (proxyPrinter==null) {
                printDocument = new PrintDocument();
                printDocument.PrintController = new StandardPrintController();
                printDocument.PrinterSettings.PrinterName = printerNameOverride != "" ? printerNameOverride : Norletia.ConfigForm.GetPrinterName(Iris.InvoicePrintService.IsLegacyMode ? "usePCPrinters" : "usePrinters");
                printDocument.PrintPage += new PrintPageEventHandler(OnPrintPage);
                currencySymbol = Iris.CurrencyRates.MainCurrencySymbol;
                return true;
            } else {
                return proxyPrinter.HasPaper();
            }
        }

        /// <summary>
        /// The paper check is just printer initialization, so locally it reports true.
        /// </summary>
        internal override bool HasPaper() { return InitializePrinter(); }

        /// <summary>
        /// Raw lines get the same width chunking or proxy forwarding as PrintLine.
        /// </summary>
        internal override void PrintRawLine(string text) {
            PrintLine(text);
        }        

        /// <summary>
        /// Here opening the drawer means printing the buffered receipt.
        /// </summary>
        internal override void OpenDrawer() { PrintReceipt(); }

        /// <summary>
        /// First step of a receipt: it resets the item totals, prints the configured header, title,
        /// reference, customer and tax id, and fixes pricesIncludeTax, which PrintTicket and
        /// ComputeTotal depend on, so it must run before them.
        /// </summary>
        internal override bool SaveReceipt(string customerName, string taxId, string address, string referenceInvoice, DateTime date, string cashier, string receiptNumber, string documentId, bool includeTip, 
            bool isElectronic, PrinterStatus status, decimal amount) {
            InitializePrinter();
            // This literal value in referenceInvoice marks an order instead of a real reference
            // invoice; it is excluded again from the reference line below.
            isOrder = referenceInvoice == "**PEDIDO**";
            runningTotal = 0;
            itemTaxTotal = 0;
            IsTaxExempt = false;
            UseLocalPrinter = ShouldShowValues();
            // The stored header uses **ENTER** as a line separator; a blank line follows only when
            // at least one header line exists.
            string[] headerLines = AppHelper.SplitNonEmpty(Norletia.ConfigForm.GetSetting(Norletia.ConfigForm.ReceiptHeaderKey), "**ENTER**");
            foreach (string headerLine in headerLines) {
                PrintLine(headerLine);
            }
            if (headerLines.Length > 0) {
                PrintLine(" ");
            }

            Sequence = receiptNumber;
            // Each later check overrides the earlier title, so a void invoice wins over
            // everything, then legacy mode, then order, then offline, then preview, then the
            // invoice or credit-note default.
            string title = Customer == PrinterOption.Invoice ? Norletia.ConfigForm.GetFactLabel(taxId) + (IsDirty ? " DE CORTESÍA" : "") : "NOTA DE CRÉDITO";
            if (IsPreview) {
                title = "NOTA DE ENTREGA" + (IsCopy ? " PARA FACTURA " : "");
            }
            if (IsOffline) {
                title = "ABONO";
            }
            if (isOrder) {
                title = "PEDIDO";
            }
            if (Iris.InvoicePrintService.IsVoidInvoice) {
                title = "CUENTA ANULADA";
            }
            else if (Iris.InvoicePrintService.IsLegacyMode) {
                title = "PRE-CUENTA";
            }
            // Orders print only the title; other documents print the title, the configured prefix
            // (left out in legacy mode) and the number, except in Ecuador, where this line is
            // skipped.
            if (!isOrder) {
                if (Norletia.Country.GetCurrentCountry() != Norletia.Country.Ecuador) {
                    PrintLine(title + " #" + (Iris.InvoicePrintService.IsLegacyMode ? "" : Norletia.ConfigForm.GetSetting(Norletia.ConfigForm.InvoicePrefixKey)) + receiptNumber);
                }
            }
            else {
                PrintLine(title);
            }
            // Blanks the first body line when it only repeats the receipt number.
            if (BodyLines.Count != 0) {
                if (BodyLines[0] == receiptNumber) {
                    BodyLines[0] = "";
                }
            }
            // Header keeps the receipt number, which CreateQrImage encodes for the QR code drawn
            // by OnPrintPage.
            Header = receiptNumber;
            if (referenceInvoice != "" && referenceInvoice != "00000" && referenceInvoice!="**PEDIDO**") {
                PrintLine("FACTURA DE REFERENCIA: #" + referenceInvoice);
            }
            if (Norletia.Country.GetCurrentCountry() == Norletia.Country.DominicanRepublic) {
                PrintLine("VENCIMIENTO SEQUENCIA: " + Norletia.ConfigForm.GetSetting(Norletia.ConfigForm.SequenceExpiryKey));
            }
            // The customer line is cut into 40-character pieces by AppHelper.ChunkString,
            // independent of the configured width.
            List<string> customerLines = AppHelper.ChunkString("CLIENTE: " + customerName, 40);
            foreach (string customerLine in customerLines) {
                PrintLine(customerLine);
            }
            IsHeaderPrinted = true;
            if (!isOrder && taxId != "") {
                PrintLine(Norletia.CountryTaxLabels.TaxIdNames.GetForCurrentCountry() + ": " + taxId);
            }
            columnHeaderPending = true;
            pricesIncludeTax = Norletia.Country.GetCurrentCountry() == Norletia.Country.Guatemala || (Norletia.Country.GetCurrentCountry() == Norletia.Country.Chile && taxId == "");
            return true;
        }

        /// <summary>
        /// Locally, AppHelper.ChunkString splits the text at the configured width and each piece
        /// becomes one buffered row; with a proxy, the whole text goes to its PrintRawLine unsplit.
        /// </summary>
        internal override void PrintLine(string text) {
            if (proxyPrinter==null) {
                List<string> chunks = AppHelper.ChunkString(text, Norletia.ConfigForm.GetLineWidth());
                foreach (string chunk in chunks) {
                    lines.Add(chunk);
                }
            } else {
                proxyPrinter.PrintRawLine(text);
            }
        }

        /// <summary>
        /// Prints the totals block and returns 0 on both paths: optional subtotal, global discounts
        /// per tax bucket, per-rate taxes when prices exclude tax, service, the grand total with
        /// currency conversions and per-person share, and IGTF. It leaves runningTotal at the
        /// amount the payments must cover, including surcharge and IGTF but not the Honduras
        /// suggested service.
        /// </summary>
        internal override decimal ComputeTotal(decimal grossAmount, decimal netAmount, decimal globalDiscount, decimal baseAmount, decimal surcharge, decimal consumptionTax, decimal serviceAmount, bool serviceOnly, decimal electronicPaymentRate, bool serviceEnabled, bool serviceOverride, decimal adjustment, 
            decimal igtfBase, decimal cashAmount, decimal igtfAmount) {
            runningTotal += consumptionTax;
            decimal totalToPay = 0;
            // With a proxy that is neither dirty nor a preview, and local values off, the proxy is
            // left to produce the totals; the only change here is consumptionTax added to
            // runningTotal.
            if (!IsDirty && proxyPrinter!=null && !IsPreview && !UseLocalPrinter) {
            return 0;
            }
            IsSimplified = true;
            // A non-zero electronic-payment rate discards the total built from the items and
            // restarts from baseAmount plus globalDiscount.
            if (electronicPaymentRate != 0) {
                runningTotal = baseAmount + globalDiscount;
            }
            string currencyLabel = Iris.CurrencyRates.MainCurrencySymbol;
            if (currencyLabel == "") {
                currencyLabel = "B/.";
            }
            // In legacy mode with an electronic-payment rate, a heading takes the place of the
            // separator rule.
            if (electronicPaymentRate == 0 || !Iris.InvoicePrintService.IsLegacyMode) {
                PrintLine(AppHelper.RepeatChar('-', Norletia.ConfigForm.GetLineWidth()));
            } else {
                PrintLine("TOTAL PARA PAGO ELECTRÓNICO");
            }
            // Snapshot taken before discounts; it is the denominator of every discount percentage
            // below.
            decimal amountBeforeDiscount = runningTotal;
            lastTotal = runningTotal;
            if (pricesIncludeTax) {
                WriteAmountLine("SUBTOTAL:", runningTotal + surcharge, false);
            }
            decimal discountSum = 0;
            int bucket;
            string discountLabel, totalDiscountLabel;
            // Outside Honduras, global discounts are itemized from the 500 slots of
            // Settings.BaseByRate, which are tax-rate buckets; as the rate labels below show, slot
            // index divided by 10 gives the percent, so slot 120 is 12%.
            if (Norletia.Country.GetCurrentCountry() != Norletia.Country.Honduras) {
                if (globalDiscount != 0) {
                    WriteAmountLine("SUBTOTAL:", runningTotal, false);
                    for (bucket = 0; bucket < 500; bucket++) {
                        if (Settings.BaseByRate[bucket] != 0) {
                            runningTotal -= Settings.BaseByRate[bucket];
                            discountSum += Settings.BaseByRate[bucket];
                            if (pricesIncludeTax) {
                                discountLabel = "DESC GLOB " + (TaxAccumulator.BucketPercent(bucket).ToString()).PadLeft(2, ' ') + "%";
                                // In tax-inclusive mode each bucket's discount is shown with its
                                // tax added through TaxAccumulator.ToRate, followed by its share
                                // of the pre-discount total as a whole percent: 20 off 200 prints
                                // -10 %.
                                WriteAmountLine(discountLabel, -(Settings.BaseByRate[bucket] + (pricesIncludeTax ? Settings.BaseByRate[bucket] * TaxAccumulator.ToRate(bucket) : 0)), false);
                                PrintAmountLine("", "%", -(Settings.BaseByRate[bucket] * 100 / amountBeforeDiscount).RoundAwayFromZeroTo(0));
                            }
                        }
                    }
                    // Tax-exclusive mode prints one combined line instead: a discountSum of 20 on
                    // 200 gives the label DESC GLOB -10% and the amount -20. The non-zero check
                    // avoids dividing by zero.
                    if (!pricesIncludeTax && amountBeforeDiscount != 0) {
                        totalDiscountLabel = "DESC GLOB " + (-(discountSum * 100 / amountBeforeDiscount)).RoundAwayFromZeroTo(0) + "%";
                        WriteAmountLine(totalDiscountLabel, -discountSum, false);
                    }
                }
                if (!pricesIncludeTax) {
                    WriteAmountLine("SUBTOTAL:", runningTotal, false);
                }
            } else {
                // Honduras subtracts the global discount without printing it; it appears later in
                // the Descuentos+Rebajas line.
                runningTotal -= globalDiscount;
            }
            if (!pricesIncludeTax) {
                string rateSuffix = "";
                if (Norletia.Country.GetCurrentCountry() == Norletia.Country.Honduras) {
                    // Honduras lists an exempt-import line at zero, then the gross for each bucket
                    // whose percent matches a TaxCache entry, labelled Exento for bucket 0 or
                    // Gravado with the percent, so bucket 150 gives Gravado 15%.
                    WriteAmountLine(Iris.InvoicePrintService.NormalizeDateText("Importe Exonerado", 22), 0, false);
                    for (int exemptBucket = 0; exemptBucket < 500; exemptBucket++) {
                        var hasTaxName = false;
                        if (TaxCache != null) {
                            foreach (var taxEntry in TaxCache) {
                                if (TaxAccumulator.BucketPercent(exemptBucket) == taxEntry.Value.Amount) {
                                    hasTaxName = true;
                                }
                            }
                        }
                        if (hasTaxName) {
                            decimal grossForRate = Settings.Gross[exemptBucket];
                            string importLabel = exemptBucket == 0 ? "Exento" : "Gravado " + ((decimal)exemptBucket / 10) + "%";
                            WriteAmountLine(Iris.InvoicePrintService.NormalizeDateText("Importe " + importLabel, 22), grossForRate, false);
                        }
                    }
                }
                Subtotal = 0;
                decimal roundingRemainder = 0;
                if (Settings != null) {
                    // Per-rate tax lines: SplitRounded rounds each bucket's tax to 2 decimals;
                    // taxTotal gathers the gross of taxed buckets and taxAmount gathers every tax
                    // line printed.
                    for (int rateBucket = 0; rateBucket < 500; rateBucket++) {
                        bool hasAmount = Settings.AmountByRate[rateBucket] != 0;
                        decimal taxForRate = TaxAccumulator.SplitRounded(Settings.AmountByRate[rateBucket], 2, out roundingRemainder);
                        if (rateBucket != 0) {
                            taxTotal += Settings.Gross[rateBucket];
                        }
                        rateSuffix = ", " + ((decimal)rateBucket / 10) + "%";
                        // Bucket 120 with an electronic-payment rate splits the 12% tax: with tax
                        // 12.00 and rate 10, Subtotal becomes 12 - 12*10/12 = 2, the printed tax
                        // is 10.00, and the label , 12% becomes , 10%.
                        if (rateBucket == 120 && electronicPaymentRate != 0) {
                            Subtotal = taxForRate - (taxForRate * electronicPaymentRate / 12);
                            rateSuffix = rateSuffix.Replace("12", electronicPaymentRate + "");
                            taxForRate -= Subtotal;
                        }
                        string taxName = Norletia.CountryTaxLabels.TaxNames.GetForCurrentCountry();
                        // A TaxCache entry with the same percent supplies the tax name; in
                        // Honduras it also forces the line for non-zero buckets even when their
                        // amount is zero.
                        if (TaxCache != null) {
                            foreach (var taxEntry in TaxCache) {
                                if (TaxAccumulator.BucketPercent(rateBucket) == taxEntry.Value.Amount) {
                                    taxName = TaxCache[taxEntry.Key].Name;
                                    if (Norletia.Country.GetCurrentCountry() == Norletia.Country.Honduras && rateBucket != 0) {
                                        hasAmount = true;
                                    }
                                }
                            }
                        }
                        if (hasAmount) {
                            WriteAmountLine(Iris.InvoicePrintService.NormalizeDateText(taxName + rateSuffix, 14) + ":", taxForRate, false);
                            taxAmount += taxForRate;
                        }
                    }
                }
                if (consumptionTax != 0) {
                    decimal consumptionTaxAmount = consumptionTax;
                    WriteAmountLine("TOTAL IC:", consumptionTaxAmount, false);
                }
            }
            if (Norletia.Country.GetCurrentCountry() == Norletia.Country.Honduras) {
                WriteAmountLine("Descuentos+Rebajas:", globalDiscount + discountTotal, false);
            }
            // With serviceOnly, only a service amount is printed, runningTotal times the
            // configured tip percent, and the total is skipped.
            if (!serviceOnly) {
                if (Norletia.ConfigForm.IsServiceChargeShown(serviceEnabled, serviceOverride) && pricesIncludeTax) {
                    WriteAmountLine(Norletia.ConfigForm.IsFlagSet("askPOSPropina") ? "% LEY" : "SERVICIO VOLUNTARIO:", serviceAmount, false);
                }
                bool suggestedServiceAdded = false;
                // The Honduras suggested service is added to runningTotal only while the total is
                // printed and is removed again at the end, so payments do not have to cover it.
                if (Norletia.Country.GetCurrentCountry() == Norletia.Country.Honduras && (Norletia.ConfigForm.GetTipMode(Iris.InvoicePrintService.IsLegacyMode, serviceEnabled, serviceOverride) == Norletia.PrinterStatus.Suggested)) {
                    WriteAmountLine("SERV. SUGERIDO", serviceAmount, false);
                    runningTotal += serviceAmount;
                    suggestedServiceAdded = true;
                    IsTipIncluded = true;
                }
                runningTotal += surcharge;
                // Legacy mode with the configPropinaFactura flag leaves out the separator and the
                // total lines; totalToPay then stays 0.
                if (!Iris.InvoicePrintService.IsLegacyMode || !Norletia.ConfigForm.IsFlagSet("configPropinaFactura")) {
                    PrintLine(AppHelper.RepeatChar('-', Norletia.ConfigForm.GetLineWidth()));
                }
                if (!Iris.InvoicePrintService.IsLegacyMode || !Norletia.ConfigForm.IsFlagSet("configPropinaFactura")) {
                    totalToPay = AppHelper.RoundAwayFromZeroTo(runningTotal, 2);
                    WriteAmountLine("TOTAL" + (IsOffline ? " OPERAC." : suggestedServiceAdded || Norletia.Country.GetCurrentCountry() == Norletia.Country.Panama || Norletia.Country.GetCurrentCountry() == Norletia.Country.Honduras ? " A PAGAR" : "") + ":", totalToPay, true);
                    // A non-zero RetryCount splits the total per person: 90.00 over 3 prints
                    // 30.00.
                    if (Iris.InvoicePrintService.RetryCount != 0) {
                        WriteAmountLine("MONTO X PERSONA:", (runningTotal / Iris.InvoicePrintService.RetryCount).RoundAwayFromZeroTo(2), true);
                    }
                    if (Norletia.Country.GetCurrentCountry() == Norletia.Country.Honduras) {
                        PrintLine("Son L. " + totalToPay.NumberToWords());
                    }
                }
                if (suggestedServiceAdded) {
                    runningTotal -= serviceAmount;
                }
            } else {
                WriteAmountLine(Norletia.Country.GetCurrentCountry() == Norletia.Country.Honduras ? "SERV. SUGERIDO" : "SERVICIO:", (runningTotal * Norletia.ConfigForm.GetPropinaPercent()).RoundAwayFromZeroTo(2), false);
            }
            if (!Iris.InvoicePrintService.IsLegacyMode || !Norletia.ConfigForm.IsFlagSet("configPropinaFactura")) {
                PrintLine(AppHelper.RepeatChar('-', Norletia.ConfigForm.GetLineWidth()));
            }
            // IGTF is printed with a fixed 3 label and added to runningTotal, so payments must
            // also cover it; the TOTAL + IGTF line uses totalToPay, which is 0 when the total
            // block was skipped.
            if (igtfBase != 0) {
                PrintLine("BASE IGTF:           " + Iris.InvoicePrintService.FormatCursor(igtfBase).PadLeft(8, ' '));
                PrintLine("IGTF %:              " + "3".PadLeft(8, ' '));
                WriteAmountLine("TOTAL + IGTF :", totalToPay + igtfAmount, false);
                PrintLine(AppHelper.RepeatChar('-', Norletia.ConfigForm.GetLineWidth()));
                runningTotal += igtfAmount;
            }
            return 0;
        }

        /// <summary>
        /// QR code of Header, or of an empty string when Header is null, sized 200 by 100.
        /// </summary>
        private Image CreateQrImage() {
            return new BarcodeLib.Barcode().Encode(BarcodeLib.TYPE.QRCODE, Header ?? "", Color.Black, Color.White, 200, 100);
        }

        /// <summary>
        /// Prints the label and amount in the main currency, then conversions when alwaysConvert or
        /// the show-converted setting is on: every configured rate in legacy mode, otherwise only
        /// the selected one. An amount of 10 at rate 0.5 adds a line of 5 in that rate's
        /// BaseCurrency. Zero amounts and void invoices get no conversions.
        /// </summary>
        internal void WriteAmountLine(string label, decimal amount, bool alwaysConvert) {
            PrintAmountLine(label, currencySymbol, amount);
            bool showConverted = alwaysConvert || Norletia.ConfigForm.IsFlagSet(Norletia.ConfigForm.ShowConvertedAmountsKey);
            if (showConverted && amount != 0 && !Iris.InvoicePrintService.IsVoidInvoice) {
                if (Iris.InvoicePrintService.IsLegacyMode) {
                    foreach (var rate in Iris.CurrencyRates.Rates) {
                        PrintAmountLine("", rate.BaseCurrency, (amount * rate.Rate));
                    }
                } else if (Iris.CurrencyRates.SelectedIndex != -1 && Iris.CurrencyRates.Rates.Count != 0) {
                    PrintAmountLine("", Iris.CurrencyRates.Rates[Iris.CurrencyRates.SelectedIndex].BaseCurrency, amount * Iris.CurrencyRates.Rates[Iris.CurrencyRates.SelectedIndex].Rate);
                }
            }
        }

        /// <summary>
        /// Adds one item: it accumulates runningTotal, discountTotal and itemTaxTotal, then prints
        /// the code, wrapped description, amounts, discount and serials. For 2 x 5.00 with a 1.00
        /// discount at 12%, runningTotal grows by 9.00 and itemTaxTotal by 1.08.
        /// </summary>
        internal override bool PrintTicket(string code, string[] descriptionParts, List<string> serials, decimal unitPrice, decimal discount, decimal quantity, string unitName, decimal taxRate, decimal costPrice, decimal listPrice, bool isService, 
            bool isCombo, decimal igtfBase, decimal extraAmount, string notes) {
            // When the width is at least 19, the column header spans exactly the line width: at
            // width 40 it is DESCRIPCION (11) + 21 spaces + '   TOTAL' (8). In the other layout,
            // CANT plus four spaces takes the place of the TOTAL column.
            if (columnHeaderPending) {
                PrintLine(" ");
                PrintLine((proxyPrinter == null && !UseLocalPrinter ? "" : "CANT    ") + "DESCRIPCION" + AppHelper.RepeatChar(' ', Norletia.ConfigForm.GetLineWidth() - 19) + (proxyPrinter == null && !UseLocalPrinter ? "   TOTAL" : ""));
                PrintLine("_____________________________");
                columnHeaderPending = false;
            }            
            decimal lineAmount = quantity * unitPrice;
            discountTotal += discount;
            runningTotal += (lineAmount - discount);
            var lineTax = ((lineAmount - discount) * taxRate / 100).RoundAwayFromZeroTo(2);
            itemTaxTotal += lineTax;
            // Tax-inclusive mode shows the unit price plus its own rounded tax: 5.00 at 12% shows
            // 5.60.
            var displayPrice = unitPrice + (pricesIncludeTax ? (unitPrice * taxRate / 100).RoundAwayFromZeroTo(2) : 0);
            string quantityText = Iris.InvoicePrintService.ReadCursorText(quantity).Replace(".0", "") + " x " + (!Norletia.ConfigForm.IsFlagSet("useCommaThousand") ? Iris.InvoicePrintService.FormatCursor(displayPrice) : displayPrice.ToString("N2", new CultureInfo("en-US")));
            // Slot 0 of descriptionParts is not used; the non-empty slots 2 to 9 are appended to
            // slot 1 with spaces, and a zero tax rate adds (E).
            string description = descriptionParts.Length > 1 ? descriptionParts[1] : "";
            int part;
            for (part = 2; part <= 9; ++part) {
                if (descriptionParts.Length > part && descriptionParts[part] != "") {
                    description = description + " " + descriptionParts[part];
                }
            }
            if (taxRate == 0) {
                description += " (E)";
            }
            // Legacy mode leaves out the item code unless the invoice is void; a proxy with local
            // values turned on always prints it.
            bool skipCode = Iris.InvoicePrintService.IsLegacyMode && !Iris.InvoicePrintService.IsVoidInvoice;
            if (proxyPrinter != null && UseLocalPrinter) {
                skipCode = false;
            }
            // Ecuador outside legacy mode prints the item on one line, with serials appended,
            // through PrintItemWithDiscount, and skips the layout below.
            if (!Iris.InvoicePrintService.IsLegacyMode && Norletia.Country.GetCurrentCountry() == Norletia.Country.Ecuador) {
                if (serials.Count != 0) {
                    foreach (string serial in serials) {
                        description = description + " " + serial;
                    }
                }
                PrintItemWithDiscount(quantityText.Replace(" ", "") + " " + description, lineAmount, discount);
            } else {
                // When values are hidden, the quantity is put in front of the description instead
                // of getting its own amount line.
                if (!ShouldShowValues()) {
                    if (proxyPrinter == null && !UseLocalPrinter || (IsDirty || UseLocalPrinter)) {
                        description = Iris.InvoicePrintService.ReadCursorText(quantity).Replace(".0", "") + " x " + description;
                    }
                }
                if (!skipCode) {
                    PrintLine(code);
                }
                // Descriptions wrap at 28 characters regardless of the configured width.
                List<string> wrappedLines = AppHelper.WrapText(description, 28);
                for (int index = 0; index < wrappedLines.Count; index++) {
                    PrintLine(wrappedLines[index]);
                }
                if (ShouldShowValues()) {
                    // The amount includes tax in tax-inclusive mode; the discount line shows its
                    // unrounded percent of the gross line amount, so 1.00 off 10.00 gives -10.
                    if (proxyPrinter == null && !UseLocalPrinter || (IsDirty || UseLocalPrinter)) {
                        WriteAmountLine(quantityText, lineAmount + (pricesIncludeTax ? (lineAmount * taxRate / 100).RoundAwayFromZeroTo(2) : 0), false);
                        if (discount != 0) {
                            decimal discountTax = (discount * taxRate / 100).RoundAwayFromZeroTo(2);
                            WriteAmountLine("DESCUENTO:", -(discount + (pricesIncludeTax ? discountTax : 0)), false);
                            if (lineAmount != 0) {
                                PrintAmountLine("", "%", -(discount * 100 / lineAmount));
                            }
                        }
                    }
                }
                if (serials != null && serials.Count != 0) {
                    foreach (string serial in serials) {
                        PrintLine("SERIES: " + serial);
                    }
                }
                PrintLine(" ");
            }
            return true;
        }

        /// <summary>
        /// Prints one payment line and returns true on every path. The label follows kind, with
        /// later checks taking over; a Deposit or the PAGO-ABONO reference reads Pagado when
        /// ServiceCharge is positive, otherwise Abono plus the reference.
        /// </summary>
        internal override bool TryAddField(LineKind kind, string reference, decimal amount) {
            // Same condition as the early exit in ComputeTotal: the proxy handles payments,
            // nothing is printed and runningTotal is unchanged.
            if (!IsDirty && proxyPrinter != null && !IsPreview && !UseLocalPrinter) {
                return true;
            }
            string label = "Efectivo";
            if (kind == LineKind.Deposit || reference == "PAGO-ABONO") {
                label = ServiceCharge > 0 ? "Pagado" : "Abono " + reference;
            }
            if (kind == LineKind.Check) {
                label = "Cheque";
            }
            if (kind == LineKind.Card) {
                label = "Tarjeta";
            }
            if (kind == LineKind.Credit) {
                label = "Crédito";
            }
            if (kind == LineKind.ForeignCurrency) {
                label = "Divisa";
            }
            if (kind == LineKind.Debit) {
                label = "Débito";
            }
            if (kind == LineKind.Other) {
                label = "Otros Pagos";
            }
            if (kind == LineKind.Transfer) {
                label = "Transferencia";
            }
            // The label column is the line width minus 12, but at least 1; the amount text is cut
            // to 12 characters.
            int width = Norletia.ConfigForm.GetLineWidth() - 12;
            if (width < 1) {
                width = 1;
            }            
            // Total is added to this payment's shown amount and then cleared, so it appears only
            // once, while runningTotal drops by amount alone: with amount 50 and Total 5 the line
            // shows 55 and the balance falls by 50.
            decimal shownAmount = amount + Total;
            string amountText = !Norletia.ConfigForm.IsFlagSet("useCommaThousand") ? Iris.InvoicePrintService.FormatCursor(shownAmount) : shownAmount.ToString("N2", new CultureInfo("en-US"));
            PrintLine((label + ":").PadRight(width, ' ') + Iris.InvoicePrintService.TruncateText(amountText, 12));
            Total = 0;
            runningTotal -= amount;
            return true;

        }

        /// <summary>
        /// Static, so every instance shares them, and both constructors reset them.
        /// </summary>
        internal static string printerNameOverride = "";
        internal static int copyCountOverride = 0;

        /// <summary>
        /// Sends the buffered receipt; test mode returns true without printing. Locally it prints
        /// copyCountOverride copies, otherwise 2 with the doCopy flag or else 1, with a credit note
        /// always 1; any exception returns false. With a proxy it passes on the customer option and
        /// calls the proxy's OpenDrawer.
        /// </summary>
        internal virtual bool PrintReceipt() {
            if(Iris.InvoicePrintService.IsTestMode) {
                return true;
            }
            if (proxyPrinter == null) {
                try{
                    AppHelper.WriteLog("TESTEX112");
                    int copies = copyCountOverride != 0 ? copyCountOverride : Norletia.ConfigForm.IsFlagSet("doCopy") ? 2 : 1;
                    if(Customer == PrinterOption.CreditNote) {
                        copies = 1;
                    }
                    for (int copy = 0; copy < copies; copy++) {
                        AppHelper.WriteLog("TESTEX114");
                        // Each copy restarts from the first buffered line and may draw the QR code
                        // again.
                        currentLine = 0;
                        barcodePrinted = false;
                        printDocument.Print();
                    }
                    return true;
                } catch(Exception) {
                    return false;
                }
            } else {
                proxyPrinter.Customer = Customer;
                proxyPrinter.OpenDrawer();
                return true;
            }
        }

        /// <summary>
        /// Prints one blank row, then the stored footer split on **ENTER**.
        /// </summary>
        internal void WriteTextBlock() {
            string[] footerLines = AppHelper.SplitNonEmpty(Norletia.ConfigForm.GetSetting(Norletia.ConfigForm.ReceiptFooterKey), "**ENTER**");
            PrintLine(" ");
            foreach (string footerLine in footerLines) {
                PrintLine(footerLine);
            }
        }

        /// <summary>
        /// Final step of a sale. With a proxy and local values off, it only adds the footer and
        /// prints. Otherwise, for a normal invoice outside legacy, preview and offline, the sign of
        /// runningTotal selects ERROR. PENDIENTE or CAMBIO: a total of 45 paid with 50 leaves -5
        /// and prints CAMBIO 5.00. result stays true on every path, so the method returns
        /// PrintReceipt's result.
        /// </summary>
        internal override bool IsValidRate(decimal rate) {
            if (proxyPrinter != null && !UseLocalPrinter) {
                WriteTextBlock();
                return PrintReceipt();
            }
            bool result = true;
            if (!isOrder && !Iris.InvoicePrintService.IsLegacyMode && !IsPreview && !IsOffline) {
                // The formatted check also treats a balance that FormatCursor renders as 0.00 as
                // settled.
                if (runningTotal >= 0.01M && Iris.InvoicePrintService.FormatCursor(runningTotal) != "0.00") {
                    PrintLine("ERROR. PENDIENTE:    " + Iris.InvoicePrintService.FormatCursor(runningTotal).PadLeft(8, ' '));
                } else {
                    if (changeAdjustment != 0) {
                        runningTotal += changeAdjustment;
                    }
                    if (runningTotal <= -0.01M) {
                        PrintLine("CAMBIO:              " + Iris.InvoicePrintService.FormatCursor(-runningTotal).PadLeft(8, ' '));
                    }
                    // A positive ServiceCharge adds a separator and the new account balance.
                    if (ServiceCharge > 0) {
                        Iris.InvoicePrintService.PrintSeparator(this);
                        PrintLine("NUEVO SALDO:         " + Iris.InvoicePrintService.FormatCursor(ServiceCharge).PadLeft(8, ' '));
                    }
                }
                if (runningTotal > 0) {
                    result = true;
                }
            }
            // When a conversion rate is selected, its description is printed above the footer.
            if (Iris.CurrencyRates.SelectedIndex != -1 && Iris.CurrencyRates.RateDescriptions.Count != 0) {
                PrintLine(AppHelper.RepeatChar('-', Norletia.ConfigForm.GetLineWidth()));
                PrintLine("TASA CAMBIO: " + Iris.CurrencyRates.RateDescriptions[Iris.CurrencyRates.SelectedIndex]);
            }            
            WriteTextBlock();
            AppHelper.WriteLog("TRUE VALUE: " + result);
            return result && PrintReceipt();
        }

        /// <summary>
        /// Draws one page from the lines buffer, starting at currentLine. Rows per page are the
        /// margin height divided by the font height; rows longer than 80 characters continue on the
        /// next rows indented by 7 spaces, so 100 characters take two rows of 80 and 27.
        /// HasMorePages stays set while buffered lines remain.
        /// </summary>
        private void OnPrintPage(object sender, PrintPageEventArgs e) {
            printFont = new Font("Consolas", (float)Norletia.ConfigForm.GetFontSize());
            
            int y = 0;
            int printedRows = 0;
            int x = 0;
            int top = 0;
            printedRows = 0;
            int maxRows, minLines;
            maxRows = (int)(e.MarginBounds.Height / printFont.GetHeight(e.Graphics));
            minLines = Norletia.ConfigForm.GetMinimumLines();
            // Ecuador outside legacy mode pads the buffer with blank rows up to the configured
            // minimum length.
            if (!Iris.InvoicePrintService.IsLegacyMode && Norletia.Country.GetCurrentCountry() == Norletia.Country.Ecuador && minLines != 0) {
                while (lines.Count < minLines) {
                    lines.Add(" ");
                }
            }
            while (printedRows<maxRows && currentLine<lines.Count) {
                string overflow = "";
                string text = lines[currentLine];
                while(true) {
                    y = top + printedRows * (int)printFont.GetHeight(e.Graphics);
                    if (text.Length > 80) {
                        overflow = text.Substring(80);
                        text = text.Substring(0, 80);
                    } else {
                        overflow = "";
                    }
                    e.Graphics.DrawString(text, printFont, Brushes.Black, x, y, new StringFormat());
                    ++printedRows;
                    if(overflow == "") {
                        break;
                    } else {
                        text ="       "+ overflow;
                    }
                }
                ++currentLine;
            }            
            if (currentLine != lines.Count) {
                e.HasMorePages = true;
            } else {
                e.HasMorePages = false;
                // After the last line, the QR code needs more than 130 units below the last drawn
                // row; if that space is missing, another page is requested, and because no lines
                // remain there, y stays 0 and the code is drawn 30 from the top.
                if(Norletia.ConfigForm.IsFlagSet("barCode") && currentLine == lines.Count && Header != "" && !barcodePrinted) {
                    Rectangle margins = e.MarginBounds;
                    int spaceLeft = margins.Height - (y + 130);
                    if (spaceLeft > 0) {
                        e.Graphics.DrawImage(CreateQrImage(), new Point(e.MarginBounds.Width/2-300, y+30));
                        barcodePrinted = true;
                        
                    } else {
                        e.HasMorePages = true;
                    }                    
                }
            }            
        }

        internal override bool IsPrinterReady() { return true; }
        /// <summary>
        /// Unlike NoCopyReceiptPrinter, this class reports copies as printable.
        /// </summary>
        internal override bool PrintCopy(PrinterOption option, string profile) { return true; }
        internal override int CountItems(PrinterOption option) { return 0; }
        /// <summary>
        /// Without a proxy a tax id is reported as available; otherwise the proxy decides.
        /// </summary>
        internal override bool HasTaxId() {
            return proxyPrinter == null || proxyPrinter.HasTaxId();
        }
        internal override bool IsOnline() { return true; }
        internal override bool PrintZReport() { return true; }
        internal override string GetReceiptNumber() {
            return "";
        }

        internal override string GetCashierName() {
            return "";
        }

        /// <summary>
        /// Returns a fixed terminal identifier.
        /// </summary>
        internal override string GetTerminalId() {
            return "PRINTER-TESTER";
        }
    }
}
