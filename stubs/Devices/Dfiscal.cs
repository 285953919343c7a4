// Stand-ins for the COM libraries DfiscalCom (Sewoo VS, DfiscalComClass) and VmaxCom (Vmax
// Panama, VmaxComClass): only the called members, on the plain fiscal printer FiscalDevice.
// Every call answers 0 when it worked. Prices and quantities travel in thousandths or
// hundredths, payments in cents.
using System;
using FiscalStandIn;

namespace DfiscalCom
{
    public class MaestroTransacciones { public uint uiNumeroDocumento; }
    public class DatosFiscalizacion { public string sRazonSocialContribuyente = FiscalDevice.CompanyName; public string sRucContribuyente = FiscalDevice.TaxId; public string sRucDistribuidor = FiscalDevice.TaxId; }
    public class DatosSerializacion { public string sSerialPrinter = FiscalDevice.SerialNumber; public string sSerialFiscal = FiscalDevice.SerialNumber; }
    public class DatosMemoriaFiscal { public uint uiNumeroFacturaFinal; public uint uiUltimaNotaCredito; }

    public class DfiscalComClass
    {
        protected readonly FiscalDevice device;
        public MaestroTransacciones RetornoDatosMaestroTransacciones = new MaestroTransacciones();
        /// <summary>
        /// These fields are filled once, with fixed values, when the object is built, and
        /// ObtenerDatosFiscalizacion and ObtenerDatosSerializacion leave them unchanged; the
        /// library reads this data from the printer.
        /// </summary>
        public DatosFiscalizacion RetornoObtenerDatosFiscalizacion = new DatosFiscalizacion();
        public DatosSerializacion RetornoObtenerDatosSerializacion = new DatosSerializacion();
        public DatosMemoriaFiscal RetornoDatosMemoriaFiscal = new DatosMemoriaFiscal();

        public DfiscalComClass() : this("DfiscalCom") { }
        protected DfiscalComClass(string name) { device = new FiscalDevice(name); }

        protected uint Do(string call, params object[] args) { return device.Call(call, args) ? 0U : 1U; }

        public uint AbrirPuerto(ushort port, int baud) { uint r = Do("AbrirPuerto", port, baud); device.PortOpen = r == 0; return r; }
        public uint CerrarPuerto() { device.PortOpen = false; return Do("CerrarPuerto"); }
        public uint AbrirCajonDinero(int drawer) { return Do("AbrirCajonDinero", drawer); }
        public uint CancelarCF() { device.Cancel(); return Do("CancelarCF"); }
        public uint AbrirCNF() { device.OpenDocument(DocumentKind.NonFiscal); return Do("AbrirCNF"); }
        public uint LineaCNF(string text, int a, int b, int c, int d, bool e) { return Do("LineaCNF", text, a, b, c, d, e); }
        public uint CerrarCNF() { device.CloseDocument(); return Do("CerrarCNF"); }
        public uint ExpulsarPapel() { return Do("ExpulsarPapel"); }

        public uint AbrirCF(byte kind, string cashier, string password, string name, string id, ushort register, string reference, string date, string serial, int copies)
        {
            uint r = Do("AbrirCF", kind, cashier, password, name, id, register, reference, date, serial, copies);
            if (r == 0) device.OpenDocument(kind == 1 ? DocumentKind.CreditNote : DocumentKind.Invoice);
            return r;
        }

        public uint ComentarioCF(string text, int a, int b, int c, int d, bool e) { return Do("ComentarioCF", text, a, b, c, d, e); }
        public uint SubtotalCF(int print) { return Do("SubtotalCF", print); }
        public uint DescuentoCF(int kind, string text, ushort percent) { device.Total -= device.Total * percent / 10000m; return Do("DescuentoCF", kind, text, percent); }

        public uint ItemCF(ushort kind, string description, string code, uint quantity, string unit, uint price, byte tax, string a, string b)
        {
            uint r = Do("ItemCF", kind, description, code, quantity, unit, price, tax, a, b);
            // The tax byte goes only to the journal here, so the device total carries no tax,
            // while a fiscal printer charges each item's tax at the rate the byte selects.
            if (r == 0) device.AddItem((kind == 2 ? -1 : 1) * quantity / 100m * price / 1000m);
            return r;
        }

        public uint PagoCF(int kind, ushort code, string name, uint cents) { device.AddPayment(cents / 100m); return Do("PagoCF", kind, code, name, cents); }

        public uint InformacionCF()
        {
            RetornoDatosMaestroTransacciones.uiNumeroDocumento = (uint)(device.Open == DocumentKind.CreditNote ? FiscalDevice.LastCreditNote : FiscalDevice.LastInvoice) + 1;
            return Do("InformacionCF");
        }

        public uint CerrarCF()
        {
            uint r = Do("CerrarCF");
            if (r == 0)
            {
                device.CloseDocument();
                RetornoDatosMemoriaFiscal.uiNumeroFacturaFinal = (uint)FiscalDevice.LastInvoice;
                RetornoDatosMemoriaFiscal.uiUltimaNotaCredito = (uint)FiscalDevice.LastCreditNote;
            }
            return r;
        }

        public uint BusquedaReimpresionMa(int kind, byte document, uint number) { return Do("BusquedaReimpresionMa", kind, document, number); }
        public uint ReporteX() { device.Report(false); return Do("ReporteX"); }
        public uint ReporteZ() { device.Report(true); return Do("ReporteZ"); }
        public uint ObtenerDatosFiscalizacion() { return Do("ObtenerDatosFiscalizacion"); }
        public uint ObtenerDatosSerializacion() { return Do("ObtenerDatosSerializacion"); }
    }
}

namespace VmaxCom
{
    public class VmaxComClass : DfiscalCom.DfiscalComClass
    {
        public VmaxComClass() : base("VmaxCom") { }

        public uint AbrirPuerto(ushort port, uint baud) { return base.AbrirPuerto(port, (int)baud); }
        public uint LineaCNF(string text, int a, int b, int c, int d) { return base.LineaCNF(text, a, b, c, d, false); }
        public uint ComentarioCF(string text, int a, int b, int c, int d) { return base.ComentarioCF(text, a, b, c, d, false); }
        public uint ItemCF(int kind, string description, string code, uint quantity, string unit, uint price, byte tax, string a, string b) { return base.ItemCF((ushort)kind, description, code, quantity, unit, price, tax, a, b); }
        public uint PagoCF(int kind, ushort code, string name, uint cents) { return base.PagoCF(kind, code, name, cents); }
    }
}
