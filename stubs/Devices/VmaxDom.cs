// Stand-in for the COM library VmaxDom (Vmax Dominican Republic, VmaxDomClass): only the called
// members, on the plain fiscal printer FiscalDevice. Every call answers 0 when it worked.
using FiscalStandIn;

namespace VmaxDom
{
    public class VmaxDomClass
    {
        private readonly FiscalDevice device = new FiscalDevice("VmaxDom");
        public string Serial = FiscalDevice.SerialNumber;
        public string idMecanismoImpresion = "ML1120FP";
        public string infComprobante_nif = "";
        public string razonSocial = FiscalDevice.CompanyName;
        public string numRNC = FiscalDevice.TaxId;
        private string ncf = "";

        /// <summary>
        /// Any failure answers 1 here. The real library answers a code that names the error.
        /// </summary>
        private uint Do(string call, params object[] args) { return device.Call(call, args) ? 0U : 1U; }

        public uint AbrirPuerto(ushort port) { uint r = Do("AbrirPuerto", port); device.PortOpen = r == 0; return r; }
        public uint CerrarPuerto() { device.PortOpen = false; return Do("CerrarPuerto"); }
        public uint AbrirCajonDinero(int drawer) { return Do("AbrirCajonDinero", drawer); }
        public uint CancelarCF() { device.Cancel(); return Do("CancelarCF"); }
        public uint AbrirDNF() { device.OpenDocument(DocumentKind.NonFiscal); return Do("AbrirDNF"); }
        public uint LineaDNF(string text) { return Do("LineaDNF", text); }
        public uint CerrarDNF_2(uint copies) { device.CloseDocument(); return Do("CerrarDNF_2", copies); }
        public uint ObtenerDatosSerializacion() { return Do("ObtenerDatosSerializacion"); }

        public uint AbrirCF(uint kind, int copies, string cashier, string password, string fiscalNumber, string name, string rnc, string affected)
        {
            ncf = fiscalNumber;
            uint r = Do("AbrirCF", kind, copies, cashier, password, fiscalNumber, name, rnc, affected);
            if (r == 0) device.OpenDocument(kind >= 2 ? DocumentKind.CreditNote : DocumentKind.Invoice);
            return r;
        }

        public uint ItemCF(uint kind, string a, string b, string c, string d, string e, string f, string g, string code, string unit, string description, uint quantity, uint price, ushort tax)
        {
            uint r = Do("ItemCF", kind, code, unit, description, quantity, price, tax);
            if (r == 0) device.AddItem((kind == 2 ? -1 : 1) * quantity / 100m * price / 100m);
            return r;
        }

        /// <summary>
        /// The total drops even when the call fails. A printer that refuses the discount leaves its
        /// total unchanged.
        /// </summary>
        public uint DesRecGlobal(uint kind, string text, uint cents) { device.Total -= cents / 100m; return Do("DesRecGlobal", kind, text, cents); }
        public uint SubtotalCF() { return Do("SubtotalCF"); }
        public uint PagoCF(uint kind, uint code, uint cents, string a, string b, string c) { device.AddPayment(cents / 100m); return Do("PagoCF", kind, code, cents, a, b, c); }
        public uint LineaComentario(string text) { return Do("LineaComentario", text); }

        public uint InformacionComprobanteFiscal()
        {
            infComprobante_nif = ncf != "" ? ncf : ((device.Open == DocumentKind.CreditNote ? FiscalDevice.LastCreditNote : FiscalDevice.LastInvoice) + 1).ToString();
            return Do("InformacionComprobanteFiscal");
        }

        public uint CerrarCF(string a, string b, string c) { uint r = Do("CerrarCF", a, b, c); if (r == 0) device.CloseDocument(); return r; }
        public uint AvanzarPapel(int lines) { return Do("AvanzarPapel", lines); }
        public uint UltimoCF() { return Do("UltimoCF"); }
        public uint ReporteX() { device.Report(false); return Do("ReporteX"); }
        public uint ReporteZ(uint print) { device.Report(true); return Do("ReporteZ", print); }
        public uint ObtenerDatosFiscalizacion() { return Do("ObtenerDatosFiscalizacion"); }
    }
}
