/*
 * Drives a CatPos fiscal printer through the CatPos library. Every printer operation goes through
 * SendCatPosCommand, which turns its arguments into one tab-separated request and splits the
 * tab-separated reply into fields; when the call throws, it logs the error and returns null. A
 * fiscal sale runs SaveReceipt (cancel, then open the fiscal document), PrintTicket for each item,
 * ComputeTotal for the global discount, TryAddField for each payment and IsValidRate to close the
 * document and open the drawer. Several overrides do something other than their names suggest; for
 * example, HasPaper opens a non-fiscal document, so read each body before calling it. The fields
 * firstLine and paymentClosed carry state between these calls.
 */
using FiscalPrinterCatPos;
using KApplications;
using FenviNia;
using Iris;
using System;
using System.Collections.Generic;
namespace Cynero
{
    class CatPosPrinterDriver : ReceiptBase
    {
        /// <summary>
        /// Library handle created in the constructor. IsValidCode opens its port and HasTaxId
        /// closes it, and every command in between goes through it.
        /// </summary>
        CatPos catPos;
        internal string[] SendCatPosCommand(Commander command, params string[] args)
        {
            try
            {
                // Status buffer passed by reference to SendRequest; its contents after the call
                // are not read here.
                byte[] status = new byte[] { 0x80, 0x84, 0x80, 0x80, 0x86, 0x98, 0x80, 0x80 };
                // Tab is the field separator, so any tab inside an argument is removed; this edits
                // the args array in place.
                for (int i = 0; i < args.Length; i++) args[i] = args[i].Replace("\t", "");
                // With no arguments the request is an empty string. Otherwise
                // AppHelper.JoinNonEmpty joins the fields with tabs and a final tab closes the
                // request.
                string request = args.Length == 0 ? "" : AppHelper.JoinNonEmpty(args, "\t", false) + "\t";
                string response = catPos.SendRequest(command, request, ref status);
                // Callers read the document sequence from fields[0], as in HasPaper and
                // SaveReceipt.
                string[] fields = AppHelper.SplitNonEmpty(response, "\t");
                return fields;
            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into a null result, which callers test
                // instead of catching.
                AppHelper.WriteLog("parterer: " + ex.Message);
                return null;
            }
        }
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
            SendCatPosCommand(Commander.CAT_CbOpenDrawer);
        }

        internal override string GetRateLabel(int number)
        {
            return number.ToString();
        }

        internal override bool CanPrintTip()
        {
            // Sends a cancel so that SaveReceipt starts with no open document; the reply is
            // ignored and true is always returned.
            SendCatPosCommand(Commander.CAT_CbCancel);
            return true;
        }
        /// <summary>
        /// Set to false after the first item, so the separator line prints only before the first
        /// item this instance prints.
        /// </summary>
        bool firstLine = true;
        /// <summary>
        /// Once a credit-note payment sets this, TryAddField sends no further payment commands.
        /// </summary>
        bool paymentClosed = false;
        internal CatPosPrinterDriver()
        {
            catPos = new CatPos();
        }
        internal override bool HasPaper()
        {
            // Opens a non-fiscal document. A failed call reports false; otherwise the first reply
            // field becomes Sequence.
            string[] result = SendCatPosCommand(Commander.CAT_CbOpenNonFiscalDoc);
            if (result == null) return false;
            Sequence = result[0];
            return true;
        }
        internal override void PrintRawLine(string text)
        {
            // Non-fiscal text is sent with six "0" fields after it; the reply is not checked.
            string[] result = SendCatPosCommand(Commander.CAT_CbPrintNonFiscalText, text, "0", "0", "0", "0", "0", "0");
        }
        internal override void OpenDrawer()
        {
            // Closes the non-fiscal document opened by HasPaper.
            string[] result = SendCatPosCommand(Commander.CAT_CbCloseNonFiscalDoc);
        }
        internal override bool IsValidCode(string port)
        {
            try
            {
                // Opens the connection with the port name and 115200 joined by a tab, then calls
                // Opener; any exception makes the result false.
                catPos.CreateOpen(port + "\t115200");
                catPos.Opener();
                return true;
            }
            catch (Exception ex)
            {
                AppHelper.WriteLog(ex.Message);
                return false;
            }
        }

        internal override string GetTerminalId()
        {
            // Returns the first reply field, or "" when the command failed.
            string[] result = SendCatPosCommand(Commander.CAT_CbGetInformation);
            if (result == null) return "";
            return result[0];
        }

        internal override bool SaveReceipt(string customerName, string taxId, string checkDigit, string address, DateTime date, string reference, string extra1, string extra2, bool openDrawer, bool reprint, PrinterStatus status, decimal amount)
        {
            // Cancels any open document before opening the fiscal one.
            CanPrintTip();
            // The third field is "2" for a credit note and "0" otherwise. FitText fits the address
            // to 12 characters, and an empty tax id or check digit is sent as "CC" or "00".
            string[] result = SendCatPosCommand(Commander.CAT_CbOpenFiscalDoc, "1", "0000", Customer == PrinterOption.i_CredNote ? "2" : "0", address != "" ? InvoicePrintService.FitText(address, 12) : "", "0", customerName, taxId == "" ? "CC" : taxId, checkDigit == "" ? "00" : checkDigit, "");
            if (result == null) return false;
            Sequence = result[0];

            if (customerName != "")
            {
                PrintLine("Razón Social: " + customerName);
            }
            if (taxId != "")
            {
                // Prints, for example, "RUC: 123 DV 45", or leaves out the DV part when the check
                // digit is empty.
                PrintLine("RUC: " + taxId + (checkDigit == "" ? "" : " DV " + checkDigit));
            }
            if (address != "")
            {
                PrintLine("");
            }
            return true;
        }

        internal override void PrintLine(string text)
        {
            string[] result = SendCatPosCommand(Commander.CAT_CbAddTextLine, text, "0", "0", "0", "0", "0", "0");
        }

        internal override bool PrintTicket(string code, string[] lines, List<string> serials, decimal price, decimal discount, decimal quantity, string unit, decimal taxRate, decimal cost, decimal total, bool isService, bool isExempt, decimal amount13, decimal amount14, string note)
        {
            if (firstLine) PrintLine("-------------------");
            firstLine = false;
            // Maps the tax rate to the printer's tax code: 7 gives "1", 10 gives "2", 15 gives
            // "3", and any other rate, 0 included, stays "4".
            string taxCode = "4";
            if (taxRate == 7) taxCode = "1";
            if (taxRate == 10) taxCode = "2";
            if (taxRate == 15) taxCode = "3";

            string description = AppHelper.JoinStrings(lines, "");
            // The joined description is printed as text lines in pieces of up to 36 characters
            // from ChunkString, before the item itself is added.
            List<string> chunks = AppHelper.ChunkString(description, 36);
            foreach (string chunk in chunks)
            {
                PrintLine(chunk);
            }

            // The discount type "3" and the discount amount are sent only for a nonzero discount;
            // otherwise both fields are empty.
            string[] result = SendCatPosCommand(Commander.CAT_CbAddItem, code, InvoicePrintService.FormatCursor(price), InvoicePrintService.ExportCursor(quantity),
                discount == 0 ? "" : "3", discount == 0 ? "" : InvoicePrintService.FormatCursor(discount), taxCode);
            if (result == null) return false;
            if (discount != 0)
            {
                // Shows the discount as a percent of price times quantity, rounded to a whole
                // number: discount 5 on price 20 and quantity 5 gives 5 × 100 / 100 = 5%. Price
                // and quantity must be nonzero here.
                PrintLine("DESCUENTO PARCIAL " + AppHelper.RoundAwayFromZeroTo((discount * 100 / (price * quantity)), 0) + "%");
            }
            return true;
        }

        internal override decimal ComputeTotal(decimal total, decimal taxAmount, decimal discount, decimal subtotal, decimal amount5, decimal amount6, decimal amount7, bool flag8, decimal amount9, bool flag10, bool flag11, decimal amount12, decimal amount13, decimal amount14, decimal amount15)
        {
            // The same associated-invoices command is sent before and after the global adjustment;
            // the replies are ignored.
            SendCatPosCommand(Commander.CAT_CbMAssociatedInvoices, "1", "1", "", "");
            if (discount != 0)
            {
                // Adjustment type "3" with the discount amount.
                SendCatPosCommand(Commander.CAT_CbGlobalAdjustment, "3", InvoicePrintService.FormatCursor(discount));
                // Percent of the pre-discount subtotal: discount 10 with subtotal 90 gives 10 ×
                // 100 / (90 + 10) = 10%.
                PrintLine("DESCUENTO GLOBAL " + AppHelper.RoundAwayFromZeroTo(discount * 100 / (subtotal + discount), 0) + "%");
            }
            SendCatPosCommand(Commander.CAT_CbMAssociatedInvoices, "1", "1", "", "");
            // Always returns 0, whatever the amounts.
            return 0;
        }

        internal override bool TryAddField(ReceiptBase.LineKind kind, string description, decimal amount)
        {
            if (paymentClosed) return true;
            // Payment codes are cash "2", transfer "3", check "4", ticket "5", and "1" for every
            // other kind.
            string paymentCode = "1";
            if (kind == ReceiptBase.LineKind.i_Cash) paymentCode = "2";
            if (kind == ReceiptBase.LineKind.i_Transfer) paymentCode = "3";
            if (kind == ReceiptBase.LineKind.i_Check) paymentCode = "4";
            if (kind == ReceiptBase.LineKind.i_Ticket) paymentCode = "5";
            // For a credit note, code "1" is sent with an empty amount, and paymentClosed then
            // blocks later payments.
            SendCatPosCommand(Commander.CAT_CbClosePayment, Customer == PrinterOption.i_CredNote ? "1" : paymentCode, Customer == PrinterOption.i_CredNote ? "" : InvoicePrintService.FormatCursor(amount));
            if (Customer == PrinterOption.i_CredNote) paymentClosed = true;
            return true;
        }

        internal override bool IsValidRate(decimal amount)
        {
            // Closes the fiscal document and opens the drawer even when the close failed; only the
            // close result decides the return value.
            string[] result = SendCatPosCommand(Commander.CAT_CbCloseFiscalDoc);
            OpenCashDrawer();
            if (result == null) return false;
            else return true;
        }

        internal override bool IsPrinterReady()
        {
            return true;
        }

        internal override bool PrintCopy(PrinterOption option, string text)
        {
            return true;
        }

        internal override int CountItems(PrinterOption option)
        {
            return 0;
        }

        internal override bool HasTaxId()
        {
            try
            {
                // Closes the port opened in IsValidCode; an exception is logged and returns false.
                catPos.Close();
                return true;
            }
            catch (Exception ex)
            {
                AppHelper.WriteLog(ex.Message);
                return false;
            }
        }

        internal override bool IsOnline()
        {
            // Prints an X report; the reply is ignored and true is returned.
            SendCatPosCommand(Commander.CAT_CbPrintZReport, "X");
            return true;
        }

        internal override bool PrintZReport()
        {
            // Prints a Z report, then opens the drawer. The result is true unless the report
            // command failed.
            string[] result = SendCatPosCommand(Commander.CAT_CbPrintZReport, "Z");
            OpenCashDrawer();
            return result != null;
        }

        internal override string GetReceiptNumber()
        {
            return "";
        }

        internal override string GetCashierName()
        {
            return "";
        }
    }
}
