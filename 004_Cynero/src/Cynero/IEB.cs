/*
 * Holds two more ReceiptBase printer drivers: DomPrinter, which wraps a VmaxDomClass object, and
 * OcxPrinter, which hosts the AxVMAX ActiveX control. Both follow the same receipt sequence:
 * SaveReceipt opens a fiscal document, PrintTicket adds items and text lines, ComputeTotal applies
 * a global discount and the subtotal, TryAddField posts payments, and IsValidRate closes the
 * document and stores its number in Sequence. DomPrinter removes the characters | ( ) [ ] from
 * text and buffers comment lines in pendingComments, sending them only in IsValidRate just before
 * the close. Its SaveReceipt also reads configuration to choose the document type. OcxPrinter
 * passes every value by ref as text, gets bool results, and formats amounts itself.
 */
using AxVMAXOCX;
using Iris;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using VmaxDom;

namespace Cynero
{
    /// <summary>
    /// Driver whose calls return uint status codes, with 0, and in several places 8, treated as
    /// success.
    /// </summary>
    internal class DomPrinter : ReceiptBase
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

        internal override void OpenCashDrawer()
        {
            // Always uses drawer argument 0.
            this.printer.AbrirCajonDinero(0);
        }

        internal override string ReadInput()
        {
            return "";
        }

        internal DomPrinter()
        {
            this.printer = new VmaxDomClass();
        }

        internal override bool CanPrintTip()
        {
            return this.printer.CancelarCF() == 0U;
        }

        internal override bool HasPaper()
        {
            // Opens a non-fiscal document. PrintRawLine writes its lines and OpenDrawer closes it
            // through CerrarDNF_2.
            uint num = this.printer.AbrirDNF();
            return num == 0U || num == 8U;
        }

        internal override void PrintRawLine(string line)
        {
            // "Item (A) [x]|" is sent as "Item A x". The status from LineaDNF is not checked.
            line = line.Replace("|", "").Replace("(", "").Replace(")", "").Replace("[", "").Replace("]", "");
            uint num = this.printer.LineaDNF(line);
        }

        internal override void OpenDrawer()
        {
            uint num = this.printer.CerrarDNF_2(1U);
        }

        internal override bool IsValidCode(string portName)
        {
            // Same COM-name parsing as the other drivers: a non-numeric or too-large name throws
            // from ushort.Parse. No baud rate is passed to this printer.
            ushort port = ushort.Parse(portName.Replace("COM", ""));
            uint num = this.printer.AbrirPuerto(port);
            return num == 0U;
        }

        internal override string GetTerminalId()
        {
            this.printer.ObtenerDatosSerializacion();
            // Reads the Serial property after the serialization query; null becomes empty and the
            // value is trimmed.
            string text = this.printer.Serial;
            if (text == null)
            {
                text = "";
            }
            text = text.Trim();
            return text;
        }

        /// <summary>
        /// "-" alone returns an empty string; otherwise the first element of
        /// AppHelper.SplitNonEmpty on "-" is returned.
        /// </summary>
        internal static string ExtractIdNumber(string text)
        {
            if (text == "-")
            {
                return "";
            }
            string[] array = FenviNia.AppHelper.SplitNonEmpty(text, "-");
            return array[0];
        }

        internal override bool SaveReceipt(string customerName, string taxId, string registerNumber, string referenceNumber, DateTime referenceDate, string referenceSerial, string fiscalNumber, string affectedFiscalNumber, bool openDrawer, bool isTaxCredit, PrinterStatus status, decimal amount)
        {
            bool flag = false;
            bool flag2 = false;
            // Only a non-empty affected number is reduced to its part before the first dash.
            if (affectedFiscalNumber != "")
            {
                affectedFiscalNumber = DomPrinter.ExtractIdNumber(affectedFiscalNumber);
            }
            // The document is flagged as government sector when the setting is non-empty and
            // fiscalNumber starts with it; the next check does the same for the special regime
            // prefix.
            if (Norletia.ConfigForm.GetSetting("ASK_CORRSTYLE_SECTOR_GOBIERNO_DOM") != "" && fiscalNumber.IndexOf(Norletia.ConfigForm.GetSetting("ASK_CORRSTYLE_SECTOR_GOBIERNO_DOM")) == 0)
            {
                flag = true;
            }
            if (Norletia.ConfigForm.GetSetting("ASK_CORRSTYLE_REGIME_ESPECIAL_DOM") != "" && fiscalNumber.IndexOf(Norletia.ConfigForm.GetSetting("ASK_CORRSTYLE_REGIME_ESPECIAL_DOM")) == 0)
            {
                flag2 = true;
            }
            // Cancels any fiscal document still open before a new one is opened; the result is
            // ignored.
            this.CanPrintTip();
            if (openDrawer)
            {
                this.printer.AbrirCajonDinero(0);
            }
            // IsVoid is set to true only when the fast-food flag is off, and is never reset here.
            bool flag3 = Norletia.ConfigForm.IsFlagSet(Norletia.ConfigForm.configFastFoodKey);
            if (!flag3)
            {
                this.IsVoid = true;
            }
            // Document type starts at 0 and becomes 1 for a tax credit or either configured
            // prefix. The credit-note check comes last and overrides these: 2 normally, 3 with a
            // tax credit. For example, a tax-credit invoice gives 1, and a tax-credit credit note
            // gives 3.
            byte b = 0;
            if (isTaxCredit)
            {
                b = 1;
            }
            if (flag)
            {
                b = 1;
            }
            if (flag2)
            {
                b = 1;
            }
            if (base.Customer == PrinterOption.CreditNote)
            {
                b = 2;
                if (isTaxCredit)
                {
                    b = 3;
                }
            }
            referenceDate.ToString("ddMMyyyy");
            customerName = ((customerName.Length < 100) ? Iris.InvoicePrintService.PadTextWithChar(customerName, 100, " ") : customerName.Substring(0, 100));
            referenceSerial = ((referenceSerial.Length < 13) ? Iris.InvoicePrintService.TruncateText(referenceSerial, 13) : referenceSerial.Substring(0, 13));
            taxId = ((taxId.Length < 20) ? Iris.InvoicePrintService.TruncateText(taxId, 20) : taxId.Substring(0, 20));
            // The three numbers keep their last 19 characters through TakeRight.
            referenceNumber = DomPrinter.TakeRight(referenceNumber, 19);
            fiscalNumber = DomPrinter.TakeRight(fiscalNumber, 19);
            affectedFiscalNumber = DomPrinter.TakeRight(affectedFiscalNumber, 19);
            ushort n = 0;
            ushort.TryParse(registerNumber, out n);
            // A value made only of zeros, such as "00000000", is sent as empty; an already empty
            // value stays empty.
            if (referenceNumber.Replace("0", "") == "")
            {
                referenceNumber = "";
            }
            if (affectedFiscalNumber.Replace("0", "") == "")
            {
                affectedFiscalNumber = "";
            }
            taxId = taxId.Trim();
            // After padding and trimming, the tax id is kept only when it has exactly 9 or 11
            // characters; otherwise an empty id is sent.
            if (taxId.Length != 9 && taxId.Length != 11)
            {
                taxId = "";
            }
            customerName = customerName.Trim();
            FenviNia.AppHelper.WriteLog("turbo star: " + fiscalNumber);
            FenviNia.AppHelper.WriteLog("se ha enviado: " + affectedFiscalNumber);
            // The printer receives the document type, a 0, two "0001" values, the fiscal number,
            // the name, the tax id and the affected fiscal number.
            uint num = this.printer.AbrirCF((uint)b, 0, "0001", "0001", fiscalNumber, customerName, taxId, affectedFiscalNumber);
            return num == 0U;
        }

        /// <summary>
        /// A string no longer than the limit goes to FitText; a longer one keeps its right end, so
        /// "ABCDEFGHIJ" with length 4 gives "GHIJ".
        /// </summary>
        private static string TakeRight(string text, int length)
        {
            if (text.Length <= length)
            {
                return Iris.InvoicePrintService.FitText(text, length);
            }
            return text.Substring(text.Length - length, length);
        }

        /// <summary>
        /// Lines are only queued here; IsValidRate writes them to the printer before closing the
        /// document.
        /// </summary>
        internal override void PrintLine(string text)
        {
            text = text.Replace("|", "").Replace("(", "").Replace(")", "").Replace("[", "").Replace("]", "");
            this.pendingComments.Add(text);
        }

        internal override string GetRateLabel(int rateIndex)
        {
            return "";
        }

        internal override bool PrintTicket(string code, string[] lines, List<string> serials, decimal price, decimal discount, decimal quantity, string unit, decimal taxRate, decimal cost, decimal total, bool isService, bool isExempt, decimal extraAmount, decimal otherAmount, string note)
        {
            uint num = 0U;
            // The cleaned description is written back into the caller's array.
            lines[1] = lines[1].Replace("|", "").Replace("(", "").Replace(")", "").Replace("[", "").Replace("]", "");
            // For the ML1120FP mechanism the code, "units" and description go in separate fields;
            // for any other mechanism the code and description are joined with a space in one
            // field.
            if (this.printer.idMecanismoImpresion == "ML1120FP")
            {
                // Quantity and price are scaled by 100 and truncated. The tax rate is cast to
                // ushort before multiplying, so 18.5 becomes 18 and then 1800.
                num = this.printer.ItemCF(0U, "", "", "", "", "", "", "", code, "units", lines[1], (uint)(quantity * 100m), (uint)(price * 100m), (ushort)((ushort)taxRate * 100));
            }
            else
            {
                num = this.printer.ItemCF(0U, "", "", "", "", "", "", "", "", "", code + " " + lines[1], (uint)(quantity * 100m), (uint)(price * 100m), (ushort)((ushort)taxRate * 100));
            }
            // The discount is a type 2 item with quantity 100 (one unit at this scale) and amount
            // discount * 100. Unlike the main item, its status replaces num, so the return value
            // reflects the discount call when there is one.
            if (discount != 0m)
            {
                if (this.printer.idMecanismoImpresion == "ML1120FP")
                {
                    num = this.printer.ItemCF(2U, "", "", "", "", "", "", "", code, "units", lines[1], 100U, (uint)(discount * 100m), (ushort)((ushort)taxRate * 100));
                }
                else
                {
                    num = this.printer.ItemCF(2U, "", "", "", "", "", "", "", "", "", code + " " + lines[1], 100U, (uint)(discount * 100m), (ushort)((ushort)taxRate * 100));
                }
            }
            // Extra lines, serials and the note all go through PrintLine, so they are queued and
            // printed at close time.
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
            // The discount parameter only decides whether a discount is sent; the amount is
            // grossTotal - netTotal in cents, so gross 100 and net 90 send 1000.
            if (discount != 0m)
            {
                this.printer.DesRecGlobal(0U, "Desc. Global", (uint)FenviNia.AppHelper.RoundAwayFromZeroTo((grossTotal - netTotal) * 100m, 2));
            }
            // The subtotal is always requested, and the method always returns 0.
            this.printer.SubtotalCF();
            return 0m;
        }

        internal override bool TryAddField(ReceiptBase.LineKind kind, string reference, decimal amount)
        {
            // Codes are Cash 1, Check 2, Card 3, Debit 4, Credit 5 and Deposit 6; any other kind
            // sends 0.
            ushort num = 0;
            if (kind == ReceiptBase.LineKind.Cash)
            {
                num = 1;
            }
            if (kind == ReceiptBase.LineKind.Check)
            {
                num = 2;
            }
            if (kind == ReceiptBase.LineKind.Card)
            {
                num = 3;
            }
            if (kind == ReceiptBase.LineKind.Credit)
            {
                // A credit payment also stores its amount in the static
                // InvoicePrintService.AccumulatedDiscount, where other code can read it.
                Iris.InvoicePrintService.AccumulatedDiscount = amount;
                num = 5;
            }
            if (kind == ReceiptBase.LineKind.Debit)
            {
                num = 4;
            }
            if (kind == ReceiptBase.LineKind.Deposit)
            {
                num = 6;
            }
            uint num2 = 0U;
            // A payment is sent only when Customer is Invoice. For other documents num2 stays 0
            // and the method returns true without calling the printer.
            if (base.Customer == PrinterOption.Invoice)
            {
                num2 = this.printer.PagoCF(0U, (uint)num, (uint)FenviNia.AppHelper.RoundAwayFromZero(amount * 100m), "", "", "");
            }
            return num2 == 0U || num2 == 8U;
        }

        internal override bool IsValidRate(decimal amount)
        {
            // Queued comment lines are written in the order PrintLine received them, and the list
            // is cleared so the next document starts empty.
            foreach (string comentario in this.pendingComments)
            {
                this.printer.LineaComentario(comentario);
            }
            this.pendingComments.Clear();
            try
            {
                // Exceptions from the information query or from reading infComprobante_nif are
                // swallowed so that CerrarCF still runs; a null number becomes empty.
                this.printer.InformacionComprobanteFiscal();
            }
            catch
            {
            }
            try
            {
                this.Sequence = this.printer.infComprobante_nif ?? "";
            }
            catch
            {
            }
            uint num = this.printer.CerrarCF("", "", "");
            return num == 0U;
        }

        internal override bool IsPrinterReady()
        {
            uint num = this.printer.AvanzarPapel(1);
            return num == 0U;
        }

        /// <summary>
        /// Both arguments are ignored; UltimoCF acts on the last fiscal document.
        /// </summary>
        internal override bool PrintCopy(PrinterOption documentKind, string documentNumber)
        {
            uint num = this.printer.UltimoCF();
            return num == 0U;
        }

        internal override int CountItems(PrinterOption documentKind)
        {
            // This driver always reports 0.
            return 0;
        }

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
            // Unlike ComPrinter, no cash drawer is opened before the Z report.
            uint num = this.printer.ReporteZ(1U);
            return num == 0U || num == 8U;
        }

        internal override string GetReceiptNumber()
        {
            this.printer.ObtenerDatosFiscalizacion();
            // Returns razonSocial after the fiscalization query, or an empty string when it is
            // null; GetCashierName does the same with numRNC.
            if (this.printer.razonSocial != null)
            {
                return this.printer.razonSocial;
            }
            return "";
        }

        internal override string GetCashierName()
        {
            this.printer.ObtenerDatosFiscalizacion();
            if (this.printer.numRNC != null)
            {
                return this.printer.numRNC;
            }
            return "";
        }

        private VmaxDomClass printer;

        /// <summary>
        /// Filled by PrintLine and emptied only by IsValidRate, so lines queued without a later
        /// close carry over into the next close.
        /// </summary>
        private List<string> pendingComments = new List<string>();
    }

    /// <summary>
    /// Driver built on the AxVMAX ActiveX control; its methods take ref string or short arguments
    /// and return bool.
    /// </summary>
    internal class OcxPrinter : ReceiptBase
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

        internal override string ReadInput()
        {
            return "";
        }

        internal override void OpenCashDrawer()
        {
            short drawer = 0;
            this.printer.AbrirGavetaDinero(ref drawer);
        }

        internal OcxPrinter()
        {
            // Initialization is bracketed by BeginInit and EndInit, and the stored control state
            // is set between them.
            this.printer = new AxVMAX();
            ((ISupportInitialize)this.printer).BeginInit();
            ((AxHost)this.printer).Enabled = true;
            // The embedded base64 data is loaded into a MemoryStream and restored as the control's
            // OcxState.
            MemoryStream stream = new MemoryStream(Convert.FromBase64String("AAEAAAD/////AQAAAAAAAAAMAgAAAFdTeXN0ZW0uV2luZG93cy5Gb3JtcywgVmVyc2lvbj0yLjAuMC4wLCBDdWx0dXJlPW5ldXRyYWwsIFB1YmxpY0tleVRva2VuPWI3N2E1YzU2MTkzNGUwODkFAQAAACFTeXN0ZW0uV2luZG93cy5Gb3Jtcy5BeEhvc3QrU3RhdGUBAAAABERhdGEHAgIAAAAJAwAAAA8DAAAAXQAAAAIBAAAAAQAAAAAAAAAAAAAAAEgAAACTsgAASAAAAAMACAAL8ldHIAAAAF8AZQB4AHQAZQBuAHQAeAB6BQAAAwAIAAryV0fg////XwBlAHgAdABlAG4AdAB5AEUFAAAL"));
            ((AxHost)this.printer).OcxState = new AxHost.State(stream, 1, false, null);
            // Adding the control to a new Label gives it a parent control before EndInit runs.
            new Label().Controls.Add(this.printer);
            ((ISupportInitialize)this.printer).EndInit();
        }

        internal override bool HasPaper()
        {
            // Returns the control's bool result directly. PrintRawLine and PrintLine both write
            // through TextoDNF, and OpenDrawer closes the document with CerrarDNF.
            return this.printer.AbrirDNF();
        }

        internal override void PrintRawLine(string line)
        {
            this.printer.TextoDNF(ref line);
        }

        internal override void OpenDrawer()
        {
            this.printer.CerrarDNF();
        }

        internal override bool CanPrintTip()
        {
            return this.printer.CancelaCF();
        }

        internal override bool IsValidCode(string portName)
        {
            // The port number is set on NPuerto before AbrirPuerto. The port counts as usable only
            // when a non-empty serial can then be read; any exception from opening gives false. A
            // non-numeric name throws from short.Parse before the try block.
            short num = short.Parse(portName.Replace("COM", ""));
            this.printer.NPuerto = num;
            try
            {
                this.printer.AbrirPuerto();
                return this.GetTerminalId() != "";
            }
            catch
            {
                return false;
            }
        }

        internal override string GetTerminalId()
        {
            try
            {
                // Returns s_serial only when the serialization query reports true; a false result
                // or any exception gives an empty string.
                if (this.printer.ObtDatosSerializacion())
                {
                    return this.printer.s_serial;
                }
            }
            catch
            {
            }
            return "";
        }

        internal override bool SaveReceipt(string customerName, string taxId, string registerNumber, string referenceNumber, DateTime referenceDate, string referenceSerial, string fiscalNumber, string affectedFiscalNumber, bool openDrawer, bool isTaxCredit, PrinterStatus status, decimal amount)
        {
            short drawer = 0;
            if (openDrawer)
            {
                this.printer.AbrirGavetaDinero(ref drawer);
            }
            // Type 0 opens an ordinary receipt, and type 1, used when Customer is CreditNote,
            // opens a credit note.
            byte documentType = 0;
            if (base.Customer == PrinterOption.CreditNote)
            {
                documentType = 1;
            }
            // Name, serial and tax id are limited to 100, 13 and 20 through NormalizeDateText; the
            // reference number goes through FitText with width 8.
            customerName = Iris.InvoicePrintService.NormalizeDateText(customerName, 100);
            referenceSerial = Iris.InvoicePrintService.NormalizeDateText(referenceSerial, 13);
            taxId = Iris.InvoicePrintService.NormalizeDateText(taxId, 20);
            referenceNumber = Iris.InvoicePrintService.FitText(referenceNumber, 8);
            string documentKind = "D";
            string copies = "1";
            string empty = "";
            string date = referenceDate.ToString("ddMMyyyy");
            string reference = referenceNumber;
            bool result = false;
            // Both control properties are set to "1" each time a document is opened.
            this.printer.NPuertoVisor = "1";
            this.printer.NAutoGaveta = "1";
            if (documentType == 0)
            {
                // The same empty string variable is passed by ref four times along with one copy.
                // The credit-note branch instead sends "D", the date as day, month and four-digit
                // year without separators, the reference number and the serial.
                result = this.printer.AbrirCF(ref customerName, ref taxId, ref copies, ref empty, ref empty, ref empty, ref empty);
            }
            else
            {
                result = this.printer.AbrirCF_2(ref customerName, ref taxId, ref documentKind, ref date, ref reference, ref referenceSerial);
            }
            return result;
        }

        internal override void PrintLine(string text)
        {
            this.printer.TextoDNF(ref text);
        }

        internal override string GetRateLabel(int rateIndex)
        {
            // Index 1 maps to "G", 2 and 3 to "R", and every other index, including 0 and
            // negatives, to "E".
            if (rateIndex == 1)
            {
                return "G";
            }
            if (rateIndex == 2)
            {
                return "R";
            }
            if (rateIndex == 3)
            {
                return "R";
            }
            return "E";
        }

        internal override bool PrintTicket(string code, string[] lines, List<string> serials, decimal price, decimal discount, decimal quantity, string unit, decimal taxRate, decimal cost, decimal total, bool isService, bool isExempt, decimal extraAmount, decimal otherAmount, string note)
        {
            // FormatRate from the base class produces the tax text sent with the item and the
            // discount.
            string taxText = this.FormatRate(taxRate);
            // The code is prefixed into the caller's lines[1], so the array is changed for the
            // caller.
            lines[1] = code + " " + lines[1];
            string discountText = code + " DESCUENTO ";
            string quantityText = Iris.InvoicePrintService.FormatAmount(quantity);
            string priceText = Iris.InvoicePrintService.FormatCurrency(price);
            string discountAmount = Iris.InvoicePrintService.FormatCurrency(discount);
            short count = 1;
            bool result = false;
            // Invoices use Item, and every other document kind uses ItemDev with count 1.
            if (base.Customer == PrinterOption.Invoice)
            {
                result = this.printer.Item(ref lines[1], ref quantityText, ref priceText, ref taxText, ref count);
            }
            else
            {
                result = this.printer.ItemDev(ref lines[1], ref quantityText, ref priceText, ref taxText, ref count);
            }
            if (discount != 0m)
            {
                // When there is a discount, its result replaces the item result and decides what
                // the method returns.
                result = this.printer.ItemDesc(ref discountText, ref discountAmount, ref taxText);
            }
            // Unlike DomPrinter, extra lines are printed at once through TextoDNF rather than
            // queued.
            if (result)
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
                foreach (string serial in serials)
                {
                    this.PrintLine("SERIES: " + serial);
                }
            }
            if (note != "")
            {
                this.PrintLine(note);
            }
            return result;
        }

        internal override decimal ComputeTotal(decimal grossTotal, decimal taxTotal, decimal discount, decimal netTotal, decimal amount5, decimal amount6, decimal amount7, bool option8, decimal amount9, bool option10, bool option11, decimal amount12, decimal amount13, decimal amount14, decimal amount15)
        {
            string label = "Desc. Global";
            // BaseByRate is read at indexes 0, 120 and 80 and passed through FormatTwoDecimals. The
            // fourth value is always zero.
            string rate1 = this.FormatTwoDecimals(Settings.BaseByRate[0]);
            string rate2 = this.FormatTwoDecimals(Settings.BaseByRate[120]);
            string rate3 = this.FormatTwoDecimals(Settings.BaseByRate[80]);
            string rate4 = this.FormatTwoDecimals(0m);
            // The four rate strings are sent only when there is a discount; SubTotal is always
            // called, and the method returns 0.
            if (discount != 0m)
            {
                this.printer.DescuentoCF(ref label, ref rate1, ref rate2, ref rate3, ref rate4);
            }
            this.printer.SubTotal();
            return 0m;
        }

        private string FormatScaled(decimal value, long decimals)
        {
            // The value is scaled by 10 to the power of decimals and truncated toward zero, so
            // 1.239 with 2 decimals gives 123; the digits then go through FitText with width 3.
            long num = (long)Math.Truncate(value * (decimal)Math.Pow(10.0, (double)decimals));
            return Iris.InvoicePrintService.FitText(num + "", 3);
        }

        private string FormatTwoDecimals(decimal value)
        {
            return this.FormatScaled(value, 2L);
        }

        private string FormatThreeDecimals(decimal value)
        {
            // With three decimals, 1.2345 becomes 1234 before FitText.
            return this.FormatScaled(value, 3L);
        }

        internal override bool TryAddField(ReceiptBase.LineKind kind, string reference, decimal amount)
        {
            // Codes are Cash 1, Deposit 6, Check 3, Card 2, Credit 7 and Debit 2 with the label
            // "Débito"; any other kind sends 0 with an empty label.
            short num = 0;
            string payModeName = "";
            if (kind == ReceiptBase.LineKind.Cash)
            {
                payModeName = "Efectivo";
                num = 1;
            }
            if (kind == ReceiptBase.LineKind.Deposit)
            {
                payModeName = "Abono";
                num = 6;
            }
            if (kind == ReceiptBase.LineKind.Check)
            {
                payModeName = "Cheque";
                num = 3;
            }
            if (kind == ReceiptBase.LineKind.Card)
            {
                payModeName = "Tarjeta";
                num = 2;
            }
            if (kind == ReceiptBase.LineKind.Credit)
            {
                payModeName = "Crédito";
                num = 7;
            }
            if (kind == ReceiptBase.LineKind.Debit)
            {
                payModeName = "Débito";
                num = 2;
            }
            // The amount goes to the control as text formatted by FormatCurrency, along with the
            // label and code.
            string value = Iris.InvoicePrintService.FormatCurrency(amount);
            bool result = this.printer.PagoCF(ref payModeName, ref value, ref num);
            return result;
        }

        internal override bool IsValidRate(decimal amount)
        {
            // The document is closed first, and the information query is repeated after a 250 ms
            // pause that blocks the calling thread. Success means a non-empty NumeroDoc, not the
            // result of CerrarCF.
            this.printer.CerrarCF();
            this.printer.InformacionCF();
            Thread.Sleep(250);
            this.printer.InformacionCF();
            this.Sequence = this.printer.NumeroDoc ?? "";
            return this.Sequence != "";
        }

        internal override bool IsPrinterReady()
        {
            // This driver always reports ready without contacting the printer.
            return true;
        }

        internal override bool PrintCopy(PrinterOption documentKind, string documentNumber)
        {
            // Invoice and unmatched kinds map to 0, CreditNote to 1 and NonFiscal to 2. The
            // document number is sent as text fitted to 8 characters, so it is not checked as
            // numeric.
            short num = 0;
            if (documentKind == PrinterOption.Invoice)
            {
                num = 0;
            }
            if (documentKind == PrinterOption.CreditNote)
            {
                num = 1;
            }
            if (documentKind == PrinterOption.NonFiscal)
            {
                num = 2;
            }
            short num2 = 0;
            string number = Iris.InvoicePrintService.FitText(documentNumber, 8);
            bool result = this.printer.ReimpresionMA(ref num, ref num2, ref number);
            return result;
        }

        internal override int CountItems(PrinterOption documentKind)
        {
            // A query failure is ignored. A null or non-numeric UltimoCFAbierto or UltimaNCAbierta
            // makes int.Parse throw, which is caught and gives 0.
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
                    return int.Parse(this.printer.UltimoCFAbierto);
                }
                return int.Parse(this.printer.UltimaNCAbierta);
            }
            catch
            {
            }
            return 0;
        }

        internal override bool HasTaxId()
        {
            // Closes the port and always returns true.
            this.printer.CerrarPuerto();
            return true;
        }

        internal override bool IsOnline()
        {
            // X and Z reports use the same CierreDiario call and differ only in the type letter.
            string reportType = "X";
            return this.printer.CierreDiario(ref reportType);
        }

        internal override bool PrintZReport()
        {
            string reportType = "Z";
            return this.printer.CierreDiario(ref reportType);
        }

        internal override string GetReceiptNumber()
        {
            // Returns s_RazonSocial when the fiscal data query succeeds, otherwise an empty
            // string; GetCashierName returns s_Rif the same way.
            if (this.printer.ObtDatosFisc())
            {
                return this.printer.s_RazonSocial;
            }
            return "";
        }

        internal override string GetCashierName()
        {
            if (this.printer.ObtDatosFisc())
            {
                return this.printer.s_Rif;
            }
            return "";
        }

        private AxVMAX printer;
    }
}
