/*
 * Implements ReceiptBase over a ZekaFPClass COM object, reading _fp.errorCode after calls, where 0
 * means success and the code reflects the latest call. A fiscal receipt runs IsValidCode to set up
 * and open the serial port, SaveReceipt to open the receipt, PrintTicket to sell each item and
 * print extra lines, ComputeTotal for the global discount, TryAddField for payments, and
 * IsValidRate to close in cash and take the document number from a direct-command reply.
 * Non-fiscal text runs HasPaper, PrintRawLine and OpenDrawer.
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
    class ZekaPrinter : ReceiptBase
    {
        ZekaFPClass _fp;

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
            _fp.OpenTill();
        }

        internal override string ReadInput()
        {
            return "";
        }

        internal ZekaPrinter()
        {
            _fp = new ZekaFPClass();
        }

        /// <summary>
        /// Calls TerminateBon(0) and reports its error code.
        /// </summary>
        internal override bool CanPrintTip()
        {
            _fp.TerminateBon(0);
            return _fp.errorCode == 0;
        }

        internal override bool HasPaper()
        {
            _fp.OpenBon(1, "0000");
            return _fp.errorCode == 0;
        }

        internal override void PrintRawLine(string f)
        {
            _fp.PrintText(f, 0);
        }

        internal override void OpenDrawer()
        {
            _fp.CloseBon();
        }

        /// <summary>
        /// Parses the port number from text such as "COM3", sets 115200 baud and opens the port;
        /// the GetFactoryNumber call decides the result.
        /// </summary>
        internal override bool IsValidCode(string f)
        {
            UInt16 p = UInt16.Parse(f.Replace("COM", ""));
            _fp.Setup(p, 115200, 1, 1000);
            _fp.OpenSerialPort();
            _fp.GetFactoryNumber();
            return _fp.errorCode == 0;
        }

        /// <summary>
        /// GetFactoryNumber is called twice, and only the second reply is returned.
        /// </summary>
        internal override string GetTerminalId()
        {
            _fp.GetFactoryNumber();
            return _fp.GetFactoryNumber();
        }

        /// <summary>
        /// Credito uses receipt type 2 with t formatted as dd-MM-yyyy; a year above 3000 loses
        /// 2000, so 4024 becomes 2024, and the time part is dropped. Other types clear s. q shorter
        /// than 3 becomes "000" and gets "-" plus r; when the third-from-last character is not "-",
        /// "-00" is added, so q "12" and r "5" give "000-5-00".
        /// </summary>
        internal override bool SaveReceipt(string f, string q, string r, string s, DateTime t, string u, string v, string w, bool x, bool y, PrinterStatus z, decimal aa)
        {
            if(x)
                _fp.OpenTillEx(1);

            string fecD = "";
            byte znT = 1;
            if(Customer == PrinterOption.Credito)
            {
                znT = 2;
                if(t.Year > 3000)
                    t = new DateTime(t.Year - 2000, t.Month, t.Day);
                fecD = t.ToString("dd-MM-yyyy");
            } else
                s = "";

            if(q.Length < 3)
                q = "000";
            q = q + "-" + r;

            if (q.Substring(q.Length - 3, 1) != "-")
                q += "-00";

            if (q.Length < 23)
                q = InvoicePrintService.TruncateText(q, 23);

            string cliO = "";

            this._fp.OpenReceipt(1, "0000", znT, 0, f, "", cliO, q, s, fecD);
            _fp.GetErrorString(_fp.errorCode, 0);

            return _fp.errorCode == 0;
        }

        /// <summary>
        /// Empty text is skipped; the line width is set to 49 before each print.
        /// </summary>
        internal override void PrintLine(string f)
        {
            if(f == "")
                return;
            _fp.SetLineWidth(49);
            _fp.PrintText(f, 0);
        }

        /// <summary>
        /// Example: a rate index of 1 gives "65".
        /// </summary>
        internal override string GetRateLabel(int f)
        {
            return (64 + f).ToString();
        }

        /// <summary>
        /// The tax code is 0x45 for a zero w, otherwise FormatRate(w) parsed as a byte. The text of
        /// q[1] to q[9] is rejoined and refilled into those slots as successive 30-character
        /// pieces. q[1] to q[4] go with the sale, and q[5] to q[9], ad and the SERIES lines print
        /// only when the sale succeeds.
        /// </summary>
        internal override bool PrintTicket(string f, string[] q, List<string> r, decimal s, decimal t, decimal u, string v, decimal w, decimal x, decimal y, bool z, bool aa, decimal ab, decimal ac, string ad)
        {
            byte ae = 0x45;
            if(w != 0)
                ae = byte.Parse(FormatRate(w));

            string af = "";
            for (int ag = 1; ag < 10; ag++)
            {
                if (q[ag] != "")
                    af = af + q[ag] + " ";
            }

            for (int ah = 1; ah <= 9; ah++)
            {
                if(af == "")
                    q[ah] = "";
                else
                {
                    q[ah] = af;
                    q[ah] = InvoicePrintService.NormalizeDateText(q[ah], 30);
                    // Taking the piece out of af lets the next slot receive the text that follows
                    // it.
                    af = af.Replace(q[ah], "");
                }
            }

            // The discount percentage is -t * 100 / (s * u), so s = 2, u = 10 and t = 5 give -25;
            // a zero product sends 0 instead of dividing by zero.
            _fp.SellArticle(f, q[1], q[2], q[3], q[4], ae, 0, (double)s, (double)u, (double)(s * u == 0 ? 0 : -t * 100 / (s * u)) );
            _fp.GetErrorString(_fp.errorCode, 0);

            if(_fp.errorCode == 0)
            {
                for(int ai = 5; ai <= 9; ai++)
                {
                    if(q[ai] != "")
                        PrintLine(q[ai]);
                }

                if(ad != "")
                    PrintLine(ad);

                if(r.Count != 0)
                {
                    foreach (string aj in r)
                        PrintLine("SERIES: " + aj);
                }
            }

            return _fp.errorCode == 0;
        }

        internal override decimal ComputeTotal(decimal f, decimal q, decimal r, decimal s, decimal t, decimal u, decimal v, bool w, decimal x, bool y, bool z, decimal aa, decimal ab, decimal ac, decimal ad)
        {
            _fp.CalcIntermediateSum(1, 1, 0, (double)(-r));         // DESCUENTO GLOBAL EN VALOR ESPECIFICO
            // Always returns 0, whatever the error code.
            return 0;
        }

        /// <summary>
        /// Cheques and debit cards share code 2, and any unmapped kind stays 0. The last argument
        /// is 1 for every code other than 0.
        /// </summary>
        internal override bool TryAddField(ReceiptBase.LineKind f, string q, decimal r)
        {
            byte b = 0;
            if (f == ReceiptBase.LineKind.TarjetaCredito)
                b = 1;
            if (f == ReceiptBase.LineKind.Cheques)
                b = 2;
            if (f == ReceiptBase.LineKind.PagoMovil)
                b = 3;
            if (f == ReceiptBase.LineKind.TarjetaDebito)
                b = 2;
            if (f == ReceiptBase.LineKind.Abonos)
                b = 4;

            _fp.PaymentEx((double)r, b, 0, 1, b == 0 ? 0 : 1);
            return _fp.errorCode == 0;
        }

        /// <summary>
        /// The reply to "q" is semicolon-separated: the first field is skipped, Credito skips one
        /// more, and the next field becomes Sequence. A reply of "A;15;7;" gives 15, or 7 for
        /// Credito. A reply with too few separators throws.
        /// </summary>
        internal override bool IsValidRate(decimal f)
        {
            _fp.CloseBonInCash();
            string g = _fp.SendCommandDirect("q");
            g = g.Substring(g.IndexOf(';') + 1);
            if(Customer == PrinterOption.Credito)
                g = g.Substring(g.IndexOf(';') + 1);
            g = g.Substring(0, g.IndexOf(';'));
            Sequence = uint.Parse(g) + "";

            return _fp.errorCode == 0;
        }

        internal override bool IsPrinterReady()
        {
            return _fp.errorCode == 0;
        }

        /// <summary>
        /// Builds a direct command from q and the suffix ";3" for TCF or ";5" for Credito; Z shows
        /// a notification and returns false, and any other option sends an empty command.
        /// </summary>
        internal override bool PrintCopy(PrinterOption f, string q)
        {
            string r = "";
            if(f == PrinterOption.TCF)
                r = ":NUMBER;3";
            if(f == PrinterOption.Credito)
                r = ":NUMBER;5";
            if(f == PrinterOption.Z)
            {
                AppHelper.ShowNotification("", true);
                return false;
            }

            r = r.Replace("NUMBER", q.ToString());
            _fp.SendCommandDirect(r);

            return _fp.errorCode == 0;
        }

        internal override int CountItems(PrinterOption f)
        {
            return 0;
        }

        internal override bool HasTaxId()
        {
            _fp.CloseSerialPort();
            return _fp.errorCode == 0;
        }

        internal override bool IsOnline()
        {
            // Mode 0 prints a daily X report, where PrintZReport uses mode 1.
            _fp.ReportDaily(0, 0);
            return _fp.errorCode == 0;
        }

        internal override bool PrintZReport()
        {
            _fp.ReportDaily(1, 0);
            return _fp.errorCode == 0;
        }

        /// <summary>
        /// Returns the second semicolon-separated field of the reply to "j1", so "x;123;y" gives
        /// "123"; a reply without two separators throws.
        /// </summary>
        internal override string GetReceiptNumber()
        {
            string tan = _fp.SendCommandDirect("j1");
            tan = tan.Substring(tan.IndexOf(';') + 1);
            tan = tan.Substring(0, tan.IndexOf(';'));
            return tan;
        }

        internal override string GetCashierName()
        {
            string tax_Number = _fp.GetTaxNumber();
            return tax_Number;
        }
    }
}
