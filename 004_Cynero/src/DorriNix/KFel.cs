/*
 * Internal holders, with public fields and no logic, for header, customer, item, payment, totals
 * and tax values. ItemData links to TaxEntry through its Taxes list, and the other types stand
 * alone. Strings and lists that are never set are null, and numeric and bool fields read zero or
 * false.
 */
using System.Collections.Generic;

namespace DorriNix
{
    internal class HeaderData
    {
        public string DocTypeName;

        public string OperationTypeCode;

        public string DocumentTypeCode;

        /// <summary>
        /// ResolutionNumber is a string here, unlike the long resolution_number of the JSON types,
        /// so copying it into them requires a parse.
        /// </summary>
        public string ResolutionNumber;

        public long ConsecutiveNumber;

        public string IssueDate;

        public string IssueTime;

        public string CurrencyCode;

        public string InvoicePeriodStartDate;

        public string InvoicePeriodEndDate;

        public string InvoicePeriodStartTime;

        public string InvoicePeriodEndTime;

        public string BillingReferenceNumber;

        public string BillingReferenceUuid;

        public string BillingReferenceIssueDate;

        public string Prefix;
    }

    internal class CustomerData
    {
        public long IdentificationNumber;

        /// <summary>
        /// DV and VerificationDigit are both strings, and nothing here keeps them in step.
        /// </summary>
        public string DV;

        public string Name;

        /// <summary>
        /// Phone is a string, while CCustomer and CCustomer2 store USEJSON_phone as a long.
        /// </summary>
        public string Phone;

        public string Address;

        public string Email;

        public string MerchantRegistration;

        public string IdentificationTypeCode;

        public string LanguageCode;

        public int OrganizationTypeCode;

        public string CountryCode;

        public string LiabilityTypeCode;

        public string RegimeTypeCode;

        public string MunicipalityCode;

        public string CityName { get; internal set; }

        public string PostalZone { get; internal set; }

        public string DepartmentName { get; internal set; }

        public string DepartmentCode { get; internal set; }

        public string CountryName { get; internal set; }

        public string OrganizationType { get; internal set; }

        public string ContactName { get; internal set; }

        public string FirstName { get; internal set; }

        public string TaxLevelCode { get; internal set; }

        public string TaxLevelListName { get; internal set; }

        public string CorporateRegistration { get; internal set; }

        public string VerificationDigit { get; internal set; }

        public bool IsConsumidorFinal;
    }

    internal class ItemData
    {
        public string Code;

        public string Description;

        public string UnitMeasureCode;

        public decimal Quantity;

        public decimal UnitPrice;

        public decimal Discount;

        /// <summary>
        /// Taxes is null until assigned, so code that walks an item's taxes must allow for a
        /// missing list.
        /// </summary>
        public List<TaxEntry> Taxes;
    }

    internal class PaymentData
    {
        public string TipoPagoName;

        public string PaymentFormCode;

        public string PaymentMethodCode;

        public string Description;

        public decimal Amount;

        public string DurationMeasure;

        public string PaymentDueDate;
    }

    /// <summary>
    /// All three totals are decimal and start at zero.
    /// </summary>
    internal class TotalsData
    {
        public decimal SendTotal;

        public decimal ValorSubtotal;

        public decimal TotalPago;
    }

    /// <summary>
    /// Percent and FixedAmount are both decimal, and IsPerUnit is a separate flag. Nothing here
    /// stops both amounts from being set at once.
    /// </summary>
    internal class TaxEntry
    {
        public string SchemeId;

        public string SchemeName;

        public decimal Percent;

        public decimal FixedAmount;

        public bool IsPerUnit;
    }

}
