/*
 * Property-only classes with no behavior form one nested document: PanamaDocumentExtra holds a
 * single FiscalDocExtra. That FiscalDocExtra carries header and customer strings, plus lists of
 * items, additional info and payments, and one discount.
 */
using System.Collections.Generic;

namespace DorriNix
{
	public class PanamaDocumentExtra
	{
		public FiscalDocExtra USEJSON_fiscalDoc { get; set; }
	}

	/// <summary>
	/// An id/value pair; FiscalDocExtra holds a list of these.
	/// </summary>
	public class PanAddInfoExtra
	{
		public int USEJSON_id { get; set; }
		public string USEJSON_value { get; set; }
	}

	/// <summary>
	/// The percentage and the amount are strings here, as are an item's dperc and damt and a
	/// payment's amt.
	/// </summary>
	public class PanDiscountExtra
	{
		public string USEJSON_perc { get; set; }
		public string USEJSON_amt { get; set; }
	}

	/// <summary>
	/// Most properties carry the USEJSON_ prefix; companyLicCod and invoiceNumber do not.
	/// </summary>
	public class FiscalDocExtra
	{
		public string companyLicCod { get; set; }
		public string USEJSON_branchCod { get; set; }
		public string USEJSON_posCod { get; set; }
		public string USEJSON_docType { get; set; }
		public string USEJSON_docNumber { get; set; }
		public string USEJSON_customerName { get; set; }
		public string USEJSON_customerRUC { get; set; }
		public string USEJSON_customerDV { get; set; }
		public string USEJSON_customerType { get; set; }
		public string USEJSON_tipoClienteFE { get; set; }
		public string USEJSON_tipoContribuyente { get; set; }
		public string USEJSON_customerAddress { get; set; }
		public string USEJSON_email { get; set; }
		public string invoiceNumber { get; set; }
		public Fepa USEJSON_fepa { get; set; }
		public List<PanAddInfoExtra> USEJSON_addInfo { get; set; }
		public List<PanItemExtra> USEJSON_items { get; set; }
		public PanDiscountExtra USEJSON_discount { get; set; }
		public List<PanPaymentExtra> USEJSON_payments { get; set; }
	}

	/// <summary>
	/// qty and price are decimal, but tax and the per-item discount fields are strings.
	/// </summary>
	public class PanItemExtra
	{
		public int USEJSON_id { get; set; }
		public decimal USEJSON_qty { get; set; }
		public decimal USEJSON_price { get; set; }
		public string USEJSON_code { get; set; }
		public string USEJSON_desc { get; set; }
		public string USEJSON_tax { get; set; }
		public string dperc { get; set; }
		public string damt { get; set; }
		public string cat1Code { get; set; }
	}

	public class PanPaymentExtra
	{
		public int USEJSON_id { get; set; }
		public string USEJSON_desc1 { get; set; }
		public string USEJSON_type { get; set; }
		public string amt { get; set; }
	}

}
