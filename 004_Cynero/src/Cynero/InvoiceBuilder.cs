/*
 * Builds an electronic sales invoice, credit note or debit note as UBL 2.1 XML for the DIAN, then
 * signs, zips and submits it and returns the authorization and CUFE/CUDE taken from the response.
 * A caller opens a document with PopulateHeader, appends lines with AddItem and payments with
 * AddPayment, calls SetGlobalDiscount to fix the subtotal and any header discount, and finishes
 * with CloseDocument, which copies supplier settings into the public fields and runs BuildUbl. All
 * working state sits in private fields that ResetState recreates. Most totals are recomputed from
 * the item list with the same gross-minus-clamped-discount arithmetic and two-decimal
 * away-from-zero rounding. BuildUbl appends elements in a fixed order: extensions, header values,
 * period and references, parties, payment, allowance, tax totals, monetary totals, then lines.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
namespace Cynero {
	/// <summary>
	/// One instance holds one document at a time. The public fields carry supplier, software and
	/// resolution settings, and CloseDocument overwrites all of them except Prefix from its own
	/// arguments before building. Values assigned to them directly beforehand are therefore
	/// replaced. Prefix is set by PopulateHeader and reconciled with the header prefix by
	/// ValidatePrefix.
	/// </summary>
	public class InvoiceBuilder {

			/// <summary>
			/// Replaced wholesale by PopulateHeader. It holds the document and operation type
			/// codes, issue date and time, consecutive number, prefix, invoice period and billing
			/// reference that BuildUbl and the file-name builders read.
			/// </summary>
			private DorriNix.HeaderData headerData;
			private DorriNix.CustomerData customerData;
			/// <summary>
			/// ValorSubtotal and SendTotal are written only by SetGlobalDiscount, and TotalPago
			/// only accumulates in AddPayment. GetPayableAmount, ComputeCufe, AddGlobalAllowance
			/// and AddLegalMonetaryTotal read ValorSubtotal, so it must be set after the last
			/// AddItem.
			/// </summary>
			private DorriNix.TotalsData totalsData;
			/// <summary>
			/// Insertion order is kept, and the position plus one becomes each line's cbc:ID in
			/// AddLines.
			/// </summary>
			private System.Collections.Generic.List<DorriNix.ItemData> itemList;
			/// <summary>
			/// Every call to AddPayment appends here, but AddPaymentMeans writes only the entry at
			/// index 0 into the XML.
			/// </summary>
			private System.Collections.Generic.List<DorriNix.PaymentData> paymentList;
			/// <summary>
			/// Filled by CloseDocument from the notes argument. Entries are written only for
			/// invoices, after the fixed notes. The list is not cleared between CloseDocument
			/// calls; only ResetState clears it.
			/// </summary>
			private System.Collections.Generic.List<string> noteList;
			/// <summary>
			/// Stored already rounded to two decimals, and 0 when the raw value was not positive.
			/// Every consumer caps it at the subtotal before use.
			/// </summary>
			private decimal globalDiscount;
			private string discountReason;
			/// <summary>
			/// When true, AddTaxTotals, GetTaxTotalForScheme and GetTotalTax lower each line's tax
			/// base by its proportional share of the header discount. AddLineTaxTotals always uses
			/// the unreduced line net.
			/// </summary>
			private bool discountAffectsLines;
			/// <summary>
			/// Set to "2" for testing and "1" otherwise in CloseDocument. It feeds
			/// ProfileExecutionID, the UUID schemeID attribute and the last segment of the CUFE
			/// input. Where it is empty, "2" is used.
			/// </summary>
			public string EnvironmentCode;
			public string SupplierId;
			public string SoftwareId;
			public string SoftwarePin;
			public string TechnicalKey;
			public string BranchCode;
			/// <summary>
			/// CloseDocument assigns the certificatePath argument to this field and the
			/// certificatePassword argument to BillingReferenceIssueDate.
			/// </summary>
			public string BillingReferences;
			public string BillingReferenceIssueDate;
			public string ResolutionNumber;
			public string ResolutionStartDate;
			public string ResolutionEndDate;
			public string RangeFrom;
			public string RangeTo;
			public string PartyName;
			public string RegistrationName;
			public string MunicipalityCode;
			public string DepartmentName;
			public string CityName;
			public string AddressLine;
			public string CountryCode;
			public string DepartmentCode;
			public string PostalZone;
			public string CountryName;
			/// <summary>
			/// PopulateHeader sets this and headerData.Prefix together. ValidatePrefix fills either
			/// one from the other and throws when both are present and differ. BuildSupplierParty
			/// writes this value as the CorporateRegistrationScheme ID.
			/// </summary>
			public string Prefix;
			public string IndustryCode;
			public string TaxLevelCode;
			public string CorporateRegistrationName;
			public string ContactName;
			public string Telephone;
			public string ElectronicMail;

			/// <summary>
			/// Looked up case-insensitively by ResolveSchemeName with an already normalized ID. For
			/// example "1" normalizes to "01" and resolves to "IVA", and "34" resolves to "IBUA".
			/// </summary>
			private static readonly System.Collections.Generic.Dictionary<string, string> SchemeNames = BuildSchemeNames();

			/// <summary>
			/// Maps alphabetic tax abbreviations to numeric scheme IDs, so NormalizeSchemeId turns
			/// "ibua" into "34". Two keys map to "36". Lookup ignores case.
			/// </summary>
			private static System.Collections.Generic.Dictionary<string, string> BuildSchemeAliases()
			{
				var dict = new System.Collections.Generic.Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
				dict["IBUA"] = "34";
				dict["ICUI"] = "35";
				dict["ICL"] = "32";
				dict["INPP"] = "33";
				dict["ADV"] = "36";
				dict["ADAL"] = "36"; // Alias legacy de ADV
				return dict;
			}

			/// <summary>
			/// Static initializers run in textual order, so SchemeNames is built before this one.
			/// Neither builder reads the other table, so the order has no effect.
			/// </summary>
			private static readonly System.Collections.Generic.Dictionary<string, string> SchemeAliases = BuildSchemeAliases();

			/// <summary>
			/// Keys are in the form NormalizeSchemeId produces: two-digit numeric codes or
			/// upper-case letter codes. Numeric IDs with three or more digits, or with a sign, have
			/// no entry.
			/// </summary>
			private static System.Collections.Generic.Dictionary<string, string> BuildSchemeNames()
			{
				var dict = new System.Collections.Generic.Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
				dict["01"] = "IVA";
				dict["02"] = "IC";
				dict["03"] = "ICA";
				dict["04"] = "INC";
				dict["05"] = "ReteIVA";
				dict["06"] = "ReteFuente";
				dict["07"] = "ReteICA";
				dict["08"] = "INC Bolsas";
				dict["20"] = "FtoHorticultura";
				dict["21"] = "Timber";
				dict["22"] = "Tasa Rec. Naturales";
				dict["23"] = "Tasa Contributiva";
				dict["24"] = "Sobretasa Bomberil";
				dict["25"] = "Sobretasa Gasolina";
				dict["26"] = "Tasa Aprovechamiento Minerales";
				dict["ZZ"] = "Otro Tributo";
				dict["ZA"] = "IVA e INC";
				dict["32"] = "ICL";
				dict["33"] = "INPP";
				dict["34"] = "IBUA";
				dict["35"] = "ICUI";
				dict["36"] = "ADV";
				return dict;
			}

			/// <summary>
			/// Null or empty input is returned unchanged, and whitespace-only input becomes "".
			/// Text that parses as an integer is returned trimmed, with one left zero added only
			/// when it is a single character: " 5 " gives "05", "34" stays "34", and "007" and "+5"
			/// stay as written. Any other text is looked up in SchemeAliases and otherwise
			/// upper-cased: "icui" gives "35" and "zz" gives "ZZ".
			/// </summary>
			private static string NormalizeSchemeId(string id)
			{
				if (string.IsNullOrEmpty(id))
					return id;
				var raw = id.Trim();
				if (raw.Length == 0)
					return raw;

				int val;
				if (int.TryParse(raw, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out val))
				{
					// DIAN scheme IDs numéricos: asegurar 2 dígitos (ej. 1 -> 01, 34 -> 34)
					// Si ya viene con 3+ dígitos, no forzamos (DIAN valida contra catálogo).
					if (val >= 0 && val <= 9 && raw.Length == 1)
						return "0" + raw;
					return raw;
				}

				string mapped;
				if (SchemeAliases.TryGetValue(raw, out mapped))
					return mapped;
				// The upper-casing matters for the XML output rather than the lookup, because both
				// dictionaries already compare without regard to case.
				return raw.ToUpperInvariant();
			}

			/// <summary>
			/// An explicit non-empty name always wins. Otherwise the normalized ID is looked up in
			/// SchemeNames, and an unknown ID is returned in normalized form. ("34", null) gives
			/// "IBUA" and ("99", null) gives "99".
			/// </summary>
			private static string ResolveSchemeName(string schemeId, string schemeName)
			{
				if (!string.IsNullOrEmpty(schemeName))
					return schemeName;
				string mapped;
				if (!string.IsNullOrEmpty(schemeId) && SchemeNames.TryGetValue(NormalizeSchemeId(schemeId), out mapped))
					return mapped;
				// NormalizeSchemeId returns null only for null input, so "Impuesto" appears only
				// when schemeId is null; an empty schemeId yields "".
				return NormalizeSchemeId(schemeId) ?? "Impuesto";
			}

			/// <summary>
			/// Starting from ResetState guarantees that every list and data object exists, so
			/// callers may use AddItem or AddPayment without first calling PopulateHeader.
			/// </summary>
			internal InvoiceBuilder()
			{
				ResetState();
			}

			/// <summary>
			/// Discards the header, customer, totals, lines, payments, notes and discount. The
			/// public supplier fields, including Prefix, are left as they were.
			/// </summary>
			internal void ResetState()
			{
				headerData = new DorriNix.HeaderData();
				customerData = new DorriNix.CustomerData();
				totalsData = new DorriNix.TotalsData();
				itemList = new System.Collections.Generic.List<DorriNix.ItemData>();
				paymentList = new System.Collections.Generic.List<DorriNix.PaymentData>();
				noteList = new System.Collections.Generic.List<string>();
				globalDiscount = 0m;
				discountReason = null;
				discountAffectsLines = false;
			}

			/// <summary>
			/// Opens a document by rebuilding headerData and customerData from the arguments. The
			/// document and operation codes are chosen from substrings of docTypeName,
			/// final-consumer defaults are applied, and placeholders are put in for missing
			/// customer data. totalsData, items and payments are not touched, so previously added
			/// lines survive a second call. Some arguments are accepted without being read in this
			/// method.
			/// </summary>
			internal void PopulateHeader(string docTypeName, string customerName, string customerId, string customerAccountId, string billingReference, string billingReferenceIssueDate, string reason, string invoiceId, string customerCity, bool isTaxExempt, bool isIndependent, bool isFinalConsumer, bool isLegalEntity, bool isVatResponsible, decimal nonTaxableAmount, string issuedOn, string issuedAt, string billingReferenceUuid, string customerPhone, string customerAddress, string customerEmail, string customerMunicipalityCode, string resolutionNumber, string prefix, bool showCreditSpecialElements)
			{
				// Replacing null with empty keeps the later long.TryParse and Replace calls from
				// failing on null.
				if (invoiceId == null)
					invoiceId = string.Empty;

				if (customerId == null)
					customerId = string.Empty;

				// Normalizar cuenta vacía explícita ("00")
				if (customerAccountId == "00")
					customerAccountId = string.Empty;

				headerData = new DorriNix.HeaderData();
				headerData.DocTypeName = docTypeName;
				headerData.ResolutionNumber = resolutionNumber;

				string numericPart = invoiceId;
				long consecutive;
				// A non-numeric invoiceId such as "A123" gives consecutive 0. Leading zeros are
				// lost, so "000123" becomes 123, which later prints as "123" in GetDocumentNumber.
				if (!long.TryParse(numericPart, out consecutive))
					consecutive = 0;

				headerData.ConsecutiveNumber = consecutive;

				// Upper-casing makes the substring checks ignore case, so "nota_credito_x" still
				// counts as a credit note.
				string docTypeNameUpper = docTypeName == null ? string.Empty : docTypeName.ToUpperInvariant();

				string operationTypeCode = "10";
				string documentTypeCode = "01";

				// Credit notes get document code "91". The operation code is "22" when the special
				// flag is set or no billing reference was given, and "20" otherwise. For example
				// "Nota_Credito" with reference "FV100" and the flag false gives 20/91. These
				// codes become the CustomizationID, so they must stay inside the set that
				// ResolveCustomizationId accepts.
				if (docTypeNameUpper.Contains("NOTA_CREDITO"))
				{
					operationTypeCode = (showCreditSpecialElements || string.IsNullOrEmpty(billingReference)) ? "22" : "20";
					documentTypeCode = "91";
				}
				else if (docTypeNameUpper.Contains("NOTA_DEBITO"))
				{
					// Debit notes mirror the credit-note rule with "32"/"30" and document code
					// "92".
					operationTypeCode = (showCreditSpecialElements || string.IsNullOrEmpty(billingReference)) ? "32" : "30";
					documentTypeCode = "92";
				}
				else
				{
					operationTypeCode = "10";
					documentTypeCode = "01";
				}

				// FAB19 hard safe: nunca mandar referencia de factura original en SPECIAL (222)
				if (showCreditSpecialElements)
				{
					billingReference = null;
					billingReferenceIssueDate = null;
					reason = null;
				}

				headerData.OperationTypeCode = operationTypeCode;
				headerData.DocumentTypeCode = documentTypeCode;

				headerData.IssueDate = issuedOn;
				headerData.IssueTime = issuedAt;

				headerData.CurrencyCode = "COP";

				// Every type name that does not contain "FACTURA", notes included, gets an
				// InvoicePeriod. It runs from the issue date and time to the last day of the same
				// month at 23:59:59.
				if (!docTypeNameUpper.Contains("FACTURA"))
					{
						headerData.InvoicePeriodStartDate = issuedOn;
						headerData.InvoicePeriodEndDate = LastDayOfMonth(issuedOn);
						headerData.InvoicePeriodStartTime = issuedAt;
						headerData.InvoicePeriodEndTime = "23:59:59";
					}

				string cuff;
				if (!string.IsNullOrEmpty(customerId))
				{
					cuff = customerId.Replace(".", string.Empty).ToUpperInvariant();
					// The ID is checked with dots removed and letters upper-cased, so "cc.123"
					// becomes "CC123" and marks the buyer as a final consumer whatever
					// isFinalConsumer said.
					if (cuff.IndexOf("CC") != -1)
						isFinalConsumer = true;
				}

				// Appending the UUID with '|' lets the split below take the number first and the
				// UUID second.
				if (!string.IsNullOrEmpty(billingReferenceUuid) && !string.IsNullOrEmpty(billingReference))
					billingReference = billingReference + "|" + billingReferenceUuid;

				string[] palted;
				// Billing reference data is set only for non-invoice types whose reference
				// contains '|', which after the step above means a UUID was supplied. A reference
				// without '|' leaves BillingReferenceNumber unset, and AddBillingReference then
				// writes nothing.
				if (!docTypeNameUpper.Contains("FACTURA") && !string.IsNullOrEmpty(billingReference) && billingReference.IndexOf("|") != -1)
				{
					// Of the pieces FenviNia.AppHelper.SplitNonEmpty returns, the first becomes
					// the referenced document number and the second its UUID. Any further pieces
					// are ignored.
					palted = FenviNia.AppHelper.SplitNonEmpty(billingReference, "|");
					headerData.BillingReferenceIssueDate = billingReferenceIssueDate;

					if (palted.Length >= 1)
						headerData.BillingReferenceNumber = palted[0];
					if (palted.Length >= 2)
						headerData.BillingReferenceUuid = palted[1];

				}


				customerData = new DorriNix.CustomerData();
				customerData.IsConsumidorFinal = isFinalConsumer;

				// Clearing the ID makes the long.TryParse below fail, so a final consumer always
				// gets the fallback identification number.
				if (isFinalConsumer)
				{
					customerId = string.Empty;
					customerAccountId = "-11";
				}

				long number;
				// Only digit-only IDs parse. Values with dots or a dash, such as "900.123.456-7",
				// also take the fallback, because the dot removal above was applied only to the
				// local copy used for the CC check.
				if (!long.TryParse(customerId, out number))
					number = 222222222222;

				customerData.IdentificationNumber = number;
				// The check digit is stored as text from FenviNia.AppHelper.ComputeCheckDigit
				// applied to the parsed or fallback number.
				customerData.DV = "" + FenviNia.AppHelper.ComputeCheckDigit(number);

				if (string.IsNullOrEmpty(customerName))
					customerName = "No definido";

				customerData.Name = customerName;

				long phone;
				// Round-tripping through long drops leading zeros and rejects any non-digit
				// characters. "0300" is stored as "300", and "+57 300" takes the fallback.
				if (!long.TryParse(customerPhone, out phone))
					phone = 9999999;

				customerData.Phone = "" + phone;

				if (string.IsNullOrEmpty(customerAddress))
					customerAddress = "No definido";

				customerData.Address = customerAddress;

				if (string.IsNullOrEmpty(customerEmail))
					customerEmail = "no@definido";

				customerData.Email = customerEmail;
				customerData.MerchantRegistration = "No tiene";

				// "13" for final consumers and "31" otherwise. BuildCustomerParty adds a
				// verification digit to the identification only when this code is "31".
				customerData.IdentificationTypeCode = (isFinalConsumer) ? "13" : "31";
				customerData.LanguageCode = "es";

				// Legal entities get organization type 1 and everyone else 2. The regime code is
				// "48" when the buyer is a legal entity or VAT responsible, else "49".
				customerData.OrganizationTypeCode = (isLegalEntity) ? 1 : 2;
				customerData.CountryCode = "CO";
				customerData.LiabilityTypeCode = "R-99-PN";
				customerData.RegimeTypeCode = (isLegalEntity || isVatResponsible) ? "48" : "49";

				if (!isFinalConsumer)
				{
					if (customerMunicipalityCode == null)
						customerMunicipalityCode = string.Empty;
					// Dashes are removed so "05-001" becomes "05001". The first two characters of
					// the trimmed code become the department code, and codes shorter than two
					// characters leave DepartmentCode unset.
					customerData.MunicipalityCode = customerMunicipalityCode.Replace("-", string.Empty);
					if (customerData.MunicipalityCode.Trim().Length >= 2)
						customerData.DepartmentCode = customerData.MunicipalityCode.Trim().Substring(0, 2);
				}
				else
				{
					// Final consumers overwrite the values set above with fixed placeholders.
					// Address and MerchantRegistration are nulled, so BuildCustomerParty later
					// falls back to "Sin dirección" for the address.
					customerData.MunicipalityCode = "05001";
					customerData.Name = "consumidor final";
					customerData.Phone = "-11";
					customerData.Address = null;
					customerData.MerchantRegistration = null;
				}

				// The chained assignment sets the public Prefix and headerData.Prefix to the same
				// value. ValidatePrefix later checks that they still agree.
				Prefix = headerData.Prefix = prefix;
			}

			/// <summary>
			/// Stores the line as given. Quantity, price, description and tax rates are checked
			/// only later by the Ensure calls in AddLines, so invalid lines are accepted here and
			/// fail only when the document is built.
			/// </summary>
			internal void AddItem(string code, string description, string unitMeasureCode, decimal quantity, decimal unitPrice, decimal discount, string itemTaxes)
			{
				var taxes = ParseTaxes(itemTaxes);

				if (itemList == null)
					itemList = new System.Collections.Generic.List<DorriNix.ItemData>();

				var item = new DorriNix.ItemData();
				item.Code = code;
				item.Description = description;
				item.UnitMeasureCode = unitMeasureCode;
				item.Quantity = quantity;
				item.UnitPrice = unitPrice;
				item.Discount = discount;
				item.Taxes = taxes ?? new System.Collections.Generic.List<DorriNix.TaxEntry>();

				itemList.Add(item);
			}

			/// <summary>
			/// Parses a spec such as "01;19|34;0;50;true" into one entry per '|'-separated piece:
			/// scheme ID, percent, optional fixed amount and optional per-unit flag, separated by
			/// ';'. That example yields scheme 01 at 19 % and scheme 34 with a fixed 50 per unit.
			/// Null or empty input returns an empty list, never null.
			/// </summary>
			private static System.Collections.Generic.List<DorriNix.TaxEntry> ParseTaxes(string taxSpecs)
			{
				var taxes = new System.Collections.Generic.List<DorriNix.TaxEntry>();

				if (string.IsNullOrEmpty(taxSpecs))
					return taxes;

				// Empty pieces from doubled or trailing '|' are dropped. Pieces with fewer than
				// two ';' parts are skipped below, so a bare "01" adds nothing.
				var entries = taxSpecs.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (var entry in entries)
				{
					var parts = entry.Split(new[] { ';' }, StringSplitOptions.None);
					if (parts.Length < 2)
						continue;

					var taxEntry = new DorriNix.TaxEntry();
taxEntry.SchemeId = NormalizeSchemeId(parts[0]);
taxEntry.SchemeName = ResolveSchemeName(taxEntry.SchemeId, null);

					decimal pct;
					// The invariant culture makes '.' the decimal separator. NumberStyles.Any also
					// allows group separators, so "19,5" reads as 195. Unparseable values leave
					// the field at the TaxEntry default.
					if (parts.Length > 1 && decimal.TryParse(parts[1].Trim(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out pct))
						taxEntry.Percent = pct;

					decimal fixedAmt;
					if (parts.Length > 2 && decimal.TryParse(parts[2].Trim(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out fixedAmt))
						taxEntry.FixedAmount = fixedAmt;

					// Only the word "true", in any case, sets the per-unit flag; "1" or "yes" do
					// not.
					if (parts.Length > 3)
						taxEntry.IsPerUnit = parts[3].Trim().Equals("true", StringComparison.OrdinalIgnoreCase);

					taxes.Add(taxEntry);
				}

				return taxes;
			}

			/// <summary>
			/// A non-zero fixed amount takes precedence over the percent. With the per-unit flag it
			/// is multiplied by quantity, so 50 per unit on 3 units gives 150.00. Otherwise the
			/// percent applies to the base: 19 % of 33.33 is 6.3327, rounded to 6.33.
			/// </summary>
			private static decimal ComputeTaxAmount(DorriNix.TaxEntry tax, decimal taxableBase, decimal quantity)
			{
				if (tax == null)
					return 0m;

				if (tax.FixedAmount != 0m)
				{
					var fixedAmount = tax.IsPerUnit
						? Round2(tax.FixedAmount * quantity)
						: Round2(tax.FixedAmount);
					return fixedAmount;
				}

				if (tax.Percent != 0m)
					return Round2(taxableBase * tax.Percent / 100m);

				return 0m;
			}

			/// <summary>
			/// Returns the declared percent when set. Otherwise the rate is derived from the
			/// amount: a fixed 150 on a 1000 base gives 15.00. A zero or negative base or amount
			/// gives 0.
			/// </summary>
			private static decimal ComputeEffectiveRate(DorriNix.TaxEntry tax, decimal taxableBase, decimal taxAmount)
			{
				if (tax.Percent != 0m)
					return tax.Percent;

				if (taxableBase > 0m && taxAmount > 0m)
					return Round2((taxAmount / taxableBase) * 100m);

				return 0m;
			}

			/// <summary>
			/// Appends a payment and adds its amount to TotalPago. The type string is matched
			/// exactly and case-sensitively; "efectivo" and any unknown type keep method code "10".
			/// </summary>
			internal void AddPayment(string type, string bankName, decimal amount, string dueDate)
			{
				if (paymentList == null)
					paymentList = new System.Collections.Generic.List<DorriNix.PaymentData>();

				var payment = new DorriNix.PaymentData();
				payment.TipoPagoName = type;
				payment.Description = bankName;
				payment.Amount = amount;

				bool isSpecial = false;

				string paymentMethodCode = "10";
				if (type == "credito")
					paymentMethodCode = "48";
				else if (type == "cheque")
					paymentMethodCode = "20";
				else if (type == "noPago")
					paymentMethodCode = "2";
				else if (type == "debito")
					paymentMethodCode = "49";
				else if (type == "transfer")
					paymentMethodCode = "47";
				else if (type == "otrosPagos")
					paymentMethodCode = "ZZZ";

				// Override explícito de código de medio de pago (DIAN) vía COL_FORCER
				// La descripción llega como: <texto> COL_FORCER::XX
				if (!string.IsNullOrEmpty(bankName) && bankName.Contains("COL_FORCER::"))
				{
					// With the description "Banco COL_FORCER::42" the value
					// FenviNia.AppHelper.ExtractBetween returns for the marker and a space becomes
					// both the method code and the description. The appended space supplies that
					// closing delimiter when the code is at the end of the text.
					bankName = FenviNia.AppHelper.ExtractBetween(bankName + " ", "COL_FORCER::", " ");
					paymentMethodCode = bankName;
					payment.Description = bankName;
				}

				// Only "noPago" gives payment form "2"; every other type gives "1".
				payment.PaymentFormCode = (type == "noPago" && !isSpecial) ? "2" : "1";
				payment.PaymentMethodCode = isSpecial ? "1" : paymentMethodCode;

				// For "noPago" the due date is the parsed dueDate plus 30 days in yyyy-MM-dd, with
				// a duration of "30". An unparseable date leaves the due date null, and
				// AddPaymentMeans then omits PaymentDueDate.
				if (type == "noPago" && !isSpecial)
				{
					payment.DurationMeasure = "30";
					System.DateTime baseDate;
					if (System.DateTime.TryParse(dueDate, out baseDate))
						payment.PaymentDueDate = baseDate.AddDays(30).ToString("yyyy-MM-dd");
					else
						payment.PaymentDueDate = null;
				}
				else
				{
					payment.DurationMeasure = null;
					payment.PaymentDueDate = null;
				}

				paymentList.Add(payment);

				if (totalsData == null)
					totalsData = new DorriNix.TotalsData();

				totalsData.TotalPago += amount;
			}

			/// <summary>
			/// Must run after the last AddItem, because it freezes ValorSubtotal from the current
			/// lines and every later total reads that value. Example: lines net 1000, 19 % tax,
			/// discount 100 without line allocation gives SendTotal = 1000 + 190 - 100 = 1090.
			/// </summary>
			internal void SetGlobalDiscount(decimal descuentoRaw, bool isDescItem)
			{
				if (totalsData == null)
					totalsData = new DorriNix.TotalsData();

				totalsData.ValorSubtotal = GetLineExtensionTotal();

				// Non-positive input clears the discount. Each call replaces the previous value
				// instead of adding to it.
				globalDiscount = descuentoRaw > 0m ? Round2(descuentoRaw) : 0m;
				discountReason = "Descuento general";
				discountAffectsLines = isDescItem;

				// SendTotal is a snapshot taken at this moment. AddPaymentMeans uses it only when
				// no global discount applies.
				totalsData.SendTotal = GetPayableAmount();
			}

			/// <summary>
			/// Returns false with err set instead of throwing. Any exception, including validation
			/// errors from ValidatePrefix, ResolveCustomizationId, BuildSupplierParty and the
			/// Ensure checks in AddLines, is caught and reported through err. On success the
			/// authorization and CUFE come from the service response. emailTarget is only returned;
			/// nothing is sent from here.
			/// </summary>
			internal bool CloseDocument(string notes, string notificationEmail, string notificationMode, bool isTesting, string certificatePath, string certificatePassword, System.DateTime signingTime, string supplierId, string softwareId, string softwarePin, string technicalKey, string branchCode, string resolutionNumber, string resolutionStartDate, string resolutionEndDate, string rangeFrom, string rangeTo, string supplierName, string municipalityCode, string departmentName, string cityName, string addressLine, string postalZone, string industryCode, string taxLevelCode, string corporateRegistrationName, string telephone, string electronicMail, out string cufe, out string autorizacion, out string emailTarget, out string err)
			{
				cufe = null;
				autorizacion = null;
				emailTarget = null;
				err = null;

				try
				{
					if (headerData == null)
					{
						err = "No hay documento abierto para cerrar.";
						return false;
					}

					// A document with no payments gets a zero-amount "efectivo" payment, so
					// PaymentMeans is always written. That payment's due date is not used, because
					// only "noPago" computes one.
					if (paymentList == null || paymentList.Count == 0)
					{
						var fallbackDueDate = headerData != null && !string.IsNullOrEmpty(headerData.IssueDate)
							? headerData.IssueDate
							: System.DateTime.Now.ToString("yyyy-MM-dd");

						AddPayment("efectivo", string.Empty, 0m, fallbackDueDate);
					}

					if (!string.IsNullOrEmpty(notes))
					{
						var notasFacturaRaw = notes;
						// Non-empty lines are appended to noteList. Calling CloseDocument twice
						// without ResetState adds the same notes again.
						var notasLineas = FenviNia.AppHelper.SplitByString(notasFacturaRaw, "\r\n");
						if (notasLineas != null && notasLineas.Length > 0)
						{
							if (noteList == null)
								noteList = new System.Collections.Generic.List<string>();

							for (int k = 0; k < notasLineas.Length; k++)
							{
								if (!string.IsNullOrEmpty(notasLineas[k]))
									noteList.Add(notasLineas[k]);
							}
						}
					}

					EnvironmentCode = isTesting ? "2" : "1";
					SupplierId = supplierId;
					SoftwareId = softwareId;
					SoftwarePin = softwarePin;
					TechnicalKey = technicalKey;
					BranchCode = branchCode;
					BillingReferences = certificatePath;
					BillingReferenceIssueDate = certificatePassword;
					ResolutionNumber = resolutionNumber;
					ResolutionStartDate = resolutionStartDate;
					ResolutionEndDate = resolutionEndDate;
					RangeFrom = rangeFrom;
					RangeTo = rangeTo;
					PartyName = supplierName;
					RegistrationName = supplierName;
					MunicipalityCode = municipalityCode;
					DepartmentName = departmentName;
					CityName = cityName;
					AddressLine = addressLine;
					CountryCode = "CO";
					// Throws when municipalityCode is null or shorter than two characters. The
					// catch below turns that into err.
					DepartmentCode = municipalityCode.Substring(0, 2);
					PostalZone = postalZone;
					CountryName = "Colombia";
					IndustryCode = industryCode;
					TaxLevelCode = taxLevelCode;
					CorporateRegistrationName = corporateRegistrationName;
					ContactName = supplierName;
					Telephone = telephone;
					ElectronicMail = electronicMail;

					// Must precede BuildUbl, because it may copy Prefix into headerData.Prefix,
					// which GetDocumentNumber uses inside the CUFE, the security code and the
					// cbc:ID.
					ValidatePrefix();
					string ubl = BuildUbl();

					// The serialized UBL is passed with the certificate path, password and signing
					// time to Hera.WebServiceBridge.SignXml, and the returned text replaces it.
					ubl = Hera.WebServiceBridge.SignXml(ubl, certificatePath, certificatePassword, signingTime);

					// BuildXmlFileName also pads the BranchCode field as a side effect, and
					// BuildZipFileName then reuses the padded value.
					string fileName = BuildXmlFileName();

					// Construir ZIP válido con el XML dentro y tomar los bytes del ZIP
					byte[] zipBytes = BuildZip(fileName, ubl);

					// Nombre del ZIP (se exige en Base64Zip)
					string zipFileName = BuildZipFileName();

					string respString = "";

					// isTesting selects the habilitation host or the production host for the same
					// service path.
					string url = (isTesting ? "https://vpfe-hab" : "https://vpfe") + ".dian.gov.co/WcfDianCustomerServices.svc";

					respString = Hera.WebServiceBridge.SendDocument(zipBytes, zipFileName, certificatePath, certificatePassword, url);
					// Nota: el ZIP de BuildZip() ya contiene el XML nombrado por fileName.

					if (!respString.Contains("{CUTTER}"))
					{
						// Any response without the "{CUTTER}" separator is treated as an error,
						// and its full text becomes err.
						err = respString;
						return false;
					}

					// The first piece is the authorization and the second the CUFE. If the split
					// gives fewer than two pieces, the index throws and the catch reports it.
					autorizacion = FenviNia.AppHelper.SplitNonEmpty(respString, "{CUTTER}")[0];
					cufe = FenviNia.AppHelper.SplitNonEmpty(respString, "{CUTTER}")[1];

					// The address is handed back only when a mode is given and
					// FenviNia.AppHelper.IsValidEmail accepts it.
					if (!string.IsNullOrEmpty(notificationMode) && !string.IsNullOrEmpty(notificationEmail) && FenviNia.AppHelper.IsValidEmail(notificationEmail))
						emailTarget = notificationEmail;

					return true;
				}
				catch (Exception ex)
				{
					// Only the message is kept. The exception type and stack trace are dropped.
					err = ex.Message;
					return false;
				}
			}

			/// <summary>
			/// The first day of the month plus one month minus one day is the last day of the
			/// month, with leap years handled by DateTime. Input that the current culture cannot
			/// parse is returned unchanged.
			/// </summary>
			private static string LastDayOfMonth(string issuedOn)
			{
				System.DateTime parsed;
				if (!System.DateTime.TryParse(issuedOn, out parsed))
					return issuedOn;

				var firstDay = new System.DateTime(parsed.Year, parsed.Month, 1);
				var nextMonth = firstDay.AddMonths(1);
				return nextMonth.AddDays(-1).ToString("yyyy-MM-dd");
			}

			/// <summary>
			/// A null value writes nothing, while an empty string writes an empty element.
			/// SecurityElement.Escape converts &lt;, &gt;, &amp;, quotes and apostrophes to
			/// entities.
			/// </summary>
			private static void AppendElement(System.Text.StringBuilder sb, string name, string value)
			{
				if (value == null)
					return;

				sb.Append("<");
				sb.Append(name);
				sb.Append(">");
				sb.Append(System.Security.SecurityElement.Escape(value));
				sb.Append("</");
				sb.Append(name);
				sb.Append(">");
			}

			/// <summary>
			/// Gets the ZIP bytes from Hera.WebServiceBridge.ZipXml and also writes a copy to disk.
			/// Any failure while saving the copy is swallowed, so the bytes are returned either
			/// way.
			/// </summary>
			private static byte[] BuildZip(string xmlFileName, string xmlContent)
			{
				// Crea un ZIP válido con el XML dentro (en memoria)
				byte[] zipBytes = Hera.WebServiceBridge.ZipXml(xmlContent, xmlFileName);

				// Guardar copia del ZIP generado en disco, junto al ensamblado (o en zipxml_out)
				try
				{
					// The executing assembly's folder is used first. Assemblies loaded from bytes
					// report an empty Location, and then a "zipxml_out" folder under the
					// application base directory is used instead.
					string baseDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
					if (string.IsNullOrEmpty(baseDir))
						baseDir = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "zipxml_out");

					System.IO.Directory.CreateDirectory(baseDir);

					string baseName = System.IO.Path.GetFileNameWithoutExtension(xmlFileName);
					if (string.IsNullOrEmpty(baseName))
						baseName = "xml";

					baseName = SanitizeFileName(baseName);

					// A UTC timestamp down to milliseconds keeps repeated sends of the same
					// document from overwriting each other.
					string zipName = baseName + "_" + System.DateTime.UtcNow.ToString("yyyyMMdd_HHmmss_fff") + ".zip";
					string zipPath = System.IO.Path.Combine(baseDir, zipName);

					System.IO.File.WriteAllBytes(zipPath, zipBytes);
				}
				catch
				{
					// No dañar el flujo principal si no se puede escribir el archivo
				}

				return zipBytes;
			}

			/// <summary>
			/// Each character that Path.GetInvalidFileNameChars reports is replaced by '_'.
			/// </summary>
			private static string SanitizeFileName(string name)
			{
				char[] invalid = System.IO.Path.GetInvalidFileNameChars();
				for (int i = 0; i < invalid.Length; i++)
					name = name.Replace(invalid[i], '_');
				return name;
			}

			/// <summary>
			/// Keeps only digits, takes the last ten, and left-pads with zeros: "123-4" becomes
			/// "0000001234". Empty or digit-free input gives ten zeros.
			/// </summary>
			private static string NormalizeNit(string customerId)
			{
				if (string.IsNullOrEmpty(customerId))
					return "0000000000";

				var digits = new string(customerId.Where(char.IsDigit).ToArray());

				if (string.IsNullOrEmpty(digits))
					return "0000000000";

				if (digits.Length > 10)
					return digits.Substring(digits.Length - 10);

				return digits.PadLeft(10, '0');
			}

			/// <summary>
			/// When one of the two prefixes is blank it is filled from the other. It then throws
			/// when both are present and differ, ignoring case and surrounding spaces. When both
			/// are blank nothing happens.
			/// </summary>
			private void ValidatePrefix()
			{
				var prefix = ((headerData != null ? headerData.Prefix : null) ?? "").Trim();
				var prov = (Prefix ?? "").Trim();

				// Si falta prefijo o proveedor, derivar uno del otro
				if (string.IsNullOrEmpty(prov) && !string.IsNullOrEmpty(prefix))
				{
					// Trimming applies only to the comparison copies. A prefix copied here or
					// below keeps whatever spaces it had.
					Prefix = prefix;
				}
				else if (string.IsNullOrEmpty(prefix) && !string.IsNullOrEmpty(prov))
				{
					headerData.Prefix = prov; // alinear estructura al proveedor
				}

				// FAB10a: bloquear envío solo si ambos existen y no son iguales
				var prefix2 = ((headerData != null ? headerData.Prefix : null) ?? "").Trim();
				var prov2 = (Prefix ?? "").Trim();

				if (!string.IsNullOrEmpty(prefix2) && !string.IsNullOrEmpty(prov2) &&
					!prefix2.Equals(prov2, StringComparison.OrdinalIgnoreCase))
				{
					throw new InvalidOperationException(
						$"DIAN FAB10a: El prefijo de numeración ('{prefix2}') debe ser igual al código de sucursal/establecimiento ('{prov2}')."
					);
				}
			}

			/// <summary>
			/// Prefix followed by the consecutive in invariant digits, e.g. "FE" and 1234 give
			/// "FE1234". With no header the result is "0".
			/// </summary>
			private string GetDocumentNumber()
			{
				string prefix = headerData != null && !string.IsNullOrEmpty(headerData.Prefix) ? headerData.Prefix : string.Empty;
				long consecutivo = headerData != null ? headerData.ConsecutiveNumber : 0;
				string full = prefix + consecutivo.ToString(System.Globalization.CultureInfo.InvariantCulture);
				return full;
			}

			/// <summary>
			/// Builds the whole XML tree. The root type and namespace come from DocumentTypeCode:
			/// "91" for a credit note, "92" for a debit note, anything else for an invoice.
			/// </summary>
			private string BuildUbl()
			{
				if (headerData == null)
					throw new InvalidOperationException("No hay datos de encabezado para construir el documento UBL.");

				string docTypeCode = headerData.DocumentTypeCode ?? string.Empty;
				bool isCreditNote = string.Equals(docTypeCode, "91", StringComparison.OrdinalIgnoreCase);
				bool isDebitNote = string.Equals(docTypeCode, "92", StringComparison.OrdinalIgnoreCase);

				System.Xml.Linq.XNamespace ns = isCreditNote ? "urn:oasis:names:specification:ubl:schema:xsd:CreditNote-2"
					: isDebitNote ? "urn:oasis:names:specification:ubl:schema:xsd:DebitNote-2"
					: "urn:oasis:names:specification:ubl:schema:xsd:Invoice-2";

				string rootName = isCreditNote ? "CreditNote"
					: isDebitNote ? "DebitNote"
					: "Invoice";

				System.Xml.Linq.XNamespace cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";
				System.Xml.Linq.XNamespace cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";
				System.Xml.Linq.XNamespace ext = "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2";
				System.Xml.Linq.XNamespace sts = "dian:gov:co:facturaelectronica:Structures-2-1";
				// The variable xades holds the XML-DSig namespace bound to prefix ds. xades141
				// holds the v1.3.2 namespace bound to prefix xades, and xades142 the v1.4.1
				// namespace bound to prefix xades141.
				System.Xml.Linq.XNamespace xades = "http://www.w3.org/2000/09/xmldsig#";
				System.Xml.Linq.XNamespace xades141 = "http://uri.etsi.org/01903/v1.3.2#";
				System.Xml.Linq.XNamespace xades142 = "http://uri.etsi.org/01903/v1.4.1#";

				var doc = new System.Xml.Linq.XDocument(new System.Xml.Linq.XDeclaration("1.0", "UTF-8", null));
				var root = new System.Xml.Linq.XElement(ns + rootName,
					new System.Xml.Linq.XAttribute(System.Xml.Linq.XNamespace.Xmlns + "cac", cac),
					new System.Xml.Linq.XAttribute(System.Xml.Linq.XNamespace.Xmlns + "cbc", cbc),
					new System.Xml.Linq.XAttribute(System.Xml.Linq.XNamespace.Xmlns + "ext", ext),
					new System.Xml.Linq.XAttribute(System.Xml.Linq.XNamespace.Xmlns + "sts", sts),
					new System.Xml.Linq.XAttribute(System.Xml.Linq.XNamespace.Xmlns + "ds", xades),
					new System.Xml.Linq.XAttribute(System.Xml.Linq.XNamespace.Xmlns + "xades", xades141),
					new System.Xml.Linq.XAttribute(System.Xml.Linq.XNamespace.Xmlns + "xades141", xades142)
				);
				doc.Add(root);

				// Both hashes are computed before any element is added, so the totals, prefix and
				// keys they read must already be final. That requires SetGlobalDiscount and
				// ValidatePrefix to have run.
				string cufeCude = ComputeCufe();
				string softwareSecurityCode = ComputeSoftwareSecurityCode();
				var dianExtensions = BuildDianExtensions(sts, cbc, cufeCude, softwareSecurityCode);
				// The first UBLExtension carries the DIAN extensions, and the second is written
				// with empty ExtensionContent.
				var ublExtensions = new System.Xml.Linq.XElement(ext + "UBLExtensions",
					new System.Xml.Linq.XElement(ext + "UBLExtension", new System.Xml.Linq.XElement(ext + "ExtensionContent", dianExtensions)),
					new System.Xml.Linq.XElement(ext + "UBLExtension", new System.Xml.Linq.XElement(ext + "ExtensionContent"))
				);
				root.Add(ublExtensions);

				var ublVersion = new System.Xml.Linq.XElement(cbc + "UBLVersionID", "UBL 2.1");
				root.Add(ublVersion);

				string customizationId = ResolveCustomizationId(isCreditNote, isDebitNote);

				var customization = new System.Xml.Linq.XElement(cbc + "CustomizationID", customizationId);
				root.Add(customization);

				string profileId = isCreditNote ? "DIAN 2.1: Nota de Crédito Electrónica de Venta" : isDebitNote ? "DIAN 2.1:NotaDebito" : "DIAN 2.1: Factura Electrónica de Venta";
				var profile = new System.Xml.Linq.XElement(cbc + "ProfileID", profileId);
				root.Add(profile);

				// Recomputed from EnvironmentCode; the same value is written as ProfileExecutionID
				// and as the UUID schemeID attribute.
				string profileExecutionId = string.IsNullOrEmpty(EnvironmentCode) ? "2" : EnvironmentCode;
				var profileExecution = new System.Xml.Linq.XElement(cbc + "ProfileExecutionID", profileExecutionId);
				root.Add(profileExecution);

				string invoiceNumber = GetDocumentNumber();
				var id = new System.Xml.Linq.XElement(cbc + "ID", invoiceNumber);
				root.Add(id);

				if (!string.IsNullOrEmpty(cufeCude))
				{
					// Notes are labelled CUDE and invoices CUFE. The hash is always lower-cased.
					string schemeName = isCreditNote || isDebitNote ? "CUDE-SHA384" : "CUFE-SHA384";
					var uuid = new System.Xml.Linq.XElement(cbc + "UUID"
						, new System.Xml.Linq.XAttribute("schemeName", schemeName)
						, new System.Xml.Linq.XAttribute("schemeID", profileExecutionId)
						, cufeCude.ToLowerInvariant());
					root.Add(uuid);
				}

				if (!string.IsNullOrEmpty(headerData.IssueDate))
					root.Add(new System.Xml.Linq.XElement(cbc + "IssueDate", headerData.IssueDate));

				if (!string.IsNullOrEmpty(headerData.IssueTime))
					root.Add(new System.Xml.Linq.XElement(cbc + "IssueTime", headerData.IssueTime));

				// Only invoices get InvoiceTypeCode, the two "/ " notes, the "Software" note and
				// the free-text notes from noteList. Credit and debit notes get their own type
				// code element instead.
				if (!isCreditNote && !isDebitNote)
				{
					root.Add(new System.Xml.Linq.XElement(cbc + "InvoiceTypeCode", "01"));
					root.Add(new System.Xml.Linq.XElement(cbc + "Note", "/ "));
					root.Add(new System.Xml.Linq.XElement(cbc + "Note", "/ "));
					root.Add(new System.Xml.Linq.XElement(cbc + "Note", new System.Xml.Linq.XAttribute("languageLocaleID", "Software"), "RPOS48 LIBRARY"));

					if (noteList != null && noteList.Count > 0)
					{
						foreach (var notaCamposLibres in noteList)
						{
							if (string.IsNullOrEmpty(notaCamposLibres))
								continue;

							root.Add(new System.Xml.Linq.XElement(cbc + "Note", notaCamposLibres));
						}
					}

				}
				else if (isCreditNote)
				{
					string docType = string.IsNullOrEmpty(headerData.DocumentTypeCode) ? "91" : headerData.DocumentTypeCode;
					root.Add(new System.Xml.Linq.XElement(cbc + "CreditNoteTypeCode", new System.Xml.Linq.XAttribute("listID", docType), docType));
				}
				else
				{
					string docType = string.IsNullOrEmpty(headerData.DocumentTypeCode) ? "92" : headerData.DocumentTypeCode;
					root.Add(new System.Xml.Linq.XElement(cbc + "DebitNoteTypeCode", new System.Xml.Linq.XAttribute("listID", docType), docType));
				}

				string docCurrency = string.IsNullOrEmpty(headerData.CurrencyCode) ? "COP" : headerData.CurrencyCode;
				root.Add(new System.Xml.Linq.XElement(cbc + "DocumentCurrencyCode", docCurrency));

				// LineCountNumeric is written only when lines exist.
				if (itemList != null && itemList.Count > 0)
					root.Add(new System.Xml.Linq.XElement(cbc + "LineCountNumeric", itemList.Count.ToString(System.Globalization.CultureInfo.InvariantCulture)));

				// Each helper appends to root, so the call order here sets the order of these
				// elements in the output.
				AddInvoicePeriod(root, cac, cbc);
				AddBillingReference(root, cac, cbc);

				var supplier = BuildSupplierParty(cac, cbc);
				if (supplier != null)
					root.Add(supplier);

				var customer = BuildCustomerParty(cac, cbc);
				if (customer != null)
					root.Add(customer);

				AddPaymentMeans(root, cac, cbc);
				AddGlobalAllowance(root, cac, cbc);
				AddTaxTotals(root, cac, cbc);

				AddLegalMonetaryTotal(root, cac, cbc);

				AddLines(root, cac, cbc, isCreditNote, isDebitNote);

				return Serialize(doc);
			}

			/// <summary>
			/// Serializes as UTF-8 without a byte-order mark and without indentation, keeping the
			/// declaration. The bytes are decoded back into a string for signing.
			/// </summary>
			private string Serialize(System.Xml.Linq.XDocument doc)
			{
				if (doc == null)
					throw new ArgumentNullException(nameof(doc));

				var settings = new System.Xml.XmlWriterSettings
				{
					Encoding = new System.Text.UTF8Encoding(false),
					Indent = false,
					OmitXmlDeclaration = false
				};

				using (var ms = new System.IO.MemoryStream())
				{
					using (var writer = System.Xml.XmlWriter.Create(ms, settings))
					{
						doc.Save(writer);
					}

					return System.Text.Encoding.UTF8.GetString(ms.ToArray());
				}
			}
			//CustomizationID por tipo de documento
			private string ResolveCustomizationId(bool isCreditNote, bool isDebitNote)
{
    // Validates OperationTypeCode as the CustomizationID for the document type. A blank code takes
    // the default ("20" credit, "30" debit, "10" invoice), and a code outside the allowed set
    // throws. PopulateHeader only produces 10, 20, 22, 30 or 32, all of which pass.
    string raw = headerData != null ? headerData.OperationTypeCode : null;
    if (raw == null) raw = string.Empty;
    string code = raw.Trim();

    // NC
    if (isCreditNote)
    {
        // Case-insensitive sets, so the letter codes such as "ss-pos" also match for invoices.
        var allowedCN = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "20", "22", "23", "24" };

        if (FenviNia.AppHelper.IsBlank(code))
            return "20"; // default NC

        if (!allowedCN.Contains(code))
            throw new InvalidOperationException($"CustomizationID inválido para CreditNote: '{code}'. Use 20,22,23,24.");

        return code;
    }

    // ND
    if (isDebitNote)
    {
        var allowedDN = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "30", "32", "33" };

        if (FenviNia.AppHelper.IsBlank(code))
            return "30"; // default ND

        if (!allowedDN.Contains(code))
            throw new InvalidOperationException($"CustomizationID inválido para DebitNote: '{code}'. Use 30,32,33.");

        return code;
    }

    // FACTURA (Invoice)
    var allowedInv = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "01","02","03","04","05","06","07","08","09","10","11","12",
        "SS-CUFE","SS-CUDE","SS-POS","SS-SNum","SS-Recaudo"
    };

    // FenviNia.AppHelper.IsBlank decides the default, so the result relies on that helper for
    // whitespace-only codes.
    if (FenviNia.AppHelper.IsBlank(code))
        return "10"; // estándar seguro

    if (!allowedInv.Contains(code))
        throw new InvalidOperationException($"CustomizationID inválido para Invoice: '{code}'. Use 01..12 o SS-* (default 10).");

    return code;
}

			/// <summary>
			/// Hashes the concatenation of number, date, time, subtotal, "01" + IVA, "04" + INC,
			/// "03" + ICA, payable total, supplier NIT, customer number, key and environment, with
			/// SHA-384. For "FE1", subtotal 1000, IVA 190 and no other taxes the middle reads
			/// "1000.0001190.00040.00030.001190.00". Any exception yields the literal "error".
			/// </summary>
			private string ComputeCufe()
			{
				try
				{
					string invoice = GetDocumentNumber();
					string issueDate = headerData.IssueDate ?? string.Empty;
					// The date is normalized to yyyy-MM-dd when the current culture can parse it.
					// The time is used exactly as stored.
					if (System.DateTime.TryParse(issueDate, out var parsedDate))
						issueDate = parsedDate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);

					string issueTime = headerData.IssueTime ?? string.Empty;
					// ValorSubtotal is used as stored, so the value depends on SetGlobalDiscount
					// having run.
					string trib = totalsData.ValorSubtotal.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
					decimal totalTaxableRounded = GetPayableAmount();

					string total = totalTaxableRounded.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);

					decimal taxIva = GetTaxTotalForScheme("01");
					string iva = taxIva.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);

					decimal taxInc = GetTaxTotalForScheme("04");
					string inc = taxInc.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);

					decimal taxIca = GetTaxTotalForScheme("03");
					string ica = taxIca.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);

					// A blank SupplierId is replaced by a fixed NIT in the hash input.
					string filterProvider = FenviNia.AppHelper.IsBlank(SupplierId) ? "800242106" : SupplierId.Trim();

					// A zero or negative identification number contributes an empty segment.
					string senderCode = customerData.IdentificationNumber > 0
						? customerData.IdentificationNumber.ToString(System.Globalization.CultureInfo.InvariantCulture)
						: string.Empty;

					bool isCreditNote = string.Equals(headerData.DocumentTypeCode, "91");
					bool isDebitNote = string.Equals(headerData.DocumentTypeCode, "92");

					// Credit and debit notes hash SoftwarePin in this position, and invoices hash
					// TechnicalKey.
					string ambiente;
					if (isCreditNote || isDebitNote)
					{
						ambiente = SoftwarePin ?? string.Empty;
					}
					else
					{
						ambiente = TechnicalKey ?? string.Empty;
					}

					string provider = string.IsNullOrEmpty(EnvironmentCode) ? "2" : EnvironmentCode;

					// Every comma in the concatenated text is turned into a dot, including any
					// inside IDs or keys.
					string cadena = (invoice + issueDate + issueTime + trib + "01" + iva + "04" + inc + "03" + ica + total + filterProvider + senderCode + ambiente + provider).Replace(",", ".");

					string invoiceValue = Sha384Hex(cadena) ?? "error";
					return invoiceValue;
				}
				catch
				{
					// The catch returns the literal "error" as the hash, so BuildUbl still writes
					// a UUID and QR code.
					string invoice = "error";
					return invoice;
				}
			}

			/// <summary>
			/// Returns 96 lower-case hex characters over the UTF-8 bytes, or null for null input.
			/// </summary>
			private static string Sha384Hex(string value)
			{
				if (value == null)
					return null;

				using (System.Security.Cryptography.SHA384 shaM = System.Security.Cryptography.SHA384.Create())
				{
					var bytes = System.Text.Encoding.UTF8.GetBytes(value);
					var hash = shaM.ComputeHash(bytes);
					var hex = System.BitConverter.ToString(hash).Replace("-", string.Empty);
					return hex.ToLowerInvariant();
				}
			}

			/// <summary>
			/// SHA-384 of trimmed SoftwareId, SoftwarePin and document number joined without
			/// separators, returned as lower-case hex.
			/// </summary>
			private string ComputeSoftwareSecurityCode()
			{
				string invoice = GetDocumentNumber();
				string adjusted = (SoftwareId ?? string.Empty).Trim() + (SoftwarePin ?? string.Empty).Trim() + (invoice ?? string.Empty).Trim();
				using (System.Security.Cryptography.SHA384 sha = System.Security.Cryptography.SHA384.Create())
				{
					byte[] hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(adjusted));
					return System.BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
				}
			}

			/// <summary>
			/// Assembles sts:DianExtensions. InvoiceControl is written only when a resolution
			/// number is known, and SoftwareProvider only with a SoftwareId. SoftwareSecurityCode
			/// needs a non-empty code, and QRCode a non-blank CUFE. InvoiceSource and
			/// AuthorizationProvider are always written.
			/// </summary>
			private System.Xml.Linq.XElement BuildDianExtensions(System.Xml.Linq.XNamespace sts, System.Xml.Linq.XNamespace cbc, string cufe, string softwareSecurityCode)
			{
				// The trimmed SupplierId, or "0" when blank, serves as ProviderID and as the
				// issuer NIT in the QR text.
				string complementario = (SupplierId ?? "").Trim();
				if (FenviNia.AppHelper.IsBlank(complementario))
					complementario = "0";

				var extensions = new System.Xml.Linq.XElement(sts + "DianExtensions");

				// The public ResolutionNumber set by CloseDocument wins over the header's copy
				// from PopulateHeader.
				string authNumber = !string.IsNullOrEmpty(ResolutionNumber) ? ResolutionNumber : headerData != null && !string.IsNullOrEmpty(headerData.ResolutionNumber) ? headerData.ResolutionNumber.ToString(System.Globalization.CultureInfo.InvariantCulture) : null;

				if (!string.IsNullOrEmpty(authNumber))
				{
					var invoiceControl = new System.Xml.Linq.XElement(sts + "InvoiceControl",
						new System.Xml.Linq.XElement(sts + "InvoiceAuthorization", authNumber));

					System.DateTime start;
					// When the start date fails to parse, the issue date is tried. If both fail,
					// start stays DateTime.MinValue, because TryParse assigns the default on
					// failure.
					if (!System.DateTime.TryParse(ResolutionStartDate, out start))
						System.DateTime.TryParse(headerData != null ? headerData.IssueDate : null, out start);

					System.DateTime end;
					// A missing or unparseable end date becomes start plus one year.
					if (!System.DateTime.TryParse(ResolutionEndDate, out end))
						end = start.AddYears(1);

					invoiceControl.Add(new System.Xml.Linq.XElement(sts + "AuthorizationPeriod",
						new System.Xml.Linq.XElement(cbc + "StartDate", start.ToString("yyyy-MM-dd")),
						new System.Xml.Linq.XElement(cbc + "EndDate", end.ToString("yyyy-MM-dd"))));

					long authFrom;
					// The range start falls back to the document's own consecutive, and the range
					// end falls back to the range start. A missing range therefore covers just
					// this number.
					if (!long.TryParse(RangeFrom, out authFrom))
						authFrom = headerData != null ? headerData.ConsecutiveNumber : 1;

					long authTo;
					if (!long.TryParse(RangeTo, out authTo))
						authTo = authFrom;

					invoiceControl.Add(new System.Xml.Linq.XElement(sts + "AuthorizedInvoices",
						new System.Xml.Linq.XElement(sts + "Prefix", headerData != null ? (headerData.Prefix ?? string.Empty) : string.Empty),
						new System.Xml.Linq.XElement(sts + "From", authFrom.ToString(System.Globalization.CultureInfo.InvariantCulture)),
						new System.Xml.Linq.XElement(sts + "To", authTo.ToString(System.Globalization.CultureInfo.InvariantCulture))));

					extensions.Add(invoiceControl);
				}

				// The InvoiceSource country is taken from the customer, not the supplier, with
				// "CO" when unset.
				string countryCode = customerData != null && !string.IsNullOrEmpty(customerData.CountryCode) ? customerData.CountryCode : "CO";

				var invoiceSource = new System.Xml.Linq.XElement(sts + "InvoiceSource",
					new System.Xml.Linq.XElement(cbc + "IdentificationCode",
						new System.Xml.Linq.XAttribute("listAgencyID", "6"),
						new System.Xml.Linq.XAttribute("listAgencyName", "United Nations Economic Commission for Europe"),
						new System.Xml.Linq.XAttribute("listSchemeURI", "urn:oasis:names:specification:ubl:codelist:gc:CountryIdentificationCode-2.1"),
						countryCode));
				extensions.Add(invoiceSource);

				if (!string.IsNullOrEmpty(SoftwareId))
				{
					var softwareProvider = new System.Xml.Linq.XElement(sts + "SoftwareProvider",
						new System.Xml.Linq.XElement(sts + "ProviderID",
							new System.Xml.Linq.XAttribute("schemeAgencyID", "195"),
							new System.Xml.Linq.XAttribute("schemeAgencyName", "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)"),
							new System.Xml.Linq.XAttribute("schemeID", "3"),
							new System.Xml.Linq.XAttribute("schemeName", "31"),
							complementario),
						new System.Xml.Linq.XElement(sts + "SoftwareID",
							new System.Xml.Linq.XAttribute("schemeAgencyID", "195"),
							new System.Xml.Linq.XAttribute("schemeAgencyName", "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)"),
							SoftwareId));
					extensions.Add(softwareProvider);
				}

				if (!string.IsNullOrEmpty(softwareSecurityCode))
				{
					extensions.Add(new System.Xml.Linq.XElement(sts + "SoftwareSecurityCode",
						new System.Xml.Linq.XAttribute("schemeAgencyID", "195"),
						new System.Xml.Linq.XAttribute("schemeAgencyName", "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)"),
						softwareSecurityCode));
				}

				extensions.Add(new System.Xml.Linq.XElement(sts + "AuthorizationProvider",
					new System.Xml.Linq.XElement(sts + "AuthorizationProviderID",
						new System.Xml.Linq.XAttribute("schemeAgencyID", "195"),
						new System.Xml.Linq.XAttribute("schemeAgencyName", "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)"),
						new System.Xml.Linq.XAttribute("schemeID", "4"),
						new System.Xml.Linq.XAttribute("schemeName", "31"),
						"800197268")));

				if (!FenviNia.AppHelper.IsBlank(cufe))
				{
					string invoiceNumber = GetDocumentNumber();
					string issueDateRaw = headerData != null ? (headerData.IssueDate ?? string.Empty) : string.Empty;
					string issueTimeRaw = headerData != null ? (headerData.IssueTime ?? string.Empty) : string.Empty;
					// The issue time gets a fixed "-05:00" offset unless it already carries one.
					string normalizedIssueTime = NormalizeIssueTime(issueDateRaw, issueTimeRaw, "-05:00");

					decimal totalAmount = GetPayableAmount();

					decimal taxIva = GetTaxTotalForScheme("01");

					// ICA/INC/Retenciones pueden ser 0 y siguen siendo válidos
					decimal otherTaxes = Round2(GetTotalTax() - taxIva);
					if (otherTaxes < 0m) otherTaxes = 0m;

					// ValorFactura uses the subtotal and ValorTotalFactura the payable amount from
					// GetPayableAmount.
					decimal taxableTotal = totalsData != null ? totalsData.ValorSubtotal : 0m;

					string customerNit = customerData != null ? customerData.IdentificationNumber.ToString(System.Globalization.CultureInfo.InvariantCulture) : string.Empty;

					// FAB10a-5 (v4): QR usa documentkey (CUFE-SHA384)
					string qrUrl = "https://catalogo-vpfe.dian.gov.co/document/searchqr?documentkey=";

					// Fields are space-separated key=value pairs. The CUFE field carries the
					// search URL with the hash appended, not the bare hash.
					string qrParams = string.Format(System.Globalization.CultureInfo.InvariantCulture,
						"NroFactura={0} NitFacturador={1} NitAdquiriente={2} FechaFactura={3} HoraFactura={4} ValorFactura={5} ValorIVA={6} ValorOtrosImpuestos={7} ValorTotalFactura={8} CUFE={9}",
						invoiceNumber,
						complementario,
						customerNit,
						issueDateRaw,
						normalizedIssueTime,
						taxableTotal.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture),
						taxIva.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture),
						otherTaxes.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture),
						totalAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture),
						qrUrl + cufe);

					extensions.Add(new System.Xml.Linq.XElement(sts + "QRCode", qrParams));
				}

				return extensions;
			}

			/// <summary>
			/// A blank time gives "". A time already carrying '+' or a '-' from index 8 on is kept.
			/// Otherwise the date, time and offset are parsed together and rewritten as
			/// HH:mm:sszzz, so "10:15:00" becomes "10:15:00-05:00". When that parse fails, the
			/// offset is simply appended.
			/// </summary>
			private static string NormalizeIssueTime(string issueDate, string candidate, string offset)
			{
				if (FenviNia.AppHelper.IsBlank(candidate))
					return string.Empty;

				// Index 8 skips past "HH:mm:ss", so only a dash after the seconds counts as an
				// offset.
				if (candidate.Contains("+") || (candidate.Length >= 9 && candidate.IndexOf('-', 8) >= 0))
					return candidate;

				if (!FenviNia.AppHelper.IsBlank(issueDate))
				{
					var combined = string.Format("{0}T{1}{2}", issueDate, candidate, offset);
					if (System.DateTimeOffset.TryParse(combined, System.Globalization.CultureInfo.InvariantCulture,
						System.Globalization.DateTimeStyles.None,
						out var parsed))
					{
						return parsed.ToString("HH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture);
					}
				}

				return candidate + offset;
			}

			/// <summary>
			/// Builds the supplier party entirely from the public fields filled by CloseDocument.
			/// The same address block is repeated under PhysicalLocation and RegistrationAddress,
			/// with an empty CountrySubentity in the latter.
			/// </summary>
			private System.Xml.Linq.XElement BuildSupplierParty(System.Xml.Linq.XNamespace cac, System.Xml.Linq.XNamespace cbc)
			{
				// The municipality code must be exactly five ASCII digits, or an
				// InvalidOperationException stops the build.
				if (MunicipalityCode.Length != 5)
					throw new InvalidOperationException($"Problema raro: supplierMunicipalityCode '{MunicipalityCode}' debe tener 5 dígitos (DIVIPOLA).");

				for (int i = 0; i < MunicipalityCode.Length; i++)
				{
					if (MunicipalityCode[i] < '0' || MunicipalityCode[i] > '9')
						throw new InvalidOperationException($"Problema raro: supplierMunicipalityCode '{MunicipalityCode}' debe ser numérico (DIVIPOLA).");
				}

				// The department code repeats the first two digits of the municipality code:
				// "05001" gives "05".
				string supplierDepartmentCode = MunicipalityCode.Substring(0, 2);

				var supplier = new System.Xml.Linq.XElement(cac + "AccountingSupplierParty",
					new System.Xml.Linq.XElement(cbc + "AdditionalAccountID",
						new System.Xml.Linq.XAttribute("schemeAgencyID", "195"),
						new System.Xml.Linq.XAttribute("schemeAgencyName", "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)"),
						"1"),
					new System.Xml.Linq.XElement(cac + "Party",
						new System.Xml.Linq.XElement(cbc + "IndustryClassificationCode", IndustryCode),
						new System.Xml.Linq.XElement(cac + "PartyIdentification",
							new System.Xml.Linq.XElement(cbc + "ID",
								new System.Xml.Linq.XAttribute("schemeAgencyID", "195"),
								new System.Xml.Linq.XAttribute("schemeAgencyName", "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)"),
								new System.Xml.Linq.XAttribute("schemeID", "3"),
								new System.Xml.Linq.XAttribute("schemeName", "31"),
								SupplierId)),
						new System.Xml.Linq.XElement(cac + "PartyName",
							new System.Xml.Linq.XElement(cbc + "Name", PartyName)),
						new System.Xml.Linq.XElement(cac + "PhysicalLocation",
							new System.Xml.Linq.XElement(cac + "Address",
								new System.Xml.Linq.XElement(cbc + "ID", MunicipalityCode),
								new System.Xml.Linq.XElement(cbc + "CityName", CityName),
								new System.Xml.Linq.XElement(cbc + "PostalZone", PostalZone),
								new System.Xml.Linq.XElement(cbc + "CountrySubentity", DepartmentName),
								new System.Xml.Linq.XElement(cbc + "CountrySubentityCode", supplierDepartmentCode),
								new System.Xml.Linq.XElement(cac + "AddressLine",
									new System.Xml.Linq.XElement(cbc + "Line", AddressLine)),
								new System.Xml.Linq.XElement(cac + "Country",
									new System.Xml.Linq.XElement(cbc + "IdentificationCode", CountryCode),
									new System.Xml.Linq.XElement(cbc + "Name", new System.Xml.Linq.XAttribute("languageID", "es"), CountryName)))),
						new System.Xml.Linq.XElement(cac + "PartyTaxScheme",
							new System.Xml.Linq.XElement(cbc + "RegistrationName", RegistrationName),
							new System.Xml.Linq.XElement(cbc + "CompanyID",
								new System.Xml.Linq.XAttribute("schemeAgencyID", "195"),
								new System.Xml.Linq.XAttribute("schemeAgencyName", "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)"),
								new System.Xml.Linq.XAttribute("schemeID", "3"),
								new System.Xml.Linq.XAttribute("schemeName", "31"),
								SupplierId),
							new System.Xml.Linq.XElement(cbc + "TaxLevelCode",
								new System.Xml.Linq.XAttribute("listName", "No aplica"), TaxLevelCode),
							new System.Xml.Linq.XElement(cac + "RegistrationAddress",
								new System.Xml.Linq.XElement(cbc + "ID", MunicipalityCode),
								new System.Xml.Linq.XElement(cbc + "CityName", CityName),
								new System.Xml.Linq.XElement(cbc + "PostalZone", PostalZone),
								new System.Xml.Linq.XElement(cbc + "CountrySubentity", ""),
								new System.Xml.Linq.XElement(cbc + "CountrySubentityCode", supplierDepartmentCode),
								new System.Xml.Linq.XElement(cac + "AddressLine",
									new System.Xml.Linq.XElement(cbc + "Line", AddressLine)),
								new System.Xml.Linq.XElement(cac + "Country",
									new System.Xml.Linq.XElement(cbc + "IdentificationCode", CountryCode),
									new System.Xml.Linq.XElement(cbc + "Name", new System.Xml.Linq.XAttribute("languageID", "es"), CountryName))),
							new System.Xml.Linq.XElement(cac + "TaxScheme",
								new System.Xml.Linq.XElement(cbc + "ID", "01"),
								new System.Xml.Linq.XElement(cbc + "Name", "IVA"))),
						new System.Xml.Linq.XElement(cac + "PartyLegalEntity",
							new System.Xml.Linq.XElement(cbc + "RegistrationName", RegistrationName),
							new System.Xml.Linq.XElement(cbc + "CompanyID",
								new System.Xml.Linq.XAttribute("schemeAgencyID", "195"),
								new System.Xml.Linq.XAttribute("schemeAgencyName", "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)"),
								new System.Xml.Linq.XAttribute("schemeID", "3"),
								new System.Xml.Linq.XAttribute("schemeName", "31"),
								SupplierId),
							new System.Xml.Linq.XElement(cac + "CorporateRegistrationScheme",
								new System.Xml.Linq.XElement(cbc + "ID", Prefix),
								new System.Xml.Linq.XElement(cbc + "Name", CorporateRegistrationName))),
						new System.Xml.Linq.XElement(cac + "Contact",
							new System.Xml.Linq.XElement(cbc + "Name", ContactName),
							new System.Xml.Linq.XElement(cbc + "Telephone", Telephone),
							new System.Xml.Linq.XElement(cbc + "Telefax", ""),
							new System.Xml.Linq.XElement(cbc + "ElectronicMail", ElectronicMail))));

				return supplier;
			}

			/// <summary>
			/// Builds the customer party from customerData, putting defaults in place for each
			/// blank field. A NIT (scheme "31") must end up with a verification digit, or the
			/// method throws.
			/// </summary>
			private System.Xml.Linq.XElement BuildCustomerParty(System.Xml.Linq.XNamespace cac, System.Xml.Linq.XNamespace cbc)
			{
				// Only an identification number of zero or less counts as final consumer here.
				// PopulateHeader always stores a positive parsed or fallback number, so a final
				// consumer it created gets scheme "13" from IdentificationTypeCode instead.
				bool isConsumerFinal = customerData == null || customerData.IdentificationNumber <= 0;

				// The identification type is "13" for this branch, else the stored type code, else
				// "31".
				string schemeName = isConsumerFinal ? "13" : FenviNia.AppHelper.IsBlank(customerData.IdentificationTypeCode) ? "31" : customerData.IdentificationTypeCode.Trim();

				string customerID = isConsumerFinal ? "222222222222" : customerData.IdentificationNumber.ToString(System.Globalization.CultureInfo.InvariantCulture);

				string schemeIdDv = "";

				// Si viene NIT (31), el CustomerID puede venir como "<nit>-<dv>" => separar base y DV
				if (!isConsumerFinal && schemeName == "31")
				{
					if (customerID != null && customerID.IndexOf('-') >= 0)
					{
						var partsDv = customerID.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						for (int ix = 0; ix < partsDv.Length; ix++) partsDv[ix] = partsDv[ix].Trim();

						if (partsDv.Length == 2)
						{
							customerID = partsDv[0];
							schemeIdDv = partsDv[1];
						}
					}

					// Si DV viene vacío, usar el que viene en VerificationDigit o calcularlo
					if (FenviNia.AppHelper.IsBlank(schemeIdDv))
					{
						// An existing VerificationDigit is preferred before computing one.
						var vd = customerData != null ? customerData.VerificationDigit : null;
						if (!FenviNia.AppHelper.IsBlank(vd))
							schemeIdDv = vd.Trim();
					}

					// ComputeNitCheckDigit returns "" only when the ID has no digits, and the
					// throw below then fires.
					if (FenviNia.AppHelper.IsBlank(schemeIdDv))
						schemeIdDv = ComputeNitCheckDigit(customerID);

					// Regla DIAN: si schemeName=31, DV es obligatorio y no puede ir vacío
					if (FenviNia.AppHelper.IsBlank(schemeIdDv))
						throw new System.InvalidOperationException("DV is required when schemeName is 31 (NIT).");
				}

				// Final consumers always get the registration name "consumidor final"; blank names
				// get "Cliente".
				string registrationName = isConsumerFinal ? "consumidor final" : FenviNia.AppHelper.IsBlank(customerData.Name) ? "Cliente" : customerData.Name.Trim();

				// Blank location fields fall back to a fixed municipality, city, department and
				// country set, so the address block is always complete.
				string municipalityCode = FenviNia.AppHelper.IsBlank(customerData != null ? customerData.MunicipalityCode : null) ? "05001" : customerData.MunicipalityCode.Trim();

				string cityName = FenviNia.AppHelper.IsBlank(customerData != null ? customerData.CityName : null) ? "MEDELLÍN" : customerData.CityName.Trim();

				string postalZone = FenviNia.AppHelper.IsBlank(customerData != null ? customerData.PostalZone : null) ? "" : customerData.PostalZone.Trim();

				string departmentName = FenviNia.AppHelper.IsBlank(customerData != null ? customerData.DepartmentName : null) ? "ANTIOQUIA" : customerData.DepartmentName.Trim();

				string departmentCode = FenviNia.AppHelper.IsBlank(customerData != null ? customerData.DepartmentCode : null) ? "05" : customerData.DepartmentCode.Trim();

				string countryCode = FenviNia.AppHelper.IsBlank(customerData != null ? customerData.CountryCode : null) ? "CO" : customerData.CountryCode.Trim();

				string countryName = FenviNia.AppHelper.IsBlank(customerData != null ? customerData.CountryName : null) ? "Colombia" : customerData.CountryName.Trim();

				string address = FenviNia.AppHelper.IsBlank(customerData != null ? customerData.Address : null) ? "Sin dirección" : customerData.Address.Trim();

				// Final consumers and customers without OrganizationType get "2" as
				// AdditionalAccountID.
				string legalOrganizationType = isConsumerFinal
					? "2"
					: FenviNia.AppHelper.IsBlank(customerData != null ? customerData.OrganizationType : null) ? "2" : customerData.OrganizationType.Trim();

				// Unreachable in practice for the number branch, since customerID always comes
				// from a number or a literal, but it guards the ID element.
				if (FenviNia.AppHelper.IsBlank(customerID))
					throw new InvalidOperationException("Customer ID is required (PartyIdentification/ID).");

				// optionalNode writes an empty element instead of omitting it when the value is
				// blank, so the element appears either way.
				System.Func<System.Xml.Linq.XName, System.Xml.Linq.XElement> emptyNode = name => new System.Xml.Linq.XElement(name);
				System.Func<System.Xml.Linq.XName, string, System.Xml.Linq.XElement> optionalNode = (name, value) =>
					FenviNia.AppHelper.IsBlank(value) ? emptyNode(name) : new System.Xml.Linq.XElement(name, value);

				string contactName = FenviNia.AppHelper.IsBlank(customerData != null ? customerData.ContactName : null) ? "" : customerData.ContactName.Trim();

				string contactPhone = FenviNia.AppHelper.IsBlank(customerData != null ? customerData.Phone : null) ? "" : customerData.Phone.Trim();

				string contactEmail = FenviNia.AppHelper.IsBlank(customerData != null ? customerData.Email : null) ? "" : customerData.Email.Trim();

				string firstName = FenviNia.AppHelper.IsBlank(customerData != null ? customerData.FirstName : null) ? "" : customerData.FirstName.Trim();

				string taxLevelCode = FenviNia.AppHelper.IsBlank(customerData != null ? customerData.TaxLevelCode : null) ? "R-99-PN" : customerData.TaxLevelCode.Trim();

				string taxLevelListName = FenviNia.AppHelper.IsBlank(customerData != null ? customerData.TaxLevelListName : null) ? "No aplica" : customerData.TaxLevelListName.Trim();

				string corporateRegistration = FenviNia.AppHelper.IsBlank(customerData != null ? customerData.CorporateRegistration : null) ? "" : customerData.CorporateRegistration.Trim();

				// The schemeID attribute carries the verification digit only for scheme "31". For
				// other schemes it is written empty rather than left out.
				System.Func<string, string> len = scheme => scheme == "31" ? schemeIdDv : "";

				var customer = new System.Xml.Linq.XElement(cac + "AccountingCustomerParty",
					new System.Xml.Linq.XElement(cbc + "AdditionalAccountID",
						new System.Xml.Linq.XAttribute("schemeAgencyID", "195"),
						new System.Xml.Linq.XAttribute("schemeAgencyName", "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)"),
						legalOrganizationType),
					new System.Xml.Linq.XElement(cac + "Party",
						new System.Xml.Linq.XElement(cac + "PartyIdentification",
							new System.Xml.Linq.XElement(cbc + "ID",
								new System.Xml.Linq.XAttribute("schemeAgencyID", "195"),
								new System.Xml.Linq.XAttribute("schemeAgencyName", "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)"),
								new System.Xml.Linq.XAttribute("schemeID", len(schemeName)),
								new System.Xml.Linq.XAttribute("schemeName", schemeName),
								customerID)),
						new System.Xml.Linq.XElement(cac + "PartyName",
							new System.Xml.Linq.XElement(cbc + "Name", registrationName)),
						new System.Xml.Linq.XElement(cac + "PhysicalLocation",
							new System.Xml.Linq.XElement(cac + "Address",
								new System.Xml.Linq.XElement(cbc + "ID", municipalityCode),
								new System.Xml.Linq.XElement(cbc + "CityName", cityName),
								optionalNode(cbc + "PostalZone", postalZone),
								new System.Xml.Linq.XElement(cbc + "CountrySubentity", departmentName),
								new System.Xml.Linq.XElement(cbc + "CountrySubentityCode", departmentCode),
								new System.Xml.Linq.XElement(cac + "AddressLine",
									new System.Xml.Linq.XElement(cbc + "Line", address)),
								new System.Xml.Linq.XElement(cac + "Country",
									new System.Xml.Linq.XElement(cbc + "IdentificationCode", countryCode),
									new System.Xml.Linq.XElement(cbc + "Name", new System.Xml.Linq.XAttribute("languageID", "es"), countryName)))),
						new System.Xml.Linq.XElement(cac + "PartyTaxScheme",
							new System.Xml.Linq.XElement(cbc + "RegistrationName", registrationName),
							new System.Xml.Linq.XElement(cbc + "CompanyID",
								new System.Xml.Linq.XAttribute("schemeAgencyID", "195"),
								new System.Xml.Linq.XAttribute("schemeAgencyName", "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)"),
								new System.Xml.Linq.XAttribute("schemeID", len(schemeName)),
								new System.Xml.Linq.XAttribute("schemeName", schemeName),
								customerID),
							new System.Xml.Linq.XElement(cbc + "TaxLevelCode",
								new System.Xml.Linq.XAttribute("listName", taxLevelListName),
								taxLevelCode),
							new System.Xml.Linq.XElement(cac + "RegistrationAddress",
								new System.Xml.Linq.XElement(cbc + "ID", municipalityCode),
								new System.Xml.Linq.XElement(cbc + "CityName", cityName),
								optionalNode(cbc + "PostalZone", postalZone),
								new System.Xml.Linq.XElement(cbc + "CountrySubentity", departmentName),
								new System.Xml.Linq.XElement(cbc + "CountrySubentityCode", departmentCode),
								new System.Xml.Linq.XElement(cac + "AddressLine",
									new System.Xml.Linq.XElement(cbc + "Line", address)),
								new System.Xml.Linq.XElement(cac + "Country",
									new System.Xml.Linq.XElement(cbc + "IdentificationCode", countryCode),
									new System.Xml.Linq.XElement(cbc + "Name", new System.Xml.Linq.XAttribute("languageID", "es"), countryName))),
							new System.Xml.Linq.XElement(cac + "TaxScheme",
								new System.Xml.Linq.XElement(cbc + "ID", "01"),
								new System.Xml.Linq.XElement(cbc + "Name", "IVA"))),
						new System.Xml.Linq.XElement(cac + "PartyLegalEntity",
							new System.Xml.Linq.XElement(cbc + "RegistrationName", registrationName),
							new System.Xml.Linq.XElement(cbc + "CompanyID",
								new System.Xml.Linq.XAttribute("schemeAgencyID", "195"),
								new System.Xml.Linq.XAttribute("schemeAgencyName", "CO, DIAN (Dirección de Impuestos y Aduanas Nacionales)"),
								new System.Xml.Linq.XAttribute("schemeID", len(schemeName)),
								new System.Xml.Linq.XAttribute("schemeName", schemeName),
								customerID),
							new System.Xml.Linq.XElement(cac + "CorporateRegistrationScheme",
								FenviNia.AppHelper.IsBlank(corporateRegistration)
									? new System.Xml.Linq.XElement(cbc + "Name")
									: new System.Xml.Linq.XElement(cbc + "Name", corporateRegistration))),
						new System.Xml.Linq.XElement(cac + "Contact",
							optionalNode(cbc + "Name", contactName),
							optionalNode(cbc + "Telephone", contactPhone),
							new System.Xml.Linq.XElement(cbc + "Telefax"),
							optionalNode(cbc + "ElectronicMail", contactEmail),
							new System.Xml.Linq.XElement(cbc + "Note")),
						new System.Xml.Linq.XElement(cac + "Person",
							optionalNode(cbc + "FirstName", firstName))));
				return customer;
			}

			/// <summary>
			/// Computes a NIT verification digit using weighted sums mod 11. For "123" the
			/// rightmost digits take weights 3, 7 and 13: 3×3 + 2×7 + 1×13 = 36, 36 mod 11 = 3, and
			/// the digit is 11 − 3 = 8. Input without digits gives "".
			/// </summary>
			private static string ComputeNitCheckDigit(string customerId)
			{
				if (FenviNia.AppHelper.IsBlank(customerId))
					return "";

				// deja solo dígitos
				customerId = new string(customerId.Where(char.IsDigit).ToArray());
				if (customerId.Length == 0) return "";

				// Weights are applied right to left starting from the last entry, so the rightmost
				// digit always gets weight 3.
				int[] weights = { 71, 67, 59, 53, 47, 43, 41, 37, 29, 23, 19, 17, 13, 7, 3 };

				int sum = 0;
				int wIndex = weights.Length - 1;

				for (int i = customerId.Length - 1; i >= 0; i--)
				{
					int digit = customerId[i] - '0';
					sum += digit * weights[wIndex--];
					// After fifteen digits all weights are used up, and any further leading digits
					// are ignored.
					if (wIndex < 0) break; // por si el NIT es muy largo
				}

				int mod = sum % 11;
				// Remainders 0 and 1 are used as the digit itself; other remainders give 11 minus
				// the remainder.
				int dv = (mod == 0 || mod == 1) ? mod : (11 - mod);
				return dv.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}

			/// <summary>
			/// Writes cac:InvoicePeriod only when PopulateHeader set a start date, which happens
			/// for non-"FACTURA" types.
			/// </summary>
			private void AddInvoicePeriod(System.Xml.Linq.XElement root, System.Xml.Linq.XNamespace cac, System.Xml.Linq.XNamespace cbc)
			{
				if (headerData == null)
					return;

				if (string.IsNullOrEmpty(headerData.InvoicePeriodStartDate))
					return;

				var invoicePeriod = new System.Xml.Linq.XElement(cac + "InvoicePeriod");
				invoicePeriod.Add(new System.Xml.Linq.XElement(cbc + "StartDate", headerData.InvoicePeriodStartDate));

				// Time-zone suffixes are stripped because the period times are written without an
				// offset.
				string normalizedStartTime = StripTimeZone(headerData.InvoicePeriodStartTime);
				if (!string.IsNullOrEmpty(normalizedStartTime))
					invoicePeriod.Add(new System.Xml.Linq.XElement(cbc + "StartTime", normalizedStartTime));

				if (!string.IsNullOrEmpty(headerData.InvoicePeriodEndDate))
					invoicePeriod.Add(new System.Xml.Linq.XElement(cbc + "EndDate", headerData.InvoicePeriodEndDate));

				string normalizedEndTime = StripTimeZone(headerData.InvoicePeriodEndTime);
				if (!string.IsNullOrEmpty(normalizedEndTime))
					invoicePeriod.Add(new System.Xml.Linq.XElement(cbc + "EndTime", normalizedEndTime));

				root.Add(invoicePeriod);
			}

			/// <summary>
			/// Cuts the text at the first '+' after position 0, else at the last '-' after position
			/// 0. "10:00:00+05:00" and "10:00:00-05:00" both give "10:00:00", and "23:59:59" is
			/// unchanged.
			/// </summary>
			private static string StripTimeZone(string raw)
			{
				if (string.IsNullOrEmpty(raw))
					return raw;

				int plusIndex = raw.IndexOf('+');
				if (plusIndex > 0)
					return raw.Substring(0, plusIndex);

				// Any dash past position 0 is treated as an offset, so a value that contains a
				// date part is cut at its last dash.
				int lastMinus = raw.LastIndexOf('-');
				if (lastMinus > 0)
					return raw.Substring(0, lastMinus);

				return raw;
			}

			/// <summary>
			/// Writes the reference to the corrected document. DiscrepancyResponse needs the
			/// referenced number, while BillingReference is written when a number or a UUID exists.
			/// </summary>
			private void AddBillingReference(System.Xml.Linq.XElement root, System.Xml.Linq.XNamespace cac, System.Xml.Linq.XNamespace cbc)
			{
				if (headerData == null)
					return;

				bool hasNumber = !string.IsNullOrEmpty(headerData.BillingReferenceNumber);
				bool hasUuid = !string.IsNullOrEmpty(headerData.BillingReferenceUuid);

				if (!hasNumber && !hasUuid)
					return;

				// ResponseCode reuses the operation type code, e.g. "20" for a referenced credit
				// note, with "01" only when none was set.
				if (hasNumber)
				{
					var discrepancy = new System.Xml.Linq.XElement(cac + "DiscrepancyResponse",
						new System.Xml.Linq.XElement(cbc + "ReferenceID", headerData.BillingReferenceNumber),
						new System.Xml.Linq.XElement(cbc + "ResponseCode", headerData.OperationTypeCode ?? "01"),
						new System.Xml.Linq.XElement(cbc + "Description", "Documento que corrige " + headerData.BillingReferenceNumber));
					root.Add(discrepancy);
				}

				var invoiceDocRef = new System.Xml.Linq.XElement(cac + "InvoiceDocumentReference");
				if (hasNumber)
					invoiceDocRef.Add(new System.Xml.Linq.XElement(cbc + "ID", headerData.BillingReferenceNumber));
				// The referenced UUID is always labelled CUFE-SHA384.
				if (hasUuid)
					invoiceDocRef.Add(new System.Xml.Linq.XElement(cbc + "UUID",
						new System.Xml.Linq.XAttribute("schemeName", "CUFE-SHA384"),
						headerData.BillingReferenceUuid));
				if (!string.IsNullOrEmpty(headerData.BillingReferenceIssueDate))
					invoiceDocRef.Add(new System.Xml.Linq.XElement(cbc + "IssueDate", headerData.BillingReferenceIssueDate));

				var billingRef = new System.Xml.Linq.XElement(cac + "BillingReference", invoiceDocRef);
				root.Add(billingRef);
			}

/// <summary>
/// Writes PaymentMeans and PaymentTerms from the first payment only; later payments are not
/// emitted.
/// </summary>
private void AddPaymentMeans(System.Xml.Linq.XElement root, System.Xml.Linq.XNamespace cac, System.Xml.Linq.XNamespace cbc)
{
    if (paymentList == null || paymentList.Count == 0)
        return;

    var palted = paymentList[0];

    // 1. PaymentMeans (Medios de pago) - Obligatorio
    var paymentMeans = new System.Xml.Linq.XElement(cac + "PaymentMeans",
        new System.Xml.Linq.XElement(cbc + "ID", "1"),
        new System.Xml.Linq.XElement(cbc + "PaymentMeansCode", palted.PaymentMethodCode ?? "10"));

    if (!string.IsNullOrEmpty(palted.PaymentDueDate))
        paymentMeans.Add(new System.Xml.Linq.XElement(cbc + "PaymentDueDate", palted.PaymentDueDate));

    // PaymentID repeats the document number from GetDocumentNumber.
    paymentMeans.Add(new System.Xml.Linq.XElement(cbc + "PaymentID", GetDocumentNumber()));

    root.Add(paymentMeans);

    // 2. PaymentTerms (Condiciones de pago) - Obligatorio
    decimal paymentAmount;
// With a header discount the amount is recomputed live through GetPayableAmount. Otherwise the
// SendTotal snapshot is used when positive, and the first payment's amount when it is not.
if (globalDiscount > 0m)
{
    // Si hay descuento general, el total a pagar debe incluirlo
    paymentAmount = GetPayableAmount();
}
else
{
    paymentAmount = totalsData != null && totalsData.SendTotal > 0 ? totalsData.SendTotal : palted.Amount;
}

var paymentTerms = new System.Xml.Linq.XElement(cac + "PaymentTerms",
        new System.Xml.Linq.XElement(cbc + "Note", "FORMA DE PAGO: " + (palted.TipoPagoName ?? "contado")),
        new System.Xml.Linq.XElement(cbc + "Amount",
            new System.Xml.Linq.XAttribute("currencyID", headerData.CurrencyCode ?? "COP"),
            paymentAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture))
    );

    root.Add(paymentTerms);
}

			/// <summary>
			/// Writes one cac:TaxTotal per tax scheme for the whole document. Each scheme holds one
			/// TaxSubtotal per distinct rate or fixed amount, with schemes and subtotals sorted
			/// case-insensitively.
			/// </summary>
			private void AddTaxTotals(System.Xml.Linq.XElement root, System.Xml.Linq.XNamespace cac, System.Xml.Linq.XNamespace cbc)
			{
				if (itemList == null || itemList.Count == 0)
					return;

				string currency = headerData != null && !FenviNia.AppHelper.IsBlank(headerData.CurrencyCode) ? headerData.CurrencyCode : "COP";

				// Neto de líneas después de descuentos por línea
				decimal subtotal = GetLineExtensionTotal();

				// The header discount is capped at the line total so no base can go negative from
				// its allocation.
				decimal descuentoEncabezado = globalDiscount > 0m ? Round2(globalDiscount) : 0m;
				if (descuentoEncabezado > subtotal) descuentoEncabezado = subtotal;

				// Despite the variable name, each entry holds the display name first resolved for
				// the scheme.
				var taxableBaseByScheme = new System.Collections.Generic.Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
				var unitCodeByScheme = new System.Collections.Generic.Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
				var taxGroups = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, decimal[]>>(System.StringComparer.OrdinalIgnoreCase);

				for (int i = 0; i < itemList.Count; i++)
				{
					var item = itemList[i];
					decimal quantity = item.Quantity;
					decimal unitPrice = item.UnitPrice;
					decimal discount = item.Discount;
					decimal gross = Round2(unitPrice * quantity);
					if (discount < 0m) discount = 0m;
					if (discount > gross) discount = gross;
					discount = Round2(discount);

					decimal lineExtension = Round2(gross - discount);
					decimal allocatedInvoiceDiscount = lineExtension;
					// Spreads the header discount over lines by their share of the subtotal. Lines
					// netting 600 and 400 with a discount of 100 take 60 and 40, leaving bases of
					// 540 and 360.
					if (discountAffectsLines && descuentoEncabezado > 0m && subtotal > 0m)
					{
						decimal cargo = Round2((lineExtension / subtotal) * descuentoEncabezado);
						allocatedInvoiceDiscount = Round2(lineExtension - cargo);
					}

					// Lines without a unit code use "NAR".
					string unitCode = string.IsNullOrEmpty(item.UnitMeasureCode) ? "NAR" : item.UnitMeasureCode;

					var taxes = item.Taxes;
					// Lines without taxes are skipped. When no line has a tax, no TaxTotal is
					// written at all.
					if (taxes == null || taxes.Count == 0)
						continue;

					foreach (var tax in taxes)
					{
						if (tax == null || string.IsNullOrEmpty(tax.SchemeId))
							continue;

						var schemeId = NormalizeSchemeId(tax.SchemeId);
						// Despite its name, allocatedInvoiceDiscount holds the line base after
						// allocation, and every tax is computed on it.
						var taxAmount = ComputeTaxAmount(tax, allocatedInvoiceDiscount, quantity);
						bool perUnitTax = tax.FixedAmount != 0m && tax.IsPerUnit;
						bool fixedTax = tax.FixedAmount != 0m && !tax.IsPerUnit;

						if (!taxableBaseByScheme.ContainsKey(schemeId))
							taxableBaseByScheme[schemeId] = ResolveSchemeName(schemeId, tax.SchemeName);

						// A scheme keeps the unit code of the first line where it appears, even if
						// later lines use other units.
						if (!unitCodeByScheme.ContainsKey(schemeId))
							unitCodeByScheme[schemeId] = unitCode;

						// The key separates per-unit, fixed and percent taxes by their amount,
						// e.g. "P:19.00" and "P:5.00". One scheme at two rates therefore yields
						// two subtotals.
						string taxKey = perUnitTax
							? "U:" + tax.FixedAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)
							: fixedTax
								? "F:" + tax.FixedAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)
								: "P:" + tax.Percent.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);

						if (!taxGroups.TryGetValue(schemeId, out var subGroups))
						{
							subGroups = new System.Collections.Generic.Dictionary<string, decimal[]>(System.StringComparer.OrdinalIgnoreCase);
							taxGroups[schemeId] = subGroups;
						}

						decimal[] group;
						if (!subGroups.TryGetValue(taxKey, out group))
						{
							// The slots hold: 0 the summed base (quantity for per-unit taxes), 1
							// the summed tax, 2 the per-unit amount, 3 a per-unit flag, 4 the
							// rate.
							group = new decimal[5];
							subGroups[taxKey] = group;
							group[2] = perUnitTax ? tax.FixedAmount : 0m; // TotalAmount = perUnitTax ? amount : 0
							group[3] = perUnitTax ? 1m : 0m;               // UnitArticle = perUnitTax ? 1 : 0
							group[4] = perUnitTax ? 0m : tax.Percent;       // TaxedRate = perUnitTax ? 0 : amount
						}

						group[0] += (perUnitTax ? quantity : allocatedInvoiceDiscount); // BaseAmount = perUnitTax ? cantidad : valor
						group[1] += taxAmount;                                            // TaxAmount = importe
					}
				}

				// No tax was grouped, so nothing is written.
				if (taxGroups.Count == 0)
					return;

				// DIAN: subtotales agrupados por TaxScheme (ID + Name)
				var schemeKeys = taxGroups.Keys.OrderBy(k => k, System.StringComparer.OrdinalIgnoreCase).ToList();

				foreach (var schemeId in schemeKeys)
				{
					var subGroups = taxGroups[schemeId];
					if (subGroups == null || subGroups.Count == 0) continue;

					decimal schemeTotalAmount = 0m;
					foreach (var kv in subGroups)
						schemeTotalAmount += kv.Value[1];
					// The scheme total is the sum of the unrounded subtotal sums, rounded once
					// here.
					schemeTotalAmount = Round2(schemeTotalAmount);

					string schemeName;
					if (!taxableBaseByScheme.TryGetValue(schemeId, out schemeName))
						schemeName = ResolveSchemeName(schemeId, null);

					string rateUnitCode;
					if (!unitCodeByScheme.TryGetValue(schemeId, out rateUnitCode))
						rateUnitCode = "NAR";

					var taxTotal = new System.Xml.Linq.XElement(cac + "TaxTotal",
					new System.Xml.Linq.XElement(cbc + "TaxAmount",
						new System.Xml.Linq.XAttribute("currencyID", currency),
						schemeTotalAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)),
					// FAB21-3: RoundingAmount obligatorio; este flujo normaliza a 0.00
					new System.Xml.Linq.XElement(cbc + "RoundingAmount",
						new System.Xml.Linq.XAttribute("currencyID", currency),
						0m.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture))
				);

					var schemeKeysInner = subGroups.Keys.OrderBy(k => k, System.StringComparer.OrdinalIgnoreCase).ToList();
					foreach (var taxKey in schemeKeysInner)
					{
						var groupData = subGroups[taxKey];

						decimal groupBase = Round2(groupData[0]);
						decimal groupTax = Round2(groupData[1]);
						decimal perUnitAmount = groupData[2];
						bool perUnitTax = groupData[3] != 0m;
						// A zero rate with a positive base and tax is derived from them: tax 80 on
						// base 1000 gives 8.00. Per-unit groups write no percent.
						decimal rate = groupData[4];

						// Tasa efectiva
						decimal effectiveRate = perUnitTax
							? 0m
							: (rate == 0m && groupBase > 0m && groupTax > 0m ? Round2((groupTax / groupBase) * 100m) : rate);

						System.Xml.Linq.XElement taxSubtotal;
						// Per-unit subtotals report the summed quantity as BaseUnitMeasure and the
						// per-unit amount instead of a taxable amount and percent.
						if (perUnitTax)
						{
							var taxCategory = new System.Xml.Linq.XElement(cac + "TaxCategory",
								new System.Xml.Linq.XElement(cac + "TaxScheme",
									new System.Xml.Linq.XElement(cbc + "ID", schemeId),
									new System.Xml.Linq.XElement(cbc + "Name", schemeName)));

							taxSubtotal = new System.Xml.Linq.XElement(cac + "TaxSubtotal",
								new System.Xml.Linq.XElement(cbc + "TaxAmount",
									new System.Xml.Linq.XAttribute("currencyID", currency),
									groupTax.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)),
								new System.Xml.Linq.XElement(cbc + "BaseUnitMeasure",
									new System.Xml.Linq.XAttribute("unitCode", rateUnitCode),
									groupBase.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)),
								new System.Xml.Linq.XElement(cbc + "PerUnitAmount",
									new System.Xml.Linq.XAttribute("currencyID", currency),
									perUnitAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)),
								taxCategory
							);
						}
						else
						{
							var taxCategory = new System.Xml.Linq.XElement(cac + "TaxCategory",
								new System.Xml.Linq.XElement(cbc + "Percent",
									effectiveRate.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)),
								new System.Xml.Linq.XElement(cac + "TaxScheme",
									new System.Xml.Linq.XElement(cbc + "ID", schemeId),
									new System.Xml.Linq.XElement(cbc + "Name", schemeName)));

							taxSubtotal = new System.Xml.Linq.XElement(cac + "TaxSubtotal",
								new System.Xml.Linq.XElement(cbc + "TaxableAmount",
									new System.Xml.Linq.XAttribute("currencyID", currency),
									groupBase.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)),
								new System.Xml.Linq.XElement(cbc + "TaxAmount",
									new System.Xml.Linq.XAttribute("currencyID", currency),
									groupTax.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)),
								taxCategory
							);
						}

						taxTotal.Add(taxSubtotal);
					}

					root.Add(taxTotal);
				}
			}

			/// <summary>
			/// Sums the tax of one scheme over all lines, using the same base and allocation as
			/// AddTaxTotals. It feeds the CUFE and the QR text. With no lines it returns 0.
			/// </summary>
			private decimal GetTaxTotalForScheme(string schemeId)
			{
				if (itemList == null || itemList.Count == 0)
					return 0m;

				decimal subtotal = GetLineExtensionTotal();
				decimal descuento = globalDiscount > 0m ? Round2(globalDiscount) : 0m;
				if (descuento > subtotal)
					descuento = subtotal;

				decimal total = 0m;

				for (int i = 0; i < itemList.Count; i++)
				{
					var item = itemList[i];
					var taxes = item.Taxes;
					if (taxes == null)
						continue;

					decimal quantity = item.Quantity;
					decimal unitPrice = item.UnitPrice;
					decimal discount = item.Discount;

					decimal gross = Round2(unitPrice * quantity);

					if (discount < 0m)
						discount = 0m;
					if (discount > gross)
						discount = gross;

					discount = Round2(discount);

					decimal lineExtension = Round2(gross - discount);
					decimal allocatedInvoiceDiscount = lineExtension;
					if (discountAffectsLines && descuento > 0m && subtotal > 0m)
					{
						decimal cargo = Round2((lineExtension / subtotal) * descuento);
						allocatedInvoiceDiscount = Round2(lineExtension - cargo);
					}

					for (int j = 0; j < taxes.Count; j++)
					{
						var taxEntry = taxes[j];
						if (taxEntry == null)
							continue;

						string currentSchemeId = NormalizeSchemeId(taxEntry.SchemeId);

						// Both sides are normalized, so asking for "01" also matches entries
						// stored as "1".
						if (!string.Equals(currentSchemeId, NormalizeSchemeId(schemeId), StringComparison.OrdinalIgnoreCase))
							continue;

						var taxableBase = allocatedInvoiceDiscount;
						var taxAmount = ComputeTaxAmount(taxEntry, taxableBase, quantity);

						total += taxAmount;
					}
				}

				return Round2(total);
			}

/// <summary>
/// Same per-line base and allocation as GetTaxTotalForScheme, but over every tax entry regardless
/// of scheme.
/// </summary>
private decimal GetTotalTax()
			{
				if (itemList == null || itemList.Count == 0)
					return 0m;

				decimal subtotal = GetLineExtensionTotal();
				decimal descuento = globalDiscount > 0m ? Round2(globalDiscount) : 0m;
				if (descuento > subtotal)
					descuento = subtotal;

				decimal total = 0m;

				for (int i = 0; i < itemList.Count; i++)
				{
					var item = itemList[i];
					var taxes = item.Taxes;
					if (taxes == null)
						continue;

					decimal quantity = item.Quantity;
					decimal unitPrice = item.UnitPrice;
					decimal discount = item.Discount;

					decimal gross = Round2(unitPrice * quantity);

					if (discount < 0m)
						discount = 0m;
					if (discount > gross)
						discount = gross;

					discount = Round2(discount);

					decimal lineExtension = Round2(gross - discount);
					decimal allocatedInvoiceDiscount = lineExtension;
					if (discountAffectsLines && descuento > 0m && subtotal > 0m)
					{
						decimal cargo = Round2((lineExtension / subtotal) * descuento);
						allocatedInvoiceDiscount = Round2(lineExtension - cargo);
					}

					for (int j = 0; j < taxes.Count; j++)
					{
						var taxEntry = taxes[j];
						if (taxEntry == null)
							continue;

						var taxableBase = allocatedInvoiceDiscount;
						var taxAmount = ComputeTaxAmount(taxEntry, taxableBase, quantity);

						total += taxAmount;
					}
				}

				return Round2(total);
			}

			/// <summary>
			/// Subtotal plus all tax, minus the header discount capped at the subtotal. For
			/// subtotal 1000 and 19 % tax with a discount of 100 it is 1000 + 190 − 100 = 1090.
			/// With discountAffectsLines the tax becomes 171 on a 900 base, giving 1071. Without
			/// totals data it returns 0.
			/// </summary>
			private decimal GetPayableAmount()
			{
				if (totalsData == null)
					return 0m;

				decimal totalBase = totalsData.ValorSubtotal;
				decimal totalTax = GetTotalTax();

				var totalTaxableRounded = Round2(totalBase + totalTax);

				if (globalDiscount > 0m)
				{
					var descuento = Round2(globalDiscount);
					if (descuento > totalBase)
						descuento = totalBase;

					return Round2(totalTaxableRounded - descuento);
				}

				return totalTaxableRounded;
			}

			/// <summary>
			/// Sums the clamped, rounded line discounts.
			/// </summary>
			private decimal GetTotalLineDiscount()
			{
				if (itemList == null || itemList.Count == 0)
					return 0m;

				decimal total = 0m;

				for (int i = 0; i < itemList.Count; i++)
				{
					var item = itemList[i];
					decimal quantity = item.Quantity;
					decimal unitPrice = item.UnitPrice;
					decimal gross = Round2(unitPrice * quantity);
					decimal discount = item.Discount;
					if (discount < 0m)
						discount = 0m;
					if (discount > gross)
						discount = gross;

					total += Round2(discount);
				}

				return Round2(total);
			}

			/// <summary>
			/// Sums each line's rounded gross minus its discount clamped to 0..gross. For 3 ×
			/// 33.335, gross 100.005 rounds to 100.01, and a discount of 10 leaves 90.01.
			/// </summary>
			private decimal GetLineExtensionTotal()
			{
				if (itemList == null || itemList.Count == 0)
					return 0m;

				decimal total = 0m;

				for (int i = 0; i < itemList.Count; i++)
				{
					var item = itemList[i];
					decimal quantity = item.Quantity;
					decimal unitPrice = item.UnitPrice;
					decimal discount = item.Discount;
					decimal gross = Round2(unitPrice * quantity);

					if (discount < 0m)
						discount = 0m;
					if (discount > gross)
						discount = gross;
					discount = Round2(discount);

					total += Round2(gross - discount);
				}

				return Round2(total);
			}

			/// <summary>
			/// Same net as GetLineExtensionTotal, but counting only lines with at least one tax. It
			/// becomes TaxExclusiveAmount.
			/// </summary>
			private decimal GetTaxableLineTotal()
			{
				if (itemList == null || itemList.Count == 0)
					return 0m;

				decimal total = 0m;

				for (int i = 0; i < itemList.Count; i++)
				{
					var item = itemList[i];
					var taxes = item.Taxes;
					if (taxes == null || taxes.Count == 0) continue;

					decimal quantity = item.Quantity;
					decimal unitPrice = item.UnitPrice;
					decimal discount = item.Discount;
					decimal gross = Round2(unitPrice * quantity);

					if (discount < 0m)
						discount = 0m;
					if (discount > gross)
						discount = gross;
					discount = Round2(discount);

					total += Round2(gross - discount);
				}

				return Round2(total);
			}

			/// <summary>
			/// Writes the document-level discount. The percent is the capped discount over the
			/// subtotal, unrounded and printed with six decimals: 100 of 1000 gives "10.000000".
			/// </summary>
			private void AddGlobalAllowance(System.Xml.Linq.XElement root, System.Xml.Linq.XNamespace cac, System.Xml.Linq.XNamespace cbc)
			{
				if (globalDiscount <= 0m)
					return;

				string currency = headerData != null && !string.IsNullOrEmpty(headerData.CurrencyCode) ? headerData.CurrencyCode : "COP";

				decimal totalBase = totalsData != null ? totalsData.ValorSubtotal : 0m;
				decimal descuento = globalDiscount;
				if (descuento > totalBase)
					descuento = totalBase;

				descuento = Round2(descuento);

				decimal percent = totalBase == 0m ? 0m : descuento / totalBase * 100m;

				string reason = string.IsNullOrEmpty(discountReason) ? "Descuento general" : discountReason;

				root.Add(new System.Xml.Linq.XElement(cac + "AllowanceCharge",
					new System.Xml.Linq.XElement(cbc + "ID", "1"),
					new System.Xml.Linq.XElement(cbc + "ChargeIndicator", "false"),
					new System.Xml.Linq.XElement(cbc + "AllowanceChargeReasonCode", "01"),
					new System.Xml.Linq.XElement(cbc + "AllowanceChargeReason", reason),
					new System.Xml.Linq.XElement(cbc + "MultiplierFactorNumeric", percent.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)),
					new System.Xml.Linq.XElement(cbc + "Amount", new System.Xml.Linq.XAttribute("currencyID", currency), descuento.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)),
					new System.Xml.Linq.XElement(cbc + "BaseAmount", new System.Xml.Linq.XAttribute("currencyID", currency), totalBase.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture))));
			}

			/// <summary>
			/// Writes LegalMonetaryTotal. For subtotal 1000, all lines taxed, tax 190 and discount
			/// 100 the values are 1000, 1000, 1190, 100, 0 and 1090. AllowanceTotalAmount appears
			/// only when a discount is applied.
			/// </summary>
			private void AddLegalMonetaryTotal(System.Xml.Linq.XElement root, System.Xml.Linq.XNamespace cac, System.Xml.Linq.XNamespace cbc)
			{
				if (totalsData == null)
					return;

				string currency = headerData.CurrencyCode ?? "COP";

				decimal totalBase = totalsData.ValorSubtotal;
				decimal descuento = globalDiscount;
				if (descuento < 0m)
					descuento = 0m;
				if (descuento > totalBase)
					descuento = totalBase;

				descuento = Round2(descuento);

				// These are for the LegalMonetaryTotal node
				decimal lineExtension = totalBase;
				// Untaxed lines are excluded here, so TaxExclusiveAmount can be lower than
				// LineExtensionAmount.
				decimal taxExclusive = GetTaxableLineTotal();
				decimal totalTax = GetTotalTax();
				decimal taxTotal = Round2(totalBase + totalTax);

				// Calculate Payable Amount
				decimal payableAmount = GetPayableAmount();

				var monetaryTotal = new System.Xml.Linq.XElement(cac + "LegalMonetaryTotal",
					new System.Xml.Linq.XElement(cbc + "LineExtensionAmount", new System.Xml.Linq.XAttribute("currencyID", currency), lineExtension.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)),
					new System.Xml.Linq.XElement(cbc + "TaxExclusiveAmount", new System.Xml.Linq.XAttribute("currencyID", currency), taxExclusive.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)),
					new System.Xml.Linq.XElement(cbc + "TaxInclusiveAmount", new System.Xml.Linq.XAttribute("currencyID", currency), taxTotal.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture))
				);

				if (descuento > 0m)
					monetaryTotal.Add(new System.Xml.Linq.XElement(cbc + "AllowanceTotalAmount", new System.Xml.Linq.XAttribute("currencyID", currency), descuento.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)));

				// PrepaidAmount is always written as 0.00.
				monetaryTotal.Add(new System.Xml.Linq.XElement(cbc + "PrepaidAmount", new System.Xml.Linq.XAttribute("currencyID", currency), 0m.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)));
				monetaryTotal.Add(new System.Xml.Linq.XElement(cbc + "PayableAmount", new System.Xml.Linq.XAttribute("currencyID", currency), payableAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)));

				root.Add(monetaryTotal);
			}

			/// <summary>
			/// Rounds half away from zero: 2.345 gives 2.35 and −2.345 gives −2.35, where the
			/// default banker's rounding would give 2.34.
			/// </summary>
			private static decimal Round2(decimal value)
			{
				return Math.Round(value, 2, MidpointRounding.AwayFromZero);
			}

			/// <summary>
			/// Throws InvalidOperationException with the message when the condition fails;
			/// CloseDocument turns that into err.
			/// </summary>
			private static void Ensure(bool condition, string message)
			{
				if (!condition)
					throw new InvalidOperationException(message);
			}

			/// <summary>
			/// Writes one line-level TaxTotal per scheme, keeping the order in which schemes first
			/// appear on the line. The base is the line net passed in by AddLines, without any
			/// header discount allocation.
			/// </summary>
			private void AddLineTaxTotals(System.Xml.Linq.XElement itemElement, DorriNix.ItemData item, decimal taxableBase, decimal quantity, string unitCode, string currency, System.Xml.Linq.XNamespace cac, System.Xml.Linq.XNamespace cbc)
			{
				var taxes = item.Taxes;
				if (taxes == null || taxes.Count == 0)
					return;

				var schemeOrder = new System.Collections.Generic.List<string>();
				var taxesByScheme = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<DorriNix.TaxEntry>>(System.StringComparer.OrdinalIgnoreCase);

				foreach (var tax in taxes)
				{
					if (tax == null || string.IsNullOrEmpty(tax.SchemeId))
						continue;

					var schemeId = NormalizeSchemeId(tax.SchemeId);
					if (!taxesByScheme.TryGetValue(schemeId, out var bucket))
					{
						bucket = new System.Collections.Generic.List<DorriNix.TaxEntry>();
						taxesByScheme[schemeId] = bucket;
						schemeOrder.Add(schemeId);
					}

					bucket.Add(tax);
				}

				foreach (var schemeId in schemeOrder)
				{
					var schemeTaxes = taxesByScheme[schemeId];
					// The display name comes from the first entry of the scheme.
					var schemeName = ResolveSchemeName(schemeId, schemeTaxes[0].SchemeName);

					// The scheme total recomputes every entry's amount before the subtotal loop
					// computes each one again.
					decimal schemeTotalAmount = 0m;
					foreach (var taxEntry in schemeTaxes)
						schemeTotalAmount += ComputeTaxAmount(taxEntry, taxableBase, quantity);
					schemeTotalAmount = Round2(schemeTotalAmount);

					var lineTaxTotal = new System.Xml.Linq.XElement(cac + "TaxTotal",
						new System.Xml.Linq.XElement(cbc + "TaxAmount",
							new System.Xml.Linq.XAttribute("currencyID", currency),
							schemeTotalAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)),
						new System.Xml.Linq.XElement(cbc + "RoundingAmount",
							new System.Xml.Linq.XAttribute("currencyID", currency),
							0m.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture))
					);

					foreach (var taxEntry in schemeTaxes)
					{
						var taxAmount = ComputeTaxAmount(taxEntry, taxableBase, quantity);
						bool isPerUnitTaxLine = taxEntry.FixedAmount != 0m && taxEntry.IsPerUnit;
						bool isFixedTaxLine = taxEntry.FixedAmount != 0m && !taxEntry.IsPerUnit;

						// Per-unit subtotals report the line quantity and the fixed amount per
						// unit.
						if (isPerUnitTaxLine)
						{
							var taxCategory = new System.Xml.Linq.XElement(cac + "TaxCategory",
								new System.Xml.Linq.XElement(cac + "TaxScheme",
									new System.Xml.Linq.XElement(cbc + "ID", schemeId),
									new System.Xml.Linq.XElement(cbc + "Name", schemeName)));

							var perUnitTaxSubtotal = new System.Xml.Linq.XElement(cac + "TaxSubtotal",
								new System.Xml.Linq.XElement(cbc + "TaxAmount",
									new System.Xml.Linq.XAttribute("currencyID", currency),
									Round2(taxAmount).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)),
								new System.Xml.Linq.XElement(cbc + "BaseUnitMeasure",
									new System.Xml.Linq.XAttribute("unitCode", unitCode),
									quantity.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)),
								new System.Xml.Linq.XElement(cbc + "PerUnitAmount",
									new System.Xml.Linq.XAttribute("currencyID", currency),
									taxEntry.FixedAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)),
								taxCategory
							);

							lineTaxTotal.Add(perUnitTaxSubtotal);
							continue;
						}

						decimal taxableAmount = taxableBase;
						// Fixed non-per-unit taxes report an effective rate derived from the
						// amount, and percent taxes report their declared percent.
						decimal ratePercent = isFixedTaxLine
							? ComputeEffectiveRate(taxEntry, taxableBase, taxAmount)
							: taxEntry.Percent;

						var taxCategoryNode = new System.Xml.Linq.XElement(cac + "TaxCategory",
							new System.Xml.Linq.XElement(cbc + "Percent",
								ratePercent.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)),
							new System.Xml.Linq.XElement(cac + "TaxScheme",
								new System.Xml.Linq.XElement(cbc + "ID", schemeId),
								new System.Xml.Linq.XElement(cbc + "Name", schemeName)));

						var taxSubtotal = new System.Xml.Linq.XElement(cac + "TaxSubtotal",
							new System.Xml.Linq.XElement(cbc + "TaxableAmount",
								new System.Xml.Linq.XAttribute("currencyID", currency),
								taxableAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)),
							new System.Xml.Linq.XElement(cbc + "TaxAmount",
								new System.Xml.Linq.XAttribute("currencyID", currency),
								Round2(taxAmount).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)),
							taxCategoryNode
						);

						lineTaxTotal.Add(taxSubtotal);
					}

					itemElement.Add(lineTaxTotal);
				}
			}

			/// <summary>
			/// Validates each line with Ensure and appends one line element per item. Any failed
			/// check throws and aborts the whole document.
			/// </summary>
			private void AddLines(System.Xml.Linq.XElement root, System.Xml.Linq.XNamespace cac, System.Xml.Linq.XNamespace cbc, bool isCreditNote, bool isDebitNote)
			{
				if (itemList == null || itemList.Count == 0)
					return;

				// Element names follow the document type: InvoiceLine/InvoicedQuantity,
				// CreditNoteLine/CreditedQuantity or DebitNoteLine/DebitedQuantity.
				string lineNodeName   = isCreditNote ? "CreditNoteLine"   : isDebitNote ? "DebitNoteLine"   : "InvoiceLine";
				string lineQtyNodeName= isCreditNote ? "CreditedQuantity" : isDebitNote ? "DebitedQuantity" : "InvoicedQuantity";

				string currency = headerData.CurrencyCode ?? "COP";

				for (int i = 0; i < itemList.Count; i++)
				{
					var item = itemList[i];
					decimal quantity = item.Quantity;
					decimal unitPrice = item.UnitPrice;
					decimal discount = item.Discount;
					decimal gross = Round2(unitPrice * quantity);
					if (discount < 0m)
						discount = 0m;
					if (discount > gross)
						discount = gross;

					discount = Round2(discount);
					// The line net, with the discount clamped between 0 and gross, is used as
					// LineExtensionAmount and as the tax base.
					decimal taxableBase = Round2(gross - discount);
					Ensure(!FenviNia.AppHelper.IsBlank(currency),
						$"Line {i + 1}: CurrencyCode is empty/null. A valid currency is required.");
					// A zero or negative quantity stops the build; negative prices are rejected
					// too.
					Ensure(quantity > 0m,
						$"Line {i + 1}: Quantity must be > 0. Got {quantity.ToString(System.Globalization.CultureInfo.InvariantCulture)}.");
					Ensure(unitPrice >= 0m,
						$"Line {i + 1}: UnitPrice must be >= 0. Got {unitPrice.ToString(System.Globalization.CultureInfo.InvariantCulture)}.");
					Ensure(!FenviNia.AppHelper.IsBlank(item.Description),
						$"Line {i + 1}: Item.Description is required but was empty.");

					decimal expectedGross = Round2(quantity * unitPrice);
					Ensure(System.Math.Abs(expectedGross - gross) <= 0.01m,
						$"Line {i + 1}: grossLine mismatch. Expected Qty*UnitPrice={expectedGross:0.00}, got {gross:0.00}. Qty={quantity.ToString("0.######", System.Globalization.CultureInfo.InvariantCulture)} UnitPrice={unitPrice:0.00}.");
					Ensure(discount >= 0m,
						$"Line {i + 1}: Discount must be >= 0. Got {discount:0.00}.");
					Ensure(discount <= gross + 0.01m,
						$"Line {i + 1}: Discount exceeds gross line. Discount={discount:0.00} GrossLine={gross:0.00}.");
					decimal expectedTaxableBase = Round2(gross - discount);
					Ensure(System.Math.Abs(expectedTaxableBase - taxableBase) <= 0.01m,
						$"Line {i + 1}: LineExtensionAmount mismatch. Expected GrossLine-Discount={expectedTaxableBase:0.00}, got {taxableBase:0.00}. GrossLine={gross:0.00} Discount={discount:0.00}.");
					Ensure(taxableBase >= 0m,
						$"Line {i + 1}: LineExtensionAmount cannot be negative. Got {taxableBase:0.00}.");

					if (item.Taxes != null)
					{
						for (int t = 0; t < item.Taxes.Count; t++)
						{
							var tax = item.Taxes[t];
							// Every tax entry needs a SchemeId, including ones that AddTaxTotals
							// would simply skip.
							Ensure(tax != null && !string.IsNullOrEmpty(tax.SchemeId),
								$"Line {i + 1}: Tax entry {t + 1} has no SchemeId.");
							// Percent must lie between 0 and 100 inclusive.
							Ensure(tax.Percent >= 0m && tax.Percent <= 100m,
								$"Line {i + 1}: Tax '{tax.SchemeId}' Percent must be 0-100. Got {tax.Percent.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)}.");
						}
					}
					string unitCode = string.IsNullOrEmpty(item.UnitMeasureCode) ? "NAR" : item.UnitMeasureCode;

					var itemElement = new System.Xml.Linq.XElement(cac + lineNodeName,
						new System.Xml.Linq.XElement(cbc + "ID", (i + 1).ToString(System.Globalization.CultureInfo.InvariantCulture)),
						new System.Xml.Linq.XElement(cbc + lineQtyNodeName,
							new System.Xml.Linq.XAttribute("unitCode", unitCode),
							quantity.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)),
						new System.Xml.Linq.XElement(cbc + "LineExtensionAmount",
							new System.Xml.Linq.XAttribute("currencyID", currency),
							taxableBase.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture))
					);

					// A line AllowanceCharge is written only for a positive discount. The percent
					// is the discount over gross, rounded: 10 of 200 gives 5.00.
					if (discount > 0m)
					{
						var gross2 = gross;
						var percent = gross2 == 0m ? 0m : Round2((discount / gross2) * 100m);

						itemElement.Add(
							new System.Xml.Linq.XElement(cac + "AllowanceCharge",
								new System.Xml.Linq.XElement(cbc + "ID", "1"),
								new System.Xml.Linq.XElement(cbc + "ChargeIndicator", "false"),
								new System.Xml.Linq.XElement(cbc + "AllowanceChargeReason", "Descuento"),
								new System.Xml.Linq.XElement(cbc + "MultiplierFactorNumeric", percent.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)),
								new System.Xml.Linq.XElement(cbc + "Amount", new System.Xml.Linq.XAttribute("currencyID", currency), discount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)),
								new System.Xml.Linq.XElement(cbc + "BaseAmount", new System.Xml.Linq.XAttribute("currencyID", currency), gross2.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture))
							)
						);
					}

					AddLineTaxTotals(itemElement, item, taxableBase, quantity, unitCode, currency, cac, cbc);

					var itemNode = new System.Xml.Linq.XElement(cac + "Item",
						new System.Xml.Linq.XElement(cbc + "Description", item.Description));

					// StandardItemIdentification appears only when the item has a code.
					if (!string.IsNullOrEmpty(item.Code))
					{
						itemNode.Add(
							new System.Xml.Linq.XElement(cac + "StandardItemIdentification",
								new System.Xml.Linq.XElement(cbc + "ID",
									new System.Xml.Linq.XAttribute("schemeAgencyID", "195"),
									new System.Xml.Linq.XAttribute("schemeID", "001"),
									new System.Xml.Linq.XAttribute("schemeName", "Estándar de adopción del contribuyente"),
									item.Code))
						);
					}

					itemElement.Add(itemNode);

					// PriceAmount is the unit price and BaseQuantity the full line quantity.
					itemElement.Add(
						new System.Xml.Linq.XElement(cac + "Price",
							new System.Xml.Linq.XElement(cbc + "PriceAmount",
								new System.Xml.Linq.XAttribute("currencyID", currency),
								unitPrice.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)),
							new System.Xml.Linq.XElement(cbc + "BaseQuantity",
								new System.Xml.Linq.XAttribute("unitCode", unitCode),
								quantity.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture))
						)
					);

					Ensure(itemElement.Element(cbc + "LineExtensionAmount") != null,
						$"Line {i + 1}: XML missing LineExtensionAmount node after construction.");

					root.Add(itemElement);
				}
			}

			/// <summary>
			/// Builds the XML name as type prefix, NIT (10 digits), branch (3), year (2) and
			/// consecutive (8). SupplierId "123456789", branch "1" and consecutive 42 give
			/// "fv0123456789001" + yy + "00000042.xml". It also writes the padded branch back into
			/// BranchCode. The year comes from the local clock, not the issue date.
			/// </summary>
			private string BuildXmlFileName()
			{
				string raw = string.IsNullOrEmpty(SupplierId) ? "0000000000" : SupplierId;

				// deja solo números
				string digits = new string(raw.Where(char.IsDigit).ToArray());
				if (string.IsNullOrEmpty(digits))
					digits = "0000000000";

				// conserva los últimos 10 dígitos
				if (digits.Length > 10)
					digits = digits.Substring(digits.Length - 10);

				if (digits.Length < 10)
					digits = digits.PadLeft(10, '0');

				// sucursal de 3 dígitos
				BranchCode = string.IsNullOrEmpty(BranchCode) ? "000" : BranchCode.PadLeft(3, '0');

				// año de 2 dígitos
				string year = System.DateTime.Now.ToString("yy", System.Globalization.CultureInfo.InvariantCulture);
				// A negative consecutive is written as zeros.
				long consecutive = headerData != null ? headerData.ConsecutiveNumber : 0;
				if (consecutive < 0)
					consecutive = 0;

				string consecutiveText = consecutive.ToString(System.Globalization.CultureInfo.InvariantCulture).PadLeft(8, '0');

				// The prefix is "nc" for document code "91", "nd" for "92" and "fv" otherwise.
				string typePrefix;
				if (headerData != null && string.Equals(headerData.DocumentTypeCode, "91", StringComparison.OrdinalIgnoreCase))
				{
					typePrefix = "nc";
				}
				else if (headerData != null && string.Equals(headerData.DocumentTypeCode, "92", StringComparison.OrdinalIgnoreCase))
				{
					typePrefix = "nd";
				}
				else
				{
					typePrefix = "fv";
				}

				// Ej: fv + nit(10) + sucursal(3) + año(2) + consecutivo(8) + .xml
				string csfp = typePrefix + digits + BranchCode + year + consecutiveText + ".xml";
				return csfp;
			}

			/// <summary>
			/// Same NIT, branch and year scheme as BuildXmlFileName, but with a "z" prefix and the
			/// consecutive as eight uppercase hex digits: 255 gives "000000FF".
			/// </summary>
			private string BuildZipFileName()
			{
				string raw = string.IsNullOrEmpty(SupplierId) ? "0000000000" : SupplierId;

				string digits = new string(raw.Where(char.IsDigit).ToArray());
				if (string.IsNullOrEmpty(digits))
					digits = "0000000000";

				if (digits.Length > 10)
					digits = digits.Substring(digits.Length - 10);

				if (digits.Length < 10)
					digits = digits.PadLeft(10, '0');

				// sucursal de 3 dígitos
				BranchCode = string.IsNullOrEmpty(BranchCode) ? "000" : BranchCode.PadLeft(3, '0');

				string year = System.DateTime.Now.ToString("yy", System.Globalization.CultureInfo.InvariantCulture);

				// consecutivo a hex de 8 (rellenado con ceros)
				long consecutive = headerData != null ? headerData.ConsecutiveNumber : 1;
				// A zero or negative consecutive becomes 1 here, whereas the XML name uses 0.
				// Values above int.MaxValue are clamped to it before formatting.
				if (consecutive <= 0)
					consecutive = 1;

				// recorta si se pasa de 32-bit
				int consecutiveInt = consecutive > int.MaxValue ? int.MaxValue : (int)consecutive;
				// Hex digits are uppercase and padded to eight characters.
				string hex = consecutiveInt.ToString("X", System.Globalization.CultureInfo.InvariantCulture).PadLeft(8, '0');

				// letra inicial fija "z"
				string eventoDIAN = "z";

				// z + nit + sucursal + year + hex + ".zip"
				return eventoDIAN + digits + BranchCode + year + hex + ".zip";
			}

		}
}
