/*
 * Property-only classes with no behavior describe nested document data and status data.
 * FacturaColombiaSyncro gathers a document's customer, seller, payment forms, totals, taxes and
 * lines. ResultDocumentSyncro and FacturaColombiaSyncroResult hold codes, status and file data.
 * The latter reaches a chain that runs from ResponseDian through Envelope, Body and
 * SendBillSyncResponse to SendBillSyncResult. Attributes is shared by four of these types.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data.Common;
using System.Data.SqlClient;
using FenviNia;

namespace KApplication3
{
	/// <summary>
	/// FacturaColombiaSyncro.billing_reference refers to this type; issue_date stays a string
	/// rather than a DateTime.
	/// </summary>
	public class BillingReference3
	{
		public string USEJSON_number { get; set; }
		public string USEJSON_uuid { get; set; }
		public string issue_date { get; set; }
	}

	/// <summary>
	/// Besides the document content, this class repeats status fields that ResultDocumentSyncro
	/// also has: codigo, codigosDGI, descripcion, CUFE, linkQR and the two suggested file names.
	/// </summary>
	public class FacturaColombiaSyncro
	{
		public string discrepancyresponsecode { get; set; }
		public string discrepancyresponsedescription { get; set; }
		public string USEJSON_number { get; set; }
		public string USEJSON_prefix { get; set; }
		public string type_document_id { get; set; }
		public string USEJSON_date { get; set; }
		public bool sendmail { get; set; }
		public bool sendmailtome { get; set; }
		public string resolution_number { get; set; }
		public string USEJSON_time { get; set; }
		public string USEJSON_notes { get; set; }
		public Customer3 USEJSON_customer { get; set; }
		public CustomerSeller3 USEJSON_seller { get; set; }
		public List<PaymentForm> payment_form { get; set; }
		public string previous_balance { get; set; }
		/// <summary>
		/// These are two separate LegalMonetaryTotals instances, so the legal and requested totals
		/// can differ.
		/// </summary>
		public LegalMonetaryTotals legal_monetary_totals { get; set; }
		public LegalMonetaryTotals requested_monetary_totals { get; set; }
		
		public List<DescTotal> allowance_charges { get; set; }
		public List<TaxTotal> tax_totals { get; set; }
		/// <summary>
		/// invoice_lines, credit_note_lines and debit_note_lines all share the InvoiceLine element
		/// type.
		/// </summary>
		public List<InvoiceLine> invoice_lines { get; set; }
		public string suggestedFileName { get; set; }
		public string suggestedFileName2 { get; set; }
		public string USEJSON_message { get; set; }
		public Document document { get; set; }
		public List<InvoiceLine> credit_note_lines { get; set; }
		public List<InvoiceLine> debit_note_lines { get; set; }
		public BillingReference3 billing_reference { get; set; }
		public string codigo { get; set; }
		public string codigosDGI { get; set; }
		public string descripcion { get; set; }
		public string CUFE { get; set; }
		public string linkQR { get; set; }

	}

	/// <summary>
	/// The Base64Bytes properties are plain strings, and nothing here decodes them.
	/// </summary>
	public class Document
	{
		public string number { get; set; }
		public int statusCode { get; set; }
		public string statusDescription { get; set; }
		public IList<string> errors { get; set; }
		public string uuid { get; set; }
		public string zipBase64Bytes { get; set; }
		public string pdfBase64Bytes { get; set; }
		public string appResponseBase64Bytes { get; set; }
		public string attachedDocumentBase64Bytes { get; set; }
	}

	/// <summary>
	/// Unlike RESPONSE, this type gives its fields typed values: Respuesta is an int and Fecha a
	/// DateTime.
	/// </summary>
	public class RequestDatum
	{
		public int Respuesta { get; set; }
		public string Codigo { get; set; }
		public string Procesador { get; set; }
		public string Mensaje { get; set; }
		public string Descripcion { get; set; }
		public DateTime Fecha { get; set; }
	}

	/// <summary>
	/// Every property is a string, amounts and dates included, so any arithmetic or date handling
	/// must parse them first.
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
	}

	/// <summary>
	/// Ok is the only bool. Ruc, Nombre, DV, TipoRuc, Tipo and Estado sit beside the document
	/// status fields in the same flat class.
	/// </summary>
	public class ResultDocumentSyncro
	{
		public List<RequestDatum> REQUEST_DATA { get; set; }
		/// <summary>
		/// The property has the same name as its element type, which C# allows.
		/// </summary>
		public List<RESPONSE> RESPONSE { get; set; }
		public string codigo { get; set; }
		public string codigosDGI { get; set; }
		public string descripcion { get; set; }
		public string CUFE { get; set; }
		public string linkQR { get; set; }
		public string fecha_de_certificacion { get; set; }
		public string suggestedFileName { get; set; }
		public string suggestedFileName2 { get; set; }
		public string responseData1 { get; set; }
		public bool Ok { get; set; }
		public string Ruc { get; set; }
		public string Nombre { get; set; }
		public string DV { get; set; }
		public string TipoRuc { get; set; }
		public string Tipo { get; set; }
		public string Estado { get; set; }
		public Document document { get; set; }
	}

	/// <summary>
	/// All amounts and the percentage are decimal; unit_measure_id is the only string.
	/// </summary>
	public class TaxTotal
	{
		public int tax_id { get; set; }
		public decimal tax_amount { get; set; }
		public decimal taxable_amount { get; set; }
		public bool is_fixed_value { get; set; }
		public decimal USEJSON_percent { get; set; }
		public decimal per_unit_amount { get; set; }
		public decimal base_unit_measure { get; set; }
		public string unit_measure_id { get; set; }
	}

	public class Action
	{
		public Attributes _attributes { get; set; }
	}

	/// <summary>
	/// All three members are strings. A single Attributes type serves Action, Security, Timestamp
	/// and XmlBytes through their _attributes property.
	/// </summary>
	public class Attributes
	{
		public string mustUnderstand { get; set; }
		public string Id { get; set; }
		public string nil { get; set; }
	}

	public class Body
	{
		public SendBillSyncResponse SendBillSyncResponse { get; set; }
	}

	/// <summary>
	/// Envelope is reached from ResponseDian.Envelope. Its Header holds Action and Security, and
	/// its Body holds SendBillSyncResponse.
	/// </summary>
	public class Envelope
	{
		public Header Header { get; set; }
		public Body Body { get; set; }
	}

	/// <summary>
	/// Offers both a single string and a string array.
	/// </summary>
	public class ErrorMessage
	{
		public string USEJSON_string { get; set; }
		
		public string[] USEJSON_ARRstring { get; set; }
		
	}

	public class Header
	{
		public Action Action { get; set; }
		public Security Security { get; set; }
	}

	public class ResponseDian
	{
		public Envelope Envelope { get; set; }
	}

	/// <summary>
	/// certificate_days_left and resolution_days_left are ints; the other members are strings,
	/// bools or the nested ResponseDian.
	/// </summary>
	public class FacturaColombiaSyncroResult
	{
		public string USEJSON_message { get; set; }
		public bool send_email_success { get; set; }
		public bool send_email_date_time { get; set; }
		public ResponseDian ResponseDian { get; set; }
		public string invoicexml { get; set; }
		public string	zipinvoicexml { get; set; }

		public string	unsignedinvoicexml { get; set; }
		public string	reqfe { get; set; }

		public string	rptafe { get; set; }
		public string	attacheddocument { get; set; }

		public string	urlinvoicexml { get; set; }
		public string	urlinvoicepdf { get; set; }

		public string	urlinvoiceattached { get; set; }
		public string	cufe { get; set;}
		public string	cude { get; set; }
		public string	cuds { get; set; }
		public string QRStr { get; set; }	
		public int	certificate_days_left { get; set; }
		public int	resolution_days_left { get; set; }
	}

	public class Security
	{
		public Attributes _attributes { get; set; }
		public Timestamp Timestamp { get; set; }
	}

	public class SendBillSyncResponse
	{
		public SendBillSyncResult SendBillSyncResult { get; set; }
	}

	/// <summary>
	/// IsValid and StatusCode are strings, not a bool or an int, so callers compare text. XmlBytes
	/// holds only attributes and sits beside the string XmlBase64Bytes.
	/// </summary>
	public class SendBillSyncResult
	{
		public ErrorMessage ErrorMessage { get; set; }
		public string IsValid { get; set; }
		public string StatusCode { get; set; }
		public string StatusDescription { get; set; }
		public string StatusMessage { get; set; }
		public string XmlBase64Bytes { get; set; }
		public XmlBytes XmlBytes { get; set; }
		public string XmlDocumentKey { get; set; }
		public string XmlFileName { get; set; }
	}

	/// <summary>
	/// Created and Expires are typed DateTime, unlike the string dates elsewhere in this file.
	/// </summary>
	public class Timestamp
	{
		public Attributes _attributes { get; set; }
		public DateTime Created { get; set; }
		public DateTime Expires { get; set; }
	}

	public class XmlBytes
	{
		public Attributes _attributes { get; set; }
	}
}
