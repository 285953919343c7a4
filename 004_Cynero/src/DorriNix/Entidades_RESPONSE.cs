/*
 * Plain property bags, with no logic, for results read back from a document service.
 * ResultDocument gathers the REQUEST_DATA and RESPONSE lists, a Document, ExtraDatera parts and
 * many flat fields in one type. Lists and objects that are never set stay null.
 */
using System;
using System.Collections.Generic;

namespace DorriNix
{
	public class REQUESTDATum
	{
		public int Respuesta { get; set; }

		public string Codigo { get; set; }

		public string Procesador { get; set; }

		public string Mensaje { get; set; }

		public string Descripcion { get; set; }

		/// <summary>
		/// Fecha is a DateTime value, so when it is never assigned it holds DateTime.MinValue
		/// rather than null.
		/// </summary>
		public DateTime Fecha { get; set; }
	}

	/// <summary>
	/// Every property is a string, including SUBTOTAL_SIN_DESCUENTO, DESCUENTO, IVA and TOTAL, so
	/// any arithmetic on them needs parsing first.
	/// </summary>
	public class RESPONSE
	{
		public string NIT_EMISOR { get; set; }

		public string TIPO_DTE { get; set; }

		public string GUID { get; set; }

		public string CUFE { get; set; }

		public string SERIE { get; set; }

		public string NUMERO { get; set; }

		public string ESTATUS { get; set; }

		public string FECHA_DE_EMISION { get; set; }

		public string FECHA_DE_CERTIFICACION { get; set; }

		public string NIT_COMPRADOR { get; set; }

		public string NOMBRE_COMPRADOR { get; set; }

		public string SUBTOTAL_SIN_DESCUENTO { get; set; }

		public string DESCUENTO { get; set; }

		public string SUBTOTAL_CON_DESCUENTO { get; set; }

		public string IVA { get; set; }

		public string TOTAL { get; set; }

		public string ITEMS { get; set; }

		public string DTE { get; set; }

		public string ESTADO_DGI { get; set; }

		public string ESTADO_ANULACION { get; set; }

		public string ReferenciaInterna { get; set; }

		public string NumeroSecuencia { get; set; }

		public string FechaEmision { get; set; }

		public string FechaCertificacion { get; set; }

		public string DocumentGUID { get; set; }

		public string Xml { get; set; }

		public string TRACKID { get; set; }
        public string LINK_CONSULTA_DGII { get; set; }
    }

	public class ResultDocument
	{
        public List<REQUESTDATum> REQUEST_DATA { get; set; }

        public List<RESPONSE> RESPONSE { get; set; }

        public string authNumber { get; set; }

		public string USEJSON_url { get; set; }

		public string USEJSON_message { get; set; }

		/// <summary>
		/// Both timestamps are non-nullable DateTime, so an absent value reads as
		/// DateTime.MinValue.
		/// </summary>
		public DateTime enrolledTimeStamp { get; set; }

		public DateTime issuedTimeStamp { get; set; }

		public string codigo { get; set; }

		public string codigosDGI { get; set; }

		public string descripcion { get; set; }
		private string statusNote;
        /// <summary>
        /// The explicit backing field adds no behavior, so the property acts like an auto-property.
        /// </summary>
        public string StatusNote
        {
            get
            {
                return this.statusNote;
            }
            set
            {
                this.statusNote = value;
            }
        }

		public string mensaje { get; set; }

		public string CUFE { get; set; }

		public string linkQR { get; set; }

		public string fecha_de_certificacion { get; set; }

		public string suggestedFileName { get; set; }

		public string suggestedFileName2 { get; set; }

		public string responseData1 { get; set; }

		/// <summary>
		/// Ok defaults to false, so an object whose Ok was never set reads as not Ok.
		/// </summary>
		public bool Ok { get; set; }

		public string Ruc { get; set; }

		public string Nombre { get; set; }

		public string DV { get; set; }

		public string TipoRuc { get; set; }

		public string Tipo { get; set; }

		public string Estado { get; set; }

		public Document document { get; set; }

		/// <summary>
		/// additionalInfo holds one ExtraDatera, while infoDetails holds a list of the same type.
		/// </summary>
		public ExtraDatera additionalInfo { get; set; }

		public List<ExtraDatera> infoDetails { get; set; }
	}

	public class ExtraDatera
	{
		public string DocumentGUID { get; set; }

		public string ProtocoloAutorizacion { get; set; }

		public string evento { get; set; }

		public string dCodRes { get; set; }

		public string dMsgRes { get; set; }
	}
}
