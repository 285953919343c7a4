/*
 * Plain property bags, with no logic, for a FacturaColombia document and the types it nests:
 * customer, payment forms, monetary totals, notes, invoice, credit and debit note lines, taxes,
 * allowances and a Document reply. FacturaColombia holds both the fields that describe the
 * document to send and result fields such as codigo, CUFE, USEJSON_message and document, so one
 * object can carry either. Lists and nested objects stay null until they are assigned.
 */
using System.Collections.Generic;

namespace DorriNix
{
	/// <summary>
	/// Its properties match CCustomer2 except that it has no tax_code.
	/// </summary>
	public class CCustomer
	{
		public long identification_number { get; set; }

		public int USEJSON_dv { get; set; }

		public string USEJSON_name { get; set; }

		public long USEJSON_phone { get; set; }

		public string USEJSON_address { get; set; }
		
		public string USEJSON_email { get; set; }

		public string merchant_registration { get; set; }

		public string identification_type_code { get; set; }

		public string language_code { get; set; }

		public int organization_type_code { get; set; }

		public string country_code { get; set; }

		public string municipality_code { get; set; }

		public string regime_type_code { get; set; }

		public string liability_type_code { get; set; }
	}

	public class PaymentForm
	{
		public string payment_form_code { get; set; }

		public string payment_method_code { get; set; }

		/// <summary>
		/// The due date and duration are strings, so no date or number parsing happens here.
		/// </summary>
		public string payment_due_date { get; set; }

		public string duration_measure { get; set; }
	}

	public class LegalMonetaryTotals
	{
		public decimal line_extension_amount { get; set; }

		public decimal tax_exclusive_amount { get; set; }

		public decimal tax_inclusive_amount { get; set; }

		public decimal allowance_total_amount { get; set; }

		public decimal charge_total_amount { get; set; }

		public decimal payable_amount { get; set; }
	}

	public class Note
	{
		public string USEJSON_text { get; set; }
	}

	public class InvoiceLine
	{
		public string unit_measure_code { get; set; }

		public string reference_price_code { get; set; }

		public decimal invoiced_quantity { get; set; }

		public decimal line_extension_amount { get; set; }

		/// <summary>
		/// free_of_charge_indicator and reference_price_code exist here but not on InvoiceLine2.
		/// </summary>
		public bool free_of_charge_indicator { get; set; }

		public string USEJSON_description { get; set; }

		public string USEJSON_code { get; set; }

		public string item_identification_type_code { get; set; }

		public decimal price_amount { get; set; }
		
		public decimal base_quantity { get; set; }

		/// <summary>
		/// tax_totals uses TaxTotal, whose rate and base amounts are strings, while InvoiceLine2
		/// uses TaxTotal2, whose rate and amounts are numeric.
		/// </summary>
		public List<TaxTotal> tax_totals { get; set; }

		public List<DescTotal> allowance_charges { get; set; }
	}

	public class FacturaColombia
	{
        public InvoicePeriod2 invoice_period { get; set; }
		public BillingReference billing_reference { get; set; }
		
		public long USEJSON_number { get; set; }

		public string USEJSON_prefix { get; set; }

		public bool USEJSON_send { get; set; }

		public string operation_type_code { get; set; }

		public string document_type_code { get; set; }

		public long resolution_number { get; set; }

		public string USEJSON_date { get; set; }

		public string USEJSON_time { get; set; }

		public string currency_type_code { get; set; }

		/// <summary>
		/// discrepancy_response is a plain string here, whereas FacturaColombiaCompra holds a
		/// DiscrepancyResponse object.
		/// </summary>
		public string discrepancy_response { get; set; }

		public CCustomer USEJSON_customer { get; set; }

		public List<PaymentForm> payment_forms { get; set; }

		public LegalMonetaryTotals legal_monetary_totals { get; set; }

		/// <summary>
		/// requested_monetary_totals reuses LegalMonetaryTotals, so it has the same six amounts as
		/// legal_monetary_totals.
		/// </summary>
		public LegalMonetaryTotals requested_monetary_totals { get; set; }

		public List<Note> USEJSON_notes { get; set; }

		public List<InvoiceLine> invoice_lines { get; set; }

		public List<InvoiceLine> credit_note_lines { get; set; }

		public List<InvoiceLine> debit_note_lines { get; set; }

		public List<TaxTotal> tax_totals { get; set; }

		public List<DescTotal> allowance_charges { get; set; }

		public string codigo { get; set; }

		public string codigosDGI { get; set; }

		public string descripcion { get; set; }

		public string CUFE { get; set; }

		public string linkQR { get; set; }

		public string suggestedFileName { get; set; }

		public string suggestedFileName2 { get; set; }

		public string USEJSON_message { get; set; }

		public Document document { get; set; }
	}

	/// <summary>
	/// Only tax_amount is decimal. taxable_amount, USEJSON_percent, per_unit_amount and
	/// base_unit_measure are strings, so callers must format and parse those numbers themselves.
	/// </summary>
	public class TaxTotal
	{
		public string tax_code { get; set; }

		public decimal tax_amount { get; set; }

		public string taxable_amount { get; set; }

		public string USEJSON_percent { get; set; }

		public string per_unit_amount { get; set; }

		public string base_unit_measure { get; set; }
	}

	public class DescTotal
	{
		public bool charge_indicator { get; set; }

		public string discount_code { get; set; }

		public string allowance_charge_reason { get; set; }

		public decimal USEJSON_amount { get; set; }

		public decimal base_amount { get; set; }

	}

	/// <summary>
	/// Document is also used by ResultDocument in Entidades_RESPONSE.cs. errors is an
	/// IList&lt;string&gt; that stays null until it is set, and statusCode defaults to 0.
	/// </summary>
	public class Document
	{
		public string number { get; set; }

		public int statusCode { get; set; }

		public string statusDescription { get; set; }

		public IList <string> errors { get; set; }

		public string uuid { get; set; }

		public string zipBase64Bytes { get; set; }

		public string pdfBase64Bytes { get; set; }

		public string appResponseBase64Bytes { get; set; }

		public string attachedDocumentBase64Bytes { get; set; }
	}
}
