/*
 * Classes for XmlSerializer that make up one document under a root element named Root, with
 * header, seller, buyer, items, totals, payments and extra information nested as elements. Element
 * names come from property names, spelling included, so renaming a property changes the XML.
 * DigiInfo and DigiCode hold Name and Value as attributes, and lists marked XmlElement are written
 * as repeated elements straight under their parent with no wrapper. Most amounts are strings
 * formatted by whoever fills them; DigiTotalTax is the exception, with decimal amounts. DigiLogin
 * stands apart and holds only credentials.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace KApplications
{
    // Digifact electronic document (Panama and Dominican Republic), written with XmlSerializer.

    [XmlRoot("Root")]
    public class DigiPanamaBase
    {
        public string Version { get; set; }
        public string CountryCode { get; set; }
        public DigiHeader Header { get; set; }
        public DigiSeller Seller { get; set; }
        public DigiBuyer Buyer { get; set; }
        public DigiItems Items { get; set; }
        public DigiRealTotals Totals { get; set; }
        public DigiPayments Payments { get; set; }
        public DigiAdditionalDocumentInfo AdditionalDocumentInfo { get; set; }
    }

    public class DigiInfo
    {
        /// <summary>
        /// Attributes, so one entry is written as an empty Info element carrying both, e.g. Name
        /// "X" and Value "1".
        /// </summary>
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Value { get; set; }
    }

    public class DigiCode
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Value { get; set; }
    }

    public class DigiHeader
    {
        public string DocType { get; set; }
        public string IssuedDateTime { get; set; }
        /// <summary>
        /// An int, so it is always written, as 0 when unset, unlike the string and object
        /// properties, which are left out when null.
        /// </summary>
        public int AdditionalIssueType { get; set; }
        public DigiAdditionalIssueDocInfo AdditionalIssueDocInfo { get; set; }
    }

    public class DigiAdditionalIssueDocInfo
    {
        /// <summary>
        /// Each list item becomes its own Info element directly under AdditionalIssueDocInfo; a
        /// null or empty list writes no Info at all.
        /// </summary>
        [XmlElement("Info")] public List<DigiInfo> Info { get; set; }
    }

    public class DigiSeller
    {
        public string TaxID { get; set; }
        public string TaxIDType { get; set; }
        public DigiTaxIDAdditionalInfo TaxIDAdditionalInfo { get; set; }
        public string Name { get; set; }
        public DigiContact Contact { get; set; }
        /// <summary>
        /// The seller's address sits inside BranchInfo, while the buyer has AddressInfo directly.
        /// </summary>
        public DigiBranchInfo BranchInfo { get; set; }
        public DigiAdditionlInfo AdditionlInfo { get; set; }
    }

    public class DigiBuyer
    {
        public string TaxID { get; set; }
        public string TaxIDType { get; set; }
        public DigiTaxIDAdditionalInfo TaxIDAdditionalInfo { get; set; }
        public string Name { get; set; }
        public DigiAddressInfo AddressInfo { get; set; }
        public DigiContact Contact { get; set; }
        public DigiAdditionlInfo AdditionlInfo { get; set; }
    }

    public class DigiTaxIDAdditionalInfo
    {
        [XmlElement("Info")] public List<DigiInfo> Info { get; set; }
    }

    public class DigiAdditionlInfo
    {
        /// <summary>
        /// A single DigiInfo, not a list, so this element carries only one Name and Value pair.
        /// </summary>
        public DigiInfo Info { get; set; }
    }

    public class DigiBranchInfo
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public DigiAddressInfo AddressInfo { get; set; }
        public DigiAdditionalBranchInfo AdditionalBranchInfo { get; set; }
    }

    public class DigiAdditionalBranchInfo
    {
        [XmlElement("Info")] public List<DigiInfo> Info { get; set; }
    }

    public class DigiAddressInfo
    {
        public string Address { get; set; }
        public string City { get; set; }
        public string District { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
    }

    public class DigiContact
    {
        public DigiEmailList EmailList { get; set; }
        public DigiPhoneList PhoneList { get; set; }
    }

    public class DigiEmailList
    {
        public string Email { get; set; }
    }

    public class DigiPhoneList
    {
        public string Phone { get; set; }
    }

    public class DigiItems
    {
        /// <summary>
        /// Written as one Items element holding one Item element per list entry.
        /// </summary>
        [XmlElement("Item")] public List<DigiXmlItem> Item { get; set; }
    }

    public class DigiXmlItem
    {
        public string Type { get; set; }
        public DigiCodes Codes { get; set; }
        public string Description { get; set; }
        public string Qty { get; set; }
        public string UnitOfMeasure { get; set; }
        public string Price { get; set; }
        public DigiDiscounts Discounts { get; set; }
        public DigiTaxes Taxes { get; set; }
        public DigiItemAdditionalInfo AdditionalInfo { get; set; }
        public DigiItemTotals Totals { get; set; }
    }

    public class DigiCodes
    {
        [XmlElement("Code")] public List<DigiCode> Code { get; set; }
    }

    public class DigiDiscounts
    {
        /// <summary>
        /// Holds one discount, so an item carries at most one; Taxes likewise holds a single tax.
        /// </summary>
        public DigiItemDiscount Discount { get; set; }
    }

    public class DigiItemDiscount
    {
        public string Code { get; set; }
        public string Amount { get; set; }
    }

    public class DigiTaxes
    {
        public DigiTax Tax { get; set; }
    }

    public class DigiTax
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public string Amount { get; set; }
    }

    public class DigiItemAdditionalInfo
    {
        [XmlElement("Info")] public List<DigiInfo> Info { get; set; }
    }

    public class DigiItemTotals
    {
        public string TotalBTaxes { get; set; }
        public string TotalWTaxes { get; set; }
        public string SpecificTotal { get; set; }
        public string TotalItem { get; set; }
    }

    public class DigiRealTotals
    {
        public string QtyItems { get; set; }
        public string TotalTaxableAmount { get; set; }
        public DigiTotalTaxes TotalTaxes { get; set; }
        public DigiTotalDiscounts TotalDiscounts { get; set; }
        public DigiGrandTotal GrandTotal { get; set; }
    }

    public class DigiTotalTaxes
    {
        [XmlElement("TotalTax")] public List<DigiTotalTax> TotalTax { get; set; }
    }

    public class DigiTotalTax
    {
        public string Code { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Decimals, which XmlSerializer writes in invariant form with a period and the value's own
        /// scale, so 12.50m becomes 12.50, whereas Rate stays the string it was filled with.
        /// </summary>
        public decimal TaxableAmount { get; set; }
        public string Rate { get; set; }
        public decimal Amount { get; set; }
    }

    public class DigiTotalDiscounts
    {
        /// <summary>
        /// A single discount for the whole document.
        /// </summary>
        public DigiDiscount Discount { get; set; }
    }

    public class DigiDiscount
    {
        public string Amount { get; set; }
        public string Description { get; set; }
    }

    public class DigiGrandTotal
    {
        public string TotalBTaxes { get; set; }
        public string TotalWTaxes { get; set; }
        public string TotalBDiscounts { get; set; }
        public string TotalWDiscounts { get; set; }
        public string InvoiceTotal { get; set; }
    }

    public class DigiPayments
    {
        /// <summary>
        /// One Payment element per list item, repeated straight under Payments.
        /// </summary>
        [XmlElement("Payment")] public List<DigiPayment> Payment { get; set; }
    }

    public class DigiPayment
    {
        public string Code { get; set; }
        public string Type { get; set; }
        public string Description { get; set; }
        public string Amount { get; set; }
    }

    public class DigiAdditionalDocumentInfo
    {
        public DigiAdditionalInfo AdditionalInfo { get; set; }
    }

    public class DigiAdditionalInfo
    {
        /// <summary>
        /// AditionalInfo and AditionalData are siblings under AdditionalInfo, each left out when
        /// null.
        /// </summary>
        public DigiAditionalInfo AditionalInfo { get; set; }
        public DigiAditionalData AditionalData { get; set; }
    }

    public class DigiAditionalInfo
    {
        [XmlElement("Info")] public List<DigiInfo> Info { get; set; }
    }

    public class DigiAditionalData
    {
        [XmlElement("Data")] public List<DigiAditionalDataData> Data { get; set; }
    }

    public class DigiAditionalDataData
    {
        [XmlAttribute] public string Name { get; set; }
        /// <summary>
        /// Written as a Data element with a Name attribute and its Info entries as child elements.
        /// </summary>
        [XmlElement("Info")] public List<DigiInfo> Info { get; set; }
    }

    /// <summary>Login request of the Digifact REST service.</summary>
    public class DigiLogin
    {
        public string USEJSON_Username { get; set; }
        public string USEJSON_Password { get; set; }
    }
}
