// Stand-in for the CatPos library of the Fiscat printers (class CatPos): only the called
// members, on the plain fiscal printer FiscalDevice. A request is the command code and its
// tab-separated fields; the answer is tab-separated too (the document number on open and close).
using System;
using FiscalStandIn;

namespace FiscalPrinterCatPos
{
    public class CatPos
    {
        private readonly FiscalDevice device = new FiscalDevice("CatPos");

        public void CreateOpen(string portAndSpeed) { device.PortOpen = device.Call("CreateOpen", portAndSpeed); if (!device.PortOpen) throw new Exception(FiscalDevice.Error); }
        public void Opener() { device.Call("Opener"); }
        public void Close() { device.Call("Close"); device.PortOpen = false; }

        public string SendRequest(Enum command, string request, ref byte[] status)
        {
            if (!device.Call("SendRequest", "0x" + Convert.ToInt32(command).ToString("X2"), request))
                throw new Exception(FiscalDevice.Error);
            string[] fields = request.Split('\t');
            switch (Convert.ToInt32(command))
            {
                case 0x30: // open fiscal receipt
                    device.OpenDocument(fields.Length > 2 && fields[2] == "2" ? DocumentKind.CreditNote : DocumentKind.Invoice);
                    return ((device.Open == DocumentKind.CreditNote ? FiscalDevice.LastCreditNote : FiscalDevice.LastInvoice) + 1) + "\t";
                case 0x31: // sale
                    device.AddItem(FiscalDevice.Number(fields[1], 0) * FiscalDevice.Number(fields[2], 0));
                    return "";
                case 0x35: // payment
                    device.AddPayment(FiscalDevice.Number(fields[1], 0));
                    return "";
                case 0x38: // close fiscal receipt
                    return device.CloseDocument() + "\t";
                case 0x26: // open non-fiscal receipt
                    device.OpenDocument(DocumentKind.NonFiscal);
                    return "";
                case 0x27: // close non-fiscal receipt
                    return device.CloseDocument() + "\t";
                case 0x3C: // cancel
                    device.Cancel();
                    return "";
                case 0x45: // reports
                    device.Report(true);
                    return "";
                case 0x7B: // device information
                    return FiscalDevice.SerialNumber + "\t" + FiscalDevice.TaxId + "\t";
            }
            return "";
        }
    }
}
