/*
 * Implements ReceiptBase over the DfiscalCom COM object in _fb, where calls return 0 on success. A
 * fiscal receipt runs IsValidCode to open the port, SaveReceipt to cancel any pending receipt and
 * open a new one, PrintTicket for each item, ComputeTotal for the subtotal and global discount,
 * TryAddField for each payment, and IsValidRate to read the document number and close. Non-fiscal
 * text runs HasPaper, then PrintRawLine for each line, then OpenDrawer.
 */
using Iris;
using FenviNia;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;
using ZFPCOMLib;

namespace Cynero
{
    class DfiscalPrinter : ReceiptBase
    {
        DfiscalCom.DfiscalComClass _fb;
        /// <summary>
        /// Running sum of item tax added by PrintTicket; nothing in this class resets it, so it
        /// spans every receipt printed by this instance.
        /// </summary>
        decimal _sc = 0;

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

        internal override void OpenCashDrawer()
        {
            _fb.AbrirCajonDinero(0);
        }

        internal DfiscalPrinter()
        {
            _fb = new DfiscalCom.DfiscalComClass();
        }

        internal override string ReadInput()
        {
            return "";
        }

        /// <summary>
        /// Expects text such as "COM3": removing "COM" must leave a number that fits UInt16, or
        /// Parse throws. ResetPrinter runs before the open result is checked.
        /// </summary>
        internal override bool IsValidCode(string f)
        {
            UInt16 p = UInt16.Parse(f.Replace("COM", ""));
            int bi = (int)_fb.AbrirPuerto(p, 9600);
            InvoicePrintService.ResetPrinter();
            return bi == 0;
        }

        internal override bool CanPrintTip()
        {
            return _fb.CancelarCF() == 0;
        }

        internal override bool HasPaper()
        {
            return _fb.AbrirCNF() == 0;
        }

        internal override void PrintRawLine(string f)
        {
            _fb.LineaCNF(f, 0, 0, 0, 0, false);
        }

        internal override void OpenDrawer()
        {
            _fb.CerrarCNF();
            _fb.ExpulsarPapel();
        }

        /// <summary>
        /// Cancels any open fiscal receipt first so a new one can open, using type 1 for Credito
        /// and 0 otherwise. q is space-padded to 19, s and u are zero-padded to 8 and 13, and r
        /// keeps only digits. An empty r becomes 0, and a value over 65535 throws
        /// OverflowException.
        /// </summary>
        internal override bool SaveReceipt(string f, string q, string r, string s, DateTime t, string u, string v, string w, bool x, bool y, PrinterStatus z, decimal aa)
        {
            _fb.CancelarCF();
            if(x)
                _fb.AbrirCajonDinero(0);

            byte tipo = 0;
            if(Customer == PrinterOption.Credito)
                tipo = 1;

            f = InvoicePrintService.NormalizeDateText(f, 59);

            q = InvoicePrintService.PadTextWithChar(q, 19, " ");
            s = InvoicePrintService.PadTextWithChar(s, 8, "0");
            u = InvoicePrintService.PadTextWithChar(u, 13, "0");

            // Example: 5 March 2024 gives "05032024".
            string fech = t.ToString("ddMMyyyy");
            r = AppHelper.KeepDigits(r);


            int Retorno = (int)_fb.AbrirCF((byte)tipo, "0000", "0000", f, q, (r == "") ? (ushort)0: UInt16.Parse(r), s, fech, u, 0);
            return Retorno == 0;
        }

        internal override void PrintLine(string f)
        {
            // Padding to 60 and taking 39 characters makes every comment exactly 39 characters,
            // space-filled when short and cut when long.
            _fb.ComentarioCF(InvoicePrintService.PadTextWithChar(f, 60, " ").Substring(0, 39), 0, 0, 0, 0, false);
        }

        /// <summary>
        /// Always returns 0. A global discount r becomes a percentage in hundredths, r / (s + r) *
        /// 10000 rounded away from zero; s = 90 and r = 10 give 1000, that is 10.00 percent.
        /// </summary>
        internal override decimal ComputeTotal(decimal f, decimal q, decimal r, decimal s, decimal t, decimal u, decimal v, bool w, decimal x, bool y, bool z, decimal aa, decimal ab, decimal ac, decimal ad)
        {
            if (r != 0)
            {
                _fb.SubtotalCF(0); //r = cantidad de desc/rec global acumulado
                ushort x2 = (ushort)AppHelper.RoundAwayFromZero((r / (s + r)) * 10000);
                _fb.DescuentoCF(0, "DESCUENTO GLOBAL", x2);
            }


            _fb.SubtotalCF(1);      // 0. solo imprime subtotal. 1. imprime y retorn valor monto subtotal

            return 0;
        }

        internal override string GetRateLabel(int f)
        {
            return f.ToString();
        }

        /// <summary>
        /// Sells one item, with u scaled by 100 and s by 1000 to uint and v parsed as UInt16. A
        /// non-zero t adds a second discount item whose status is ignored. Only when the main item
        /// succeeds are q[2] to q[9] printed as 39-character comment lines, followed by one SERIES
        /// line for each entry in r.
        /// </summary>
        internal override bool PrintTicket(string f, string[] q, List<string> r, decimal s, decimal t, decimal u, string v, decimal w, decimal x, decimal y, bool z, bool aa, decimal ab, decimal ac, string ad)
        {
            string tiva = FormatRate(w);

            // The leading space is counted in the 41-character limit, and any text past it moves
            // onto q[2] so it prints with the description.
            q[1] = " " + q[1];
            if (q[1].Length > 41)
            {
                string full = q[1];
                q[1] = InvoicePrintService.NormalizeDateText(q[1], 41);
                q[2] = full.Replace(q[1], "") + q[2];
            }
            string desc = "";
            for (int j = 2; j < 10; j++)
            {
                if (q[j] != "")
                    desc = desc + q[j] + " ";
            }

            // Example: s = 2, u = 10, t = 5 and w = 16 add (20 - 5) * 16 / 100 = 2.4.
            _sc += ((s * u) - t) * w / 100;

            int retorno = (int)_fb.ItemCF(UInt16.Parse(v), q[1], f, (uint)(u * 100), "", (uint)(s * 1000), byte.Parse(tiva), "2", "3");

            if (t != 0)
            {
                _fb.ItemCF(2, " DESCUENTO", f, 100, "", (uint)(t * 1000), byte.Parse(tiva), "", "");
            }
            int getError = retorno;

            if (getError == 0)
            {
                List<string> linDesc = AppHelper.ChunkString(desc, 39);
                foreach (string linea in linDesc)
                {
                    if (linea.Trim() != "")
                        PrintLine(linea.Trim());
                }
                if (r.Count != 0)
                {
                    foreach (string serie in r)
                        PrintLine("SERIES: " + serie);
                }
            }



            return getError == 0;
        }

        /// <summary>
        /// Maps the line kind to a payment code that defaults to "0"; credit and debit cards share
        /// "2". The amount is scaled by 100 and truncated, so 12.345 is sent as 1234.
        /// </summary>
        internal override bool TryAddField(ReceiptBase.LineKind f, string q, decimal r)
        {
            string p = "0";           // Efectivo
            if (f == ReceiptBase.LineKind.TarjetaCredito)
                p = "2";          // Tarjeta
            if (f == ReceiptBase.LineKind.Cheques)
                p = "3";
            if (f == ReceiptBase.LineKind.Abonos)
                p = "7";          // Otros
            if (f == ReceiptBase.LineKind.PagoMovil)
                p = "8";          // Dólares
            if (f == ReceiptBase.LineKind.TarjetaDebito)
                p = "2";

            int retorno = (int)_fb.PagoCF(1, UInt16.Parse(p), q, (uint)(r * 100));
            return retorno == 0;
        }

        /// <summary>
        /// The number is read before closing, and Sequence changes only when InformacionCF returns
        /// 0; the result reports only the close.
        /// </summary>
        internal override bool IsValidRate(decimal f)
        {
            if((int)_fb.InformacionCF() == 0)
                Sequence = _fb.RetornoDatosMaestroTransacciones.uiNumeroDocumento + "";

            int cierre = (int)_fb.CerrarCF();
            return cierre == 0;
        }

        internal override bool IsPrinterReady()
        {
            return _fb.ExpulsarPapel() == 0;
        }

        /// <summary>
        /// Maps TCF to 0, Credito to 1 and Z to 6; a q that does not parse is sent as document 0. A
        /// result of 0 or 1 counts as success.
        /// </summary>
        internal override bool PrintCopy(PrinterOption f, string q)
        {
            byte z = 0;
            if(f == PrinterOption.TCF)
                z = 0;
            if(f == PrinterOption.Credito)
                z = 1;
            if (f == PrinterOption.Z)
                z = 6;

            uint xn = 0;
            uint.TryParse(q, out xn);

            uint ret = _fb.BusquedaReimpresionMa(1, z, xn);
            return ret == 0 || ret == 1;
        }

        /// <summary>
        /// Always returns 0 without querying the printer.
        /// </summary>
        internal override int CountItems(PrinterOption f)
        {
            return 0;
        }

        internal override bool HasTaxId()
        {
            return _fb.CerrarPuerto() == 0;
        }

        internal override bool IsOnline()
        {
            uint k = _fb.ReporteX();
            return k == 0;
        }

        internal override bool PrintZReport()
        {
            return _fb.ReporteZ() == 0;
        }

        /// <summary>
        /// Returns the taxpayer name field from the fiscal data read, without checking that the
        /// read succeeded.
        /// </summary>
        internal override string GetReceiptNumber()
        {
            _fb.ObtenerDatosFiscalizacion();
            return _fb.RetornoObtenerDatosFiscalizacion.sRazonSocialContribuyente;
        }

        /// <summary>
        /// Returns the taxpayer RUC field from the same read, also unchecked.
        /// </summary>
        internal override string GetCashierName()
        {
            _fb.ObtenerDatosFiscalizacion();
            return _fb.RetornoObtenerDatosFiscalizacion.sRucContribuyente;
        }

        internal override string GetTerminalId()
        {
            _fb.ObtenerDatosSerializacion();
            return _fb.RetornoObtenerDatosSerializacion.sSerialPrinter;
        }
    }
}
