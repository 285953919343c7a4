/*
 * Property classes for a document request with its client, associated document, lines, taxes,
 * payments, payment terms and summary, plus the two small shapes SatSender and SatResponse. With
 * no XmlRoot or XmlElement attributes, XmlSerializer names the root Requerimiento and each element
 * after its property, and a list property becomes a wrapper element holding one element per item,
 * named after the item class. Amounts are mostly decimal and dates DateTime, so their text form
 * comes from the serializer rather than from the caller, while some codes and rates stay strings.
 */
using System;
using System.Collections.Generic;

namespace KApplications
{
    // Satcom electronic document (Panama), written with XmlSerializer, and the answer of its REST
    // service.

    public class Requerimiento
    {
        public string Codigo { get; set; }
        public string NaturalezaOperacion { get; set; }
        /// <summary>
        /// Value-typed properties (int, long, decimal, DateTime) are always written even when never
        /// set, as 0 or DateTime.MinValue; only null strings and objects are left out.
        /// </summary>
        public int TipoOperacion { get; set; }
        public int DestinoOperacion { get; set; }
        public string TipoEmision { get; set; }
        public DateTime FechaEmision { get; set; }
        public string RucEmisor { get; set; }
        public string Establecimiento { get; set; }
        public string Punto { get; set; }
        /// <summary>
        /// A long here but a string in Documento.NumeroDocumento, so the same kind of number takes
        /// two forms.
        /// </summary>
        public long NumeroDocumento { get; set; }
        public int CondicionVenta { get; set; }
        public decimal TotalSinImpuestos { get; set; }
        public decimal TotalConImpuestos { get; set; }
        public Cliente Cliente { get; set; }
        public DocumentosAsociados DocumentosAsociados { get; set; }
        public Detalles Detalles { get; set; }
        public Impuestos Impuestos { get; set; }
        public Pagos Pagos { get; set; }
        public PlazosPagoBase PlazosPago { get; set; }
        public ResumenComprobante ResumenComprobante { get; set; }
        public InformacionAdicional InformacionAdicional { get; set; }
    }

    public class Cliente
    {
        public string RazonSocial { get; set; }
        public string NumeroIdentificacion { get; set; }
        /// <summary>
        /// An int, so a value such as 05 is written as 5.
        /// </summary>
        public int DigitoVerificador { get; set; }
        public string TipoIdentificacion { get; set; }
        public int TipoCliente { get; set; }
        public string Email { get; set; }
        public string Telefono { get; set; }
        public string Direccion { get; set; }
        public Ubicacion Ubicacion { get; set; }
    }

    public class Ubicacion
    {
        public DireccionSAT DireccionSAT { get; set; }
    }

    public class DireccionSAT
    {
        public string CodigoUbicacion { get; set; }
        public string Provincia { get; set; }
        public string Canton { get; set; }
        public string Distrito { get; set; }
    }

    public class DocumentosAsociados
    {
        public Documento Documento { get; set; }
    }

    public class Documento
    {
        public string Codigo { get; set; }
        public string NumeroDocumento { get; set; }
        public string Cufe { get; set; }
        public DateTime FechaEmision { get; set; }
        public Motivos Motivos { get; set; }
    }

    public class Motivos
    {
        public Motivo Motivo { get; set; }
    }

    public class Motivo
    {
        public string Descripcion { get; set; }
        public string Valor { get; set; }
    }

    public class Detalles
    {
        /// <summary>
        /// Property and item class share the name, so the XML nests Detalle inside Detalle:
        /// Detalles, then a Detalle wrapper, then one Detalle per line; Impuestos, Pagos and
        /// InformacionAdicional.Campo follow the same pattern.
        /// </summary>
        public List<Detalle> Detalle { get; set; }
    }

    public class Detalle
    {
        public int Id { get; set; }
        public decimal Cantidad { get; set; }
        public decimal Descuento { get; set; }
        public Producto Producto { get; set; }
        public decimal SubTotal { get; set; }
        /// <summary>
        /// Each line has its own Impuestos, separate from the document-level one on Requerimiento.
        /// </summary>
        public Impuestos Impuestos { get; set; }
        public InformacionAdicional InformacionAdicional { get; set; }
    }

    public class Producto
    {
        public string Codigo { get; set; }
        public string Descripcion { get; set; }
        public string UnidadMedida { get; set; }
        public decimal ValorUnitario { get; set; }
    }

    public class Impuestos
    {
        public List<Impuesto> Impuesto { get; set; }
    }

    public class Impuesto
    {
        public string CodigoImpuesto { get; set; }
        public string CodigoPorcentaje { get; set; }
        public string NombreImpuesto { get; set; }
        /// <summary>
        /// A string, so the rate keeps whatever form it was filled in with, unlike the decimal base
        /// and value.
        /// </summary>
        public string Porcentaje { get; set; }
        public decimal BaseImponible { get; set; }
        public decimal Valor { get; set; }
    }

    public class Pagos
    {
        public List<Pago> Pago { get; set; }
    }

    public class Pago
    {
        public string CodigoFormaPago { get; set; }
        public decimal Total { get; set; }
        public string Descripcion { get; set; }
        public int Plazo { get; set; }
    }

    public class PlazosPagoBase
    {
        /// <summary>
        /// Holds one PlazosPago, not a list, so only a single installment can be carried.
        /// </summary>
        public PlazosPago PlazosPago { get; set; }
    }

    public class PlazosPago
    {
        public int Secuencia { get; set; }
        public decimal ValorCuota { get; set; }
        /// <summary>
        /// XmlSerializer writes DateTime in xs:dateTime form with the time included and, depending
        /// on its Kind, an offset or none.
        /// </summary>
        public DateTime FechaVencimiento { get; set; }
    }

    public class ResumenComprobante
    {
        public string CodigoMoneda { get; set; }
        public decimal TipoCambio { get; set; }
        public decimal TotalGravado { get; set; }
        public decimal TotalITBMS { get; set; }
        public decimal TotalISC { get; set; }
        public decimal TotalAcarreo { get; set; }
        public decimal TotalSeguro { get; set; }
        public decimal TotalRecibido { get; set; }
        public decimal TotalDescuentos { get; set; }
        public decimal TotalComprobante { get; set; }
        public decimal Vuelto { get; set; }
    }

    public class InformacionAdicional
    {
        public List<Campo> Campo { get; set; }
        /// <summary>
        /// Sits beside the Campo list; this class is also reused inside each Detalle and in
        /// SatResponse.
        /// </summary>
        public string UrlQRCode { get; set; }
    }

    public class Campo
    {
        public int Id { get; set; }
        public string Descripcion { get; set; }
        public string Valor { get; set; }
    }

    /// <summary>Body of the Procesar request: the compressed document.</summary>
    public class SatSender
    {
        public string comprobanteComprimido { get; set; }
    }

    /// <summary>Answer of the Satcom service.</summary>
    public class SatResponse
    {
        public bool Autorizado { get; set; }
        public string EstadoComprobante { get; set; }
        public string MensajeError { get; set; }
        public string ClaveAcceso { get; set; }
        public string NumeroAutorizacion { get; set; }
        public DateTime FechaAutorizacion { get; set; }
        public InformacionAdicional InformacionAdicional { get; set; }
    }
}
