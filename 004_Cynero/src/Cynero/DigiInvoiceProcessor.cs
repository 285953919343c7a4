/*
 * Builds an electronic invoice as an in-memory document tree, filled step by step as the
 * receipt-printer base class calls its overrides, then submits it to a web service and records the
 * identifiers that come back. SaveReceipt creates the document with header, seller, buyer, empty
 * tax buckets and an empty payment list. PrintTicket then adds one item per call and keeps running
 * totals in fields, TryAddField adds payments, and ComputeTotal spreads the global discount over
 * the tax buckets. IsValidRate serializes the tree to XML, gets a cached login token, posts it
 * with up to two corrective retries and stores the returned identifiers. A separate offline path
 * resubmits contingency files from the Contg folder through an external helper and a database
 * update, and uses IsCredit as a busy flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Web.Script.Serialization;
using System.Threading;
using DorriNix;
using KApplications;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Common;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;
using Norletia;
using Iris;
namespace Cynero
{
    /// <summary>
    /// Printer subclass whose overrides build and send an electronic invoice; several of them only
    /// return constants so the caller's printing flow can run unchanged.
    /// </summary>
    class DigiInvoiceProcessor : NoCopyReceiptPrinter
    {
        /// <summary>
        /// Filled on every failure path of IsValidRate and returned by ReadInput, so the caller can
        /// show why the last send failed.
        /// </summary>
        internal string lastError = "";
        internal string documentType = "";
        /// <summary>
        /// Holds the last ten characters of the document number. Set in SaveReceipt, it is
        /// rewritten as "E" + documentType + itself when IsValidRate recovers from a
        /// duplicate-sequence rejection.
        /// </summary>
        internal string sequenceNumber = "";
        /// <summary>
        /// Number of the document a credit note modifies; IsValidRate uses it to look up that
        /// document's issue date when the service rejects the date.
        /// </summary>
        private string referenceNumber = "";
        /// <summary>
        /// Null until SaveReceipt runs; PrintTicket, TryAddField, ComputeTotal and IsValidRate all
        /// dereference it, so SaveReceipt must come first.
        /// </summary>
        private DigiPanamaBase invoice;
        /// <summary>
        /// These two entries are created only for credit notes and kept by reference so the retry
        /// loop in IsValidRate can change their values in place before it serializes again.
        /// </summary>
        private DigiInfo modificationCodeInfo;
        private DigiInfo modifiedDateInfo;
        /// <summary>
        /// Index of the item PrintTicket is filling; each call adds one item and then increments
        /// this, so it tracks the item count.
        /// </summary>
        private int itemIndex;
        /// <summary>
        /// Sum of line amounts after line discounts and before tax, used by ComputeTotal to derive
        /// the exempt base.
        /// </summary>
        private decimal subtotal = 0;
        private decimal grossTotal = 0;
        private decimal extraTotal = 0;
        private int paymentCount = 0;
        internal static bool isAlternateMode = false;
        private decimal roundedDiscount = 0;
        private decimal paidTotal = 0;
        private decimal invoiceTotal = 0;
        /// <summary>
        /// Sum of line amounts for lines that produced non-zero tax; ComputeTotal subtracts it from
        /// subtotal to get the exempt amount.
        /// </summary>
        private decimal taxableTotal = 0;
        /// <summary>
        /// Ratio of net amount to net plus discount, set in ComputeTotal and used to scale every
        /// tax bucket.
        /// </summary>
        private decimal discountFactor = 0;
        private decimal taxTotal = 0;
        /// <summary>
        /// Payment kind sent as TipoPago by IsValidRate; it starts at "1" and TryAddField switches
        /// it to "2" once a credit-note payment is added.
        /// </summary>
        private string paymentType = "1";
        internal DigiInvoiceProcessor()
        {
            HasPendingLines = true;
        }
        /// <summary>
        /// Reports the last error text rather than reading any device input.
        /// </summary>
        internal override string ReadInput()
        {
            return lastError;
        }
        /// <summary>
        /// Every code is accepted as valid.
        /// </summary>
        internal override bool IsValidCode(string code)
        {
            return true;
        }
        /// <summary>
        /// Builds a new invoice from the arguments and configuration settings, replacing any
        /// previous one, and draws the printed header. Local copies of documentKind, taxId and
        /// verifierDigit may be rewritten along the way, while ClientName, ClientId, Station, Memo
        /// and IssueDate on the base object are changed in place. It returns true unless an
        /// exception escapes.
        /// </summary>
        internal override bool SaveReceipt(string customerName, string taxId, string verifierDigit, string referenceDocument, DateTime referenceDate, string extraText, string documentNumber, string extraCode, bool firstFlag, bool secondFlag, PrinterStatus documentKind, decimal withholding)
        {
            IsActive2 = false;
            IsPaid = true;
            invoice = new DigiPanamaBase();
            invoice.Version = "1.0";
            invoice.CountryCode = "DO";
            invoice.Header = new DigiHeader();
            invoice.Seller = new DigiSeller();
            DigiAdditionalIssueDocInfo issueInfo = invoice.Header.AdditionalIssueDocInfo = new DigiAdditionalIssueDocInfo();
            issueInfo.Info = new List<DigiInfo>();
            issueInfo.Info.Add(new DigiInfo { Name = "IndicadorMontoGravado", Value = "0" });
            issueInfo.Info.Add(new DigiInfo { Name = "TipoIngresos", Value = "01" });
            // The FitText result is computed twice and its last ten characters are kept. The same
            // value goes into the Secuencia entry and into sequenceNumber for the header and for
            // later recovery lookups.
            issueInfo.Info.Add(new DigiInfo { Name = "Secuencia", Value = (sequenceNumber = InvoicePrintService.FitText(documentNumber, 10).Substring(InvoicePrintService.FitText(documentNumber, 10).Length - 10, 10)) });
            if (Customer == PrinterOption.NotaCredito)
            {
                // Days counts whole days, so a reference date exactly 30 days back gives "1",
                // while one 29 days and 23 hours back gives 29 and so "0".
                issueInfo.Info.Add(new DigiInfo { Name = "IndicadorNotaCredito", Value = (DateTime.Now.Subtract(referenceDate).Days >= 30) ? "1" : "0" }); // Preguntarse si la factura fue anulada en los primeros 30 dias - indicar 0 o 1
            }
            // Memo may carry a date after the "-FECHAMASTER::" marker. The prefix is added before
            // splitting and removed afterwards, so the first part is the memo text alone.
            var memoParts = FenviNia.AppHelper.SplitByString("EXTRAMASTER" + Memo, "-FECHAMASTER::");
            Memo = memoParts[0].Replace("EXTRAMASTER", "");
            // The expiry date is added only for kinds other than DOCMisStatic, only for
            // non-credit-note customers, and only when a date part exists. ParseExact throws if
            // that part is not dd/MM/yyyy, and the value is re-emitted as yyyy-MM-dd.
            if (documentKind != PrinterStatus.DOCMisStatic && Customer != PrinterOption.NotaCredito && memoParts.Length > 1)
            {
                var r1fecha = DateTime.ParseExact(memoParts[1], "dd/MM/yyyy", CultureInfo.InvariantCulture);
                issueInfo.Info.Add(new DigiInfo { Name = "FechaVencimientoSecuencia", Value = r1fecha.ToString("yyyy-MM-dd") });
            }
            invoice.Seller.BranchInfo = new DigiBranchInfo();
            invoice.Seller.BranchInfo.Name = ConfigForm.GetElecSucursal();
            invoice.Seller.BranchInfo.AddressInfo = new DigiAddressInfo();
            invoice.Seller.BranchInfo.AdditionalBranchInfo = new DigiAdditionalBranchInfo();
            invoice.Seller.BranchInfo.AdditionalBranchInfo.Info = new List<DigiInfo>();
            invoice.Seller.BranchInfo.AdditionalBranchInfo.Info.Add(new DigiInfo { Name = "CoordEm", Value = ConfigForm.GetSetting("elecDigiFacCoordEm") });
            invoice.Seller.BranchInfo.AdditionalBranchInfo.Info.Add(new DigiInfo { Name = "CodUbi", Value = ConfigForm.GetSetting("elecDigiFacCodUbi") });
            invoice.Seller.BranchInfo.AddressInfo.Address = ConfigForm.GetSetting("elecDigiFacAddress");
            invoice.Seller.BranchInfo.AddressInfo.Country = "DO";
            invoice.Seller.TaxID = ConfigForm.GetSetting("elecDigiFacTaxID");
            invoice.Seller.TaxIDAdditionalInfo = new DigiTaxIDAdditionalInfo();
            invoice.Seller.TaxIDAdditionalInfo.Info = new List<DigiInfo>();
            invoice.Seller.TaxIDAdditionalInfo.Info.Add(new DigiInfo { Name = "DigitoVerificador", Value = ConfigForm.GetSetting("elecDigiFacDigVer") });
            // In demo configuration the seller name is a fixed test notice. ReprocessErrorFiles
            // swaps this exact text back to the configured name when resending outside demo mode.
            invoice.Seller.Name = ConfigForm.IsDemoConfig() ?
                "FE generada en ambiente de pruebas - sin valor comercial ni fiscal" :
                ConfigForm.GetSetting("elecDigiFacName").Replace(",", "").Replace("  ", " ").Trim();
            invoice.Seller.Contact = new DigiContact();
            // The email list is only created when the setting is not empty; otherwise Contact has
            // no EmailList.
            if (ConfigForm.GetSetting("elecDigiFacEmailList") != "")
            {
                invoice.Seller.Contact.EmailList = new DigiEmailList();
                invoice.Seller.Contact.EmailList.Email = ConfigForm.GetSetting("elecDigiFacEmailList");
            }
            invoice.Seller.Contact.PhoneList = new DigiPhoneList();
            {
                string add = ConfigForm.GetSetting("elecDigiFacPhoneList");
                invoice.Seller.Contact.PhoneList.Phone = add;
                invoice.Seller.AdditionlInfo = new DigiAdditionlInfo();
                invoice.Seller.AdditionlInfo.Info = new DigiInfo { Name = "NombreComercial", Value = invoice.Seller.Name };
                invoice.Seller.AdditionlInfo.Info = new DigiInfo { Name = "ActividadEconomica", Value = "Comercio" };
                invoice.Seller.AdditionlInfo.Info = new DigiInfo { Name = "CodigoVendedor", Value = Footer };
                {
                    // A buyer tax id containing "CC" once dots are removed forces the DOCMisStatic
                    // path in the switch below, which replaces the buyer tax id with "NO_APLICA".
                    if (taxId.Replace(".", "").ToUpper().IndexOf("CC") != -1)
                    {
                        documentKind = PrinterStatus.DOCMisStatic;
                    }
                    // An issue date three or more whole days old is replaced by the current time.
                    // For example, a date 2 days and 20 hours old is kept, and one 3 days old is
                    // reset.
                    if (DateTime.Now.Subtract(IssueDate).Days >= 3)
                    {
                        IssueDate = DateTime.Now;
                    }
                    // The time is written without conversion, and a fixed -05:00 offset is
                    // appended as text.
                    invoice.Header.IssuedDateTime = IssueDate.ToString("yyyy-MM-ddTHH:mm:ss") + "-05:00";
                    invoice.Header.AdditionalIssueType = ConfigForm.IsDemoConfig() ? 2 : 1;
                    invoice.AdditionalDocumentInfo = new DigiAdditionalDocumentInfo();
                    invoice.AdditionalDocumentInfo.AdditionalInfo = new DigiAdditionalInfo();
                    invoice.AdditionalDocumentInfo.AdditionalInfo.AditionalInfo = new DigiAditionalInfo();
                    invoice.AdditionalDocumentInfo.AdditionalInfo.AditionalInfo.Info = new List<DigiInfo>();
                    // TiempoPago always occupies index 0. The retention entries below write to
                    // indices 1 and 2 directly, which relies on this order.
                    invoice.AdditionalDocumentInfo.AdditionalInfo.AditionalInfo.Info.Add(new DigiInfo());
                    invoice.AdditionalDocumentInfo.AdditionalInfo.AditionalInfo.Info[0].Name = "TiempoPago";
                    invoice.AdditionalDocumentInfo.AdditionalInfo.AditionalInfo.Info[0].Value = "1";
                    if (withholding != 0)
                    {
                        invoice.AdditionalDocumentInfo.AdditionalInfo.AditionalInfo.Info.Add(new DigiInfo());
                        invoice.AdditionalDocumentInfo.AdditionalInfo.AditionalInfo.Info[1].Name = "CodRetenc";
                        // The retention code depends on the document kind: DOCDFStatic gives "2"
                        // and every other kind gives "4".
                        invoice.AdditionalDocumentInfo.AdditionalInfo.AditionalInfo.Info[1].Value = (documentKind == PrinterStatus.DOCDFStatic) ? "2" : "4";
                        invoice.AdditionalDocumentInfo.AdditionalInfo.AditionalInfo.Info.Add(new DigiInfo());
                        invoice.AdditionalDocumentInfo.AdditionalInfo.AditionalInfo.Info[2].Name = "ValRetenc";
                        invoice.AdditionalDocumentInfo.AdditionalInfo.AditionalInfo.Info[2].Value = InvoicePrintService.FormatCursor(withholding);
                    }
                    // Credit notes get a reference block naming the modified document, its date, a
                    // modification code and a reason. The date and code entries are captured in
                    // fields for the retries in IsValidRate.
                    if (Customer == PrinterOption.NotaCredito)
                    {
                        invoice.AdditionalDocumentInfo.AdditionalInfo.AditionalData = new DigiAditionalData();
                        invoice.AdditionalDocumentInfo.AdditionalInfo.AditionalData.Data = new List<DigiAditionalDataData>();
                        invoice.AdditionalDocumentInfo.AdditionalInfo.AditionalData.Data.Add(new DigiAditionalDataData());
                        invoice.AdditionalDocumentInfo.AdditionalInfo.AditionalData.Data[0].Name = "INFORMACION_REFERENCIA";
                        invoice.AdditionalDocumentInfo.AdditionalInfo.AditionalData.Data[0].Info = new List<DigiInfo>();
                        invoice.AdditionalDocumentInfo.AdditionalInfo.AditionalData.Data[0].Info.Add(modifiedDateInfo = new DigiInfo() { Name = "FechaNCFModificado", Value = referenceDate.ToString("yyyy-MM-dd") });
                        invoice.AdditionalDocumentInfo.AdditionalInfo.AditionalData.Data[0].Info.Add(new DigiInfo() { Name = "NCFModificado", Value = referenceDocument });
                        invoice.AdditionalDocumentInfo.AdditionalInfo.AditionalData.Data[0].Info.Add(modificationCodeInfo = new DigiInfo() { Name = "CodigoModificacion", Value = "1" });
                        // An empty memo falls back to a fixed reason text; otherwise line breaks
                        // in the memo become spaces.
                        invoice.AdditionalDocumentInfo.AdditionalInfo.AditionalData.Data[0].Info.Add(new DigiInfo() { Name = "RazonModificacion", Value = Memo == "" ? "Eliminación de Documento Anterior" : Memo.Replace("\r\n", " ") });
                    }
                    invoice.Buyer = new DigiBuyer();
                    if (documentKind == PrinterStatus.DOCNCFBScrpD)
                    {
                        invoice.Buyer.TaxIDType = "EXTRANJERO";
                    }
                    invoice.Buyer.TaxIDAdditionalInfo = null;
                    // The type code defaults to "32". Normal customers may override it by document
                    // kind, and every non-Normal customer, credit notes included, gets "34". The
                    // value is also kept in documentType for duplicate-sequence recovery.
                    documentType = "32";
                    if (Customer == PrinterOption.Normal)
                    {
                        if (documentKind == PrinterStatus.DOCSPOS) { documentType = "31"; }
                        if (documentKind == PrinterStatus.DOCCRED) { documentType = "31"; }
                        if (documentKind == PrinterStatus.DOCDFStatic) { documentType = "45"; }
                        if (documentKind == PrinterStatus.DOCWeb) { documentType = "44"; }
                    }
                    else
                    {
                        documentType = "34";
                    }
                    invoice.Header.DocType = documentType;
                    verifierDigit = FenviNia.AppHelper.ToStringSafe(verifierDigit);
                    // When no verifier digit is given, it is taken from a " DV " suffix on the tax
                    // id. For example, "101234567 DV 8" becomes tax id "101234567" and digit "8".
                    // Anything other than exactly two parts leaves the digit empty.
                    if (verifierDigit == "" && taxId != "")
                    {
                        var taxIdParts = FenviNia.AppHelper.SplitNonEmpty(taxId, " DV ");
                        taxId = taxIdParts[0];
                        if (taxIdParts.Length == 2)
                        {
                            verifierDigit = taxIdParts[1];
                        }
                    }
                    invoice.Buyer.TaxID = taxId;
                    invoice.Buyer.AddressInfo = new DigiAddressInfo();
                    // The padding stays in ClientName, which is also used for the header address
                    // and, on the default branch, as the buyer address.
                    ClientName += "              ";
                    invoice.Buyer.AddressInfo.Address = InvoicePrintService.NormalizeDateText(ClientName, 150);
                    invoice.Seller.BranchInfo.AddressInfo.District = ConfigForm.GetSetting("elecDigiFacCodUbi");
                    // The state is the first two characters of the location setting followed by
                    // "0000", so "010203" gives "010000"; a setting shorter than two characters
                    // makes Substring throw.
                    invoice.Seller.BranchInfo.AddressInfo.State = ConfigForm.GetSetting("elecDigiFacCodUbi").Substring(0, 2) + "0000";
                    invoice.Seller.BranchInfo.AddressInfo.Country = "DO";
                    invoice.Seller.BranchInfo.AddressInfo.Address = ConfigForm.GetSetting("elecDigiFacAddress");
                    // Kinds without a real buyer id get "NO_APLICA" and no id type. All other
                    // kinds keep the buyer address and take location codes from Station when it
                    // has a dash-separated second part.
                    switch (documentKind)
                    {
                        case PrinterStatus.DOCMisStatic:
                        case PrinterStatus.DOCNCFBScrpD:
                            {
                                invoice.Buyer.TaxID = "NO_APLICA";
                                if (FenviNia.AppHelper.SplitNonEmpty(Station, "-").Length > 1)
                                {
                                    // Station needs a second part of at least two characters;
                                    // a shorter one makes Substring throw.
                                    // Example: "A-010203" gives district "010203" and state
                                    // "010000".
                                    Station = FenviNia.AppHelper.SplitNonEmpty(Station, "-")[1];
                                    invoice.Buyer.AddressInfo.State = Station.Substring(0, 2) + "0000";
                                    invoice.Buyer.AddressInfo.District = Station;
                                    invoice.Buyer.AddressInfo.Country = "DO";
                                }
                                else
                                {
                                    // A new address object replaces the one created above, so the
                                    // Address text is dropped and the seller's state, district and
                                    // city are copied instead.
                                    invoice.Buyer.AddressInfo = new DigiAddressInfo();
                                    invoice.Buyer.AddressInfo.State = invoice.Seller.BranchInfo.AddressInfo.State;
                                    invoice.Buyer.AddressInfo.District = invoice.Seller.BranchInfo.AddressInfo.District;
                                    invoice.Buyer.AddressInfo.City = invoice.Seller.BranchInfo.AddressInfo.City;
                                    invoice.Buyer.AddressInfo.Country = "DO";
                                }
                                invoice.Buyer.TaxIDType = null;
                            }
                            break;
                        default:
                            {
                                invoice.Buyer.AddressInfo.Address = ClientName;
                                // A seven-character client id gets a "y" marker so it becomes
                                // eight characters; the phone formatting below uses the same
                                // marker.
                                ClientId = InvoicePrintService.FitText(ClientId, 7);
                                if (ClientId.Length == 7)
                                {
                                    ClientId = "y" + ClientId;
                                }
                                // Unlike the branch above, Station here needs no fallback: without
                                // a second part the buyer keeps only its address and country.
                                if (FenviNia.AppHelper.SplitNonEmpty(Station, "-").Length > 1)
                                {
                                    Station = FenviNia.AppHelper.SplitNonEmpty(Station, "-")[1];
                                    invoice.Buyer.AddressInfo.State = Station.Substring(0, 2) + "0000";
                                    invoice.Buyer.AddressInfo.District = Station.Replace("-", "");
                                }
                                invoice.Buyer.AddressInfo.Country = "DO";
                            }
                            break;
                    }
                    // Commas are removed and one round of double spaces is collapsed before
                    // trimming, the same cleanup used for the seller name.
                    invoice.Buyer.Name = customerName.Replace(",", "").Replace("  ", " ").Trim();
                    invoice.Buyer.Contact = new DigiContact();
                    // Terminal carries the buyer email; an empty value leaves the buyer without an
                    // email list.
                    if (Terminal != "")
                    {
                        invoice.Buyer.Contact.EmailList = new DigiEmailList();
                        invoice.Buyer.Contact.EmailList.Email = Terminal;
                    }
                    // The id "y0000000" and an empty id add no phone. Otherwise only the digits
                    // are kept and fitted to seven, the "y" marker pads the value to eight before
                    // it is chunked by four and joined with dashes, and the marker is removed from
                    // the result.
                    if (ClientId != "y0000000" && ClientId != "")
                    {
                        invoice.Buyer.Contact.PhoneList = new DigiPhoneList();
                        ClientId = InvoicePrintService.FitText(FenviNia.AppHelper.KeepDigits(ClientId), 7); if (ClientId.Length == 7) { ClientId = "y" + ClientId; }
                        ClientId = FenviNia.AppHelper.JoinStrings(FenviNia.AppHelper.ChunkString(ClientId, 4), "-").Replace("y", "");
                        invoice.Buyer.Contact.PhoneList.Phone = ClientId;
                    }
                    invoice.Items = new DigiItems();
                    invoice.Items.Item = new List<DigiXmlItem>();
                    invoice.Totals = new DigiRealTotals();
                    invoice.Totals.TotalTaxes = new DigiTotalTaxes();
                    invoice.Totals.TotalTaxes.TotalTax = new List<DigiTotalTax>();
                    // The four buckets keep this order. PrintTicket addresses them as indicator
                    // minus one (1, 2 or 4), and ComputeTotal walks them by position and removes
                    // the empty ones.
                    invoice.Totals.TotalTaxes.TotalTax.Add(new DigiTotalTax { Code = "ITBIS1", TaxableAmount = 0.00m, Rate = "18.00", Amount = 0.00m });
                    invoice.Totals.TotalTaxes.TotalTax.Add(new DigiTotalTax { Code = "ITBIS2", TaxableAmount = 0.00m, Rate = "16.00", Amount = 0.00m });
                    invoice.Totals.TotalTaxes.TotalTax.Add(new DigiTotalTax { Code = "ITBIS3", TaxableAmount = 0.00m, Rate = "0.00", Amount = 0.00m });
                    invoice.Totals.TotalTaxes.TotalTax.Add(new DigiTotalTax { Code = "EXENTO", TaxableAmount = 0.00m, Rate = null, Amount = 0.00m });
                    invoice.Payments = new DigiPayments();
                    invoice.Payments.Payment = new List<DigiPayment>();
                    // The printed copy uses the cleaned buyer name and the possibly split tax id
                    // and verifier digit.
                    graphicBuilder.addHeader(Customer == PrinterOption.NotaCredito, IssueDate, sequenceNumber, invoice.Buyer.Name, taxId, verifierDigit, "Dirección: " + ClientName, referenceDocument, ClientTaxId);
                    referenceNumber = referenceDocument;
                    return true;
                }
            }
        }
        /// <summary>
        /// Appends one item to the invoice and adds its base, tax and gross amounts to the running
        /// totals and to one tax bucket. It also adds the line to the printed copy, and always
        /// returns true unless an exception escapes.
        /// </summary>
        internal override bool PrintTicket(string code, string[] descriptionLines, List<string> extraLines, decimal unitPrice, decimal discount, decimal quantity, string unit, decimal taxRate, decimal amount1, decimal amount2, bool flag1, bool flag2, decimal amount3, decimal amount4, string note)
        {
            // Anything after "$$$" in the code is discarded.
            if (code.IndexOf("$$$") != -1)
            {
                var codeParts = FenviNia.AppHelper.SplitNonEmpty(code, "$$$");
                code = codeParts[0];
            }
            invoice.Items.Item.Add(new DigiXmlItem());
            invoice.Items.Item[itemIndex].Codes = new DigiCodes();
            invoice.Items.Item[itemIndex].Codes.Code = new List<DigiCode>();
            invoice.Items.Item[itemIndex].Totals = new DigiItemTotals();
            bool isService = false;
            // The "(SERVC)" marker is removed from the code and makes the item type "2" instead of
            // "1".
            if (code.Contains("(SERVC)"))
            {
                code = code.Replace("(SERVC)", "");
                isService = true;
            }
            invoice.Items.Item[itemIndex].Type = isService == false ? "1" : "2";
            invoice.Items.Item[itemIndex].Description = FenviNia.AppHelper.JoinStrings(descriptionLines, " ");
            string productCode = null;
            // A "///" separator carries a classification code. Its first two characters become the
            // short code, so a one-character value makes Substring throw, and without one the
            // short code defaults to "43".
            if (code.IndexOf("///") != -1)
            {
                var codeSplit = FenviNia.AppHelper.SplitByString(code, "///");
                code = codeSplit[0];
                if (codeSplit.Length > 1)
                {
                    productCode = codeSplit[1];
                }
            }
            // The code is stripped of non-alphanumeric characters and normalized to at most 20
            // characters.
            invoice.Items.Item[itemIndex].Codes.Code.Add(new DigiCode { Name = "PLU", Value = InvoicePrintService.NormalizeDateText(FenviNia.AppHelper.ReplaceNonAlnum(code), 20) });
            if (productCode != null && productCode != "")
            {
                invoice.Items.Item[itemIndex].Codes.Code.Add(new DigiCode { Name = "CodCPBSabr", Value = productCode.Substring(0, 2) });
                invoice.Items.Item[itemIndex].Codes.Code.Add(new DigiCode { Name = "CodCPBScmp", Value = productCode });
            }
            else
            {
                invoice.Items.Item[itemIndex].Codes.Code.Add(new DigiCode { Name = "CodCPBSabr", Value = "43" });
            }
            invoice.Items.Item[itemIndex].UnitOfMeasure = "43";
            invoice.Items.Item[itemIndex].Qty = quantity.ToString("N6");
            // The discount is sent per unit, so a quantity of zero throws DivideByZeroException
            // here before anything is totalled.
            if ((discount / quantity) != 0)
            {
                invoice.Items.Item[itemIndex].Discounts = new DigiDiscounts();
                invoice.Items.Item[itemIndex].Discounts.Discount = new DigiItemDiscount();
                invoice.Items.Item[itemIndex].Discounts.Discount.Amount = (discount / quantity).ToString("N4");
                invoice.Items.Item[itemIndex].Discounts.Discount.Code = "$";
            }
            // The line amount is price times quantity minus discount, rounded to two places. For
            // example, price 10.50, quantity 3 and discount 1.50 give 31.50 - 1.50 = 30.00, and
            // the unit price written below is (30.00 + 1.50) / 3 = 10.50.
            decimal lineAmount = FenviNia.AppHelper.RoundAwayFromZeroTo(FenviNia.AppHelper.RoundAwayFromZeroTo(unitPrice, 6) * FenviNia.AppHelper.RoundAwayFromZeroTo(quantity, 6) - discount, 2);
            invoice.Items.Item[itemIndex].Price = ((lineAmount + discount) / quantity).ToString("N2");
            subtotal += lineAmount;
            decimal lineTax = (taxRate / 100) * lineAmount;
            // A rate of 0 maps to indicator 4 (exempt bucket) and 18 maps to 1. Any other rate,
            // including 16, maps to 2, so the third bucket is never filled here.
            int taxIndicator = taxRate == 0 ? 4 : taxRate == 18 ? 1 : 2;
            // Taxed lines add both the tax and the base to their bucket and to taxableTotal.
            // Untaxed lines add their base to the bucket's Amount only, so the exempt bucket's
            // Amount holds its base and its TaxableAmount stays zero.
            if (lineTax != 0)
            {
                invoice.Totals.TotalTaxes.TotalTax[taxIndicator - 1].Amount += lineTax;
                invoice.Totals.TotalTaxes.TotalTax[taxIndicator - 1].TaxableAmount += lineAmount;
                taxableTotal += lineAmount;
            }
            else { invoice.Totals.TotalTaxes.TotalTax[taxIndicator - 1].Amount += lineAmount; }
            decimal roundedLine = FenviNia.AppHelper.RoundAwayFromZeroTo(lineAmount, 2);
            decimal lineGross = (lineAmount + lineTax);
            invoice.Items.Item[itemIndex].Totals = new DigiItemTotals();
            invoice.Items.Item[itemIndex].Totals.TotalItem = roundedLine.ToString("N2");
            // The gross total includes unrounded tax: a 30.00 line at 18% adds 35.40.
            grossTotal += lineGross;
            taxTotal += lineTax;
            invoice.Items.Item[itemIndex].AdditionalInfo = new DigiItemAdditionalInfo();
            invoice.Items.Item[itemIndex].AdditionalInfo.Info = new List<DigiInfo>();
            // The billing indicator is the same 1, 2 or 4 used to pick the bucket, which ties each
            // item to the totals entry that holds it.
            invoice.Items.Item[itemIndex].AdditionalInfo.Info.Add(new DigiInfo { Name = "IndicadorFacturacion", Value = taxIndicator + "" });
            invoice.Items.Item[itemIndex].AdditionalInfo.Info.Add(new DigiInfo { Name = "DescripcionItem", Value = invoice.Items.Item[itemIndex].Description });
            // The printed copy gets the line amount before discount, 31.50 in the example above,
            // with the discount passed separately.
            graphicBuilder.AddItem(code, FenviNia.AppHelper.JoinStrings(descriptionLines, " "), quantity, unitPrice, discount, taxRate, (lineAmount + discount), note);
            // The index must advance after every call, or the next item would overwrite this one's
            // fields through the stale index.
            itemIndex++;
            return true;
        }
        internal override bool CanPrintTip()
        {
            return true;
        }
        internal override string GetRateLabel(int value)
        {
            return value.ToString();
        }
        /// <summary>
        /// Adds one payment, mapping the line kind to a payment code and optional description. A
        /// non-empty description on an unsaved receipt forces code "8". For example, an unsaved
        /// Nota_de_Credito with a reference first gets "3" and then ends as "8", and it still
        /// switches paymentType to "2". The method always returns true.
        /// </summary>
        internal override bool TryAddField(ReceiptBase.LineKind kind, string reference, decimal amount)
        {
            // The starting code depends on IsSaved, and the kind checks below override it; kinds
            // not listed keep "8" or "1".
            string code = IsSaved == true ? "8" : "1";
            string description = "";
            if (kind == ReceiptBase.LineKind.Efectivo)
            {
                code = "1";
            }
            if (kind == ReceiptBase.LineKind.Transferencia)
            {
                code = "4";
            }
            if (kind == ReceiptBase.LineKind.Nota_de_Credito)
            {
                code = "3";
                paymentType = "2";
            }
            if (kind == ReceiptBase.LineKind.Documento_de_Donacion)
            {
                code = "3";
            }
            if (kind == ReceiptBase.LineKind.Puntos)
            {
                code = "8";
            }
            // On a saved receipt every payment takes the reference as its description, so any
            // non-empty reference keeps the code chosen above rather than forcing "8".
            if (IsSaved) { description = reference; }
            else
            {
                if (kind == ReceiptBase.LineKind.Cheque) { description = "Pago Cheque"; }
                if (kind == ReceiptBase.LineKind.WeChat) { description = reference; }
                if (kind == ReceiptBase.LineKind.AlipayI) { description = reference; }
                if (kind == ReceiptBase.LineKind.Nota_de_Credito) { description = reference; }
                if (description != "") { code = "8"; }
            }
            DigiPayment payment = new DigiPayment();
            invoice.Payments.Payment.Add(payment);
            payment.Type = "FormaPago";
            payment.Amount = InvoicePrintService.FormatCursor(amount);
            payment.Code = code;
            // A non-empty description is padded with trailing spaces; an empty one leaves
            // Description unset.
            if (description != "") { payment.Description = description + "                      "; }
            paidTotal += amount;
            graphicBuilder.addPayment(amount, description, kind);
            paymentCount++;
            return true;
        }

        /// <summary>
        /// Scales each tax bucket by the ratio of net amount to net plus discount, and records
        /// per-bucket discount adjustments. Only total, discount, netAmount and taxAmount are read.
        /// It writes the grand total and the printed totals, and always returns 0.
        /// </summary>
        internal override decimal ComputeTotal(decimal total, decimal amount1, decimal discount, decimal netAmount, decimal taxAmount, decimal amount2, decimal amount3, bool flag1, decimal amount4, bool flag2, bool flag3, decimal amount5, decimal amount6, decimal amount7, decimal amount8)
        {
            FenviNia.AppHelper.WriteLog("subtoaes");
            invoice.Totals.TotalTaxableAmount = InvoicePrintService.FormatCursor(taxableTotal);
            // The exempt base is everything not counted as taxable. For subtotal 150 and taxable
            // 100 it is 50.
            decimal exemptAmount = subtotal - taxableTotal;
            roundedDiscount = discount = FenviNia.AppHelper.RoundAwayFromZeroTo(discount, 2); invoiceTotal = total;
            // For example, net 90 with discount 10 gives a factor of 0.9. Net and discount both
            // zero make the divisor zero and throw.
            discountFactor = netAmount / (discount + netAmount);
            invoice.Totals.GrandTotal = new DigiGrandTotal();
            invoice.Totals.GrandTotal.InvoiceTotal = InvoicePrintService.FormatCursor(total);
            graphicBuilder.addTotals(total, taxAmount, discount, subtotal, 0, 0);


            FenviNia.AppHelper.WriteLog("strikes");
            // Credit notes already have this container from SaveReceipt; it is created here only
            // when a discount needs somewhere to be recorded.
            if (discount != 0 && invoice.AdditionalDocumentInfo.AdditionalInfo.AditionalData == null)
            {
                invoice.AdditionalDocumentInfo.AdditionalInfo.AditionalData = new DigiAditionalData();
                invoice.AdditionalDocumentInfo.AdditionalInfo.AditionalData.Data = new List<DigiAditionalDataData>();
            }

            decimal redone = 0.0M;
            // The loop runs from the last bucket down so that RemoveAt(p) only shifts buckets
            // already visited.
            for (int p = 3; p >= 0; p--)
            {
                FenviNia.AppHelper.WriteLog("entereed" + p);
                decimal baseAmount = invoice.Totals.TotalTaxes.TotalTax[p].Amount;
                invoice.Totals.TotalTaxes.TotalTax[p].Amount = Math.Round((baseAmount * discountFactor), 2);
                // Taxed buckets use their taxable base and the exempt bucket uses the derived
                // exempt amount. With base 100 and factor 0.9 the discounted base is 90, so an
                // adjustment of 10 is recorded with indicator p + 1.
                baseAmount = p != 3 ? invoice.Totals.TotalTaxes.TotalTax[p].TaxableAmount : exemptAmount;
                decimal discounted = Math.Round((baseAmount * discountFactor), 2);
                decimal olddz = (baseAmount - Math.Round(discounted, 2));
                if (olddz != 0)
                {
                    DigiAditionalDataData adjustment = new DigiAditionalDataData();
                    adjustment = new DigiAditionalDataData
                    {
                        Name = "DESCUENTOS_O_RECARGOS",
                        Info = new List<DigiInfo>() {
                        new DigiInfo() {
                        Name = "TipoAjuste",
                        Value = "D"
                        },
                        new DigiInfo() {
                        Name = "DescripcionDescuentooRecargo",

                        Value = "Descuento"
                        },
                        new DigiInfo() {
                        Name = "TipoValor",
                        Value = "$"
                        },
                        new DigiInfo() {
                        Name = "MontoDescuentooRecargo",

                        Value = InvoicePrintService.FormatCursor(olddz)
                        },
                        new DigiInfo() {
                        Name = "IndicadorFacturacionDescuentooRecargo",

                        Value = (p+ 1)+""
                        }
                        }
                    };
                    invoice.AdditionalDocumentInfo.AdditionalInfo.AditionalData.Data.Add(adjustment);
                }
                // The scaled taxable amount is formatted and parsed back so the stored value
                // carries the formatter's rounding.
                invoice.Totals.TotalTaxes.TotalTax[p].TaxableAmount = decimal.Parse(InvoicePrintService.FormatCursor(invoice.Totals.TotalTaxes.TotalTax[p].TaxableAmount * discountFactor));

                // The exempt bucket adds zero here, because PrintTicket never raises its
                // TaxableAmount.
                redone += invoice.Totals.TotalTaxes.TotalTax[p].TaxableAmount;
                // A bucket whose scaled Amount is zero is removed, which drops unused rates from
                // the output.
                if (invoice.Totals.TotalTaxes.TotalTax[p].Amount == 0)
                {
                    invoice.Totals.TotalTaxes.TotalTax.RemoveAt(p);
                }
            }
            // Replaces the undiscounted taxable total written at the start with the sum of the
            // scaled buckets.
            invoice.Totals.TotalTaxableAmount = InvoicePrintService.FormatCursor(redone);
            return 0;
        }

        /// <summary>
        /// Finishes the invoice, sends it and stores the identifiers the service returns, or sets
        /// lastError and returns false. Every exception is caught, shown and turned into a false
        /// result.
        /// </summary>
        internal override bool IsValidRate(decimal amount)
        {
            IsTaxIncluded = false;
            try
            {
                FenviNia.AppHelper.WriteLog("supsai");
                // TipoPago is added only now, so it reflects paymentType after every TryAddField
                // call.
                invoice.Header.AdditionalIssueDocInfo.Info.Add(new DigiInfo() { Name = "TipoPago", Value = paymentType });
                if (Memo != "")
                {
                    invoice.Header.AdditionalIssueDocInfo.Info.Add(new DigiInfo() { Name = "InfoInteres", Value = Memo.Replace("\r\n", " ") });
                    // A non-empty memo goes into the header info and also replaces the seller's
                    // single additional-info entry.
                    invoice.Seller.AdditionlInfo.Info = new DigiInfo() { Name = "InformacionAdicionalEmisor", Value = Memo.Replace("\r\n", " ") };
                }
                FenviNia.AppHelper.WriteLog("areitaca");
                // The payments are topped up to the invoice total before serialization, so the
                // sent amounts add up.
                AdjustPaymentTotals(invoice);
                string token = "";
                if (!CanSend()) { return false; }
                // On failure the token is empty and the out value holds the error text shown to
                // the user.
                var authToken = GetAuthToken(out token);
                {
                    if (authToken == "")
                    {
                        lastError = token;
                        FenviNia.AppHelper.ShowNotification(lastError, true);
                        FenviNia.AppHelper.WriteLog(token);
                        return false;
                    }
                    FenviNia.AppHelper.WriteLog("todico");
                    string rawResponse = "";
                    string queryString = "?TAXID=" + ConfigForm.GetSetting("elecDigiFacTaxID") + "&FORMAT=XML|HTML&USERNAME=" + ConfigForm.GetTfhkaToken();
                    string xml = "";
                    bool isInvalidDateCheck = false;
                    bool spreadHasTargaCheck = false;
                    ResultDocument result = null;
                    // The invoice is serialized again on every pass because each retry changes
                    // captured entries in place. Each retry flag allows its correction once, so
                    // the loop runs at most three times.
                    while (true)
                    {
                        XmlSerializer xmlSerializer = new XmlSerializer(typeof(DigiPanamaBase));
                        using (StringWriter stringWriter = new StringWriter())
                        {
                            using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter))
                            {
                                xmlSerializer.Serialize(xmlWriter, invoice);
                                xml = stringWriter.ToString();
                                // The declaration and the schema namespace attributes added by the
                                // serializer are stripped, so the document starts with a bare Root
                                // element.
                                xml = xml.Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>", "");
                                xml = xml.Replace("<Root xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">", "<Root>");
                            }
                        }
                        string requestUrl = (ConfigForm.IsDemoConfig() ? "https://testnucdo.digifact.com/api/v2/transform/nuc" : "https://apinuc.digifact.com.do/api/v2/transform/nuc") + queryString;
                        FenviNia.AppHelper.WriteLog("Antes");
                        // LastResponse is cleared first so text from an earlier call cannot
                        // trigger a retry.
                        FenviNia.AppHelper.LastResponse = "";
                        result = FenviNia.AppHelper.SendRequest<ResultDocument>(requestUrl, xml, authToken, false, out rawResponse);
                        if ((!isInvalidDateCheck) && (FenviNia.AppHelper.ToStringSafe(FenviNia.AppHelper.LastResponse) != ""))
                        {
                            // Either message makes the first retry set the modification code to
                            // "3" and resend. That entry exists only when SaveReceipt built a
                            // credit note.
                            if (FenviNia.AppHelper.LastResponse.Contains("Cuando el código de modificación es igual a uno") || FenviNia.AppHelper.LastResponse.Contains("InvoiceTotal no corresponde con los datos del documento"))
                            {
                                FenviNia.AppHelper.WriteLog("Reintento Targa");
                                modificationCodeInfo.Value = "3";
                                isInvalidDateCheck = true;
                                continue;
                            }

                        }

                        if ((!spreadHasTargaCheck) && (FenviNia.AppHelper.ToStringSafe(FenviNia.AppHelper.LastResponse) != ""))
                        {
                            // On a date rejection the modified document's issue date is fetched,
                            // converted from M/d/yyyy h:mm:ss tt to yyyy-MM-dd and written into
                            // the reference block before resending. If the lookup fails, the loop
                            // stops with the earlier result, which is still processed below.
                            if (FenviNia.AppHelper.LastResponse.Contains("Sugerencia:  Fecha incorrecta"))
                            {
                                FenviNia.AppHelper.WriteLog("Reintento Targa 2");
                                var invNumber = referenceNumber;
                                FenviNia.AppHelper.WriteLog("Entramos a Targa 2: " + invNumber);
                                string salt1 = ""; string salt2 = "";
                                salt1 = "SHAREDINFO?TAXID=CEDULER&USERNAME=USUARER&DATA1=SHARED_GETDTEINFO&DATA2=AUTHNUMBER|FACTURER";
                                salt1 = salt1.Replace("CEDULER", ConfigForm.GetSetting("elecDigiFacTaxID")).Replace("FACTURER", invNumber).Replace("USUARER", ConfigForm.GetTfhkaToken());
                                salt2 = ConfigForm.IsDemoConfig() ? "get://testnucdo.digifact.com/api/" : "get://apinuc.digifact.com.do/api/";
                                ResultDocument info = FenviNia.AppHelper.SendRequest<ResultDocument>(salt2 + salt1, null, authToken, false, out rawResponse);
                                if ((info != null) && (info.RESPONSE != null) && (info.RESPONSE.Count > 0))
                                {
                                    var response = info.RESPONSE[0];
                                    var miki = DateTime.ParseExact(response.FechaEmision, "M/d/yyyy h:mm:ss tt", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                                    modifiedDateInfo.Value = miki;
                                    spreadHasTargaCheck = true;
                                    continue;
                                }
                                else
                                {
                                    FenviNia.AppHelper.WriteLog("ERR: " + (lastError = "Fecha de NC Inválida"));
                                    FenviNia.AppHelper.ShowNotification(lastError, true);
                                    break;
                                }
                            }

                        }
                        break;
                    }
                    FenviNia.AppHelper.WriteLog("No Targa");
                    FenviNia.AppHelper.WriteLog("Despues");


                    // A reply that did not bind to the typed result is tried as JSON. If that also
                    // fails, the raw reply itself becomes the error.
                    if (result == null)
                    {
                        JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
                        try
                        {
                            result = jsonSerializer.Deserialize<ResultDocument>(rawResponse);
                        }
                        catch (Exception)
                        {
                            lastError = rawResponse;
                            FenviNia.AppHelper.WriteLog("ERR: " + lastError);
                            FenviNia.AppHelper.ShowNotification(lastError, true);
                            return false;
                        }
                    }

                    // A non-empty suggested file name is what marks a successful submission;
                    // without it the error text is built from several reply fields.
                    if ((result.suggestedFileName == "") || (result.suggestedFileName == null))
                    {
                        lastError = (result.codigosDGI + " " + result.descripcion + " " + result.StatusNote + " " + result.mensaje + " " + result.USEJSON_message).Trim();
                        bool recovered = false;
                        // On a duplicate-sequence rejection, the date after "en fecha y hora " is
                        // read as dd/MM/yyyy, and the full sequence "E" + type + number is looked
                        // up in that day's report. A found record supplies the identifiers and
                        // clears the error, so the call still succeeds.
                        if (lastError.Contains("FE_NUMERO_SECUENCIA_YA_GENERADO"))
                        {
                            var fecha = FenviNia.AppHelper.ExtractBetween(lastError, "en fecha y hora ", " ");
                            var to =
                          DateTime.ParseExact(fecha, "dd/MM/yyyy",
                                                System.Globalization.CultureInfo.InvariantCulture)
                                .ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                            sequenceNumber = "E" + documentType + sequenceNumber;

                            FenviNia.AppHelper.WriteLog("Entramos a Repetido: " + sequenceNumber);
                            string salt1 = ""; string salt2 = "";
                            salt1 = "SHAREDINFO?DATA1=SHARED_GETREPORTDAILYFELALL&TAXID=CEDULER&USERNAME=USUARER&DATA2=FECHA|" + to + "|ENCF|FACTURER|TIPO||DEC|2";
                            salt1 = salt1.Replace("CEDULER", ConfigForm.GetSetting("elecDigiFacTaxID")).Replace("FACTURER", sequenceNumber).Replace("USUARER", ConfigForm.GetTfhkaToken());
                            salt2 = ConfigForm.IsDemoConfig() ? "get://testnucdo.digifact.com/api/" : "get://apinuc.digifact.com.do/api/";
                            ResultDocument info = FenviNia.AppHelper.SendRequest<ResultDocument>(salt2 + salt1, null, authToken, false, out rawResponse);
                            RESPONSE response = null;
                            if ((info != null) && (info.RESPONSE != null) && (info.RESPONSE.Count > 0))
                            {
                                response = info.RESPONSE[0];

                            }
                            if (response != null)
                            {
                                Sequence = response.GUID;
                                Reference = response.TRACKID;
                                CreatedAt = DateTime.ParseExact(response.FECHA_DE_CERTIFICACION, "M/d/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);
                                lastError = "";
                                AuthorizationCode = response.LINK_CONSULTA_DGII;
                                recovered = true;
                            }
                        }
                        if (!recovered)
                        {
                            FenviNia.AppHelper.ShowNotification(lastError, true);
                            FenviNia.AppHelper.WriteLog("ERR: " + lastError);

                            return false;
                        }
                    }
                    else
                    {
                        FenviNia.AppHelper.WriteLog("readec");
                        // A direct success takes the file name, link, timestamp and authorization
                        // number straight from the reply.
                        Sequence = result.suggestedFileName;
                        AuthorizationCode = result.USEJSON_url;
                        CreatedAt = result.issuedTimeStamp;
                        Reference = result.authNumber;
                    }
                    // Both the direct and the recovered path finish by passing the identifiers to
                    // the printed copy and creating its final file.
                    graphicBuilder.addFinalData(Sequence, AuthorizationCode, Reference, "", CreatedAt, "");
                    graphicBuilder.createFinalFile(Customer);
                    FenviNia.AppHelper.WriteLog("DF NUM: " + Sequence);
                    FenviNia.AppHelper.WriteLog("DF LQR: " + AuthorizationCode);
                    return true;
                }
            }
            catch (Exception ex)
            {
                FenviNia.AppHelper.WriteLog(ex.StackTrace);
                FenviNia.AppHelper.ShowNotification(lastError = ex.Message, true);
                return false;
            }
        }

        /// <summary>
        /// Sums all payment amounts and adds any shortfall against the invoice total to the first
        /// payment. For example, total 100 with payments 60 and 30 turns the first payment into 70.
        /// With no payments, one code "1" payment of zero is created first and then receives the
        /// full total. Overpayment is left unchanged.
        /// </summary>
        internal static void AdjustPaymentTotals(DigiPanamaBase document)
        {
            decimal paid = 0;
            FenviNia.AppHelper.WriteLog("Server 1");
            int index; for (index = 0; index < document.Payments.Payment.Count; index++)
            {
                FenviNia.AppHelper.WriteLog("Server 2 " + index);
                paid += decimal.Parse(document.Payments.Payment[index].Amount);
            }

            decimal total = decimal.Parse(document.Totals.GrandTotal.InvoiceTotal);
            decimal missing = total - paid;
            FenviNia.AppHelper.WriteLog("Server 3 ");
            if (missing > 0.0M)
            {
                FenviNia.AppHelper.WriteLog("Server 4 " + missing);
                if (document.Payments.Payment.Count == 0)
                {
                    document.Payments.Payment.Add(new DigiPayment());
                    document.Payments.Payment[0].Type = "FormaPago";
                    document.Payments.Payment[0].Amount = InvoicePrintService.FormatCursor(0.0M);
                    document.Payments.Payment[0].Code = "1";
                }
                document.Payments.Payment[0].Amount = InvoicePrintService.FormatCursor(decimal.Parse(document.Payments.Payment[0].Amount) + missing);
            }
        }

        /// <summary>
        /// Always allows sending.
        /// </summary>
        private bool CanSend()
        {
            return true;
        }

        /// <summary>
        /// Returns a login token, reusing the one cached in "&lt;login id&gt;.login" under the
        /// application directory while its expiry is more than one minute after UtcNow. Otherwise
        /// it logs in again and rewrites the cache. On failure it returns an empty string and puts
        /// a cleaned error message in the out parameter.
        /// </summary>
        internal static string GetAuthToken(out string error)
        {
            FenviNia.AppHelper.EnableTls12();
            error = "";
            var loginName = BuildLoginUserId();
            if (File.Exists(FenviNia.AppHelper.AppDirectory + "\\" + loginName + ".login"))
            {
                var lines = File.ReadAllLines(FenviNia.AppHelper.AppDirectory + "\\" + loginName + ".login");
                // The first cached line must match M/d/yyyy h:mm:ss tt or ParseExact throws; the
                // cache is written from the server's expira_en value, so that value has to arrive
                // in this format.
                var expiry = DateTime.ParseExact(lines[0], "M/d/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);
                if (expiry > DateTime.UtcNow.AddMinutes(1))
                {
                    return lines[1];
                }
            }
            string loginUrl = ConfigForm.IsDemoConfig() ? "https://testnucdo.digifact.com/api/login/get_token" : "https://apinuc.digifact.com.do/api/login/get_token";
            string rawResponse = "";
            DigiLoginReturn2 login = FenviNia.AppHelper.SendRequest<DigiLoginReturn2>(loginUrl, CreateLoginRequest(), null, false, out rawResponse);
            if (login == null)
            {
                // A reply containing that host fragment is replaced by a hint to check the
                // internet connection and firewall.
                if (rawResponse.IndexOf(".com.pa") != -1)
                {
                    rawResponse = "Revise la conexión al internet y el firewall";
                }
                // Quotes, braces and the "response:" label are removed so the JSON error reads as
                // plain text.
                error = rawResponse.Replace("\"", "").Replace("{", "").Replace("}", "").Replace("response:", "").Trim();
                return "";
            }
            var lineasIn = new string[] { login.expira_en, login.Token };
            File.WriteAllLines(FenviNia.AppHelper.AppDirectory + "\\" + loginName + ".login", lineasIn);
            return login.Token;
        }

        internal static DigiLogin CreateLoginRequest()
        {
            return new DigiLogin() { USEJSON_Username = BuildLoginUserId(), USEJSON_Password = ConfigForm.GetTfhkaPassword() };
        }

        /// <summary>
        /// The login id is "DO.", the configured tax id, a dot and the configured token; it also
        /// names the token cache file.
        /// </summary>
        internal static string BuildLoginUserId()
        {
            return "DO." + ConfigForm.GetSetting("elecDigiFacTaxID") + "." + ConfigForm.GetTfhkaToken();
        }

        /// <summary>
        /// Device checks report ready and online, and CountItems below always returns zero.
        /// </summary>
        internal override bool IsPrinterReady()
        {
            return true;
        }

        internal override int CountItems(PrinterOption option)
        {
            return 0;
        }

        internal override bool HasTaxId()
        {
            return true;
        }

        internal override bool IsOnline()
        {
            return true;
        }

        internal override bool PrintZReport()
        {
            return true;
        }

        /// <summary>
        /// Lists the files in a folder ending in ".error" or ".xml" (case-insensitive), newest
        /// creation time first. A missing folder throws ArgumentException.
        /// </summary>
        public static List<string> GetPendingFiles(string directory, bool errorFiles)
        {
            bool useErrorFiles = errorFiles;
            if (!Directory.Exists(directory))
            {
                throw new ArgumentException("Invalid directory path");
            }

            string[] files = Directory.GetFiles(directory);
            List<FileInfo> fileInfos = files
                .Where(path => Path.GetExtension(path).Equals(useErrorFiles ? ".error" : ".xml", StringComparison.OrdinalIgnoreCase))
                .Select(path => new FileInfo(path))
                .ToList();
            fileInfos.Sort((f1, f2) => f2.CreationTime.CompareTo(f1.CreationTime));

            return fileInfos.Select(file => file.FullName).ToList();
        }

        /// <summary>
        /// Rewrites and resubmits each failed contingency file, replacing oldValue with newValue in
        /// its stored content. It returns at once when another run holds IsCredit or when oldValue
        /// is empty. An exception logs a message and ends the remaining files, and the busy flag is
        /// cleared afterwards in both cases.
        /// </summary>
        internal void ReprocessErrorFiles(string oldValue, string newValue)
        {
            if (IsCredit)
            {
                return;
            }
            if (oldValue == "")
            {
                return;
            }
            IsCredit = true;
            try
            {
                List<string> errorFiles = GetPendingFiles(FenviNia.AppHelper.AppDirectory + "\\Contg", true);
                foreach (string errorFile in errorFiles)
                {
                    // Error files are named "<name>.xml.error", and their content is read from the
                    // matching "<name>.nuc" file.
                    string content = File.ReadAllText(errorFile.Replace(".xml.error", ".nuc"));
                    content = content.Replace(oldValue, newValue);
                    // Outside demo mode, the test seller name and the demo issue type written by
                    // SaveReceipt are turned back into production values.
                    if (!ConfigForm.IsDemoConfig())
                    {
                        content = content.Replace("FE generada en ambiente de pruebas - sin valor comercial ni fiscal", ConfigForm.GetSetting("elecDigiFacName"));
                        content = content.Replace("<AdditionalIssueType>2</AdditionalIssueType>", "<AdditionalIssueType>1</AdditionalIssueType>");
                    }
                    var fragment = FenviNia.AppHelper.ExtractBetween(content, "</AdditionlInfo><AddressInfo><Address>", "</Address>");
                    // A buyer address longer than 100 characters is normalized down to 100.
                    if (fragment.Length > 100)
                    {
                        var shortened = InvoicePrintService.NormalizeDateText(fragment, 100);
                        content = content.Replace(fragment, shortened);
                    }
                    fragment = FenviNia.AppHelper.ExtractBetween(content, "<Buyer><TaxID>", "</TaxID>");
                    if (fragment.Replace(".", "").ToUpper().Contains("DV") || fragment.Contains(" "))
                    {
                        // A tax id with a DV part or spaces keeps only its first token. For
                        // example, "1-2345.678 DV 9" becomes "1-2345678 DV 9" without dots,
                        // "1-2345678    9" after the DV swap, and then "1-2345678".
                        var cleanTaxId = FenviNia.AppHelper.SplitNonEmpty(fragment.ToUpper().Replace(".", "").Replace("DV", " "), " ")[0];
                        content = content.Replace(fragment, cleanTaxId);
                    }
                    var documentId = "";
                    var issuedAt = DateTime.Now;
                    // For "...\\A.xml.error" this gives "A", the base name SubmitOffline uses for
                    // its .nuc and .xml files.
                    var fileName = Path.GetFileNameWithoutExtension(errorFile.Replace(".xml.error", ".nuc"));
                    // One variable receives all four outputs; here only the success result decides
                    // whether the error file and its ".txt" and ".read" companions are deleted.
                    if (SubmitOffline(fileName, content, ref documentId, ref documentId, ref documentId, ref documentId, ref issuedAt))
                    {
                        File.Delete(errorFile);
                        File.Delete(errorFile + ".txt");
                        FenviNia.AppHelper.DeleteFileIfExists(errorFile + ".read");
                    }
                }
            }
            catch (Exception ex)
            {
                FenviNia.AppHelper.WriteLog("Falló el proceso de envio: " + ex.Message);
            }
            IsCredit = false;
        }

        /// <summary>
        /// Writes the content to "&lt;name&gt;.nuc" in Contg and runs the helper with TEST or PROD
        /// and the name. Exit code 12 is treated as success: the generated "&lt;name&gt;.xml" must
        /// not be empty, its dId and CDATA text are returned, and pending files are sent on a new
        /// STA thread unless IsAlwaysTrue. Any other exit code fails, with text taken from the
        /// ContgError file when it exists.
        /// </summary>
        private bool SubmitOffline(string fileName, string content, ref string error, ref string documentId, ref string documentId2, ref string cdata, ref DateTime issuedAt)
        {
            var nucPath = FenviNia.AppHelper.AppDirectory + "\\Contg\\" + fileName + ".nuc";
            File.WriteAllText(nucPath, content);

            int exitCode = FenviNia.AppHelper.RunProcess(FenviNia.AppHelper.AppDirectory, "ContgHelper.exe", (ConfigForm.IsDemoConfig() ? "TEST" : "PROD") + " " + fileName, false, true);
            if (exitCode == 12)
            {
                var xmlPath = "Contg\\" + fileName + ".xml";
                var xmlContent = File.ReadAllText(FenviNia.AppHelper.AppDirectory + "\\" + xmlPath);
                if (xmlContent == "")
                {
                    FenviNia.AppHelper.ShowNotification(error = "No se generó la factura off-line", false);
                    FenviNia.AppHelper.WriteLog("ERR: " + error);
                    return false;
                }
                documentId2 = documentId = FenviNia.AppHelper.ExtractBetween(xmlContent, "<dId>", "</dId>");
                cdata = FenviNia.AppHelper.ExtractBetween(xmlContent, "CDATA[", "]]>");
                issuedAt = DateTime.Now;
                FenviNia.AppHelper.WriteLog("Paralel Run");
                if (!ConfigForm.IsAlwaysTrue())
                {
                    var th = new Thread(CutPaper);
                    th.SetApartmentState(ApartmentState.STA);
                    th.Start();
                }
            }
            else
            {
                if (File.Exists(FenviNia.AppHelper.AppDirectory + "\\ContgError"))
                {
                    error = File.ReadAllText(FenviNia.AppHelper.AppDirectory + "\\ContgError");
                    FenviNia.AppHelper.ShowNotification(error, true);
                    FenviNia.AppHelper.WriteLog("ERR: " + error);
                    return false;
                }
                else
                {
                    FenviNia.AppHelper.ShowNotification(error = "Error desconocido", true);
                    FenviNia.AppHelper.WriteLog("ERR: " + error);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sends every pending contingency XML file in Contg and records the outcome in the
        /// transaction table. It returns at once when a run is already active, and, for a
        /// non-duplicate call, when a BlockPrint file exists. A non-duplicate call waits ten
        /// seconds before reading the folder. Exceptions, including a failed login, are logged, and
        /// the busy flag is cleared afterwards.
        /// </summary>
        internal override void CutPaper()
        {
            if (IsCredit)
            {
                return;
            }

            if (!IsDuplicate)
            {
                if (File.Exists(FenviNia.AppHelper.GetAppFilePath("BlockPrint")))
                {
                    FenviNia.AppHelper.WriteLog("Blocker activado");
                    return;
                }
            }
            IsCredit = true;
            try
            {
                if (!IsDuplicate)
                {
                    System.Threading.Thread.Sleep(10000);
                }
                List<string> pendingFiles = GetPendingFiles(FenviNia.AppHelper.AppDirectory + "\\Contg", false);
                if (pendingFiles.Count > 0)
                {
                    // Database access is only attempted when files are pending; a failed
                    // connection is logged and nothing is sent.
                    var connection = FenviNia.AppHelper.OpenConnection(InvoicePrintService.BuildDefaultConnectionString());
                    if (connection == null)
                    {
                        FenviNia.AppHelper.WriteLog("Error de conexión DB");
                    }
                    else
                    {
                        string tokenError = "";
                        string errorText = "";
                        string authToken = GetAuthToken(out tokenError);
                        // A login failure writes its text to an ErrorNow file and throws, which
                        // ends the run through the catch below.
                        if (authToken == "")
                        {
                            File.WriteAllText(Path.Combine(FenviNia.AppHelper.AppDirectory, "ErrorNow"), tokenError);
                            throw new Exception("Error de Conexión en Off-line: " + tokenError);

                        }
                        string rawResponse = "";
                        string queryString = "?TAXID=" + ConfigForm.GetSetting("elecDigiFacTaxID") + "&FORMAT=XML|HTML&USERNAME=" + ConfigForm.GetTfhkaToken();
                        foreach (string file in pendingFiles)
                        {

                            string content = File.ReadAllText(file);
                            ResultDocument result = FenviNia.AppHelper.SendRequest<ResultDocument>((ConfigForm.IsDemoConfig() ? "https://testnucpa.digifact.com/api/contingencia" : "https://apinuc.digifact.com.pa/api/contingencia") + queryString, content, authToken, false, out rawResponse);
                            // A reply that did not bind is replaced by a result built from the raw
                            // text, or by a generic message when the reply is empty, so the checks
                            // below always have a result object.
                            if (result == null)
                            {
                                if (rawResponse == "")
                                {
                                    result = new ResultDocument();
                                    result.codigosDGI = "Error desconocido";
                                }
                                else
                                {
                                    JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
                                    try
                                    {
                                        result = jsonSerializer.Deserialize<ResultDocument>(rawResponse);
                                    }
                                    catch (Exception)
                                    {
                                        result = new ResultDocument();
                                        result.codigosDGI = rawResponse;
                                    }
                                }
                            }
                            DateTime certifiedAt = DateTime.Now;
                            string protocol = "", cufe = "";
                            // Success needs both a CUFE and response data. The data is decoded
                            // from Base64, the authorization protocol is taken from dProtAut, and
                            // the certification date is parsed as M/d/yyyy h:mm:ss tt.
                            if (result.CUFE != "" && result.responseData1 != "")
                            {

                                protocol = FenviNia.AppHelper.DecodeBase64(result.responseData1);
                                protocol = FenviNia.AppHelper.ExtractBetween(protocol, "<dProtAut>", "</dProtAut>");
                                certifiedAt = DateTime.ParseExact(result.fecha_de_certificacion, "M/d/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);
                                cufe = result.CUFE;
                            }
                            else
                            {
                                errorText = result.codigosDGI + " " + result.descripcion + " " + result.mensaje;
                                bool recovered = false;
                                // A duplicate-document rejection is recovered by looking up the
                                // document by the number and type read from its own XML, then
                                // taking the CUFE, protocol and certification date from the stored
                                // record.
                                if (result.codigosDGI.Contains(" 1513, ") || errorText.ToLower().Contains("documento duplicado"))
                                {

                                    string to;
                                    to = "api/SHAREDINFO?TRANSACTION=SHARED_INFO_EFACE&RUC=CEDULER&DATA1=SHARED_GETDTEINFO_BYNUMDOC&DATA2=STAXID|CEDULER|NUMFACT|FACTURER|TIPODOC|TYPER&USERNAME=USUARER";
                                    to = to.Replace("CEDULER", ConfigForm.GetSetting("elecDigiFacTaxID")).Replace("FACTURER", FenviNia.AppHelper.ExtractBetween(content, "<dNroDF>", "</dNroDF>")).Replace("USUARER", ConfigForm.GetTfhkaToken()).Replace("TYPER", FenviNia.AppHelper.ExtractBetween(content, "<iDoc>", "</iDoc>"));
                                    ResultDocument info = FenviNia.AppHelper.SendRequest<ResultDocument>((ConfigForm.IsDemoConfig() ? "get://testnucpa.digifact.com/" : "get://apinuc.digifact.com.pa/") + to, null, authToken, false, out rawResponse);
                                    RESPONSE response = null;
                                    if ((info != null) && (info.RESPONSE != null) && (info.RESPONSE.Count > 0))
                                    {
                                        response = info.RESPONSE[0];
                                    }
                                    if (response != null)
                                    {
                                        cufe = response.CUFE;
                                        protocol = AuthorizationCode = FenviNia.AppHelper.DecodeBase64(response.DTE);
                                        protocol = FenviNia.AppHelper.ExtractBetween(protocol, "<dProtAut>", "</dProtAut>");
                                        certifiedAt = DateTime.ParseExact(response.FECHA_DE_CERTIFICACION, "M/d/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);
                                        errorText = "";
                                        recovered = true;
                                    }


                                }
                                // An unrecovered failure renames the file to ".error", saves the
                                // error text trimmed to 300 characters next to it and marks the
                                // transaction with state 3. This keeps the file out of later runs
                                // until ReprocessErrorFiles resends it.
                                if (!recovered)
                                {
                                    FenviNia.AppHelper.ShowNotification(errorText, true);
                                    FenviNia.AppHelper.WriteLog("ERR: " + errorText);
                                    errorText = InvoicePrintService.NormalizeDateText(errorText, 300);
                                    File.Move(file, file + ".error");
                                    File.WriteAllText(file + ".error.txt", errorText);
                                    var documentId = FenviNia.AppHelper.ExtractBetween(content, "<dId>", "</dId>");
                                    if (documentId != "")
                                    {
                                        FenviNia.AppHelper.ExecuteQuery(connection, "UPDATE TRANSACCMAESTRO SET ESTADO_FE = 3, COM_FISCAL = " + FenviNia.AppHelper.ToSqlLiteral(errorText) + " WHERE COM_FISCAL = " + FenviNia.AppHelper.ToSqlLiteral(documentId));
                                    }
                                    continue;
                                }
                            }
                            // Success deletes the file and marks the transaction with state 1, the
                            // certification time and the protocol, matched by the CUFE.
                            File.Delete(file);
                            FenviNia.AppHelper.ExecuteQuery(connection, "UPDATE TRANSACCMAESTRO SET ESTADO_FE = 1, FECHA_CER = " + FenviNia.AppHelper.ToSqlLiteral(certifiedAt.ToString("yyyy-MM-dd HH:mm:ss")) + ", PROTO_AUTORIZACION = " + FenviNia.AppHelper.ToSqlLiteral(protocol) + " WHERE COM_FISCAL = " + FenviNia.AppHelper.ToSqlLiteral(cufe));

                        }
                        connection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                FenviNia.AppHelper.WriteLog("Falló el proceso de envio: " + ex.Message);
            }
            IsCredit = false;
        }
        /// <summary>
        /// Fixed identifiers are returned in place of device receipt and cashier values.
        /// </summary>
        internal override string GetReceiptNumber()
        {
            return "DIGIFAC_ELECTRONICA";
        }

        internal override string GetCashierName()
        {
            return "DIGIFAC_ELECTRONICA";
        }

        /// <summary>
        /// The configured token serves as the terminal id.
        /// </summary>
        internal override string GetTerminalId()
        {
            return ConfigForm.GetTfhkaToken();
        }

        /// <summary>
        /// Always returns the same error string; no text is converted.
        /// </summary>
        internal override string ToPrintableText(string text)
        {
            try
            {
                return "ERROR|Sin implementación";
            }
            catch (Exception ex)
            {
                FenviNia.AppHelper.ShowNotification(lastError = ex.Message, true);
                FenviNia.AppHelper.WriteLog(ex.Message);
                return "ERROR|" + lastError;
            }
        }

        /// <summary>
        /// Gets a token and queries taxpayer information by id and type. A failed login throws with
        /// the token error, and the parsed result, which may be null, is returned unchanged.
        /// </summary>
        private static ResultDocument QueryTaxpayer(string type, string taxId)
        {
            string errores = "";
            string authToken = GetAuthToken(out errores);
            if (authToken == "")
            {
                throw new Exception("Error de Conexión:" + errores);
            }
            string rawResponse = "";
            string dfParams = "?RUC=" + taxId + "&TIPO=" + type;
            ResultDocument result = FenviNia.AppHelper.SendRequest<ResultDocument>((ConfigForm.IsDemoConfig() ? "https://testnucpa.digifact.com/api/GetInfoRuc" : "https://apinuc.digifact.com.pa/api/GetInfoRuc") + dfParams, null, authToken, true, out rawResponse);
            return result;
        }


    }
}
