/*
 * Plain property bags, with no logic, that describe an invoice-style document,
 * FacturaColombiaCompra, and its parts: customer, lines, tax and withholding totals, allowances,
 * payment forms, monetary totals, billing reference and discrepancy response.
 * FacturaColombiaCompraRes and its document hold a reply. Reference and list properties stay null
 * until a caller assigns them, and numeric ones default to zero, so code that reads a partly
 * filled object must check for null. Several types here mirror ones in Entidades_PruebaFE.cs that
 * have the same name without the 2 suffix, but their property types differ.
 */
using System.Collections.Generic;

namespace DorriNix
{
	public class DescTotal2
	{
		public bool charge_indicator { get; set; }

		public string discount_code { get; set; }

		public string allowance_charge_reason { get; set; }

		public decimal USEJSON_amount { get; set; }

		public decimal base_amount { get; set; }
	}

    public class DiscrepancyResponse
    {
        public string correction_concept_code { get; set; }
    }

    /// <summary>
    /// Unlike CCustomer, this type adds tax_code. identification_number and USEJSON_phone are long,
    /// so leading zeros and formatting characters cannot be kept.
    /// </summary>
    public class CCustomer2
    {
        public string USEJSON_address { get; set; }

        public long identification_number { get; set; }

        public string identification_type_code { get; set; }

        public int USEJSON_dv { get; set; }

        public string merchant_registration { get; set; }

        public string municipality_code { get; set; }

        public string regime_type_code { get; set; }

        public string country_code { get; set; }

        public string language_code { get; set; }

        public string tax_code { get; set; }

        public long USEJSON_phone { get; set; }

        public string USEJSON_name { get; set; }

        public int organization_type_code { get; set; }

        public string USEJSON_email { get; set; }

        public string liability_type_code { get; set; }
    }

	public class InvoiceLine2
	{
		public decimal base_quantity { get; set; }

		public string USEJSON_code { get; set; }

		public decimal line_extension_amount { get; set; }

		public string unit_measure_code { get; set; }

		public decimal price_amount { get; set; }

		public string USEJSON_description { get; set; }

		public decimal invoiced_quantity { get; set; }

		public string item_identification_type_code { get; set; }

        public InvoicePeriod2 invoice_period { get; set; }

		public List<TaxTotal2> tax_totals { get; set; }

		/// <summary>
		/// This list uses DescTotal, not DescTotal2 as the document-level allowance_charges does;
		/// both types have the same five properties.
		/// </summary>
		public List<DescTotal> allowance_charges { get; set; }
	}

	/// <summary>
	/// The dates and times are plain strings, so no format is checked here.
	/// </summary>
	public class InvoicePeriod2	
	{		
		public int form_generation_transmission_code { get; set; }						
		public string start_date { get; set; }						
		public string start_time { get; set; }	
		public string end_time { get; set; }						
        public string end_date { get; set; }	        		
	}



	public class LegalMonetaryTotals2
	{
		public decimal tax_inclusive_amount { get; set; }

		public decimal line_extension_amount { get; set; }

		public decimal charge_total_amount { get; set; }

		public decimal tax_exclusive_amount { get; set; }

		public decimal payable_amount { get; set; }

		public decimal allowance_total_amount { get; set; }
	}

	public class PaymentForm2
	{
		public string payment_method_code { get; set; }

		public string payment_form_code { get; set; }
	}

	/// <summary>
	/// identification_number is a string here while the customer's is long, and USEJSON_number is
	/// int while FacturaColombia uses long. Values copied between these types must fit both.
	/// </summary>
	public class FacturaColombiaCompra
	{
		public string USEJSON_date { get; set; }

		public string identification_number { get; set; }

		public string USEJSON_prefix { get; set; }

		public long resolution_number { get; set; }

		public int USEJSON_number { get; set; }

		public string document_type_code { get; set; }

		public string currency_type_code { get; set; }

		public string USEJSON_time { get; set; }

		public string operation_type_code { get; set; }

		public bool USEJSON_send { get; set; }

		public LegalMonetaryTotals2 legal_monetary_totals { get; set; }

		public List<PaymentForm2> payment_forms { get; set; }

		public List<TaxTotal2> tax_totals { get; set; }

		public List<DescTotal2> allowance_charges { get; set; }

		public List<WithholdingTaxTotal> withholding_tax_totals { get; set; }

		public List<InvoiceLine2> invoice_lines { get; set; }

		/// <summary>
		/// credit_note_lines reuses InvoiceLine2, so credit note lines and invoice lines have the
		/// same shape.
		/// </summary>
		public List<InvoiceLine2> credit_note_lines { get; set; }

		public CCustomer2 USEJSON_customer { get; set; }

		public List<Note> notes { get; set; }

		public BillingReference billing_reference { get; set; }

		public DiscrepancyResponse discrepancy_response { get; set; }
	}

	public class TaxTotal2
	{
		public decimal tax_amount { get; set; }

		public string tax_code { get; set; }

		/// <summary>
		/// The percentage is an int, so a fractional rate cannot be held, while the amounts are
		/// decimal.
		/// </summary>
		public int USEJSON_percent { get; set; }

		public decimal taxable_amount { get; set; }
	}

	/// <summary>
	/// All three amounts are int, unlike the decimal amounts of TaxTotal2, so fractional values
	/// cannot be stored.
	/// </summary>
	public class WithholdingTaxTotal
	{
		public string tax_code { get; set; }

		public int percent { get; set; }

		public int tax_amount { get; set; }

		public int taxable_amount { get; set; }
	}

	public class FacturaColombiaCompraResDocument
	{
		public string number { get; set; }

		public int statusCode { get; set; }

		public string statusDescription { get; set; }

		public string uuid { get; set; }

		/// <summary>
		/// These payloads are strings, not byte arrays; any decoding is left to the code that reads
		/// them.
		/// </summary>
		public string zipBase64Bytes { get; set; }

		public string pdfBase64Bytes { get; set; }

		public string appResponseBase64Bytes { get; set; }
        public string attachedDocumentBase64Bytes { get; set; }
    }

	public class FacturaColombiaCompraRes
	{
		public string USEJSON_message { get; set; }

		public FacturaColombiaCompraResDocument document { get; set; }
	}

	public class BillingReference
	{
		public string USEJSON_number { get; set; }

		public string USEJSON_uuid { get; set; }

		public string issue_date { get; set; }
	}
}
