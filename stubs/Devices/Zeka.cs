// Stand-in for the COM library ZFPCOMLib (Tremol/Zeka fiscal printers, ZekaFPClass): only the
// called members, on the plain fiscal printer FiscalDevice. errorCode is 0 after a call that
// worked.
using System;
using FiscalStandIn;

namespace ZFPCOMLib
{
    public class ZekaFPClass
    {
        private readonly FiscalDevice device = new FiscalDevice("ZFPCOMLib");
        public int errorCode;

        private void Do(string call, params object[] args) { errorCode = device.Call(call, args) ? 0 : 1; }

        public void Setup(ushort port, int baud, int retries, int timeout) { Do("Setup", port, baud, retries, timeout); }
        public void OpenSerialPort() { Do("OpenSerialPort"); device.PortOpen = errorCode == 0; }
        public void CloseSerialPort() { Do("CloseSerialPort"); device.PortOpen = false; }
        public string GetFactoryNumber() { Do("GetFactoryNumber"); return FiscalDevice.SerialNumber; }
        public string GetTaxNumber() { Do("GetTaxNumber"); return FiscalDevice.TaxId; }
        public void OpenTill() { Do("OpenTill"); }
        public void OpenTillEx(int drawer) { Do("OpenTillEx", drawer); }
        public void OpenBon(int operatorNumber, string password) { Do("OpenBon", operatorNumber, password); device.OpenDocument(DocumentKind.NonFiscal); }
        public void CloseBon() { Do("CloseBon"); device.CloseDocument(); }
        public void TerminateBon(int mode) { Do("TerminateBon", mode); device.Cancel(); }
        public void PrintText(string text, int style) { Do("PrintText", text, style); }
        public void SetLineWidth(int width) { Do("SetLineWidth", width); }

        public void OpenReceipt(int operatorNumber, string password, byte kind, int print, string name, string address, string client, string id, string reference, string date)
        {
            Do("OpenReceipt", operatorNumber, password, kind, print, name, address, client, id, reference, date);
            if (errorCode == 0)
                device.OpenDocument(kind == 2 ? DocumentKind.CreditNote : DocumentKind.Invoice);
        }

        public string GetErrorString(int code, int language) { return code == 0 ? "" : FiscalDevice.Error; }

        public void SellArticle(string code, string line1, string line2, string line3, string line4, byte tax, int department, double price, double quantity, double discountPercent)
        {
            Do("SellArticle", code, line1, line2, line3, line4, tax, department, price, quantity, discountPercent);
            if (errorCode == 0)
                device.AddItem((decimal)(price * quantity * (1 + discountPercent / 100)));
        }

        public void CalcIntermediateSum(int print, int show, int kind, double adjustment)
        {
            Do("CalcIntermediateSum", print, show, kind, adjustment);
            device.Total += (decimal)adjustment;
        }

        public void PaymentEx(double amount, byte kind, int change, int print, int noChange)
        {
            Do("PaymentEx", amount, kind, change, print, noChange);
            device.AddPayment((decimal)amount);
        }

        public void CloseBonInCash() { Do("CloseBonInCash"); if (errorCode == 0) device.CloseDocument(); }

        /// <summary>"q" answers the last document numbers: status;invoice;credit note;debit note;</summary>
        public string SendCommandDirect(string command)
        {
            Do("SendCommandDirect", command);
            // The command is ignored, so every command, not only "q", gets this same reply built
            // from FiscalDevice, whereas the real method sends the command to the printer and
            // returns whatever the printer answers.
            return "0;" + FiscalDevice.LastInvoice + ";" + FiscalDevice.LastCreditNote + ";" + FiscalDevice.LastDebitNote + ";";
        }

        public void ReportDaily(int kind, int print) { Do("ReportDaily", kind, print); device.Report(kind == 0); }
    }
}
