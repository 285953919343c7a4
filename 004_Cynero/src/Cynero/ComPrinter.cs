/*
 * Drives a fiscal printer through the single VmaxComClass instance created in the constructor,
 * mapping each ReceiptBase override onto one or two of its calls. A fiscal receipt is built in
 * steps: SaveReceipt opens it with AbrirCF, PrintTicket adds items and extra text lines,
 * ComputeTotal applies a global discount and the subtotal, TryAddField posts payments, and
 * IsValidRate closes it with CerrarCF and copies the printer's document number into Sequence.
 * IsValidCode opens the serial port at 9600 baud and HasTaxId closes it. Most printer calls return
 * a uint status, and the methods report success when it is 0; several also accept 8. The header,
 * paper-cut, text conversion, input and rate-label overrides do nothing or return an empty string.
 */
using Iris;
using FenviNia;
using System;
using System.Collections.Generic;
using VmaxCom;


namespace Cynero
{
    internal class ComPrinter : ReceiptBase
    {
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
        /// Passes drawer argument 1, while SaveReceipt passes 0 to the same AbrirCajonDinero call.
        /// </summary>
        internal override void OpenCashDrawer()
        {
            this.printer.AbrirCajonDinero(1);
        }

        internal override string ReadInput()
        {
            return "";
        }

        internal ComPrinter()
        {
            this.printer = new VmaxComClass();
        }

        /// <summary>
        /// Cancels the open fiscal document through CancelarCF and returns true only for status 0.
        /// </summary>
        internal override bool CanPrintTip()
        {
            return this.printer.CancelarCF() == 0U;
        }

        /// <summary>
        /// Opens a non-fiscal document with AbrirCNF; PrintRawLine then writes its lines and
        /// OpenDrawer closes it with CerrarCNF. Status 0 or 8 both count as success.
        /// </summary>
        internal override bool HasPaper()
        {
            uint num = this.printer.AbrirCNF();
            return num == 0U || num == 8U;
        }

        internal override void PrintRawLine(string line)
        {
            // Every raw line goes out with the same fixed formatting arguments 0, 0, 39, 1; the
            // returned status is ignored.
            this.printer.LineaCNF(line, 0, 0, 39, 1);
        }

        internal override void OpenDrawer()
        {
            this.printer.CerrarCNF();
        }

        internal override bool IsValidCode(string portName)
        {
            // "COM3" becomes 3. A name that does not reduce to a number makes ushort.Parse throw
            // FormatException, and a value above 65535 throws OverflowException; neither is caught
            // here.
            ushort port = ushort.Parse(portName.Replace("COM", ""));
            uint num = this.printer.AbrirPuerto(port, 9600U);
            return num == 0U;
        }

        internal override string GetTerminalId()
        {
            // The serialization query must run first so that RetornoObtenerDatosSerializacion
            // holds fresh data; a null serial becomes an empty string before trimming.
            this.printer.ObtenerDatosSerializacion();
            string text = this.printer.RetornoObtenerDatosSerializacion.sSerialFiscal;
            if (text == null)
            {
                text = "";
            }
            text = text.Trim();
            return text;
        }

        internal override bool SaveReceipt(string customerName, string taxId, string registerNumber, string referenceNumber, DateTime referenceDate, string referenceSerial, string fiscalNumber, string affectedFiscalNumber, bool openDrawer, bool isTaxCredit, PrinterStatus status, decimal amount)
        {
            if (openDrawer)
            {
                this.printer.AbrirCajonDinero(0);
            }
            // Document type 0 is sent by default and 1 when the base Customer option is
            // CreditNote.
            byte b = 0;
            if (base.Customer == PrinterOption.CreditNote)
            {
                b = 1;
            }
            string dateFiscal = referenceDate.ToString("ddMMyyyy");
            // Names under 100 characters are padded to 100 with spaces; longer names are cut to
            // their first 100 characters.
            customerName = (customerName.Length < 100) ? InvoicePrintService.PadTextWithChar(customerName, 100, " ") : customerName.Substring(0, 100);
            // The same pattern holds for the next three fields: shorter values go through the
            // InvoicePrintService helper, longer ones are cut to 13, 20 and 8 characters.
            referenceSerial = ((referenceSerial.Length < 13) ? InvoicePrintService.TruncateText(referenceSerial, 13) : referenceSerial.Substring(0, 13));
            taxId = ((taxId.Length < 20) ? InvoicePrintService.TruncateText(taxId, 20) : taxId.Substring(0, 20));
            referenceNumber = ((referenceNumber.Length < 8) ? InvoicePrintService.FitText(referenceNumber, 8) : referenceNumber.Substring(0, 8));
            ushort n = 0;
            // A register number that does not parse, or is empty, leaves n at 0 because TryParse
            // sets its out value to 0 on failure.
            ushort.TryParse(registerNumber, out n);
            uint num = this.printer.AbrirCF(b, "0000", "0000", customerName, taxId, n, referenceNumber, dateFiscal, referenceSerial, 1);
            return num == 0U;
        }

        internal override void PrintLine(string text)
        {
            this.printer.ComentarioCF(text, 0, 0, 0, 0);
        }

        internal override string GetRateLabel(int rateIndex)
        {
            return "";
        }

        internal override bool PrintTicket(string code, string[] lines, List<string> serials, decimal price, decimal discount, decimal quantity, string unit, decimal taxRate, decimal cost, decimal total, bool isService, bool isExempt, decimal extraAmount, decimal otherAmount, string note)
        {
            // The tax rate is turned into the printer's rate slot by FindRateIndex from the base
            // class and narrowed to a byte.
            byte b = (byte)this.FindRateIndex(taxRate);
            // Quantity and price are scaled by 1000 and truncated by the cast, so quantity 2.5
            // becomes 2500 and price 12.345 becomes 12345. Only lines[1] is used as the
            // description; the loop below also reads lines[2] to lines[9], so the array needs at
            // least ten entries.
            uint num = this.printer.ItemCF(0, lines[1], code, (uint)(quantity * 1000m), "unid", (uint)(price * 1000m), b, "3", "3");
            if (discount != 0m)
            {
                // The discount is sent as a separate item of type 2 with quantity 1000 (one unit
                // at this scale). Its status is not kept, so the return value depends only on the
                // main item.
                this.printer.ItemCF(2, "DESCUENTO", code, 1000U, "unid", (uint)(discount * 1000m), b, "3", "3");
            }
            // The extra description lines are printed only when the item itself was accepted with
            // status 0; serials and the note are printed regardless.
            if (num == 0U)
            {
                for (int i = 2; i <= 9; i++)
                {
                    if (lines[i] != "")
                    {
                        this.PrintLine(lines[i]);
                    }
                }
            }
            if (serials.Count != 0)
            {
                foreach (string text2 in serials)
                {
                    string text3 = "SERIES: ";
                    this.PrintLine(text3 + text2);
                }
            }
            if (note != "")
            {
                this.PrintLine(note);
            }
            return num == 0U || num == 8U;
        }

        internal override decimal ComputeTotal(decimal grossTotal, decimal taxTotal, decimal discount, decimal netTotal, decimal amount5, decimal amount6, decimal amount7, bool option8, decimal amount9, bool option10, bool option11, decimal amount12, decimal amount13, decimal amount14, decimal amount15)
        {
            // The discount becomes a share of the pre-discount total in hundredths of a percent:
            // discount 10 with netTotal 90 gives 10 / 100 * 10000 = 1000. If netTotal + discount
            // is zero the division throws DivideByZeroException.
            ushort n = (ushort)AppHelper.RoundAwayFromZero(discount / (netTotal + discount) * 10000m);
            if (n != 0)
            {
                this.printer.DescuentoCF(0, "Desc. Global", n);
            }
            // The subtotal is always requested, and the method always returns 0.
            this.printer.SubtotalCF(1);
            return 0m;
        }

        internal override bool TryAddField(ReceiptBase.LineKind kind, string reference, decimal amount)
        {
            // Each LineKind picks a payment code and label; Card and Debit share code 2, and any
            // other kind keeps code 0 with an empty label.
            ushort payMode = 0;
            string payModeName = "";
            if (kind == ReceiptBase.LineKind.Cash)
            {
                payModeName = "Efectivo";
                payMode = 0;
            }
            if (kind == ReceiptBase.LineKind.Check)
            {
                payModeName = "Cheque";
                payMode = 3;
            }
            if (kind == ReceiptBase.LineKind.Card)
            {
                payModeName = "Tarjeta";
                payMode = 2;
            }
            if (kind == ReceiptBase.LineKind.Credit)
            {
                payModeName = "Crédito";
                payMode = 7;
            }
            if (kind == ReceiptBase.LineKind.Debit)
            {
                payModeName = "Debito";
                payMode = 2;
            }
            if (kind == ReceiptBase.LineKind.Deposit)
            {
                payModeName = "Abono";
                payMode = 6;
            }
            // The amount is sent in cents rounded away from zero, so 12.345 becomes 1234.5 and
            // then 1235.
            uint num = this.printer.PagoCF(1, payMode, payModeName, (uint)AppHelper.RoundAwayFromZero(amount * 100m));
            return num == 0U || num == 8U;
        }

        internal override bool IsValidRate(decimal amount)
        {
            // Any exception from the information query or from reading the document number is
            // swallowed so that CerrarCF still runs.
            try
            {
                this.printer.InformacionCF();
            }
            catch
            {
            }
            try
            {
                // If reading the number throws, Sequence keeps whatever value it held before.
                this.Sequence = string.Concat(this.printer.RetornoDatosMaestroTransacciones.uiNumeroDocumento);
            }
            catch
            {
            }
            uint num = this.printer.CerrarCF();
            return num == 0U;
        }

        internal override bool IsPrinterReady()
        {
            uint num = this.printer.ExpulsarPapel();
            return num == 0U;
        }

        internal override bool PrintCopy(PrinterOption documentKind, string documentNumber)
        {
            // Invoice and any unmatched kind map to 0, CreditNote to 1 and NonFiscal to 4.
            byte b = 0;
            if (documentKind == PrinterOption.Invoice)
            {
                b = 0;
            }
            if (documentKind == PrinterOption.CreditNote)
            {
                b = 1;
            }
            if (documentKind == PrinterOption.NonFiscal)
            {
                b = 4;
            }
            uint num = 0U;
            // A document number that does not parse is sent as 0.
            uint.TryParse(documentNumber, out num);
            uint num2 = this.printer.BusquedaReimpresionMa(1, b, num);
            return num2 == 0U;
        }

        internal override int CountItems(PrinterOption documentKind)
        {
            // Returns the last invoice number for Invoice and the last credit note number for
            // every other kind; any exception yields 0. The uint to int cast wraps to a negative
            // value above int.MaxValue in the default unchecked context.
            try
            {
                this.printer.InformacionCF();
            }
            catch
            {
            }
            try
            {
                if (documentKind == PrinterOption.Invoice)
                {
                    return (int)this.printer.RetornoDatosMemoriaFiscal.uiNumeroFacturaFinal;
                }
                return (int)this.printer.RetornoDatosMemoriaFiscal.uiUltimaNotaCredito;
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// Closes the serial port opened by IsValidCode.
        /// </summary>
        internal override bool HasTaxId()
        {
            uint num = this.printer.CerrarPuerto();
            return num == 0U;
        }

        internal override bool IsOnline()
        {
            uint num = this.printer.ReporteX();
            return num == 0U || num == 8U;
        }

        internal override bool PrintZReport()
        {
            // Opens the cash drawer, with argument 1, before running the Z report.
            this.OpenCashDrawer();
            uint num = this.printer.ReporteZ();
            return num == 0U || num == 8U;
        }

        internal override string GetReceiptNumber()
        {
            this.printer.ObtenerDatosFiscalizacion();
            // Returns the sRazonSocialContribuyente field after refreshing the fiscalization data;
            // GetCashierName reads sRucDistribuidor from the same query.
            return this.printer.RetornoObtenerDatosFiscalizacion.sRazonSocialContribuyente;
        }

        internal override string GetCashierName()
        {
            this.printer.ObtenerDatosFiscalizacion();
            return this.printer.RetornoObtenerDatosFiscalizacion.sRucDistribuidor;
        }

        private VmaxComClass printer;
    }
}
