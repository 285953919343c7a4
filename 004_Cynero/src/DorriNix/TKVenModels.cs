/*
 * Plain data holders with public get/set auto-properties and no logic. They cover an authorization
 * request (usuario, clave), its result (codigo, mensaje, token, expiracion), and a document made
 * of an encabezado, item and retention lines, and further sections. No property has an
 * initializer, so strings, lists and objects start null and the bools start false until a caller
 * fills them.
 */
using System;
using System.Collections.Generic;

namespace DorriNix
{
    public class TKVenAuthorization
    {
        public string usuario { get; set; }
        public string clave { get; set; }
    }

    public class TKVenAuthorizationResult
    {
        /// <summary>
        /// Held as an int, while the other codes in these classes are strings.
        /// </summary>
        public int codigo { get; set; }
        public string mensaje { get; set; }
        public string token { get; set; }
        /// <summary>
        /// Typed DateTime, while fechaDocumento in the retention lines is a string.
        /// </summary>
        public DateTime expiracion { get; set; }
    }

    public class TKVenComprador
    {
        public string tipoIdentificacion { get; set; }
        public string numeroIdentificacion { get; set; }
        public string razonSocial { get; set; }
        public string direccion { get; set; }
        public string ubigeo { get; set; }
        public string pais { get; set; }
        public string notificar { get; set; }
        /// <summary>
        /// Phones, e-mail addresses and otrosEnvios are lists, so one buyer can carry several of
        /// each.
        /// </summary>
        public List<string> telefono { get; set; }
        public List<string> correo { get; set; }
        public List<TKVenOtrosEnvio> otrosEnvios { get; set; }
    }

    public class TKVenConductor
    {
        public string nombreCompleto { get; set; }
        public string tipoIdentificacion { get; set; }
        public string numeroIdentificacion { get; set; }
        public string tipoLicencia { get; set; }
        public string infoContacto { get; set; }
    }

    /// <summary>
    /// Quantities, prices, rates and amounts are all strings, so the caller chooses the number
    /// format and nothing here checks that they parse.
    /// </summary>
    public class TKVenDetallesItem
    {
        public string numeroLinea { get; set; }
        public string codigoCIIU { get; set; }
        public string codigoPLU { get; set; }
        public string indicadorBienoServicio { get; set; }
        public string descripcion { get; set; }
        public string cantidad { get; set; }
        public string unidadMedida { get; set; }
        public string precioUnitario { get; set; }
        public string precioUnitarioDescuento { get; set; }
        public string precioAntesDescuento { get; set; }
        public string montoBonificacion { get; set; }
        public string descripcionBonificacion { get; set; }
        public string descuentoMonto { get; set; }
        public string precioItem { get; set; }
        public string codigoImpuesto { get; set; }
        public string tasaIVA { get; set; }
        public string valorIVA { get; set; }
        public string valorTotalItem { get; set; }
        public List<TKVenInfoAdicionalItem> infoAdicionalItem { get; set; }
        public List<TKVenListaItemOTI> listaItemOTI { get; set; }
    }

    /// <summary>
    /// Follows the same all-string convention for amounts and percentages, and reuses
    /// TKVenInfoAdicionalItem for extra data.
    /// </summary>
    public class TKVenDetallesRetencion
    {
        public string numeroLinea { get; set; }
        public string fechaDocumento { get; set; }
        public string serieDocumento { get; set; }
        public string tipoDocumento { get; set; }
        public string numeroDocumento { get; set; }
        public string numeroControl { get; set; }
        public string tipoTransaccion { get; set; }
        public string montoTotal { get; set; }
        public string montoExento { get; set; }
        public string baseImponible { get; set; }
        public string porcentaje { get; set; }
        public string montoIVA { get; set; }
        public string retenido { get; set; }
        public string percibido { get; set; }
        public string moneda { get; set; }
        public string porcentajeRetencion { get; set; }
        public string sustraendo { get; set; }
        public string codigoConcepto { get; set; }
        public List<TKVenInfoAdicionalItem> infoAdicionalItem { get; set; }
    }

    /// <summary>
    /// Top-level object that joins the header, line lists and sections; each list must be created
    /// by the caller before items can be added.
    /// </summary>
    public class TKVenDocumentoElectronico
    {
        public TKVenEncabezado encabezado { get; set; }
        public List<TKVenDetallesItem> detallesItems { get; set; }
        public List<TKVenDetallesRetencion> detallesRetencion { get; set; }
        public TKVenViajes viajes { get; set; }
        public List<TKVenInfoAdicional> infoAdicional { get; set; }
        public TKVenGuiaDespacho guiaDespacho { get; set; }
        public TKVenTransporte transporte { get; set; }
        public bool esLote { get; set; }
        public bool esMinimo { get; set; }
    }
}
