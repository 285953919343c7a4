/*
 * Holds two Tfhka fiscal printer drivers, one built on the TfhkaNet library and an abstract legacy
 * one built on TFHKADIR. Both read their status block lazily on the first GetField and reuse it
 * until ResetState clears the cache. Both answer GetPendingTotal from the amount payable in a
 * second status block. TfhkaPrinterDriver also sets, in SendCommandWithMode, the command prefixes,
 * document codes and payment codes the base class uses, while the legacy driver sends each command
 * string straight to the device.
 */
using TfhkaNet.IF;
using TfhkaNet.IF.DO;
using System.Threading;
using Norletia;
namespace Cynero
{
    class TfhkaPrinterDriver : TfhkaPrinter
    {
        TfhkaNet.IF.DO.Tfhka device;
        TfhkaNet.IF.DO.S1PrinterData s1Data;
        internal override void OpenCashDrawer()
        {
            // Sends "0" as a command line, then asks the device to check the drawer.
            SendLine("0");
            ((TfhkaCommon)device).CheckDrawer();
        }
        internal override TfhkaCommon GetPrinterHandle()
        {
            // Resets the shared mode state and the static TfhkaPrinter.Printer, then creates a new
            // device on every call.
            ModeCode = "0";
            RestoreResult = true;
            TfhkaPrinter.Printer = null;
            device = new TfhkaNet.IF.DO.Tfhka();
            return device as TfhkaCommon;
        }

        internal override void ResetState()
        {
            s1Data = null;
        }
        internal override string GetField(PrinterCommand field)
        {
            // Status data is fetched once and reused until ResetState sets it back to null.
            if (s1Data == null)
            {
                s1Data = device.GetS1PrinterData();
            }
            // Invoice, credit note and debit note all return the same last fiscal transaction
            // number; unknown fields give "".
            if (field == PrinterCommand.i_Invoice) return s1Data.LastFiscalTransactionNumber.ToString();
            if (field == PrinterCommand.i_CredNote) return s1Data.LastFiscalTransactionNumber.ToString();
            if (field == PrinterCommand.i_DebNote) return s1Data.LastFiscalTransactionNumber.ToString();
            if (field == PrinterCommand.i_Tel) return s1Data.RegisteredMachineNumber;
            if (field == PrinterCommand.i_Rnc) return s1Data.RNC;
            return "";
        }
        internal override decimal GetPendingTotal()
        {
            TfhkaNet.IF.DO.S2PrinterData data = device.GetS21PrinterData();
            return (decimal)data.AmountPayable;
        }
        internal override void SendCommandWithMode(string command, PrinterOption option, bool alternate)
        {
            // Outside fast-food mode, IsVoid is set and ExtraPrefix ends in "1" rather than "0",
            // giving "PJ3201" instead of "PJ3200".
            bool fastFood = ConfigForm.IsFlagSet(ConfigForm.configFastFoodKey);
            if (!fastFood)
            {
                IsVoid = true;
            }
            ExtraPrefix = "PJ320" + (fastFood ? "0" : "1");
            PrefixCommand = "iR0";
            PrefixText = "iS0";
            PrefixCode = "iF0";
            PrefixAlt = "i0";
            // The command argument goes into SuffixCommand after "F".
            SuffixCommand = "F" + command;
            ScaleTenfold = true;
            // A credit note takes header "3" and pending "/2" even when alternate is true.
            // Otherwise alternate picks "102" and "/1", and the default is "101" and "/0".
            if (option == PrinterOption.i_CredNote)
            {
                HeaderCommand = "3";
                PendingCommand = "/2";
            }
            else if (alternate)
            {
                HeaderCommand = "102";
                PendingCommand = "/1";
            }
            else
            {
                HeaderCommand = "101";
                PendingCommand = "/0";
            }
            FooterCommand = "199";
            UseLongPrice = false;
            PaymentCodeDefault = 1;
            PaymentCodeCash = 2;
            PaymentCodeCard = 3;
            PaymentCodeCheck = 7;
        }
    }
    internal abstract class LegacyTfhkaDriver : FiscalPrinterBase
    {
        private TFHKADIR.Tfhka device;
        /// <summary>
        /// True once the status block has been loaded; ResetState clears it.
        /// </summary>
        private bool s1Loaded;
        internal override void OpenCashDrawer()
        {
            SendLine("0");
        }
        internal override bool IsPrinterReady2()
        {
            return false;
        }
        internal override bool SendCommand(string port)
        {
            device = new TFHKADIR.Tfhka(port);
            IsVisible = false;
            // Opens the device on the given port and returns its printer check.
            return device.CheckFprinter();
        }
        internal override string ReadInput()
        {
            string description = device.getPrinterStatus().PrinterErrorDescription;
            // An "End of Paper" description also marks the operation as cancelled.
            if (description == "End of Paper")
            {
                IsCancelled = true;
            }
            return description;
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
            // Waits up to 20 × 250 ms, about 5 seconds, for the printer to stand by.
            int status = 0, attempt = 0;
            while (status != 4 && attempt++ < 20)
            {
                device.getPrinterStatus();
                status = device.getPrinterStatus().PrinterStatusCode;
                System.Threading.Thread.Sleep(250);
            }
            // Waits a further 2 seconds whether or not the printer reached status 4.
            System.Threading.Thread.Sleep(2000);
        }
        internal override void ResetState()
        {
            s1Loaded = false;
        }
        internal override decimal GetPendingTotal()
        {
            TFHKADIR.S2PrinterData data = device.getS2PrinterData();
            return (decimal)data.getAmountPayable();
        }
        internal override string GetField(PrinterCommand field)
        {
            if (s1Loaded == false)
            {
                // The values returned below are read from device.S1Estado1 after this single load.
                device.getS1PrinterData();
                s1Loaded = true;
            }
            if (field == PrinterCommand.i_Invoice)
            {
                return device.S1Estado1.getLastInvoiceNumber() + "";
            }
            if (field == PrinterCommand.i_CredNote)
            {
                return device.S1Estado1.getLastNCNumber() + "";
            }
            if (field == PrinterCommand.i_DebNote)
            {
                return device.S1Estado1.getLastNDNumber() + "";
            }
            if (field == PrinterCommand.i_Tel)
            {
                return device.S1Estado1.getRegisteredMachineNumber();
            }
            if (field == PrinterCommand.i_Rnc)
            {
                return device.S1Estado1.getRUC();
            }
            return "";
        }
        internal override bool SendRecord(string name, int index, string command)
        {
            // An empty command counts as success without reaching the device; name and index are
            // not used.
            if (command == "")
            {
                return true;
            }
            return device.SendCmd(command);
        }
        internal override bool SendLine(string line)
        {
            return device.SendCmd(line);
        }
        internal override void Release()
        {
            // Waits for the printer to stand by before closing the port, then pauses 250 ms.
            PrintHeader();
            device.CloseFpctrl();
            Thread.Sleep(250);
        }
    }
}
