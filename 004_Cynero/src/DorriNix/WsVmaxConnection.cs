/*
 * Plain data classes with no behaviour beyond holding values; every member is an auto property or
 * a property over a private field. A PanamaDocument wraps one FiscalDoc, which in turn holds lists
 * of PanItem, PanPayment, PanAddInfo and Trailer plus a single Fepa and PanDiscount.
 * PanamaDocumentResult carries a PanamaSubDocument and a list of ProcessResult. The Cierre types
 * form request and result pairs where a root object nests a body and, for results, a status
 * object. TFHKARoot groups a TFHKAPayData with an invoice and printable lines.
 */
using System;
using System.Collections.Generic;


namespace DorriNix
{
	// Classes for PANAMA Device
    public class PanamaDocument
    {
        /// <summary>
        /// Null until assigned, so code reading a PanamaDocument must check it before touching any
        /// FiscalDoc member.
        /// </summary>
        public FiscalDoc USEJSON_fiscalDoc { get; set; }
    }

    /// <summary>
    /// Same id and value shape as Trailer, but a separate type, so a list of one cannot hold the
    /// other.
    /// </summary>
    public class PanAddInfo
    {
        public int USEJSON_id { get; set; }
		public string USEJSON_value { get; set; }
    }

    /// <summary>
    /// The percentage is kept as a string while the amount is a decimal, so any arithmetic on the
    /// percentage needs parsing first.
    /// </summary>
    public class PanDiscount
    {
		public string USEJSON_perc { get; set; }
		public decimal USEJSON_amt { get; set; }
    }

    public class Fepa
    {
        public string destCountry { get; set; }
    }
    
    /// <summary>
    /// Every list and nested object here starts as null; callers must create each list before
    /// adding items to it.
    /// </summary>
    public class FiscalDoc
    {
        public string companyLicCod { get; set; } 
		public string USEJSON_branchCod { get; set; }
		public string USEJSON_posCod { get; set; }
		public string USEJSON_docType { get; set; }
		public string USEJSON_docNumber { get; set; }

		public string USEJSON_customerName { get; set; }
		public string USEJSON_customerRUC { get; set; }
		public string USEJSON_customerType { get; set; }
		public string USEJSON_customerAddress { get; set; }
		public string USEJSON_email { get; set; }

		public string invoiceNumber { get; set; }
		public string invoiceNumberRefDate { get; set; }
        public Fepa USEJSON_fepa { get; set; }
		public List<PanAddInfo> USEJSON_addInfo { get; set; }
		public List<PanItem> USEJSON_items { get; set; }
		public PanDiscount USEJSON_discount { get; set; }
        public List<PanPayment> USEJSON_payments { get; set; }
		public List<Trailer> trailer { get; set; }
    }

    /// <summary>
    /// Tax is an int while quantity, price and both discount fields are decimals; dperc and
    /// DiscountAmount are independent values and neither is computed from the other here.
    /// </summary>
    public class PanItem
    {
		public int USEJSON_id { get; set; }
		public decimal USEJSON_qty { get; set; }
		public decimal USEJSON_price { get; set; }
		public string USEJSON_code { get; set; }
		public string USEJSON_desc { get; set; }
		public int USEJSON_tax { get; set; }
		public decimal dperc { get; set; }
		public decimal DiscountAmount { get; set; }
		public string cat1Code { get; set; }
    }

    public class PanPayment
    {
        public string USEJSON_desc1 { get; set; }
		public string USEJSON_type { get; set; }
		public decimal Amount { get; set; }
	 }

    public class Trailer
    {
        public int USEJSON_id { get; set; }
		public string USEJSON_value { get; set; }
    }

    //Website results
    public class PanamaSubDocument
    {
        public string cufe { get; set; }
        public string xml { get; set; }
    }

    public class PanamaXMLDocumentResult
    {
        public string xml_data { get; set; }
        public string source_id { get; set; }
        public int source { get; set; }
	}

    /// <summary>
    /// When fields are left unset, every bool reads false and authDate reads DateTime.MinValue, so
    /// an unfilled result looks invalid and unauthorized rather than missing.
    /// </summary>
    public class PanamaDocumentResult
    {
        public bool valido { get; set; }
        public string ruc { get; set; }
        public string dv { get; set; }
        public string razonSocial { get; set; }

        /// <summary>
        /// These strings are separate from ruc, dv and razonSocial above; nothing in this class
        /// copies values between the two sets.
        /// </summary>
        public string dRucField { get; set; }
        public string dDVField { get; set; }
        public string dNombField { get; set; }
        /// <summary>
        /// The nested document has its own cufe and xml, independent of the top-level cufe and xml
        /// on this result.
        /// </summary>
        public PanamaSubDocument document { get; set; }
        public string feNumber { get; set; }
        public string cufe { get; set; }
        public string xml { get; set; }
        public string xmlFeSigned { get; set; }
        public bool authorized { get; set; }
        public string confirmationNbr { get; set; }
        public bool sentToDgi { get; set; }
        public bool received { get; set; }
        public bool accepted { get; set; }
        public string dgiResp { get; set; }
        public string qrContent { get; set; }
        public string qrB64 { get; set; }
        public string dgiErrMsg { get; set; }
        public string authNumber { get; set; }
        public DateTime authDate { get; set; }

        /// <summary>
        /// Null unless filled, so iterating it needs a null check first.
        /// </summary>
        public List<ProcessResult> gResProcField { get; set; }

        public string tipoRuc { get; set; }
    }

    public class ProcessResult
    {
        public string dCodResField { get; set; }
        public string dMsgResField { get; set; }
    }

    /*--Cierre Parcial Cuenta Token BODY */
    public class CierreTokenBody
    {
        public CierreTokenDevice device { get; set; }
        public string group_id { get; set; }
    }

    public class CierreTokenDevice
    {
        public string id { get; set; }
    }

    /// <summary>
    /// Body is a property over an explicit private field and behaves like an auto property.
    /// </summary>
    public class CierreTokenRoot
    {
        private CierreTokenBody body;
        public CierreTokenBody Body
        {
            get { return body; }
            set { body = value; }
        }
        public string USEJSON_message { get; set; }
    }
    /* --End-- */

    /*--Cierre Parcial Cuenta Token RESULT */
    public class CierreTokenResult
    {
        /// <summary>
        /// The status and body are separate objects; either can be null independently of the other.
        /// </summary>
        public CierreTokenResultStatus USEJSON_status { get; set; }
        private CierreTokenResultBody  Body;
        public CierreTokenResultBody ResultBody
        {
            get { return Body; }
            set { Body = value; }
        }
    }

    public class CierreTokenResultBody
    {
        public string USEJSON_status { get; set; }
        public string token { get; set; }
        public DateTime opened_date { get; set; }
    }

    public class CierreTokenResultStatus
    {
        public string USEJSON_code { get; set; }
        /// <summary>
        /// Text reads and writes the private field Message; there is no other way to reach that
        /// field.
        /// </summary>
        private string Message;
        public string Text
        {
            get { return Message; }
            set { Message = value; }
        }
    }
    /* --End-- */

    /* Cierre parcial cuenta QR body */
    public class CierreQRBody
    {
        public CierreQRChargeAmount charge_amount { get; set; }
    }

    /// <summary>
    /// Five independent decimals; nothing here checks that USEJSON_total equals sub_total plus tax
    /// and tip minus discount.
    /// </summary>
    public class CierreQRChargeAmount
    {
        public decimal sub_total {  get; set; }
        public decimal USEJSON_tax { get; set; }
        public decimal tip { get; set; }
        public decimal USEJSON_discount { get; set; }
        public decimal USEJSON_total { get; set; }
    }
    public class CierreQRRoot
    {
        private CierreQRBody BodyTf;
        public CierreQRBody Body
        {
            get { return BodyTf; }
            set { BodyTf = value; }
        }
    }
    /* --End-- */

    /* --Cierre parcial cuenta QR RESULT-- */
    public class CierreQRResultBody
    {
        public string transactionId { get; set; }
        public string hash { get; set; }
        public string USEJSON_status { get; set; }
    }

    /// <summary>
    /// Same status-plus-body shape as CierreTokenResult, but the body type is CierreQRResultBody.
    /// </summary>
    public class CierreQRResult
    {
        public CierreQRResultStatus USEJSON_status { get; set; }
        private CierreQRResultBody Body;
        public CierreQRResultBody ResultBody
        {
            get { return Body; }
            set { Body = value;  }
        }
    }

    public class CierreQRResultStatus
    {
        public string USEJSON_code { get; set; }
        private string Message;
        public string Text
        {
            get { return Message; }
            set { Message = value;  }
        }
    }
    /* --End-- */

    // -- TFA Results classes --
    public class TFHKAPayData
    {
        public string USEJSON_value1 { get; set; }
        public string USEJSON_value2 { get; set; }
        public string USEJSON_value3 { get; set; }
    }

    public class TFHKAResult
    {
        public string USEJSON_code { get; set; }
        public string USEJSON_message { get; set; }
    }

    /// <summary>
    /// USEJSON_data, invoice and linesPrint are null until assigned.
    /// </summary>
    public class TFHKARoot
    {
        public string USEJSON_type { get; set; }
        public TFHKAPayData USEJSON_data { get; set; }
        public TFHKAInvoice invoice { get; set; }
        public List<string> linesPrint { get; set; }
    }
    /* ----------- */


    // -- TFA Auxiliar Classes --- //
    public class TFHKAClient
    {
        /// <summary>
        /// UbiCode stores its value in foreingCode, separate from codeUbi, so setting one leaves
        /// the other unchanged.
        /// </summary>
        public string codeUbi { get; set; }
        private string foreingCode;
        public string UbiCode
        {
            get { return foreingCode; }
            set { foreingCode = value; }
        }
        public string dv { get; set; }
        /// <summary>
        /// DvValue stores its value in rifId and is independent of dv; assigning dv does not change
        /// DvValue.
        /// </summary>
        private string rifId;
        public string DvValue
        {
            get { return rifId; }
            set { rifId = value; }
        }
        public string rucID { get; set; }
        public string country { get; set; }
        public string countryForeign { get; set; }
        public string socialReason { get; set; }
        public string USEJSON_phone { get; set; }
        public string USEJSON_type { get; set; }
        public string typeContributor { get; set; }
        public string typeId { get; set; }
    }

    public class TFHKAGlobalDiscount
    {
        /// <summary>
        /// DiscountRate reads and writes the field named description; the amount beside it is held
        /// as a string.
        /// </summary>
        private string description;
        public string DiscountRate
        {
            get { return description; }
            set { description = value; }
        }
        public string amount { get; set; }
    }
    // ---- //
}
