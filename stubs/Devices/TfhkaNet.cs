// Stand-in for the managed device library TfhkaNet (The Factory HKA fiscal printers: namespaces
// TfhkaNet.IF, .IF.PA, .IF.VE, .IF.DO) and for TFHKADIR, the older HKA library: only the called
// members. Both read the HKA text commands with HkaDevice, a plain fiscal printer (FiscalDevice).
using System;
using System.Linq;
using FiscalStandIn;

namespace FiscalStandIn
{
    /// <summary>
    /// Interprets HKA commands: "jR"/"iR"/"jS"/"iS" open a document, "jF"/"iF" make it a credit
    /// note; an item is a rate character (' ' to '#', or "d"/"`" and a digit for credit and debit
    /// notes: the index of a programmed rate) with price (10 digits, 2 decimals) and quantity (8
    /// digits, QuantityDecimals), 16 and 17 digits on the wide-field models, or in the extended
    /// form "GF+"/"GC+", rate digit, price, "||", quantity, "||"; "q-" + amount (DiscountDecimals)
    /// takes a discount off the last item, or after the subtotal "3" off the subtotal; "2"+code+
    /// amount (2 decimals) pays; the document closes when paid, or with "101", "102" or "199";
    /// "7" cancels; "I0X"/"I0Z" print the X and Z reports; "800"/"80*"/"810" are the non-fiscal
    /// document.
    /// </summary>
    public class HkaDevice : FiscalDevice
    {
        public int QuantityDecimals = 3, DiscountDecimals = 2;
        private bool subtotal;

        public HkaDevice(string name) : base(name) { }

        public bool Command(string cmd)
        {
            if (!Call("SendCmd", cmd))
                return false;
            if (cmd == "7") { Cancel(); return true; }
            if (cmd.StartsWith("I0X")) { Report(false); return true; }
            if (cmd.StartsWith("I0Z")) { Report(true); return true; }
            if (cmd == "800") { OpenDocument(DocumentKind.NonFiscal); return true; }
            if (cmd.StartsWith("810")) { CloseDocument(); return true; }
            if (cmd.StartsWith("jR") || cmd.StartsWith("iR") || cmd.StartsWith("jS") || cmd.StartsWith("iS"))
            {
                if (Open == DocumentKind.None) OpenDocument(DocumentKind.Invoice);
                subtotal = false;
                return true;
            }
            if (cmd == "3") { subtotal = true; return true; }
            if (cmd.StartsWith("q-")) { Discount(Number(cmd.Substring(2), DiscountDecimals), subtotal); return true; }
            if (cmd.StartsWith("jF") || cmd.StartsWith("iF"))
            {
                if (Open == DocumentKind.None || Items == 0) OpenDocument(DocumentKind.CreditNote);
                return true;
            }
            if (cmd == "101" || cmd == "102" || cmd == "199")
            {
                if (Open != DocumentKind.None) CloseDocument();
                return true;
            }
            if (cmd.Length >= 15 && cmd[0] == '2' && char.IsDigit(cmd[1]) && char.IsDigit(cmd[2]))
            {
                AddPayment(Number(cmd.Substring(3), 2));
                if (Open != DocumentKind.None && Total > 0 && Paid >= Total) CloseDocument();
                return true;
            }
            if (cmd.StartsWith("GF+") || cmd.StartsWith("GC+"))
            {
                // Extended item: "GF+" (invoice) or "GC+" (credit note), rate digit, price "10,00",
                // "||", quantity "2,000", "||", description.
                string[] parts = cmd.Substring(4).Split(new[] { "||" }, StringSplitOptions.None);
                if (Items == 0) Open = cmd[1] == 'C' ? DocumentKind.CreditNote : DocumentKind.Invoice;
                AddItem(Number(parts[0].Replace(",", "."), 0) * Number(parts[1].Replace(",", "."), 0), Rate(cmd[3] - '0'));
                return true;
            }
            int start = cmd.Length > 0 && " !\"#".IndexOf(cmd[0]) != -1 ? 1 : cmd.Length > 1 && (cmd[0] == 'd' || cmd[0] == '`') && char.IsDigit(cmd[1]) ? 2 : -1;
            if (start != -1 && cmd.Length >= start + 18)
            {
                if (start == 2 && Open == DocumentKind.None) OpenDocument(cmd[0] == 'd' ? DocumentKind.CreditNote : DocumentKind.DebitNote);
                if (start == 2 && Items == 0) Open = cmd[0] == 'd' ? DocumentKind.CreditNote : DocumentKind.DebitNote;
                int priceWidth = cmd.Substring(start).TakeWhile(char.IsDigit).Count() >= 33 ? 16 : 10;
                AddItem(Number(cmd.Substring(start, priceWidth), 2) * Number(cmd.Substring(start + priceWidth, priceWidth == 16 ? 17 : 8), QuantityDecimals), Rate(start == 1 ? cmd[0] - ' ' : cmd[1] - '0'));
            }
            return true;
        }

        public int Status { get { return !PortOpen ? 0 : Open == DocumentKind.None ? 4 : 5; } }

        /// <summary>The last number of a kind; while a document of that kind is open, its own number.</summary>
        public int Number(DocumentKind kind)
        {
            int last = kind == DocumentKind.Invoice ? LastInvoice : kind == DocumentKind.CreditNote ? LastCreditNote : LastDebitNote;
            return Open == kind ? last + 1 : last;
        }
    }
}

namespace TfhkaNet.IF
{
    public class PrinterStatus
    {
        public string PrinterErrorDescription;
        public int PrinterStatusCode;
        public int PrinterErrorCode;
    }

    public class TfhkaCommon
    {
        protected readonly HkaDevice device;

        public TfhkaCommon(string name) { device = new HkaDevice(name); }

        public bool CheckFPrinter() { return device.PortOpen && device.Call("CheckFPrinter"); }

        public bool OpenFpCtrl(string port)
        {
            device.PortOpen = device.Call("OpenFpCtrl", port);
            return device.PortOpen;
        }

        public void CloseFpCtrl()
        {
            device.Call("CloseFpCtrl");
            device.PortOpen = false;
        }

        public bool SendCmd(string cmd) { return device.PortOpen && device.Command(cmd); }

        public void CheckDrawer() { device.Call("CheckDrawer"); }

        public PrinterStatus GetPrinterStatus()
        {
            string error = FiscalDevice.Error;
            return new PrinterStatus
            {
                PrinterErrorDescription = error != "" ? error : device.PortOpen ? "No Error" : "Port Closed",
                PrinterErrorCode = error != "" || !device.PortOpen ? 1 : 0,
                PrinterStatusCode = device.Status
            };
        }
    }
}

namespace TfhkaNet.IF.PA
{
    public class S1PrinterData
    {
        public int LastInvoiceNumber, LastCreditNoteNumber, LastDebitNoteNumber, DailyClosureCounter;
        public string RegisteredMachineNumber, RUC;
    }

    public class S2PrinterData
    {
        public double AmountPayable;
    }

    public class Tfhka : TfhkaCommon
    {
        public Tfhka() : base("TfhkaNet.PA") { }

        public S1PrinterData GetS1PrinterData()
        {
            device.Call("GetS1PrinterData");
            // The machine number and RUC are constants here, and the counters come from the
            // statics that every stub device shares; the library reads these from the printer's
            // memory.
            return new S1PrinterData { LastInvoiceNumber = device.Number(DocumentKind.Invoice), LastCreditNoteNumber = device.Number(DocumentKind.CreditNote), LastDebitNoteNumber = device.Number(DocumentKind.DebitNote), DailyClosureCounter = FiscalDevice.ZReports, RegisteredMachineNumber = FiscalDevice.SerialNumber, RUC = FiscalDevice.TaxId };
        }

        public S2PrinterData GetS2APrinterData()
        {
            device.Call("GetS2APrinterData");
            return new S2PrinterData { AmountPayable = (double)(device.Total - device.Paid) };
        }

        /// <summary>Prints the JSON document it gets and answers [{"code":"200","message":...}] with its number.</summary>
        public string SendCmdFel(string json)
        {
            if (!device.PortOpen || !device.Call("SendCmdFel", json))
                return "[{\"code\":\"500\",\"message\":\"" + (FiscalDevice.Error != "" ? FiscalDevice.Error : "Port Closed") + "\"}]";
            device.OpenDocument(json.Contains("\"type\":\"print\"") ? DocumentKind.NonFiscal : json.Contains("\"type\":\"04\"") || json.Contains("\"creditNote\"") ? DocumentKind.CreditNote : DocumentKind.Invoice);
            return "[{\"code\":\"200\",\"message\":\"" + device.CloseDocument() + "\"}]";
        }
    }
}

namespace TfhkaNet.IF.VE
{
    public class S1PrinterData
    {
        public int LastInvoiceNumber, LastCreditNoteNumber, LastDebitNoteNumber, DailyClosureCounter;
        public string RegisteredMachineNumber, RIF;
    }

    public class S2PrinterData
    {
        public double AmountPayable;
        public int NumberPaymentsMade, QuantityArticles;
    }

    public class SVCommandPrinter
    {
        public string Model;
    }

    public class Tfhka : TfhkaCommon
    {
        public Tfhka() : base("TfhkaNet.VE") { }

        public S1PrinterData GetS1PrinterData()
        {
            device.Call("GetS1PrinterData");
            return new S1PrinterData { LastInvoiceNumber = device.Number(DocumentKind.Invoice), LastCreditNoteNumber = device.Number(DocumentKind.CreditNote), LastDebitNoteNumber = device.Number(DocumentKind.DebitNote), DailyClosureCounter = FiscalDevice.ZReports, RegisteredMachineNumber = FiscalDevice.SerialNumber, RIF = FiscalDevice.TaxId };
        }

        public S2PrinterData GetS2PrinterData()
        {
            device.Call("GetS2PrinterData");
            return new S2PrinterData { NumberPaymentsMade = device.Payments, QuantityArticles = device.Items, AmountPayable = (double)(device.Total - device.Paid) };
        }

        public S2PrinterData GetS21PrinterData() { return GetS2PrinterData(); }

        public SVCommandPrinter GetSVPrinterData()
        {
            device.Call("GetSVPrinterData");
            // A fixed model string in this stub; the library reads the model from the printer.
            return new SVCommandPrinter { Model = "HKA-STANDIN" };
        }
    }
}

namespace TfhkaNet.IF.DO
{
    public class S1PrinterData
    {
        public int LastFiscalTransactionNumber;
        public string RegisteredMachineNumber, RNC;
    }

    public class S2PrinterData
    {
        public double AmountPayable;
    }

    public class Tfhka : TfhkaCommon
    {
        /// <summary>Quantities come with 2 decimals and discounts with 3 from this model's driver.</summary>
        public Tfhka() : base("TfhkaNet.DO") { device.QuantityDecimals = 2; device.DiscountDecimals = 3; }

        public S1PrinterData GetS1PrinterData()
        {
            device.Call("GetS1PrinterData");
            // LastNumber belongs to this instance, so it stays 0 until a document closes through
            // it, where the library reads the last transaction number from the printer.
            return new S1PrinterData { LastFiscalTransactionNumber = device.LastNumber, RegisteredMachineNumber = FiscalDevice.SerialNumber, RNC = FiscalDevice.TaxId };
        }

        public S2PrinterData GetS21PrinterData()
        {
            device.Call("GetS21PrinterData");
            return new S2PrinterData { AmountPayable = (double)(device.Total - device.Paid) };
        }
    }
}

namespace TFHKADIR
{
    public class PrinterStatus
    {
        public string PrinterErrorDescription;
        public int PrinterStatusCode;
    }

    public class S1PrinterData
    {
        public int getLastInvoiceNumber() { return FiscalDevice.LastInvoice; }
        public int getLastNCNumber() { return FiscalDevice.LastCreditNote; }
        public int getLastNDNumber() { return FiscalDevice.LastDebitNote; }
        public string getRegisteredMachineNumber() { return FiscalDevice.SerialNumber; }
        public string getRUC() { return FiscalDevice.TaxId; }
    }

    public class S2PrinterData
    {
        private readonly decimal amountPayable;

        public S2PrinterData(decimal amountPayable) { this.amountPayable = amountPayable; }
        public double getAmountPayable() { return (double)amountPayable; }
    }

    public class Tfhka
    {
        private readonly HkaDevice device = new HkaDevice("TFHKADIR");

        public Tfhka(string port) { device.PortOpen = device.Call("Tfhka", port); }

        public S1PrinterData S1Estado1 { get { return new S1PrinterData(); } }

        public bool CheckFprinter() { return device.PortOpen && device.Call("CheckFprinter"); }

        public PrinterStatus getPrinterStatus()
        {
            string error = FiscalDevice.Error;
            return new PrinterStatus { PrinterErrorDescription = error != "" ? error : "No Error", PrinterStatusCode = device.Status };
        }

        public void getS1PrinterData() { device.Call("getS1PrinterData"); }

        public S2PrinterData getS2PrinterData()
        {
            device.Call("getS2PrinterData");
            return new S2PrinterData(device.Total - device.Paid);
        }

        public bool SendCmd(string cmd) { return device.PortOpen && device.Command(cmd); }

        public void CloseFpctrl()
        {
            device.Call("CloseFpctrl");
            device.PortOpen = false;
        }
    }
}
