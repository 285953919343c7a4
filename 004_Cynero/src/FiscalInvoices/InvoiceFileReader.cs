/*
 * Parses a fiscal invoice text export into an InvoiceDocument, and a plain text report into a
 * ReportDocument. ReadInvoiceFile first reshapes the text: it shortens one date marker, pads the
 * file to ten payment blocks, cuts out observations and the expiry date, and drops retention and
 * IGTF lines. It then splits the text into lines and reads header fields at fixed offsets from the
 * top, and payments and totals at fixed offsets from the end. The e-printer and support-document
 * flags shift those offsets, and each item block moves the read position by 23 lines plus 2 per
 * optional tax line. Both readers return null and fill error_msg on any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using Inventory;
using Cynero;
using Norletia;
using Iris;
using FenviNia;

namespace FiscalInvoices
{
    public static class InvoiceFileReader
    {
        //------------------------
        // ReadInvoiceFile : lee campos de la factura desde el archivo de texto
        //

        public static InvoiceDocument ReadInvoiceFile( string ardFilePath, bool bifEPrinter, bool bifMuni, out string error_msg)
        {
            try
            {
                // Session setup runs before the file is read and sits inside the try, so its
                // failures also come back through error_msg.
                AppHelper.InitializeSession();
                // ISO-8859-1 maps each byte to one character, so accented Spanish text stays
                // readable and the markers below match.
                string sarSnapshot = System.IO.File.ReadAllText(ardFilePath, System.Text.Encoding.GetEncoding("ISO-8859-1"));

                // Rewrites the long expiry marker to the shorter form that the expiry-date
                // extraction below looks for.
                sarSnapshot = sarSnapshot.Replace("FECHA EXPIRACION SEQUENCIA--------------------------", "FECHA EXPIRACION SEQUENCIA-------------");

                // asegurar que siempre hayan 10 formas de pagos. ---------

                int iForma_de_pagoCount = AppHelper.CountOccurrences(sarSnapshot, "FORMA DE PAGO--------------------------");
                // Pads to exactly ten payment blocks, each made of the marker, an empty name line
                // and a zero amount, inserted before CAMBIO. For example, 3 blocks found gives 7
                // padding blocks. With ten or more blocks the loop runs zero times.
                int iLinesIn = 10 - iForma_de_pagoCount;
                string sarBlank_lines = "";
                for (int i = 1; i <= iLinesIn; i++)
                {
                    sarBlank_lines += "FORMA DE PAGO--------------------------\r\n" + "\r\n" + "0" + "\r\n";
                }
                // If the text has no CAMBIO marker, Replace changes nothing and no padding is
                // inserted.
                sarSnapshot = sarSnapshot.Replace("CAMBIO---------------------------------", sarBlank_lines + "CAMBIO---------------------------------");

                // Leer Observaciones
                string sarOBSERVACIONES = AppHelper.ExtractBetween(sarSnapshot, "OBSERVACIONES--------------------------\r\n", "FIN OBSERVACIONES----------------------\r\n");
                // Removes the observations block with both markers, so its free-text lines do not
                // shift the fixed line offsets used later.
                sarSnapshot = sarSnapshot.Replace("OBSERVACIONES--------------------------\r\n" + sarOBSERVACIONES + "FIN OBSERVACIONES----------------------\r\n", "");

                // Leer FECHA EXPIRACION SEQUENCIA (y remover)
                string sarMaskDueDate = AppHelper.ExtractBetween(sarSnapshot, "FECHA EXPIRACION SEQUENCIA-------------\r\n", "\r\n");
                // Removes the expiry line the same way; the remaining text is the layout the
                // indexes below assume.
                sarSnapshot = sarSnapshot.Replace("FECHA EXPIRACION SEQUENCIA-------------\r\n" + sarMaskDueDate + "\r\n", "");

                // Darle a observaciones el campo de fecha separado por ::
                if (sarMaskDueDate != "")
                    sarOBSERVACIONES += "-FECHAMASTER::" + sarMaskDueDate;

                // Ajustes
                bool bifRetencionesPresent = sarSnapshot.IndexOf("RETENCIONES-------") != -1;

                // The note starts as the observations with the expiry date appended; exchange-rate
                // text may be added to it later.
                string sarColombiaNote = sarOBSERVACIONES;
                // Collapses doubled carriage returns, so splitting on CRLF leaves no stray CR at
                // the end of a line.
                sarSnapshot = sarSnapshot.Replace("\r\r\n", "\r\n");
                string[] arrSplitted = AppHelper.SplitByString(sarSnapshot, "\r\n");
                List<string> listSplit_NET = new List<string>();
                listSplit_NET.AddRange(arrSplitted);
                decimal dCrcIgtfPayForRetentions = 0;

                // check retention  

                if (bifRetencionesPresent)
                {
                    // Index of the amount line right after the retentions marker. After the first
                    // RemoveAt, the amount moves up into the marker's index, so removing that
                    // index twice drops both lines and the tail matches a file without retentions.
                    int iRetIndexAtLine = listSplit_NET.IndexOf("RETENCIONES----------------------------") + 1;
                    dCrcIgtfPayForRetentions = ParseDecimal(listSplit_NET[iRetIndexAtLine]);
                    listSplit_NET.RemoveAt(iRetIndexAtLine - 1);
                    listSplit_NET.RemoveAt(iRetIndexAtLine - 1);
                }
                InvoiceDocument aotDocument = new InvoiceDocument();
                InvoiceHeader aotFields = aotDocument.Header;

                // check for IGTF data

                if (listSplit_NET[listSplit_NET.Count - 3].IndexOf("IGTF") != -1) {
                    // The IGTF block is found by its label on the third line from the end; its
                    // tax, base and total sit at Count-6, Count-4 and Count-2.
                    aotFields.IgtfTax = decimal.Parse(listSplit_NET[listSplit_NET.Count - 6]);
                    aotFields.IgtfBase = decimal.Parse(listSplit_NET[listSplit_NET.Count - 4]);
                    aotFields.IgtfTotal = decimal.Parse(listSplit_NET[listSplit_NET.Count - 2]);

                    // Each pass removes the line at Count-2, so six passes drop the six lines
                    // before the last one and keep the final line. This must run before iLineCount
                    // is taken, so the tail offsets match a file without IGTF data.
                    for (int i = 0; i < 6; i++)
                        listSplit_NET.RemoveAt(listSplit_NET.Count - 2);
                }

                List<InvoiceLine3> alineaItemsList = aotDocument.Lines;

                // The type comes from the file name with NF removed: a name starting with NOTADEB
                // is a debit note (N/D), one starting with FACTURA is an invoice (FAC), and
                // anything else is a credit note (N/C). For example, NFFACTURA_001 becomes
                // FACTURA_001 and gives FAC.
                aotDocument.DocumentType = Path.GetFileName(ardFilePath).Replace("NF", "").IndexOf("NOTADEB") == 0 ? "N/D" : (Path.GetFileName(ardFilePath).Replace("NF", "").IndexOf("FACTURA") == 0 ? "FAC" : "N/C");
                // _SUPPORT anywhere in the stripped name marks a support document, which moves
                // several header and item offsets below.
                aotDocument.IsSupportDocument = Path.GetFileName(ardFilePath).Replace("NF", "").IndexOf("_SUPPORT") != -1;

                // Colombia
                if (bifEPrinter)
                    ReadFacturaFile_Col(listSplit_NET, aotFields, aotDocument.IsSupportDocument);

                // facturas ----------------------------------

                aotFields.CustomerName = listSplit_NET[3];
                aotFields.Reference = listSplit_NET[1];
                // The date line is 9 for support documents, 22 with the e-printer flag and 5
                // otherwise. It is split on spaces after double spaces are collapsed. Only the
                // e-printer, non-support layout takes its time part, cut to five characters; the
                // others use the current clock time.
                string[] arrDateShort = AppHelper.SplitNonEmpty(listSplit_NET[aotDocument.IsSupportDocument ? 9 : (bifEPrinter ? 22 : 5)].Replace("  ", " "), " ");
                aotFields.IssueDateTime = arrDateShort[0] + " " + (bifEPrinter && ! aotDocument.IsSupportDocument ? InvoicePrintService.FitText( arrDateShort[1], 5): DateTime.Now.ToString("HH:mm"));

                // An empty reference is replaced by a single dot.
                if (aotFields.Reference == "") aotFields.Reference = ".";

                // The line count is taken after the retention and IGTF lines were removed, so
                // every iLineCount - n offset counts from the same tail layout.
                int iLineCount = listSplit_NET.Count;
                // With the e-printer flag the top section has extra lines: +4 for the issue date
                // pair and +6 for the address.
                aotFields.IssueDate = listSplit_NET[7 + (bifEPrinter ? 4 : 0)] + " " + listSplit_NET[8 + (bifEPrinter ? 4 : 0)];
                aotFields.Notes = sarColombiaNote;
                aotFields.Address = listSplit_NET[10 + (bifEPrinter ? 6 : 0)];
                aotFields.Surcharge = 0;
                aotFields.RetentionCode = "0";

                string snoIGTF = listSplit_NET[iLineCount - 44];  //adquirido
                if (snoIGTF.Contains("*"))
                {
                    aotFields.DiscountAmount = ParseDecimal(snoIGTF.Replace("*", ""));
                    aotFields.NetAmount = 0;
                }
                else
                {
                    aotFields.NetAmount = ParseDecimal(snoIGTF);
                    aotFields.DiscountAmount = 0;
                }
                string s = listSplit_NET[iLineCount - 36];
                s = s.Replace("MONEDA:", "---MONEDA:");
                string[] rates = AppHelper.SplitNonEmpty(s, "---");
                aotFields.GrandTotal = ParseDecimal(rates[0].Trim());

                // nota Colombia
                if (rates.Length >= 2)
                {
                    // The rate is the text between TASA: and the next space; a space is appended
                    // so a rate at the end of the line is still found. It is stored in
                    // VenezuelaInvoice.exchangeRateUsd, and the note gets the total divided by it.
                    // For example, a total of 400 at a rate of 40 puts ' es 10.00 con Tasa de
                    // Cambio de ' where TASA: was.
                    decimal d = decimal.Parse( AppHelper.ExtractBetween(s + " ","TASA:", " ")) ;
                    VenezuelaInvoice.exchangeRateUsd = d;
                    sarColombiaNote += rates[1].Replace("MONEDA:", ". En ").Replace("TASA:", " es " + (aotFields.GrandTotal / decimal.Parse(AppHelper.ExtractBetween(s + " ", "TASA:", " "))).ToString("N2") + " con Tasa de Cambio de ");
                    aotFields.Notes = sarColombiaNote;
                }

                // PAGOS

                bool bifForceMuniMasCalled = bifEPrinter;
                bool bifFPru = bifMuni;
                ConfigForm.IsPrinterModel();
                // Colombia mode turns both payment flags on, whatever the caller passed.
                if (Iris.InvoicePrintService.IsColombiaMode)
                {
                    bifForceMuniMasCalled = true;
                    bifFPru = true;
                }
                // Payments are read three lines apart, from 33 down to 6 lines before the end.
                // Each amount line has its name on the line before it, which is why padding to
                // exactly ten blocks matters. The e-printer-based flag is passed as
                // readPayField_row's bifMuni parameter and the muni-based flag as its bifEPrinter
                // parameter; PaymentEntry receives them as f and q.
                aotFields.Payments[0] = readPayField_row(listSplit_NET, iLineCount - 33, bifForceMuniMasCalled, bifFPru);
                aotFields.Payments[1] = readPayField_row(listSplit_NET, iLineCount - 30, bifForceMuniMasCalled, bifFPru);
                aotFields.Payments[2] = readPayField_row(listSplit_NET, iLineCount - 27, bifForceMuniMasCalled, bifFPru);
                aotFields.Payments[3] = readPayField_row(listSplit_NET, iLineCount - 24, bifForceMuniMasCalled, bifFPru);
                aotFields.Payments[4] = readPayField_row(listSplit_NET, iLineCount - 21, bifForceMuniMasCalled, bifFPru);
                aotFields.Payments[5] = readPayField_row(listSplit_NET, iLineCount - 18, bifForceMuniMasCalled, bifFPru);
                aotFields.Payments[6] = readPayField_row(listSplit_NET, iLineCount - 15, bifForceMuniMasCalled, bifFPru);
                aotFields.Payments[7] = readPayField_row(listSplit_NET, iLineCount - 12, bifForceMuniMasCalled, bifFPru);
                aotFields.Payments[8] = readPayField_row(listSplit_NET, iLineCount - 9, bifForceMuniMasCalled, bifFPru);
                aotFields.Payments[9] = readPayField_row(listSplit_NET, iLineCount - 6, bifForceMuniMasCalled, bifFPru);
                // Retentions use the value parsed earlier, or zero when there were none. FeeTotal
                // and the document id come from the 4th and 2nd lines from the end.
                aotFields.RetentionTotal = dCrcIgtfPayForRetentions;
                aotFields.FeeTotal = ParseDecimal(listSplit_NET[iLineCount - 4]);
                aotFields.id = listSplit_NET[iLineCount - 2];
                bool bifExtraMaskMode = false;
                // With the TFHKA Digital (VE) printer setting, a support document's notes are
                // replaced by its id wrapped in :SOPORTE: markers. A support credit note also
                // moves item reading up by three lines.
                if (ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "TFHKA Digital (VE)")
                {
                    if (aotDocument.IsSupportDocument)
                    {
                        aotFields.Notes = ":SOPORTE:" + aotFields.id + ":SOPORTE:";
                        if (aotDocument.DocumentType == "N/C") bifExtraMaskMode = true;
                    }
                }
                // PaidTotal is the sum of all ten amounts plus the IGTF tax, which stays zero when
                // the file has no IGTF block.
                decimal dcrTotalPayments = 0;
                foreach (PaymentEntry payLeft in aotFields.Payments)
                    dcrTotalPayments += payLeft.Amount;
                aotFields.PaidTotal = dcrTotalPayments + aotFields.IgtfTax;

                // IGTF ajuste:
                if (aotFields.GrandTotal - aotFields.PaidTotal > 0)
                {
                    // Any shortfall is booked as credit on the tenth slot: the slot keeps its name
                    // if it has one, but its code and kind are overwritten. For example, a total
                    // of 100 with 80 paid adds 20 to slot 9 with code 11.
                    if (aotFields.Payments[9].PaymentName == "")
                        aotFields.Payments[9].PaymentName = "11 CREDITO";
                    aotFields.Payments[9].PaymentCode = 11;
                    aotFields.Payments[9].PaymentKind = ReceiptBase.LineKind.Credit;
                    aotFields.Payments[9].Amount += aotFields.GrandTotal - aotFields.PaidTotal;
                }


                // Start of the item section for invoices: 19, or 25 with the e-printer flag. The
                // note branch resets it.
                int iOFF_STAR = 19 + (bifEPrinter ? 6 : 0);
                if (aotDocument.DocumentType == "N/C" || aotDocument.DocumentType == "N/D")
                {
                    // For notes, the memo line moves +2 for DigiFac Dominicana, +5 for support
                    // documents and +6 for the e-printer layout.
                    aotFields.Memo = listSplit_NET[16 + (ConfigForm.IsDigiFacDominicana() ? 2 : 0) + (aotDocument.IsSupportDocument ? 5 : 0) + (bifEPrinter ? 6 : 0)];
                    // The control line is split on '/'. The first part is the control number and
                    // the second the serial. With the muni flag a third part is appended after
                    // '|'. With exactly four parts, the third also becomes the branch and the
                    // fourth is appended after '+++'. For example, 'A/B/C/D' with muni gives
                    // serial 'B|C+++D' and branch 'C'.
                    string[] arrURLs = AppHelper.SplitNonEmpty(listSplit_NET[12 + (bifEPrinter ? 6 : 0)], "/");
                    string[] arrURLs_ = AppHelper.SplitNonEmpty(listSplit_NET[14 + (aotDocument.IsSupportDocument ? 5 : (bifEPrinter ? 8 : 0))].Replace("  ", " "), " ");
                    // The time is taken only in the e-printer layout and only when the date line
                    // had a time part; otherwise it is 00:00.
                    aotFields.EventTime = arrDateShort[0] + " " + (bifEPrinter && arrDateShort.Length > 1 ? InvoicePrintService.FitText(arrDateShort[1], 5) : "00:00");
                    aotFields.Branch = "";
                    aotFields.ControlNumber = arrURLs[0];
                    if (arrURLs.Length > 1)
                    {
                        aotFields.Serial = arrURLs[1];
                        if (bifMuni && arrURLs.Length > 2)
                            aotFields.Serial += "|" + arrURLs[2];

                        if (arrURLs.Length == 4)
                        {
                            aotFields.Branch = arrURLs[2];
                            aotFields.Serial += "+++" + arrURLs[3];
                        }
                    }
                    else
                        aotFields.Serial = "";

                    // Item start for notes: 17, plus 3 for support documents and 8 for the
                    // e-printer layout.
                    iOFF_STAR = 17 + (aotDocument.IsSupportDocument ? 3 : 0) + (bifEPrinter ? 8 : 0);
                }
                else
                {
                    aotFields.Memo = listSplit_NET[18 + (bifEPrinter ? 6 : 0)];
                    aotFields.ControlNumber = listSplit_NET[12 + (bifEPrinter ? 6 : 0)];
                    aotFields.PostalCode = listSplit_NET[14 + (bifEPrinter ? 6 : 0)];
                    string[] arrURLs_ = AppHelper.SplitNonEmpty(listSplit_NET[(bifEPrinter ? 22 : 5)].Replace("  ", " "), " ");
                    // Unlike the note branch, this reads arrDateShort[1] with no length check, so
                    // in the e-printer, non-support layout the date line must contain a time.
                    aotFields.EventTime = arrDateShort[0] + " " + (bifEPrinter && !aotDocument.IsSupportDocument? InvoicePrintService.FitText(arrDateShort[1], 5) : "00:00");
                }
           


                // ----------------------
                // get items

                int iPaymentAt = 0;
                // There is one item per ': TOTAL' marker anywhere in the text. If the IMPUESTO IC
                // or RECARGO marker appears anywhere, every item gets an extra two-line field for
                // it.
                int iItemCount = AppHelper.CountOccurrences(sarSnapshot, ": TOTAL------------------");
                bool bifHasTax2Node = AppHelper.CountOccurrences(sarSnapshot, "IMPUESTO IC---------------------") != 0;
                bool bifHasTax3Node = AppHelper.CountOccurrences(sarSnapshot, "RECARGO-------------------------") != 0;
                aotFields.ExciseTotal = 0;
                aotFields.SurchargeTotal = 0;

                if (bifExtraMaskMode)
                    iOFF_STAR -= 3;

                // Each block is read relative to iOFF_STAR: code at +1, description from +3 to
                // +12, price at +14, quantity at +16, total at +18, discount rate at +20 and
                // optional tax values at +22. The offset then moves 23 lines, plus 2 per optional
                // tax; for example, with both taxes it goes from 25 to 52 for the next item.
                for (iPaymentAt = 0; iPaymentAt < iItemCount; iPaymentAt++)
                { 
                    InvoiceLine3 item = new InvoiceLine3();
                    alineaItemsList.Add(item);
                    item.ItemCode = listSplit_NET[iOFF_STAR + 1];
                    // Joins ten lines with spaces, except +9 and +10, which are joined with no
                    // space between them.
                    item.Description = listSplit_NET[iOFF_STAR + 3] + " "
                        + listSplit_NET[iOFF_STAR + 4] + " "
                        + listSplit_NET[iOFF_STAR + 5] + " "
                        + listSplit_NET[iOFF_STAR + 6] + " "
                        + listSplit_NET[iOFF_STAR + 7] + " "
                        + listSplit_NET[iOFF_STAR + 8] + " "
                        + listSplit_NET[iOFF_STAR + 9] + listSplit_NET[iOFF_STAR + 10] + " "
                        + listSplit_NET[iOFF_STAR + 11] + " " + listSplit_NET[iOFF_STAR + 12];
                    // Character 31 inside descriptions is turned into a space.
                    item.Description = item.Description.Replace("" + ((char)31), " ");
                    item.Notes = "";
                    item.Quantity = listSplit_NET[iOFF_STAR + 16] + "";
                    item.UnitPrice = item.BasePrice = ParseDecimal(listSplit_NET[iOFF_STAR + 14]);
                    item.IsFree = 0;
                    item.HasSurcharge = 0;
                    // A GRATIS total is overwritten in the line list with price times quantity
                    // before it is parsed, and the item is flagged free; for example, price 5 and
                    // quantity 3 give 15.
                    if (listSplit_NET[iOFF_STAR + 18] == "GRATIS")
                    {
                        listSplit_NET[iOFF_STAR + 18] = "" + (item.UnitPrice * decimal.Parse(item.Quantity));
                        item.IsFree = 1;
                    }
                    item.LineTotal = ParseDecimal(listSplit_NET[iOFF_STAR + 18]);
                    item.DiscountRate = listSplit_NET[iOFF_STAR + 20];
                    if (bifHasTax2Node)
                    {
                        // The excise value is read at +22 before the offset shifts, so a surcharge
                        // value that follows is read two lines further on.
                        item.ExciseAmount = ParseDecimal(listSplit_NET[iOFF_STAR + 22]);
                        aotFields.ExciseTotal += item.ExciseAmount;
                        iOFF_STAR += 2;
                    }
                    if (bifHasTax3Node)
                    {
                        item.SurchargeAmount = ParseDecimal(listSplit_NET[iOFF_STAR + 22]);
                        aotFields.SurchargeTotal += item.SurchargeAmount;
                        // The surcharge rate is the amount divided by quantity times price. A zero
                        // price or quantity throws DivideByZeroException, which ends the whole
                        // read through the catch.
                        item.SurchargeRate = item.SurchargeAmount / (decimal.Parse(item.Quantity) * item.UnitPrice);
                        if (item.SurchargeAmount != 0) item.HasSurcharge = 1;

                        iOFF_STAR += 2;
                    }

                    // This snippet computes taxes
                    if (bifHasTax3Node && item.IsFree == 1 && item.DiscountRate != "0")
                    {
                        // For a free item with a nonzero discount rate in a file with surcharge
                        // lines, the rate goes into whichever tax is still zero, surcharge first,
                        // and the discount rate becomes 0. For example, quantity 2, price 10 and
                        // rate 15 give an amount of 3 and a rate of 0.15. Quantity and rate must
                        // be whole numbers here because they go through int.Parse.
                        if (item.SurchargeAmount == 0)
                        {
                            item.SurchargeAmount = int.Parse(item.Quantity) * item.UnitPrice * int.Parse(item.DiscountRate) / 100;
                            aotFields.SurchargeTotal += item.SurchargeAmount;
                            item.SurchargeRate = int.Parse(item.DiscountRate) / 100m;
                            item.DiscountRate = "0";
                        }
                        else if (item.ExciseAmount == 0)
                        {
                            item.ExciseAmount = int.Parse(item.Quantity) * item.UnitPrice * int.Parse(item.DiscountRate) / 100;
                            aotFields.ExciseTotal += item.ExciseAmount;
                            item.SurchargePercent = int.Parse(item.DiscountRate);
                            item.DiscountRate = "0";
                        }
                    }

                    iOFF_STAR += 23;
                }
                // Resets the printer rescue flag and records this document id as current; both
                // happen only after the whole parse succeeded.
                FiscalPrinterBase.RescueDone = false;
                FiscalPrinterBase.CurrentDocument = aotFields.id;

                error_msg = "";
                // end
                return aotDocument;
            }
            catch (Exception exc)
            {
                // The full exception text, including the stack trace, goes back to the caller, and
                // the partly built document is dropped.
                error_msg = exc.ToString();

                return null;
            }
        }


      

        /// <summary>
        /// The amount is at iIndex and the payment name on the line before it.
        /// </summary>
        private static PaymentEntry readPayField_row(List<string> arrNumbers, int iIndex, bool bifMuni, bool bifEPrinter)
        {
            PaymentEntry p = new PaymentEntry(ParseDecimal(arrNumbers[iIndex]), arrNumbers[iIndex - 1], bifMuni, bifEPrinter);
            return p;
        }
        /// <summary>
        /// decimal.Parse uses the current culture's separators, so the file's number format must
        /// match it.
        /// </summary>
        private static decimal ParseDecimal(string str)
        {
            return decimal.Parse(str);
        }

        // ReadFacturaFile : Adicionales: Colombia only
        //

        private static void ReadFacturaFile_Col(List<string> arrNumbers, InvoiceHeader aot, bool bifNote)
        {
            if (bifNote && arrNumbers[5] == "")
                arrNumbers[5] = "31-2";

            string[] arrParts = AppHelper.SplitNonEmpty(arrNumbers[5], "-");



            if (bifNote)
            {
                if (arrParts[1] == "1")
                    aot.TaxRateKind = Cynero.PrinterStatus.Ready;
                if (arrParts[1] == "2")
                    aot.TaxRateKind = Cynero.PrinterStatus.Busy;


                aot.TaxCode = arrParts[0];

                // TaxFlags collects IVA and/or INC when those tags follow a dash; for example,
                // '31-2-IVA' gives 'IVA'.
                aot.TaxFlags = "";
                aot.TaxFlags += arrNumbers[5].IndexOf("-IVA") != -1 ? "IVA" : "";
                aot.TaxFlags += arrNumbers[5].IndexOf("-INC") != -1 ? "INC" : "";
            }
            else
            {

                if (arrParts[0] == "01")
                {
                    if (arrParts[1] == "1")
                        aot.TaxRateKind = Cynero.PrinterStatus.Ready;
                    if (arrParts[1] == "2")
                        aot.TaxRateKind = Cynero.PrinterStatus.Busy;
                }
                if (arrParts[0] == "02")
                    aot.TaxRateKind = Cynero.PrinterStatus.Error;
                if (arrParts[0] == "03")
                    aot.TaxRateKind = Cynero.PrinterStatus.Offline;
                if (arrParts[0] == "04")
                    aot.TaxRateKind = Cynero.PrinterStatus.CoverOpen;
                if (arrParts[0] == "05")
                    aot.TaxRateKind = Cynero.PrinterStatus.PaperOut;
            }
            aot.TaxpayerId = arrNumbers[7];
            aot.ContactEmail = arrNumbers[14];
        }

        // ReadReportDocument
        //

        public static ReportDocument ReadReportDocument(string ardFilePath, out string error_msg)
        {
            try
            {
                // Read with the default encoding, unlike invoices, and split on CRLF.
                string sarSnapshot = System.IO.File.ReadAllText(ardFilePath);

                string[] arrSplitted = AppHelper.SplitByString(sarSnapshot, "\r\n");
                ReportDocument aotDocument = new ReportDocument();

                aotDocument.Title = arrSplitted[1];
                aotDocument.Subtitle = arrSplitted[3];
                aotDocument.Body = "";
                for (int i = 5; i < arrSplitted.Length; i++)
                    aotDocument.Body += arrSplitted[i] + "<br/>";


                error_msg = "";
                return aotDocument;
            }
            catch (Exception exc)
            {
                // Only the message is returned, not the full exception text that ReadInvoiceFile
                // gives.
                error_msg = exc.Message;
                return null;
            }
        }

    }


    // report information db.
    public class ReportDocument
    {
        public string Title = "";
        public string Subtitle = "";
        public string Body = "";
    }


    // document information db
    public class InvoiceDocument
    {
        public string DocumentType;
        internal bool IsSupportDocument;


        /// <summary>
        /// Writes a CRLF-joined status file. It starts with the id and control number, then either
        /// 'ERROR' and the error text (accents normalized, '|' removed) or the error place and the
        /// written total. Colombia mode adds device and account lines. Nonempty IGTF data adds the
        /// data, its time as dd-MM-yyyy HH:mm, the additional value ('*' when empty), and 2 or 1
        /// for the IGTF flag.
        /// </summary>
        internal void WriteStatusFile(string ardFileFullPath, 
            string sarWrittenTotal, 
            string sarErrorPlace, 
            string ssn_centerDevice, string ssn_fiscalAccount,
            string aroIgtfData, string arsError, DateTime dtIgtfStamp, string aptAdditional, bool aptIGTF)
        {
            List<string> arrOut = new List<string>() {
                    Header.id,
                    Header.ControlNumber,
                    arsError != "" ? "ERROR" : sarErrorPlace,
                    arsError != "" ? AppHelper.NormalizeAccents(arsError).Replace("|","") : sarWrittenTotal};

            if (Iris.InvoicePrintService.IsColombiaMode)
            {
                arrOut.Add(ssn_centerDevice);
                arrOut.Add(ssn_fiscalAccount);
            }

            if (aroIgtfData != "")
            {
                arrOut.Add(aroIgtfData);
                arrOut.Add(dtIgtfStamp.ToString("dd-MM-yyyy HH:mm"));
                if (aptAdditional == "") aptAdditional = "*";
                arrOut.Add(aptAdditional);
                arrOut.Add(aptIGTF ? "2":"1");
            }
            string sarOut = AppHelper.JoinStrings(arrOut, "\r\n");
            System.IO.File.WriteAllText(ardFileFullPath, sarOut);
        }

        /// <summary>
        /// Created with the document, so the reader can fill Header and Lines directly.
        /// </summary>
        public InvoiceHeader Header = new InvoiceHeader();
        public List<InvoiceLine3> Lines = new List<InvoiceLine3>();
    }

    // document fields db
    public class InvoiceHeader
    {
        // standard fields
        public string id;
        public string ControlNumber;
        public string Reference, CustomerName;
        public string Notes, IssueDate, Address;
        public string TaxpayerId, ContactEmail, PostalCode, Memo;
        public string IssueDateTime, EventTime;


        // colombia
        public string Comment;
        
        internal Cynero.PrinterStatus TaxRateKind;
        internal string TaxCode;
        internal string TaxFlags;

        public string RetentionCode, Extra, Observation, Branch, Serial;

        // Payment fields
        public decimal RetentionTotal;
        public decimal FeeTotal;
        public decimal GrandTotal, PaidTotal;
        public decimal NetAmount, DiscountAmount, Surcharge;
        public decimal IgtfBase, IgtfTax, IgtfTotal;
        public decimal ExciseTotal;
        public decimal SurchargeTotal;

        /// <summary>
        /// Ten slots, matching the ten payment blocks the reader pads to; each slot is null until
        /// it is assigned.
        /// </summary>
        public PaymentEntry[] Payments = new PaymentEntry[10];           // payment fields
    }

    // payment field db.
    public class PaymentEntry
    {
        /// <summary>
        /// PaymentCode values assigned from known names in raw mode. Code 4 is also given to
        /// COL_FORCER entries.
        /// </summary>
        public const int Card = 0;                    // tarjeta
        public const int Cheque = 1;                  // cheque
        public const int Transfer = 2;                // transferencia
        public const int Voucher = 3;
        public const int OtherPayment = 4;            // otros pagos
        public const int Prepaid = 8;
        public const int Credit = 11;                 // credito
        public const int Cash = 6;                    // efectivo
        public decimal Amount;                        // $ amount
        public string PaymentName;                    // string encoded payment title
        public int PaymentCode;                       // integer codded payment title
        internal ReceiptBase.LineKind PaymentKind;


        /// <summary>
        /// f selects encoded mode, in which the value is padded to two characters if needed (for
        /// example, '6' becomes '06') and split by AppHelper.SplitAt into a code part and a name
        /// part. When q is set, a non-numeric code falls back to raw mode. A numeric code instead
        /// becomes a COL_FORCER:: name (plus the rest in Colombia mode) with code 4.
        /// </summary>
        public PaymentEntry(decimal _valueTotal, string _strPayment, bool f, bool q)
        {
            Amount = _valueTotal;
            string[] sar;

            if (f)                                        // encoded payment mode
            {
                // An empty name in encoded mode gives code -1 and an empty name, returning before
                // any parsing.
                if (_strPayment == "")
                {
                    PaymentCode = -1;
                    PaymentName = "";
                    return;
                }


                if (_strPayment == "CREDITO")
                {
                    PaymentCode = 11;
                    PaymentName = "CREDITO";
                    return;
                }

                if (_strPayment.Length == 1)
                    _strPayment = "0" + _strPayment;
                sar = AppHelper.SplitAt(_strPayment, 2);

                if (q)
                {
                    if (!int.TryParse(sar[0], out PaymentCode))
                        f = false;      // se lee como pago sin codificar
                }
                else
                    PaymentCode = int.Parse(sar[0]);
                if (f)
                {
                    PaymentName = sar[1];
                    if (q)
                    {
                        PaymentName = "COL_FORCER::" + PaymentCode + (Iris.InvoicePrintService.IsColombiaMode? " " + PaymentName:"");
                        PaymentCode = 4;
                    }
                }
            }
            // Raw mode maps known Spanish names to codes. Any other name leaves PaymentCode at 0,
            // which is the Card value, because default initialization and a failed TryParse both
            // give 0.
            if (!f)                                       // raw payment mode
            {
                if (_strPayment == "EFECTIVO")
                    PaymentCode = PaymentEntry.Cash;
                if (_strPayment == "CHEQUE")
                    PaymentCode = PaymentEntry.Cheque;
                if (_strPayment == "TARJETA")
                    PaymentCode = PaymentEntry.Card;
                if (_strPayment == "TRANSFERENCIA")
                    PaymentCode = PaymentEntry.Transfer;
                if (_strPayment == "OTROS PAGOS")
                    PaymentCode = PaymentEntry.OtherPayment;
                if (_strPayment == "CREDITO")
                    PaymentCode = PaymentEntry.Credit;
                PaymentName = _strPayment;
            }
        }
    }

    // item db
    public class InvoiceLine3
    {
        public string ItemCode;
        public string Description;
        /// <summary>
        /// Quantity is kept as text; the reader converts it with decimal.Parse or int.Parse where
        /// needed.
        /// </summary>
        public string Quantity;
        public string DiscountRate;
        public string Notes;
        public string Label;
        /// <summary>
        /// 0/1 flags set by the reader for free items and items with a nonzero surcharge.
        /// </summary>
        public short IsFree, HasSurcharge;
        public decimal UnitPrice;
        public decimal LineTotal, BasePrice;
        public decimal ExciseAmount, SurchargeAmount, SurchargeRate, SurchargePercent;

    }
}
