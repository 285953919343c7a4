// Stand-in for the COM library FiscalPrinterLibPA (Hasar fiscal printers, HASAR_PAClass): only
// the called members, on the plain fiscal printer FiscalDevice.
using System;
using FiscalStandIn;

namespace FiscalPrinterLibPA
{
    public enum ModelosDeImpresoras { mi3nF, miEpsonTMT900FA }
    public enum DocumentosFiscales { tfDnfh = 65, tfTiqueteDeCreditoP = 68 }
    public enum TiposDeOperacion { toCambio = 78 }
    public enum TiposDeCodigoDeBarras { tdcb128 }
    public enum MediosDePago { mpVuelto = 49, mpBanco = 50, mpEfectivo = 51, mpTarjetaDeCredito = 52, mpInvalido }
    public enum TiposDeOperacionesMediosDePago { opBase = 84 }
    public enum TiposDeIdentificador { }

    public class HASAR_PAClass
    {
        private readonly FiscalDevice device = new FiscalDevice("HASAR_PA");
        private string lastError = "";

        public int Puerto { get; set; }
        public ModelosDeImpresoras Modelo { get; set; }
        public bool DescripcionesLargas { get; set; }
        public bool HuboErrorFiscal { get; private set; }
        public bool HuboErrorMecanico { get; private set; }
        public bool HuboFaltaPapel { get; private set; }
        public int UltimaFactura { get { return FiscalDevice.LastInvoice; } }
        public int UltimaNotaCredito { get { return FiscalDevice.LastCreditNote; } }

        public event Action<int> ErrorImpresora;
        public event Action<int> ErrorFiscal;
        public event Action<int> ImpresoraNoResponde;

        /// <summary>A failed call raises ImpresoraNoResponde when the port is closed, else ErrorImpresora.</summary>
        private void Do(string call, params object[] args)
        {
            bool ok = device.Call(call, args);
            lastError = ok ? "" : FiscalDevice.Error;
            HuboFaltaPapel = !ok && lastError.ToLower().Contains("paper");
            HuboErrorMecanico = !ok && !HuboFaltaPapel;
            // HuboErrorFiscal is always false in this stub, and every failure counts as out of
            // paper or as mechanical, whereas the library sets it from the printer's fiscal
            // status.
            HuboErrorFiscal = false;
            Action<int> handler = ok ? null : lastError.ToLower().Contains("port") ? ImpresoraNoResponde : ErrorImpresora;
            if (handler != null)
                handler(1);
        }

        public void Comenzar() { Do("Comenzar", Puerto); device.PortOpen = lastError == ""; if (lastError != "") throw new Exception(lastError); }
        public void Finalizar() { Do("Finalizar"); device.PortOpen = false; }
        public void TratarDeCancelarTodo() { Do("TratarDeCancelarTodo"); device.Cancel(); }
        public void AbrirGavetaDeDinero() { Do("AbrirGavetaDeDinero"); }
        /// <summary>
        /// Both descriptions ignore the status argument here and give the error text of the last
        /// call, or "" after a call that worked, where the library describes the status it is
        /// given.
        /// </summary>
        public string DescripcionStatusImpresor(int status) { return lastError; }
        public string DescripcionStatusFiscal(int status) { return lastError; }
        public void AbrirComprobanteNoFiscal(TiposDeIdentificador kind) { Do("AbrirComprobanteNoFiscal", (int)kind); device.OpenDocument(DocumentKind.NonFiscal); }
        public void ImprimirTextoNoFiscal(string text) { Do("ImprimirTextoNoFiscal", text); }
        public void CerrarComprobanteNoFiscal(TiposDeOperacion operation) { Do("CerrarComprobanteNoFiscal", operation); device.CloseDocument(); }
        public void ObtenerDatosDeInicializacion(ref object p0, ref object p1, ref object p2, ref object p3, ref object p4, ref object p5, ref object p6, ref object p7, ref object p8, ref object p9, ref object p10)
        {
            Do("ObtenerDatosDeInicializacion");
            // Only three of the eleven outputs are set, all from constants, where the library
            // reads its initialization data from the printer.
            p0 = FiscalDevice.CompanyName;
            p3 = FiscalDevice.TaxId;
            p5 = FiscalDevice.SerialNumber;
        }
        public void set_DatosAdicionalesComprador(int line, string text) { Do("DatosAdicionalesComprador", line, text); }
        public void ImprimirCodigoDeBarras(TiposDeCodigoDeBarras kind, string code, bool printNumbers) { Do("ImprimirCodigoDeBarras", kind, code, printNumbers); }
        public void AbrirComprobanteFiscal(string name, string id, string address, string reference, string date, string time, DocumentosFiscales document)
        {
            Do("AbrirComprobanteFiscal", name, id, address, reference, date, time, document);
            device.OpenDocument(document == DocumentosFiscales.tfTiqueteDeCreditoP ? DocumentKind.CreditNote : DocumentKind.Invoice);
        }
        public void ImprimirItem(string description, double quantity, double price, double rate, string code)
        {
            Do("ImprimirItem", description, quantity, price, rate, code);
            device.AddItem((decimal)(quantity * price), (decimal)rate);
        }
        public void ImprimirTextoFiscal(string text) { Do("ImprimirTextoFiscal", text); }
        public void DescuentoGeneral(string description, double percent, MediosDePago kind)
        {
            Do("DescuentoGeneral", description, percent, kind);
            device.Total -= device.Total * (decimal)percent / 100;
        }
        public void Subtotal(ref object p0, ref object p1, ref object p2, ref object p3, ref object p4, ref object p5, ref object p6, ref object p7, ref object p8, ref object p9, ref object p10, ref object p11, ref object p12, ref object amount)
        {
            // The amount due, tax included; the Epson TM-T900FA answers it in cents.
            Do("Subtotal");
            amount = (double)(Modelo == ModelosDeImpresoras.miEpsonTMT900FA ? Math.Round(device.Total, 2) * 100 : device.Total);
        }
        public void ImprimirPago(string description, double amount, TiposDeOperacionesMediosDePago operation, MediosDePago kind)
        {
            Do("ImprimirPago", description, amount, operation, kind);
            device.AddPayment((decimal)amount);
        }
        public void CerrarComprobanteFiscal(TiposDeOperacion operation) { Do("CerrarComprobanteFiscal", operation); if (lastError == "") device.CloseDocument(); }
        public void ReporteX(ref object p0, ref object p1, ref object p2, ref object p3, ref object p4, ref object p5, ref object p6, ref object p7, ref object p8, ref object p9, ref object p10, ref object p11, ref object p12, ref object p13, ref object p14, ref object p15, ref object p16, ref object p17, ref object p18, ref object p19, ref object p20, ref object p21, ref object p22, ref object p23, ref object p24, ref object p25, ref object p26, ref object p27, ref object p28, ref object p29, ref object p30, ref object p31, ref object p32, ref object p33, ref object p34, ref object p35, ref object p36, ref object p37, ref object p38, ref object p39, ref object p40, ref object p41, ref object p42, ref object p43, ref object p44, ref object p45) { Do("ReporteX"); device.Report(false); }
        public void ReporteZ(ref object p0, ref object p1, ref object p2, ref object p3, ref object p4, ref object p5, ref object p6, ref object p7, ref object p8, ref object p9, ref object p10, ref object p11, ref object p12, ref object p13, ref object p14, ref object p15, ref object p16, ref object p17, ref object p18, ref object p19, ref object p20, ref object p21, ref object p22, ref object p23, ref object p24, ref object p25, ref object p26, ref object p27, ref object p28, ref object p29, ref object p30, ref object p31, ref object p32, ref object p33, ref object p34, ref object p35, ref object p36, ref object p37, ref object p38, ref object p39, ref object p40, ref object p41, ref object p42, ref object p43, ref object p44, ref object p45) { Do("ReporteZ"); device.Report(true); }
        public void Enviar(string command)
        {
            Do("Enviar", command);
            if (command.StartsWith("B\u001c"))
            {
                string[] fields = command.Split('\u001c');
                device.AddItem(FiscalDevice.Number(fields[2], 3) * FiscalDevice.Number(fields[3], 2));
            }
        }
    }
}
