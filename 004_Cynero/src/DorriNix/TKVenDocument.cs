/*
 * Plain property bags for requests to and answers from the Venezuelan electronic-document service.
 * TKVenRoot wraps the document to send, and TKVenRootResultado carries the answer, with the
 * assigned control number and lookup URL in TKVenResultado. Nearly all values, amounts and counts
 * included, are strings, so number and date formatting is fixed by the code that fills them. Two
 * types reuse others by inheritance: a retained subject has exactly a buyer's members, and the
 * other-currency totals are the normal totals plus a currency and an exchange rate.
 */
using System.Collections.Generic;

namespace DorriNix
{
    // The parts of the Venezuelan electronic document (The Factory HKA v2 REST) that
    // TKVenModels.cs names, and the service's answer.

    public class TKVenRoot
    {
        public TKVenDocumentoElectronico documentoElectronico { get; set; }
    }

    public class TKVenRootResultado
    {
        public string USEJSON_codigo { get; set; }
        public string mensaje { get; set; }
        public TKVenResultado resultado { get; set; }
    }

    public class TKVenResultado
    {
        public string numeroControl { get; set; }
        public string numeroDocumento { get; set; }
        public string urlConsulta { get; set; }
        /// <summary>
        /// The assignment date and hour come as two separate strings and are neither combined nor
        /// parsed here.
        /// </summary>
        public string fechaAsignacionNumeroControl { get; set; }
        public string horaAsignacion { get; set; }
    }

    public class TKVenEncabezado
    {
        public TKVenIdentificacionDocumento identificacionDocumento { get; set; }
        public TKVenComprador comprador { get; set; }
        public TKVenSujetoRetenido sujetoRetenido { get; set; }
        public TKVenTotales totales { get; set; }
        public TKVenTotalesOtraMoneda totalesOtraMoneda { get; set; }
        public TKVenTotalesRetencion totalesRetencion { get; set; }
    }

    public class TKVenIdentificacionDocumento
    {
        public string tipoDocumento { get; set; }
        public string numeroDocumento { get; set; }
        public string serie { get; set; }
        public string sucursal { get; set; }
        /// <summary>
        /// The issue date and time are likewise separate strings, set in whatever format the filler
        /// writes.
        /// </summary>
        public string fechaEmision { get; set; }
        public string horaEmision { get; set; }
        public string tipoDePago { get; set; }
        public string tipoDeVenta { get; set; }
        public string USEJSON_moneda { get; set; }
        /// <summary>
        /// anulado is the only non-string member of the document identification.
        /// </summary>
        public bool anulado { get; set; }
        public string transaccionId { get; set; }
        /// <summary>
        /// These five ...FacturaAfectada fields together give the number, series, date, amount and
        /// comment of the affected invoice, all as text.
        /// </summary>
        public string numeroFacturaAfectada { get; set; }
        public string serieFacturaAfectada { get; set; }
        public string fechaFacturaAfectada { get; set; }
        public string montoFacturaAfectada { get; set; }
        public string comentarioFacturaAfectada { get; set; }
    }

    /// <summary>
    /// Adds no members, so a retained subject is filled with exactly the fields of a buyer.
    /// </summary>
    public class TKVenSujetoRetenido : TKVenComprador
    {
    }

    public class TKVenTotales
    {
        public string nroItems { get; set; }
        public string montoGravadoTotal { get; set; }
        public string montoExentoTotal { get; set; }
        public string USEJSON_subtotal { get; set; }
        public string subtotalAntesDescuento { get; set; }
        public string totalDescuento { get; set; }
        public string totalIVA { get; set; }
        public string montoTotalConIVA { get; set; }
        public string totalAPagar { get; set; }
        public string montoEnLetras { get; set; }
        /// <summary>
        /// The three lists are null until assigned, so a filler must create each list before adding
        /// entries.
        /// </summary>
        public List<TKVenFormasPago> formasPago { get; set; }
        public List<TKVenImpuestosSubtotal> impuestosSubtotal { get; set; }
        public List<TKVenListaDescBonificacion> listaDescBonificacion { get; set; }
    }

    /// <summary>
    /// Inherits every TKVenTotales member, lists included, and adds only the currency and its
    /// exchange rate.
    /// </summary>
    public class TKVenTotalesOtraMoneda : TKVenTotales
    {
        public string USEJSON_moneda { get; set; }
        public string tipoCambio { get; set; }
    }

    public class TKVenFormasPago
    {
        public string descripcion { get; set; }
        public string forma { get; set; }
        public string monto { get; set; }
        public string moneda { get; set; }
        /// <summary>
        /// Each payment has its own currency and rate, separate from those in the totals.
        /// </summary>
        public string tipoCambio { get; set; }
    }

    public class TKVenImpuestosSubtotal
    {
        public string codigoTotalImp { get; set; }
        public string alicuotaImp { get; set; }
        public string baseImponibleImp { get; set; }
        public string valorTotalImp { get; set; }
    }

    public class TKVenListaDescBonificacion
    {
        public string descDescuento { get; set; }
        public string montoDescuento { get; set; }
    }

    public class TKVenTotalesRetencion
    {
        public string tipoComprobante { get; set; }
        public string numeroCompRetencion { get; set; }
        public string fechaEmisionCR { get; set; }
        public string totalBaseImponible { get; set; }
        public string totalIVA { get; set; }
        public string totalISRL { get; set; }
        public string totalIGTF { get; set; }
        public string totalRetenido { get; set; }
    }

    /// <summary>
    /// Has the same two fields as TKVenInfoAdicionalItem but is a separate type, so one cannot be
    /// passed where the other is expected.
    /// </summary>
    public class TKVenInfoAdicional
    {
        public string campo { get; set; }
        public string valor { get; set; }
    }

    public class TKVenInfoAdicionalItem
    {
        public string campo { get; set; }
        public string valor { get; set; }
    }

    public class TKVenListaItemOTI
    {
        public string codigo { get; set; }
        public string valor { get; set; }
    }

    public class TKVenOtrosEnvio
    {
        public string tipo { get; set; }
        public string destino { get; set; }
    }

    /// <summary>
    /// Empty, like TKVenGuiaDespacho and TKVenTransporte below, so an object of these types carries
    /// no data.
    /// </summary>
    public class TKVenViajes
    {
    }

    public class TKVenGuiaDespacho
    {
    }

    public class TKVenTransporte
    {
    }
}
