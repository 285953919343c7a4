namespace KApplication3
{
	/// <summary>
	/// Buyer of a Colombian "Syncro" document (FacturaColombiaSyncro.customer).
	/// </summary>
	public class Customer3
	{
		public long identification_number { get; set; }
		public int USEJSON_dv { get; set; }
		public string USEJSON_name { get; set; }
		public string USEJSON_phone { get; set; }
		public string USEJSON_address { get; set; }
		public string USEJSON_email { get; set; }
		public string merchant_registration { get; set; }
		public int type_document_identification_id { get; set; }
		public int type_organization_id { get; set; }
		public int type_liability_id { get; set; }
		public int type_regime_id { get; set; }
		public int municipality_id { get; set; }
	}

	/// <summary>
	/// Seller of a support document (FacturaColombiaSyncro.seller): the buyer's fields and a postal
	/// zone.
	/// </summary>
	public class CustomerSeller3 : Customer3
	{
		public int postal_zone_code { get; set; }
	}
}
