/*
 * Plain property classes for the lines, payment forms and totals of a document; amounts are
 * strings, so their format is set by whoever fills them, while quantities are decimal and ids are
 * int.
 */
using System.Collections.Generic;

namespace KApplication3
{
	// Lines, payments and totals of a Colombian "Syncro" document (FacturaColombiaSyncro).

	public class InvoiceLine
	{
		public string unit_measure_id { get; set; }
		public decimal invoiced_quantity { get; set; }
		public string line_extension_amount { get; set; }
		public bool free_of_charge_indicator { get; set; }
		public string USEJSON_description { get; set; }
		public string USEJSON_code { get; set; }
		public int type_item_identification_id { get; set; }
		public string price_amount { get; set; }
		public decimal base_quantity { get; set; }
		public int type_generation_transmition_id { get; set; }
		public string start_date { get; set; }
		/// <summary>
		/// Both lists start as null, as no initializer is set, so a reader must check before
		/// iterating.
		/// </summary>
		public List<TaxTotal> tax_totals { get; set; }
		public List<DescTotal> allowance_charges { get; set; }
	}

	public class DescTotal
	{
		public int discount_id { get; set; }
		public bool charge_indicator { get; set; }
		public string allowance_charge_reason { get; set; }
		public string USEJSON_amount { get; set; }
		public string base_amount { get; set; }
	}

	public class PaymentForm
	{
		public string payment_form_id { get; set; }
		public string payment_method_id { get; set; }
		public string payment_due_date { get; set; }
		public string duration_measure { get; set; }
	}

	public class LegalMonetaryTotals
	{
		public string line_extension_amount { get; set; }
		public string tax_exclusive_amount { get; set; }
		public string tax_inclusive_amount { get; set; }
		public string allowance_total_amount { get; set; }
		public string charge_total_amount { get; set; }
		public string payable_amount { get; set; }
	}
}
