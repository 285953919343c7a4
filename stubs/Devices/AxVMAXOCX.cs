// Stand-in for the ActiveX wrapper AxVMAXOCX (Vmax Venezuela, AxVMAX): an AxHost with only the
// called members, on the plain fiscal printer FiscalDevice. Calls answer true when they worked.
using System.Windows.Forms;
using FiscalStandIn;

namespace AxVMAXOCX
{
    public class AxVMAX : AxHost
    {
        private readonly FiscalDevice device = new FiscalDevice("AxVMAX");

        public AxVMAX() : base("a0c1e4f2-0000-4000-8000-564d41584f43") { }

        public short NPuerto { get; set; }
        public string NPuertoVisor { get; set; }
        public string NAutoGaveta { get; set; }
        public string s_serial = FiscalDevice.SerialNumber;
        public string s_RazonSocial = FiscalDevice.CompanyName;
        public string s_Rif = FiscalDevice.TaxId;
        public string NumeroDoc { get; private set; }
        public string UltimoCFAbierto { get { return FiscalDevice.LastInvoice.ToString(); } }
        public string UltimaNCAbierta { get { return FiscalDevice.LastCreditNote.ToString(); } }

        private bool Do(string call, params object[] args) { return device.Call(call, args); }

        // Quantities travel in thousandths, prices and amounts in hundredths (digits only).
        private static decimal Quantity(string text) { return FiscalDevice.Number(text, 3); }
        private static decimal Amount(string text) { return FiscalDevice.Number(text, 2); }

        public bool AbrirPuerto() { device.PortOpen = Do("AbrirPuerto", NPuerto); return device.PortOpen; }
        public bool CerrarPuerto() { device.PortOpen = false; return Do("CerrarPuerto"); }
        public bool ObtDatosSerializacion() { return Do("ObtDatosSerializacion"); }
        public bool ObtDatosFisc() { return Do("ObtDatosFisc"); }
        public bool AbrirGavetaDinero(ref short drawer) { return Do("AbrirGavetaDinero", drawer); }
        public bool AbrirDNF() { device.OpenDocument(DocumentKind.NonFiscal); return Do("AbrirDNF"); }
        public bool TextoDNF(ref string text) { return Do("TextoDNF", text); }
        public bool CerrarDNF() { device.CloseDocument(); return Do("CerrarDNF"); }
        public bool CancelaCF() { device.Cancel(); return Do("CancelaCF"); }

        public bool AbrirCF(ref string name, ref string rif, ref string copies, ref string a, ref string b, ref string c, ref string d)
        {
            bool ok = Do("AbrirCF", name, rif, copies, a, b, c, d);
            if (ok) device.OpenDocument(DocumentKind.Invoice);
            return ok;
        }

        public bool AbrirCF_2(ref string name, ref string rif, ref string kind, ref string date, ref string reference, ref string serial)
        {
            bool ok = Do("AbrirCF_2", name, rif, kind, date, reference, serial);
            if (ok) device.OpenDocument(DocumentKind.CreditNote);
            return ok;
        }

        public bool Item(ref string description, ref string quantity, ref string price, ref string tax, ref short count)
        {
            bool ok = Do("Item", description, quantity, price, tax, count);
            if (ok) device.AddItem(Quantity(quantity) * Amount(price));
            return ok;
        }

        public bool ItemDev(ref string description, ref string quantity, ref string price, ref string tax, ref short count)
        {
            bool ok = Do("ItemDev", description, quantity, price, tax, count);
            if (ok) device.AddItem(Quantity(quantity) * Amount(price));
            return ok;
        }

        public bool ItemDesc(ref string text, ref string amount, ref string tax)
        {
            bool ok = Do("ItemDesc", text, amount, tax);
            if (ok) device.Total -= Amount(amount);
            return ok;
        }

        public bool DescuentoCF(ref string text, ref string a, ref string b, ref string c, ref string d) { return Do("DescuentoCF", text, a, b, c, d); }
        public bool SubTotal() { return Do("SubTotal"); }

        public bool PagoCF(ref string name, ref string amount, ref short code)
        {
            bool ok = Do("PagoCF", name, amount, code);
            if (ok) device.AddPayment(Amount(amount));
            return ok;
        }

        public bool CerrarCF() { bool ok = Do("CerrarCF"); if (ok) NumeroDoc = device.CloseDocument().ToString(); return ok; }
        public bool InformacionCF() { return Do("InformacionCF"); }
        public bool ReimpresionMA(ref short kind, ref short a, ref string number) { return Do("ReimpresionMA", kind, a, number); }
        public bool CierreDiario(ref string kind) { bool ok = Do("CierreDiario", kind); if (ok) device.Report(kind == "Z"); return ok; }
    }
}
