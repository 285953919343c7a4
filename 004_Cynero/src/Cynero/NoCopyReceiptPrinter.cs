/*
 * Receipt printer variant whose copy operations report nothing: both the copy-print override and
 * the copy-block check return false.
 */
using System.Drawing.Printing;
using FenviNia;
using Iris;
namespace Cynero
{
    class NoCopyReceiptPrinter : ReceiptPrinter
    {
        internal override bool PrintCopy(PrinterOption option, string paypalProfile) {
            return false;
        }

        internal static bool CheckCopyBlocked(ReceiptBase receipt, PrinterOption option, string profile) {
            return false;
        }
    }
}
