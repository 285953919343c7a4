/*
 * Classes for XmlSerializer whose root is written as documentoElectronico, with each property
 * written as an element under its own name, so renaming a property changes the XML. Every value,
 * amounts and dates included, is a string, so number and date formatting is decided wherever the
 * object is filled. A null property is left out of the output.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace KApplication3
{
	// Dominican electronic document sent by TfhkaProvider (The Factory HKA, XML): only the parts it
	// fills.

	[XmlRoot("documentoElectronico")]
	public class DocumentoElectronicoRD
	{
		public Encabezado encabezado { get; set; }
		/// <summary>
		/// A list without XmlElement becomes a wrapper element named after the property, with one
		/// child per item named after its class, e.g. detallesItems holding DetallesItem elements.
		/// </summary>
		public List<DetallesItem> detallesItems { get; set; }
		public List<Subtotale> subtotales { get; set; }
		public List<DescuentosORecargo> descuentosORecargos { get; set; }
		public List<Observacione> observaciones { get; set; }
		public List<Cuota> cuotas { get; set; }
		public List<Paginacion> paginacion { get; set; }
		public InformacionReferencia informacionReferencia { get; set; }
		public string serialDevice { get; set; }
	}

	public class Encabezado
	{
		public IdentificacionDocumento identificacionDocumento { get; set; }
		public Emisor emisor { get; set; }
		public Comprador comprador { get; set; }
		public InformacionesAdicionales informacionesAdicionales { get; set; }
		public Totales totales { get; set; }
	}

	public class IdentificacionDocumento
	{
		public string tipoDocumento { get; set; }
		public string ncf { get; set; }
		public List<TablaFormasPago> tablaFormasPago { get; set; }
	}

	public class Emisor
	{
		public string rnc { get; set; }
		public string razonSocial { get; set; }
		public string nombreComercial { get; set; }
		public string direccion { get; set; }
		public string fechaEmision { get; set; }
	}

	public class Comprador
	{
		public string rnc { get; set; }
		public string razonSocial { get; set; }
	}

	/// <summary>
	/// Has no properties, so a non-null instance is written as an empty element; the same holds for
	/// Subtotale, Cuota and Paginacion.
	/// </summary>
	public class InformacionesAdicionales
	{
	}

	public class Totales
	{
		public string montoTotal { get; set; }
	}

	public class DetallesItem
	{
		public string numeroLinea { get; set; }
		public string nombre { get; set; }
		public string descripcion { get; set; }
		public string cantidad { get; set; }
		public string precioUnitario { get; set; }
		public string descuentoMonto { get; set; }
		public string monto { get; set; }
	}

	public class Subtotale
	{
	}

	public class DescuentosORecargo
	{
		public string tipoAjuste { get; set; }
		public string valor { get; set; }
	}

	public class Observacione
	{
		public string campo { get; set; }
		public string valor { get; set; }
	}

	public class Cuota
	{
	}

	public class Paginacion
	{
	}

	public class TablaFormasPago
	{
		public string forma { get; set; }
		public string monto { get; set; }
	}

	public class InformacionReferencia
	{
		public string ncfModificado { get; set; }
		public string fechaNCFModificado { get; set; }
		public string codigoModificacion { get; set; }
		public string razonModificacion { get; set; }
	}
}
