/*
 * Extends the Hasar driver by sending raw text commands through HasarPrinter.Enviar. Non-fiscal
 * receipts use script commands prefixed with "@" and separated by pipes, and items go as frames
 * whose fields are split by the ASCII file separator. Opening, totals, payments and closing reuse
 * the base class, so statusOk and errorText still come from the base, and each send returns the
 * base error check.
 */
using FiscalPrinterLibPA;
using KApplications;
using FenviNia;
using Iris;
using System;
using System.Collections.Generic;
namespace Cynero
{
    class HasarScriptDriver : HasarPrinterDriver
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

        internal override bool IsPrinterReady()
        {
            // Reports ready without asking the printer.
            return true;
        }

        internal override void OpenCashDrawer()
        {
        }

        internal override string GetRateLabel(int number)
        {
            return "";
        }

        internal override bool CanPrintTip()
        {
            return true;
        }
        private string lastError = "";
        internal HasarScriptDriver()
            : base(true, false)
        {
        }
        internal override string ReadInput()
        {
            return lastError;
        }
        internal override bool HasPaper()
        {
            // Sends "@OpenNonFiscalReceipt|D".
            return SendScriptCommand("OpenNonFiscalReceipt", "D");
        }
        internal override void PrintRawLine(string text)
        {
            SendScriptCommand("PrintNonFiscalText", text);
        }
        internal override void OpenDrawer()
        {
            // Closes the non-fiscal receipt with "N".
            SendScriptCommand("CloseNonFiscalReceipt", "N");
        }
        internal bool SendRawFrame(params string[] fields)
        {
            // With no fields or an empty first field, nothing is sent and true is returned.
            if (fields.Length == 0) return true;
            if (fields[0] == "") return true;
            // Fields are joined with U+001C, the ASCII file separator; for example, ("B", "X")
            // becomes "B", U+001C, "X".
            string frame = AppHelper.JoinStrings(fields, "\u001C");
            HasarPrinter.Enviar(frame);
            return HasPrinterError2();
        }
        internal bool SendScriptCommand(params string[] fields)
        {
            if (fields.Length == 0) return true;
            if (fields[0] == "") return true;
            // For example, ("PrintNonFiscalText", "Hola") becomes "@PrintNonFiscalText|Hola". The
            // command is shown as a notification before it is sent.
            string command = "@" + AppHelper.JoinStrings(fields, "|");
            AppHelper.ShowNotification(command, true);
            HasarPrinter.Enviar(command);
            return HasPrinterError2();
        }

        internal override bool SaveReceipt(string customerName, string taxId, string checkDigit, string address, DateTime date, string reference, string extra1, string extra2, bool openDrawer, bool reprint, PrinterStatus status, decimal amount)
        {
            return base.SaveReceipt(customerName, taxId, checkDigit, address, date, reference, extra1, extra2, openDrawer, reprint, status, amount);
        }

        internal override bool PrintTicket(string code, string[] lines, List<string> serials, decimal price, decimal discount, decimal quantity, string unit, decimal taxRate, decimal cost, decimal total, bool isService, bool isExempt, decimal amount13, decimal amount14, string note)
        {
            int firstExtra = 2;
            int index;
            for (index = firstExtra; index < 10; index++)
            {
                if (!AppHelper.IsNullOrEmpty(lines[index])) lines[1] += lines[index];
            }
            if (serials.Count != 0)
            {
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
            // Numbers are sent as whole-number text: quantity × 1000, net unit price × 100 and tax
            // rate × 100, so quantity 2, price 8.5 and rate 7 send "2000", "850" and "700". The
            // net price is price − discount / quantity rounded to 4 places, so quantity must be
            // nonzero.
            return SendRawFrame("B", lines[1], FormatAmount(quantity * 1000m), FormatAmount(100m * AppHelper.RoundAwayFromZeroTo(price - discount / quantity, 4)), FormatAmount(taxRate * 100m), "M", "", "", "");
        }
        private string FormatAmount(decimal value)
        {
            // "{0:0}" rounds to the nearest whole number and drops the decimal places.
            return string.Format("{0:0}", value);
        }

        internal override decimal ComputeTotal(decimal total, decimal taxAmount, decimal discount, decimal subtotal, decimal amount5, decimal amount6, decimal amount7, bool flag8, decimal amount9, bool flag10, bool flag11, decimal amount12, decimal amount13, decimal amount14, decimal amount15)
        {
            return base.ComputeTotal(total, taxAmount, discount, subtotal, amount5, amount6, amount7, flag8, amount9, flag10, flag11, amount12, amount13, amount14, amount15);
        }

        internal override bool TryAddField(ReceiptBase.LineKind kind, string description, decimal amount)
        {
            return base.TryAddField(kind, description, amount);
        }

        internal override bool IsValidRate(decimal amount)
        {
            return base.IsValidRate(amount);
        }

        internal override bool PrintCopy(PrinterOption option, string text)
        {
            // Reports an empty message and returns true without checking printer errors.
            AppHelper.ReportMessage("", true);
            return true;
        }

        internal override int CountItems(PrinterOption option)
        {
            return 0;
        }
    }
}
