/*
 * Drives a Hasar fiscal printer through the HASAR_PAClass library held in HasarPrinter.
 * IsValidCode sets the port and model and starts the session, and HasTaxId ends it. A sale runs
 * SaveReceipt to open the fiscal receipt, PrintTicket per item, ComputeTotal for the general
 * discount and subtotal, TryAddField per payment and IsValidRate to close the receipt and store
 * its number in Sequence. Errors gather in two shared fields: the status handlers append text to
 * errorText and clear statusOk, and HasPrinterError2 adds the library's fiscal, mechanical and
 * paper flags. HasPrinterError2 returns true only when none of these is set, and most operations
 * return that check.
 */
using System;
using System.Collections.Generic;
using FiscalPrinterLibPA;
using KApplications;
using FenviNia;
using Iris;
using Norletia;

namespace Cynero
{
    partial class HasarPrinterDriver : ReceiptBase
    {
        /// <summary>
        /// Library object used by every printer call; IsValidCode configures and starts it.
        /// </summary>
        internal HASAR_PAClass HasarPrinter;
        /// <summary>
        /// Model applied to HasarPrinter in IsValidCode; PrintTicket and ComputeTotal branch on the
        /// model read back from HasarPrinter.
        /// </summary>
        FiscalPrinterLibPA.ModelosDeImpresoras printerModel;
        /// <summary>
        /// The status handlers clear this, and it is reset to true at the start of each
        /// SaveReceipt.
        /// </summary>
        bool statusOk;
        /// <summary>
        /// Accumulates error descriptions, each ending in "; "; ReadInput returns it.
        /// </summary>
        string errorText;
        string buyerId;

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

        internal override void OpenCashDrawer()
        {
            HasarPrinter.AbrirGavetaDeDinero();
        }

        internal override string GetRateLabel(int number)
        {
            return "";
        }

        internal override bool CanPrintTip()
        {
            // Asks the library to cancel whatever is open; IsValidCode calls this right after
            // starting.
            HasarPrinter.TratarDeCancelarTodo();
            return true;
        }

        private void OnPrinterStatusError(int status)
        {
            // Each status handler appends a description ending in "; " and clears statusOk, so the
            // next HasPrinterError2 reports failure.
            errorText = errorText + HasarPrinter.DescripcionStatusImpresor(status) + "; ";
            statusOk = false;
        }

        private void OnFiscalStatusError(int status)
        {
            errorText = errorText + HasarPrinter.DescripcionStatusFiscal(status) + "; ";
            statusOk = false;
        }

        private void OnPrinterNotResponding(int status)
        {
            errorText += "Impresora No Responde; ";
            statusOk = false;
        }

        internal override string ReadInput()
        {
            return errorText;
        }

        internal override bool HasPaper()
        {
            // Opens a non-fiscal receipt; nothing is checked and true is always returned.
            HasarPrinter.AbrirComprobanteNoFiscal((TiposDeIdentificador)79);
            return true;
        }

        internal override void PrintRawLine(string text)
        {
            HasarPrinter.ImprimirTextoNoFiscal(text);
        }

        internal override void OpenDrawer()
        {
            // Closes the non-fiscal receipt opened by HasPaper.
            HasarPrinter.CerrarComprobanteNoFiscal(TiposDeOperacion.toCambio);//78
        }

        internal override bool IsValidCode(string port)
        {
            try
            {
                ushort portNumber = 0;
                // Strips "COM" and parses the rest, so "COM3" gives port 3; text that does not
                // parse leaves port 0.
                UInt16.TryParse(port.Replace("COM", ""), out portNumber);
                HasarPrinter.Puerto = portNumber;
                HasarPrinter.Modelo = printerModel;
                HasarPrinter.Comenzar();
                // Cancels any document left open before the driver is used.
                CanPrintTip();
                return true;
            }
            catch (Exception ex)
            {
                // Any failure while configuring or starting yields false; the exception is not
                // logged.
                return false;
            }
        }

        internal override string GetTerminalId()
        {
            object ignored = default(object), serial = default(object);
            // Only the sixth output is kept and returned as the id; the other outputs all land in
            // one discarded variable. The cast needs the library to return a string there.
            HasarPrinter.ObtenerDatosDeInicializacion(ref ignored, ref ignored, ref ignored, ref ignored, ref ignored, ref serial, ref ignored, ref ignored, ref ignored, ref ignored, ref ignored);
            return (string)serial;
        }

        internal override bool SaveReceipt(string customerName, string taxId, string checkDigit, string address, DateTime date, string reference, string extra1, string extra2, bool openDrawer, bool reprint, PrinterStatus status, decimal amount)
        {
            // Drawer errors are swallowed so the receipt still opens.
            if (openDrawer == true)
            {
                try
                {
                    OpenCashDrawer();
                }
                catch
                {
                }
            }

            // IsActive2 is the inverse of the configDoZeroes flag.
            IsActive2 = !ConfigForm.IsFlagSet("configDoZeroes");

            // Starts a fresh status for this receipt, while errorText keeps any earlier text.
            statusOk = true;
            FiscalPrinterLibPA.DocumentosFiscales documentType;
            // A credit note uses the tfTiqueteDeCreditoP document type, and any other Customer
            // value uses tfDnfh.
            if (Customer == PrinterOption.i_CredNote) documentType = FiscalPrinterLibPA.DocumentosFiscales.tfTiqueteDeCreditoP;//68
            else documentType = FiscalPrinterLibPA.DocumentosFiscales.tfDnfh;//65
            int lineNumber = 1;
            foreach (string text in AppHelper.ChunkString(AppHelper.JoinStrings(BodyLines, "; "), 45))
            {
                HasarPrinter.set_DatosAdicionalesComprador(lineNumber, text);
                lineNumber++;
                if (lineNumber == 6) break;
            }

            // Pads the barcode value to an even length with a leading zero, so "12345" becomes
            // "012345".
            if (Header.Length % 2 == 1)
            {
                Header = "0" + Header;
            }
            // A value longer than 32 characters is cleared, so no barcode is printed.
            if (Header.Length > 32)
            {
                Header = "";
            }
            // The Code 128 barcode prints before the fiscal receipt opens; the showCBNumbers flag
            // sets the last argument.
            if (Header != "") HasarPrinter.ImprimirCodigoDeBarras(TiposDeCodigoDeBarras.tdcb128, Header, ConfigForm.IsFlagSet("showCBNumbers"));
            // The date is sent as day/month/year and the time as 24-hour hours and minutes.
            HasarPrinter.AbrirComprobanteFiscal(customerName, taxId, address, reference, date.ToString("dd/MM/yyyy"), date.ToString("HH:mm"), documentType);
            HasarPrinter.DescripcionesLargas = true;
            buyerId = "";
            // True only when no error appeared while opening.
            return HasPrinterError2();
        }

        internal override void PrintLine(string text)
        {
            
        }

        internal override bool PrintTicket(string code, string[] lines, List<string> serials, decimal price, decimal discount, decimal quantity, string unit, decimal taxRate, decimal cost, decimal total, bool isService, bool isExempt, decimal amount13, decimal amount14, string note)
        {
            HasarPrinter.DescripcionesLargas = true;
            int firstExtra = 2;
            int index;
            for (index = firstExtra; index < 10; index++)
            {
                if (!AppHelper.IsNullOrEmpty(lines[index])) lines[1] += lines[index];
            }
            if (serials.Count != 0)
            {
                // Serials follow as "SERIES: A;B;", and a nonzero discount follows as "DESCUENTO:
                // " with its formatted amount.
                lines[1] += "SERIES: ";
                foreach (string serial in serials)
                {
                    lines[1] += serial + ";";
                }
            }

            if (discount != 0)
            {
                lines[1] += "DESCUENTO: " + InvoicePrintService.FormatCursor(discount);
            }
            {
                // index now counts printed text lines for the branch that handles other models.
                index = 1;
                if (HasarPrinter.Modelo == FiscalPrinterLibPA.ModelosDeImpresoras.mi3nF)
                {
                    // The unit price nets out the discount and is rounded to 4 places: price 10,
                    // discount 3 and quantity 2 give 10 − 3 / 2 = 8.5, so quantity must be
                    // nonzero. The mi3nF model takes the code as the last argument.
                    HasarPrinter.ImprimirItem(lines[1], (double)quantity, (double)AppHelper.RoundAwayFromZeroTo(price - discount / quantity, 4), (double)taxRate, code);
                }
                else if (HasarPrinter.Modelo == FiscalPrinterLibPA.ModelosDeImpresoras.miEpsonTMT900FA)
                {
                    // The Epson model gets null in place of the code.
                    HasarPrinter.ImprimirItem(lines[1], (double)quantity, (double)AppHelper.RoundAwayFromZeroTo(price - discount / quantity, 4), (double)taxRate, null);
                }
                else
                {
                    // Other models print the description as fiscal text in pieces of up to 36
                    // characters, at most four, since the loop stops when index reaches 5. The
                    // item is then printed with the code as its description.
                    foreach (string text in AppHelper.ChunkString(lines[1], 36))
                    {
                        HasarPrinter.ImprimirTextoFiscal(text);
                        index++;
                        if (index == 5) break;
                    }
                    HasarPrinter.ImprimirItem(code, (double)quantity, (double)AppHelper.RoundAwayFromZeroTo(price - discount / quantity, 4), (double)taxRate, "");
                }
                return HasPrinterError2();
            }
        }

        internal override decimal ComputeTotal(decimal total, decimal taxAmount, decimal discount, decimal subtotal, decimal amount5, decimal amount6, decimal amount7, bool flag8, decimal amount9, bool flag10, bool flag11, decimal amount12, decimal amount13, decimal amount14, decimal amount15)
        {
            // amount receives the last Subtotal output; every other output goes into one discarded
            // variable.
            object ignored = default(object), amount = 0;
            if (discount != 0)
            {
                // The discount becomes a percent of the pre-discount subtotal: discount 10 with
                // subtotal 90 gives 100 × 10 / 100 = 10.
                HasarPrinter.DescuentoGeneral("DESCUENTO", (double)(100 * (discount / (subtotal + discount))), FiscalPrinterLibPA.MediosDePago.mpVuelto);//49
            }
            HasarPrinter.Subtotal(ref ignored, ref ignored, ref ignored, ref ignored, ref ignored, ref ignored, ref ignored, ref ignored, ref ignored, ref ignored, ref ignored, ref ignored, ref ignored, ref amount);
            // Only the Epson model returns the subtotal, divided by 100, so 12345 becomes 123.45;
            // other models return 0. The value must come back as a boxed double for the cast to
            // succeed.
            if (HasarPrinter.Modelo == FiscalPrinterLibPA.ModelosDeImpresoras.miEpsonTMT900FA)
            {
                return (decimal)(double)amount / 100;
            }
            return 0;
        }

        internal override bool TryAddField(ReceiptBase.LineKind kind, string description, decimal amount)
        {
            // Later checks override earlier ones. Card, ticket and any unmatched kind stay
            // mpInvalido, and check is sent as mpTarjetaDeCredito.
            FiscalPrinterLibPA.MediosDePago paymentMethod = FiscalPrinterLibPA.MediosDePago.mpInvalido;
            if (kind == ReceiptBase.LineKind.i_FirstMP) paymentMethod = FiscalPrinterLibPA.MediosDePago.mpVuelto;//49
            if (kind == ReceiptBase.LineKind.i_Card) paymentMethod = FiscalPrinterLibPA.MediosDePago.mpInvalido;
            if (kind == ReceiptBase.LineKind.i_Check) paymentMethod = FiscalPrinterLibPA.MediosDePago.mpTarjetaDeCredito;//52
            if (kind == ReceiptBase.LineKind.i_Cash) paymentMethod = FiscalPrinterLibPA.MediosDePago.mpEfectivo;//51
            if (kind == ReceiptBase.LineKind.i_Ticket) paymentMethod = FiscalPrinterLibPA.MediosDePago.mpInvalido;
            if (kind == ReceiptBase.LineKind.i_Transfer) paymentMethod = FiscalPrinterLibPA.MediosDePago.mpBanco;//50
            // The payment is printed with the library's base operation type; no error check
            // follows and true is always returned.
            HasarPrinter.ImprimirPago(description, (double)amount, FiscalPrinterLibPA.TiposDeOperacionesMediosDePago.opBase, paymentMethod);//84
            return true;
        }

        internal override bool IsValidRate(decimal amount)
        {
            // Closes the fiscal receipt, then stores a number in Sequence: the last invoice number
            // for an invoice, and the last credit note number for any other Customer value.
            HasarPrinter.CerrarComprobanteFiscal(TiposDeOperacion.toCambio);//78
            if (Customer == PrinterOption.i_Invoice) Sequence = "" + HasarPrinter.UltimaFactura;
            else Sequence = "" + HasarPrinter.UltimaNotaCredito;
            return true;
        }

        internal override bool IsPrinterReady()
        {
            return HasPrinterError2();
        }

        /// <summary>
        /// Returns true when none of the three library flags is raised and statusOk holds, so true
        /// means no error. Each raised flag also adds its text to errorText.
        /// </summary>
        internal bool HasPrinterError2()
        {
            if (HasarPrinter.HuboErrorFiscal) errorText += "Error Fiscal; ";
            if (HasarPrinter.HuboErrorMecanico) errorText += "Error Mecánico; ";
            if (HasarPrinter.HuboFaltaPapel) errorText += "Falta Papel; ";
            return (HasarPrinter.HuboErrorFiscal == false) && (HasarPrinter.HuboErrorMecanico == false) && (HasarPrinter.HuboFaltaPapel == false) && (statusOk == true);
        }

        internal override bool PrintCopy(PrinterOption option, string text)
        {
            // Reports an empty message, then returns the current error check without printing a
            // copy.
            AppHelper.ReportMessage("", true);
            return HasPrinterError2();
        }

        internal override int CountItems(PrinterOption option)
        {
            return 0;
        }

        internal override bool HasTaxId()
        {
            // Ends the library session; the return value is the error check.
            HasarPrinter.Finalizar();
            return HasPrinterError2();
        }

        internal override bool IsOnline()
        {
            object value = default(object);
            // Prints an X report; all outputs go into one discarded variable and only the error
            // check is returned.
            HasarPrinter.ReporteX(ref value, ref value, ref value, ref value, ref value, ref value, ref value, ref value, ref value, ref value,
                ref value, ref value, ref value, ref value, ref value, ref value, ref value, ref value, ref value, ref value,
                ref value, ref value, ref value, ref value, ref value, ref value, ref value, ref value, ref value, ref value,
                ref value, ref value, ref value, ref value, ref value, ref value, ref value, ref value, ref value, ref value,
                ref value, ref value, ref value, ref value, ref value, ref value);
            return HasPrinterError2();
        }

        internal override bool PrintZReport()
        {
            object value = default(object);
            // Same pattern for the Z report.
            HasarPrinter.ReporteZ(ref value, ref value, ref value, ref value, ref value, ref value, ref value, ref value, ref value, ref value,
                ref value, ref value, ref value, ref value, ref value, ref value, ref value, ref value, ref value, ref value,
                ref value, ref value, ref value, ref value, ref value, ref value, ref value, ref value, ref value, ref value,
                ref value, ref value, ref value, ref value, ref value, ref value, ref value, ref value, ref value, ref value,
                ref value, ref value, ref value, ref value, ref value, ref value);
            return HasPrinterError2();
        }

        internal override string GetReceiptNumber()
        {
            object ignored = default(object), result = default(object);
            // Returns the first initialization output as a string.
            HasarPrinter.ObtenerDatosDeInicializacion(ref result, ref ignored, ref ignored, ref ignored, ref ignored, ref ignored, ref ignored, ref ignored, ref ignored, ref ignored, ref ignored);
            return (string)result;
        }

        internal override string GetCashierName()
        {
            object ignored = default(object), result = default(object);
            // Returns the fourth initialization output as a string.
            HasarPrinter.ObtenerDatosDeInicializacion(ref ignored, ref ignored, ref ignored, ref result, ref ignored, ref ignored, ref ignored, ref ignored, ref ignored, ref ignored, ref ignored);
            return (string)result;
        }
    }
}
