/*
 * Drives the printer through static BemaFI32 calls to implement the ReceiptBase operations. A
 * fiscal receipt runs in this order: SaveReceipt opens a comprobante or a nota de crédito
 * depending on Customer, PrintTicket sells each item, ComputeTotal starts the coupon close,
 * TryAddField registers each payment, and IsValidRate finishes the close and reads the document
 * number into Sequence. Text from PrintRawLine is only buffered in _linMBE; it reaches the printer
 * as gerencial report pages when OpenDrawer runs, and HasPaper must seed that buffer first. Most
 * calls store their status in the shared retorno field, and IsPrinterReady and PrintCopy report
 * that stored value.
 */
using FiscalPrinterBematech;
using Iris;
using FenviNia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static Cynero.ReceiptBase;

namespace Cynero
{
    class BematechPrinter : ReceiptBase
    {
        BemaFI32 _fp;
        /// <summary>
        /// Chooses the tax-code format and the item call layout in PrintTicket, the payment name
        /// for electronic payments, and whether IsValidRate fills Code and Serial; only the
        /// constructor sets it.
        /// </summary>
        bool _isVenezo = false;
        /// <summary>
        /// Status of the latest BemaFI32 call that assigns it, where 1 counts as success
        /// everywhere; calls that do not assign it leave the previous value in place.
        /// </summary>
        int retorno = 0;


        internal override void CutPaper()
        {
            
        }

        internal override string ToPrintableText(string f)
        {
            return "";
        }

        internal override void PrintHeader()
        {
        }

        /// <summary>
        /// The result of the drawer command is never checked, so a drawer failure does not stop
        /// SaveReceipt, IsOnline or PrintZReport, which call this before their own work.
        /// </summary>
        internal override void OpenCashDrawer()
        {
            BemaFI32.Bematech_FI_AccionaGaveta();
            BemaFI32.Analisa_RetornoImpresora();
        }

        /// <summary>
        /// No printer command is issued; the method returns whatever text BemaFI32.Err_Mensajes
        /// currently holds.
        /// </summary>
        internal override string ReadInput()
        {
            string es = BemaFI32.Err_Mensajes;
            return es; 
        }

        /// <summary>
        /// Collects PrintLine text as "text; " pairs; SaveReceipt clears it and IsValidRate cleans
        /// it and prints it as the closing message.
        /// </summary>
        string closingMessage = "";
        /// <summary>
        /// Pages of report text, each at most 618 characters; PrintRawLine indexes the last entry,
        /// so HasPaper must add one first or an empty list throws ArgumentOutOfRangeException.
        /// </summary>
        List<string> _linMBE = new List<string>();

        internal BematechPrinter(bool _isVenezo)
        {
            this._isVenezo = _isVenezo;
            _fp = new BemaFI32();
        }

        /// <summary>
        /// Sends Bematech_FI_AnulaCupon and succeeds only on a result of 1; retorno is not updated.
        /// </summary>
        internal override bool CanPrintTip()
        {
            return BemaFI32.Bematech_FI_AnulaCupon() == 1;
        }

        /// <summary>
        /// Makes no printer query: it starts a new empty page in _linMBE and always returns true.
        /// </summary>
        internal override bool HasPaper()
        {
            _linMBE.Add("");
            return true;
        }

        /// <summary>
        /// Each chunk from AppHelper.ChunkString(f, 617) is appended with a newline to the last
        /// page, and a new page starts when the page would pass 618 characters. Example: a page of
        /// 600 characters plus a 20-character chunk gives 621, so the chunk goes on a fresh page.
        /// </summary>
        internal override void PrintRawLine(string f)
        {
            List<string> vd = AppHelper.ChunkString(f, 617);
            foreach (string h in vd)
            {
                if ((_linMBE[_linMBE.Count - 1] + h + "\n").Length > 618)
                    _linMBE.Add("");
                _linMBE[_linMBE.Count - 1] += h + "\n";
            }
        }

        /// <summary>
        /// Sends every buffered page, closes the gerencial report and empties the buffer, so the
        /// next report needs HasPaper again; return codes are not checked.
        /// </summary>
        internal override void OpenDrawer()
        {
            foreach (string h in _linMBE)
            {
                BemaFI32.Bematech_FI_ImprimeInformeGerencialMFD(h);
            }
            BemaFI32.Bematech_FI_CierraInformeGerencial();
            _linMBE.Clear();
        }

        /// <summary>
        /// Opens the serial port and, on success, compares the printer serial with DateFormat: an
        /// empty DateFormat accepts any printer, and any other value must match exactly. The port
        /// stays open until HasTaxId closes it.
        /// </summary>
        internal override bool IsValidCode(string f)
        {
            retorno = BemaFI32.Bematech_FI_AbrePuertaSerial();
            BemaFI32.Analisa_RetornoImpresora();
            if (retorno != 1)
                return false;





            string numeroSerialImpresora = GetTerminalId();
            AppHelper.WriteLog(DateFormat + ":" + numeroSerialImpresora);
            if (DateFormat != "" && DateFormat != numeroSerialImpresora)
                return false;



            return true;
        }

        /// <summary>
        /// Bematech_FI_NumeroSerie fills the space-filled buffer by ref, and NULs and surrounding
        /// spaces are then stripped. The read status is stored but not checked, so an unfilled
        /// buffer comes back as an empty string.
        /// </summary>
        internal override string GetTerminalId()
        {
            string numeroSerialImpresora = "                     ";
            retorno = BemaFI32.Bematech_FI_NumeroSerie(ref numeroSerialImpresora);
            numeroSerialImpresora = numeroSerialImpresora.Replace("\0", "").Trim();
            BemaFI32.Analisa_RetornoImpresora();
            return numeroSerialImpresora;
        }

        /// <summary>
        /// Opens the fiscal document, first opening the drawer when x is true and resetting
        /// closingMessage. q is cut to 18 characters, and s defaults to "1" and keeps only the part
        /// before a "+++" separator. For a non-TCF Customer the nota de crédito gets t as two-digit
        /// date and time fields plus s parsed and padded to 6 digits, so a non-numeric s throws
        /// FormatException.
        /// </summary>
        internal override bool SaveReceipt(string f, string q, string r, string s, DateTime t, string u, string v, string w, bool x, bool y, PrinterStatus z, decimal aa)
        {
            if(x)
                OpenCashDrawer();

            if (s == "")
                s = "1";            // En caso de no usar DF se usa numero de control del TFHKA


            closingMessage = "";
            if (q.Length > 18)
                q = q.Substring(0, 18);
            string[] sPlit;
            int año = t.Year;
            // Characters 2 and 3 of the year, so 2024 gives "24"; this assumes a four-digit year.
            string anio2 = año.ToString().Substring(2, 2);
            if (s.Contains("+++"))
            {
                sPlit = AppHelper.SplitNonEmpty(s, "+++");
                s = sPlit[0];
            }

            if (Customer == PrinterOption.TCF)
                retorno = BemaFI32.Bematech_FI_AbreComprobanteDeVentaEx(q, f, "");
            else
            {
                retorno = BemaFI32.Bematech_FI_AbreNotaDeCredito(f, u, q, InvoicePrintService.FormatIntPadded(t.Day, 2), InvoicePrintService.FormatIntPadded(t.Month, 2), anio2, InvoicePrintService.FormatIntPadded(t.Hour, 2), InvoicePrintService.FormatIntPadded(t.Minute, 2), InvoicePrintService.FormatIntPadded(t.Second, 2), InvoicePrintService.FormatIntPadded(int.Parse(s), 6), " ");
            }

            BemaFI32.Analisa_RetornoImpresora();
            return retorno == 1;
        }

        /// <summary>
        /// Prints nothing now. Text made only of dashes, dots and spaces, including empty text, is
        /// dropped; "Total 5" is added to closingMessage as "Total 5; ".
        /// </summary>
        internal override void PrintLine(string f)
        {
            if(f.Replace("-", "").Replace(".", "").Replace(" ", "") == "")
                return;

            closingMessage = closingMessage + f + "; ";
        }

        /// <summary>
        /// The label is the rate index padded by InvoicePrintService.FormatIntPadded to width 2.
        /// </summary>
        internal override string GetRateLabel(int f)
        {
            return InvoicePrintService.FormatIntPadded(f, 2);
        }

        /// <summary>
        /// Sells one item with tax code ggg taken from w: a zero w gives "NN" or "FF", otherwise
        /// FormatRate(w) or the integer part padded to two digits plus "00", so 16 gives "1600".
        /// The joined text of q[1] to q[9] and r is sent before the sale as an extended
        /// description, or in Venezo mode normalized to 29 characters as the description argument.
        /// </summary>
        internal override bool PrintTicket(string f, string[] q, List<string> r, decimal s, decimal t, decimal u, string v, decimal w, decimal x, decimal y, bool z, bool aa, decimal ab, decimal ac, string ad)
        {

            string ggg = "";
            if(w == 0)        //18012023 NO SE ESTABA VALIDANDO QUE SI ESTA VACIO EL VALOR DE LA TASA EN LA RELACION COMPRASVENTA, SIEMPRE SE ENVABA IVA E
                ggg = _isVenezo ? "NN" : "FF";         // Para Venezuela
            else
                ggg = _isVenezo ? FormatRate(w) : InvoicePrintService.FormatIntPadded((int)w, 2) + "00";

            string k = "";
            // Starts at index 1, so q[0] is ignored; q needs at least 10 entries or this loop
            // throws IndexOutOfRangeException.
            for (int i = 1; i < 10; i++)
            {
                if (q[i] != "")
                    k = k + q[i] + " ";
            }
            if(r.Count != 0)
            {
                // Serial entries are appended with no separator between them.
                foreach (string serie in r)
                    k += serie;
            }
            k = InvoicePrintService.NormalizeDateText(k, 200);

            if (!_isVenezo)
                retorno = BemaFI32.Bematech_FI_ExtenderDescripcionArticulo(k);
            f = InvoicePrintService.NormalizeDateText(f, 12);          // 20 es el maximo
            if (!_isVenezo)
                retorno = BemaFI32.Bematech_FI_VendeArticulo(f, " ", ggg, "F", InvoicePrintService.ExportCursor(u), 2, InvoicePrintService.FormatCursor(s), "$", InvoicePrintService.FormatCurrency(t));
            else
                retorno = BemaFI32.Bematech_FI_VendeArticulo(f, InvoicePrintService.NormalizeDateText(k, 29), ggg, "F", InvoicePrintService.ExportCursor(u), 2, InvoicePrintService.FormatCursor(s), "$", InvoicePrintService.FormatCurrency(t));
            // 29 maximo

            BemaFI32.Analisa_RetornoImpresora();
            return retorno == 1;
        }

        /// <summary>
        /// Always returns 0. The close starts with r, formatted with a comma decimal separator,
        /// when ab is zero or r is non-zero, and a non-zero ab adds the IGTF close start. Example:
        /// r = 0 and ab = 5 run only the IGTF call, and both non-zero run both calls in that order,
        /// leaving the last status in retorno.
        /// </summary>
        internal override decimal ComputeTotal(decimal f, decimal q, decimal r, decimal s, decimal t, decimal u, decimal v, bool w, decimal x, bool y, bool z, decimal aa, decimal ab, decimal ac, decimal ad)
        {
            string r1 = InvoicePrintService.FormatCursor(r).Replace(".", ",");
            string r2 = InvoicePrintService.FormatCursor(ab).Replace(".", ",");
            AppHelper.WriteLog("igtfBase" + ab);
            AppHelper.WriteLog("igtfRealValue" + ad);
            AppHelper.WriteLog("valorIGTF" + r2);


            if (ab == 0 || r != 0)
                retorno = BemaFI32.Bematech_FI_IniciaCierreCupon("D", "$", r1);
            if(ab != 0)
                retorno = BemaFI32.Bematech_FI_IniciaCierreCuponIGTF(r2);



            BemaFI32.Analisa_RetornoImpresora();
            return 0;
        }

        /// <summary>
        /// Subtotals the coupon, then maps the line kind to a payment name that defaults to
        /// "Efectivo". Electronic payments in Venezo mode use q as the name, and a q holding
        /// NAME::...::NAME uses the text between the markers. When Customer is Credito the method
        /// returns true without sending the payment.
        /// </summary>
        internal override bool TryAddField(ReceiptBase.LineKind f, string q, decimal r)
        {
            string q1 = InvoicePrintService.FormatCursor(r).Replace(".", ",");
            BemaFI32.Bematech_FI_SubTotalizaCuponMFD();



            // q becomes the first non-empty piece of a split on "MONEDA:".
            if (q.Contains("MONEDA:"))
                q = AppHelper.SplitNonEmpty(q, "MONEDA:")[0];


            string pago = "Efectivo";          // Efectivo
            if (f == LineKind.Abonos)
                pago = "Abono";
            if (f == LineKind.Cheques)
                pago = "Cheque";          // Cheques
            if (f == LineKind.TarjetaCredito)
                pago = "Tarjeta";          // Tarjeta
            if (f == LineKind.PagoMovil)
                pago = "Crédito";          // Finanzas
            if (f == LineKind.TarjetaDebito)
                pago = "T. Debito";          // Troceo
            if (f == LineKind.PagosElectronicos)
                pago = "Otros Pagos";          // Otros
            if (f == LineKind.Divisas)
                pago = "Transferencia"; // Dólares

            if (f == LineKind.PagosElectronicos && _isVenezo)
                pago = q;

            if (q.Contains("NAME::"))
                pago = AppHelper.ExtractBetween(q, "NAME::", "::NAME");


            if (Customer == PrinterOption.Credito)
                return true;

            retorno = BemaFI32.Bematech_FI_EfectuaFormaPago(pago, q1);
            BemaFI32.Analisa_RetornoImpresora();
            return retorno == 1;
        }

        /// <summary>
        /// Finishes the coupon and reads its number. An empty Header is replaced by "00" with
        /// barcode length 1, so the barcode close is the call that runs, and Header is then reset
        /// for the next receipt. The result reflects the last counter read, not the close, because
        /// Analisa_RetornoImpresora and the branches below overwrite retorno.
        /// </summary>
        internal override bool IsValidRate(decimal f)
        {
            // Each pass turns pairs of spaces into one, so a run of 8 spaces drops to 4, 2 and
            // then 1 after three passes.
            for (int i = 0; i < 20; i++)
                closingMessage = closingMessage.Replace("  ", " ");
            closingMessage = AppHelper.RemoveControlCharacters(closingMessage);
            if (Header != "")
                closingMessage = InvoicePrintService.NormalizeDateText(closingMessage, 285);



            int longBarQR = 250;
            if (Header == "")
            {
                Header = "00";
                longBarQR = 1;
            }
            if (Header != "")
                retorno = BemaFI32.Bematech_FI_FinalizaCierreCuponCodigoBarrasMFD(closingMessage, "CODE128", Header, longBarQR, 1, 2, 0, 5, 4, 5);
            else
                retorno = BemaFI32.Bematech_FI_CierraCupon("H", "D", "$", "0000", "0000", closingMessage);

            Header = "";





            string numeroDocumento = "      ";
            if (Customer == PrinterOption.TCF)
                retorno = BemaFI32.Bematech_FI_NumeroComprobanteFiscal(ref numeroDocumento);
            else
                retorno = BemaFI32.Bematech_FI_ContadorNotaDeCreditoMFD(ref numeroDocumento);

            BemaFI32.Analisa_RetornoImpresora();
            if (_isVenezo)
            {
                // CountItems(Z) returns the reduction count, and the next Z number is one more, so
                // 41 gives "42"; this call also overwrites retorno.
                Code = int.Parse("0" + CountItems(PrinterOption.Z)) + 1 + "";
                Serial = "BEMATECH";
            }
            // uint.Parse throws on a blank or non-numeric counter, for example when the read left
            // the buffer untouched.
            Sequence = uint.Parse(numeroDocumento.Trim()) + "";



            return retorno == 1;
        }

        /// <summary>
        /// Makes no call; reports only whether the last stored retorno was 1.
        /// </summary>
        internal override bool IsPrinterReady()
        {
            return retorno == 1;
        }

        /// <summary>
        /// Requests a detail-tape print from q to q; its result is discarded, and the return is
        /// retorno as earlier calls left it.
        /// </summary>
        internal override bool PrintCopy(PrinterOption f, string q)
        {
            BemaFI32.Bematech_FI_ImpresionCintaDetalle("02", q, q, "1");
            return retorno == 1;
        }

        /// <summary>
        /// Reads a counter into a space-filled buffer: the fiscal coupon number for TCF, the number
        /// of reductions for Z, and the credit-note counter for any other value; int.Parse throws
        /// if the buffer stays blank.
        /// </summary>
        internal override int CountItems(PrinterOption f)
        {
            string numeroDocumento = "      ";
            if (f == PrinterOption.TCF)
                retorno = BemaFI32.Bematech_FI_NumeroComprobanteFiscal(ref numeroDocumento);
            else
            {
                if (f == PrinterOption.Z)
                    retorno = BemaFI32.Bematech_FI_NumeroReducciones(ref numeroDocumento);
                else
                    retorno = BemaFI32.Bematech_FI_ContadorNotaDeCreditoMFD(ref numeroDocumento);
            }

            BemaFI32.Analisa_RetornoImpresora();
            return int.Parse(numeroDocumento.Trim());
        }

        /// <summary>
        /// Closes the serial port that IsValidCode opened.
        /// </summary>
        internal override bool HasTaxId()
        {
            retorno = BemaFI32.Bematech_FI_CierraPuertaSerial();
            return retorno == 1;
        }

        /// <summary>
        /// Opens the drawer, then prints an X reading.
        /// </summary>
        internal override bool IsOnline()
        {
            OpenCashDrawer();
            retorno = BemaFI32.Bematech_FI_LecturaX();
            return retorno == 1;
        }

        /// <summary>
        /// Opens the drawer, then runs a Z reduction with empty arguments.
        /// </summary>
        internal override bool PrintZReport()
        {
            OpenCashDrawer();
            retorno = BemaFI32.Bematech_FI_ReduccionZ("", "");
            return retorno == 1;
        }

        internal override string GetReceiptNumber()
        {
            return "";
        }

        /// <summary>
        /// The filled buffer is returned without trimming or NUL removal, unlike GetTerminalId.
        /// </summary>
        internal override string GetCashierName()
        {
            string numeroRifImpresora = "                     ";
            retorno = BemaFI32.Bematech_FI_CNPJMFD(ref numeroRifImpresora);
            BemaFI32.Analisa_RetornoImpresora();
            return numeroRifImpresora;
        }
    }
}
