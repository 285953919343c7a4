/*
 * Sets up the legacy Tfhka driver for a second command set. SendCommandWithMode ignores its
 * arguments and only assigns fixed command prefixes, long-price mode and payment codes on the base
 * class.
 */
using KApplications;
using FiscalPrinterCatPos;
using System.Windows.Forms;
using TFHKADIR;

namespace Cynero
{
    class AlternateTfhkaDriver : LegacyTfhkaDriver
    {
        internal override void SendCommandWithMode(string command, PrinterOption option, bool alternate)
        {
            PrefixCommand = "jR";
            PrefixText = "jS";
            PrefixAlt = "j";
            PrefixCode = "jF";
            UseLongPrice = true;
            PaymentCodeDefault = 1;
            PaymentCodeCash = 5;
            PaymentCodeCard = 9;
            PaymentCodeCheck = 16;
            PaymentCodeTransfer = 12;
            PaymentCodeCredit = 3;
            PaymentCodeVoucher = 4;
        }
    }
}
