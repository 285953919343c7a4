/*
 * Builds an electronic invoice or credit note as an XML document tree, sends it to a remote web
 * service for authorization, and falls back to an offline contingency path that runs an external
 * helper program and uploads its output later. SaveReceipt must run first: it creates the tree in
 * dp with header, seller and buyer. After that, PrintTicket adds one item per call and accumulates
 * totals, TryAddField adds payments, ComputeTotal writes the grand totals, and IsValidRate
 * serializes and submits the document and keeps the returned authorization data. Each step also
 * feeds graphicBuilder, which produces the printed representation. CutPaper, ResendPendingInvoices
 * and ProcessPendingPrints work through files under the Contg folder or database rows; each
 * returns at once if IsCredit is already set and clears it when done.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web.Script.Serialization;
using System.Xml;
using System.Xml.Serialization;
using Iris;
using DorriNix;
using KApplications;
using FenviNia;
using Norletia;

namespace Cynero
{
    class ElectronicInvoiceBuilder2 : NoCopyReceiptPrinter
    {
        /// <summary>
        /// Document tree that is serialized and sent. It is null until SaveReceipt builds it, so
        /// every other builder method depends on SaveReceipt having run first.
        /// </summary>
        DigiPanamaBase dp;
        /// <summary>
        /// Reference to the TipoEmision entry already placed in the header info list, so
        /// IsValidRate can switch its value to "02" for the contingency path without searching the
        /// list; the printed data also reads it.
        /// </summary>
        DigiInfo dinfo;
        /// <summary>
        /// Number of items added so far. PrintTicket uses it as the index of the item it has just
        /// appended, so it must equal the item list count before each add.
        /// </summary>
        int itemCount;
        /// <summary>
        /// Sum of item net amounts (price times quantity minus line discount), written as
        /// TotalBTaxes by ComputeTotal.
        /// </summary>
        decimal generalSubTotal;
        /// <summary>
        /// Sum of item totals including tax; ComputeTotal writes it as TotalWTaxes and derives the
        /// global discount amount from it.
        /// </summary>
        decimal finalInvoiceTotal;
        /// <summary>
        /// exentos and exonerado split the item net amounts by whether the computed item tax is
        /// zero (exentos) or not (exonerado); both go to the printed totals.
        /// </summary>
        decimal exentos;
        decimal exonerado;
        /// <summary>
        /// Running sum of the item tax amounts.
        /// </summary>
        decimal itbmstot;
        int paymentsCount;
        internal static bool IsRunning;
        /// <summary>
        /// Global discount as rounded to two places by ComputeTotal.
        /// </summary>
        decimal discount;
        /// <summary>
        /// Running sum of payment amounts from TryAddField, kept apart from the item totals.
        /// </summary>
        decimal finalInvoiceTotal_2;
        decimal generalSubTotal_2;

        /// <summary>
        /// Latest error or status text. ReadInput returns it, and it is cleared when a
        /// duplicate-document lookup recovers the authorization.
        /// </summary>
        internal string LastMessage = "";
        /// <summary>
        /// Buyer type after SaveReceipt's adjustments; IsValidRate uses it to choose the buyer
        /// label on the printed document.
        /// </summary>
        PrinterStatus elecType = PrinterStatus.Cte;
        /// <summary>
        /// DocType and DocumentNumber are set in SaveReceipt and reused to look up an already
        /// registered document when the service reports a duplicate, and to build the internal
        /// reference.
        /// </summary>
        internal string DocType = "";
        internal string DocumentNumber = "";

        internal ElectronicInvoiceBuilder2()
        {
            HasPendingLines = true;
        }

        /// <summary>
        /// Returns LastMessage, the latest text set by the submit and lookup methods.
        /// </summary>
        internal override string ReadInput()
        {
            return LastMessage;
        }

        /// <summary>
        /// Creates a new document tree in dp and fills header, seller and buyer; items and payments
        /// start as empty lists for later calls. The buyer type can change inside: a tax id
        /// containing "CC" forces the consumer type. Always returns true; exceptions from
        /// configuration lookups or string handling are not caught here.
        /// </summary>
        internal override bool SaveReceipt(string name, string taxid, string taxidtype, string cufe, DateTime date, 
            string server, string finalNumeration, string id, bool interncomun, bool gob, PrinterStatus typeBuyer, decimal ret)
        {
            IsActive2 = false;
            TaxAccumulator.UseRounding = true;
            IsPaid = true;

            dp = new DigiPanamaBase();
            dp.Version = "1.00";
            dp.CountryCode = "PA";

            dp.Header = new DigiHeader();
            DigiHeader header = dp.Header;
            dp.Seller = new DigiSeller();

            header.AdditionalIssueDocInfo = new DigiAdditionalIssueDocInfo();
            DigiAdditionalIssueDocInfo dato = header.AdditionalIssueDocInfo;
            dato.Info = new List<DigiInfo>();
            dato.Info.Add(new DigiInfo() { Name = "TipoSucursal", Value = "1" });
            // TipoEmision is chosen here from the buyer type as passed in, before the "CC" check
            // below can change typeBuyer.
            dinfo = new DigiInfo() { Name = "TipoEmision", Value = typeBuyer == PrinterStatus.Cte ? "03" : "01" };
            dato.Info.Add(dinfo);
            dato.Info.Add(new DigiInfo() { Name = "ManeraEntrega", Value = "1" });
            // An invoice gives "01"; otherwise a non-empty cufe (a referenced prior document)
            // gives "04" and an empty one "06". The value is stored both in the header and in
            // DocType for later lookups.
            dp.Header.DocType = DocType = Customer == PrinterOption.Invoice ? "01" : (cufe != "" ? "04" : "06");
            // Fits the numbering to 10 and keeps the last 10 characters of the fitted text, which
            // also becomes DocumentNumber; Substring needs the fitted text to be at least 10
            // characters long.
            dato.Info.Add(new DigiInfo() { Name = "NumeroDF", Value = DocumentNumber = InvoicePrintService.FitText(finalNumeration, 10).Substring(InvoicePrintService.FitText(finalNumeration, 10).Length - 10) });

            dp.Seller.BranchInfo = new DigiBranchInfo();
            dp.Seller.BranchInfo.Code = ConfigForm.GetElecSucursal();
            dp.Seller.BranchInfo.AddressInfo = new DigiAddressInfo();
            dp.Seller.BranchInfo.AdditionalBranchInfo = new DigiAdditionalBranchInfo();
            dp.Seller.BranchInfo.AdditionalBranchInfo.Info = new List<DigiInfo>();
            dp.Seller.BranchInfo.AdditionalBranchInfo.Info.Add(new DigiInfo() { Name = "CoordEm", Value = ConfigForm.GetSetting("elecDigiFacCoordEm") });
            dp.Seller.BranchInfo.AdditionalBranchInfo.Info.Add(new DigiInfo() { Name = "CodUbi", Value = ConfigForm.GetSetting("elecDigiFacCodUbi") });
            dp.Seller.BranchInfo.AddressInfo.Address = ConfigForm.GetSetting("elecDigiFacAddress");
            dp.Seller.BranchInfo.AddressInfo.Country = "PA";

            dp.Seller.TaxID = ConfigForm.GetSetting("elecDigiFacTaxID");
            // Seller id type is "2" when the flag is set and "1" otherwise.
            dp.Seller.TaxIDType = ConfigForm.IsFlagSet("elecDigiFacTaxIDType") ? "2" : "1";
            dp.Seller.TaxIDAdditionalInfo = new DigiTaxIDAdditionalInfo();
            dp.Seller.TaxIDAdditionalInfo.Info = new List<DigiInfo>();
            dp.Seller.TaxIDAdditionalInfo.Info.Add(new DigiInfo() { Name = "DigitoVerificador", Value = ConfigForm.GetSetting("elecDigiFacDigVer") });
            // In demo configuration the seller name is replaced by a fixed demo text, which
            // ResendPendingInvoices swaps back to the configured name when files are resent in
            // production. Otherwise commas are removed and each pair of spaces becomes one.
            dp.Seller.Name = ConfigForm.IsDemoConfig() ? "FE generada en ambiente de pruebas - sin valor comercial ni fiscal" : ConfigForm.GetSetting("elecDigiFacName").Replace(",", "").Replace("  ", " ").Trim();

            dp.Seller.Contact = new DigiContact();
            // The email list element is created only when an address is configured, so an empty
            // setting leaves it out; the phone list is always created.
            if (ConfigForm.GetSetting("elecDigiFacEmailList") != "")
            {
                dp.Seller.Contact.EmailList = new DigiEmailList();
                dp.Seller.Contact.EmailList.Email = ConfigForm.GetSetting("elecDigiFacEmailList");
            }
            dp.Seller.Contact.PhoneList = new DigiPhoneList();

            string pp = ConfigForm.GetSetting("elecDigiFacPhoneList");
            if (pp != "")
            {
                // The phone is reduced to digits and fitted; an 8-character result with a leading
                // zero loses that zero. A 7-character result gets a "y" prefix so it splits into
                // groups of four like an 8-digit number: 2345678 becomes y2345678, joined as
                // y234-5678, then the "y" is removed to give 234-5678.
                pp = InvoicePrintService.FitText(AppHelper.KeepDigits(pp), 7);
                if (pp.Length == 8 && pp[0] == '0')
                    pp = pp.Substring(1, 7);

                if (pp.Length == 7)
                    pp = "y" + pp;

                pp = AppHelper.JoinStrings(AppHelper.ChunkString(pp, 4), "-").Replace("y", "");
            }
            dp.Seller.Contact.PhoneList.Phone = pp;

            dato.Info.Add(new DigiInfo() { Name = "PtoFactDF", Value = ConfigForm.GetElecSucursalPunto() });

            // A tax id containing "CC" (dots removed, any case) makes the buyer a consumer. This
            // runs after TipoEmision was set, so only the later buyer fields see the change.
            if (taxid.Replace(".", "").ToUpper().IndexOf("CC") != -1)
                typeBuyer = PrinterStatus.Cte;

            // An issue date that is three or more whole days old is replaced by the current time.
            if (DateTime.Now.Subtract(IssueDate).Days >= 3)
            {
                IssueDate = DateTime.Now;
            }
            
            // The fixed "-05:00" suffix is appended to the local time without any conversion.
            dp.Header.IssuedDateTime = IssueDate.ToString("yyyy-MM-ddTHH:mm:ss") + "-05:00";
            // 2 in demo configuration, 1 otherwise; ResendPendingInvoices rewrites 2 back to 1 in
            // production.
            dp.Header.AdditionalIssueType = ConfigForm.IsDemoConfig() ? 2 : 1;
            dato.Info.Add(new DigiInfo() { Name = "NaturalezaOperacion", Value = "01" });
            dato.Info.Add(new DigiInfo() { Name = "TipoOperacion", Value = "1" });
            dp.AdditionalDocumentInfo = new DigiAdditionalDocumentInfo();
            dp.AdditionalDocumentInfo.AdditionalInfo = new DigiAdditionalInfo();
            dp.AdditionalDocumentInfo.AdditionalInfo.AditionalInfo = new DigiAditionalInfo();
            dp.AdditionalDocumentInfo.AdditionalInfo.AditionalInfo.Info = new List<DigiInfo>();
            // TiempoPago is always entry 0, because the retention entries below are addressed as
            // indexes 1 and 2 and depend on that order.
            dp.AdditionalDocumentInfo.AdditionalInfo.AditionalInfo.Info.Add(new DigiInfo());
            dp.AdditionalDocumentInfo.AdditionalInfo.AditionalInfo.Info[0].Name = "TiempoPago";
            dp.AdditionalDocumentInfo.AdditionalInfo.AditionalInfo.Info[0].Value = "1";
            if (ret != 0)
            {
                dp.AdditionalDocumentInfo.AdditionalInfo.AditionalInfo.Info.Add(new DigiInfo());
                dp.AdditionalDocumentInfo.AdditionalInfo.AditionalInfo.Info[1].Name = "CodRetenc";
                // Government buyers get retention code "2", all others "4".
                dp.AdditionalDocumentInfo.AdditionalInfo.AditionalInfo.Info[1].Value = typeBuyer == PrinterStatus.Gob ? "2" : "4";                
                dp.AdditionalDocumentInfo.AdditionalInfo.AditionalInfo.Info.Add(new DigiInfo());
                dp.AdditionalDocumentInfo.AdditionalInfo.AditionalInfo.Info[2].Name = "ValRetenc";
                dp.AdditionalDocumentInfo.AdditionalInfo.AditionalInfo.Info[2].Value = InvoicePrintService.FormatCursor(ret);
            }

            // Names shorter than five characters are doubled and padded with dots. For "Ana" (3
            // characters) the result is "AnaAna" plus 1+(5-3)=3 dots, "AnaAna..."; an empty name
            // becomes six dots. The padded name is used for both the credit-note reference and the
            // buyer name.
            if (name.Length < 5)
                name = name + name + new string('.', 1 + (5 - name.Length));

            // A credit note that references a prior document carries a reference block with the
            // name, the prior document date with the same fixed offset, and the prior cufe.
            if (Customer == PrinterOption.CreditNote && cufe != "")
            {
                dp.AdditionalDocumentInfo.AdditionalInfo.AditionalData = new DigiAditionalData();
                dp.AdditionalDocumentInfo.AdditionalInfo.AditionalData.Data = new List<DigiAditionalDataData>();
                dp.AdditionalDocumentInfo.AdditionalInfo.AditionalData.Data.Add(new DigiAditionalDataData());
                dp.AdditionalDocumentInfo.AdditionalInfo.AditionalData.Data[0].Info = new List<DigiInfo>();
                dp.AdditionalDocumentInfo.AdditionalInfo.AditionalData.Data[0].Info.Add(new DigiInfo() { Name = "NombEmRef", Value = name });
                dp.AdditionalDocumentInfo.AdditionalInfo.AditionalData.Data[0].Info.Add(new DigiInfo() { Name = "FechaDFRef", Value = date.ToString("yyyy-MM-ddTHH:mm:ss") + "-05:00" });
                dp.AdditionalDocumentInfo.AdditionalInfo.AditionalData.Data[0].Info.Add(new DigiInfo() { Name = "CUFERef", Value = cufe });
            }

            dato.Info.Add(new DigiInfo() { Name = "DestinoOperacion", Value = "1" });
            dato.Info.Add(new DigiInfo() { Name = "FormatoGeneracion", Value = "1" });
            dato.Info.Add(new DigiInfo() { Name = "EnvioContenedor", Value = "1" });
            dato.Info.Add(new DigiInfo() { Name = "TipoTransaccion", Value = "1" });
            dato.Info.Add(new DigiInfo() { Name = "ProcesoGeneracion", Value = "1" });
            // Nine random characters in the range '0' to '9'.
            dato.Info.Add(new DigiInfo() { Name = "CodigoSeguridad", Value = AppHelper.RandomChars(9, '0', '9') });

            dp.Buyer = new DigiBuyer();

            // Juridical and government buyers get type "2", others "1"; for consumer and foreign
            // buyers this is set to null further down.
            dp.Buyer.TaxIDType = typeBuyer == PrinterStatus.Jur || typeBuyer == PrinterStatus.Gob ? "2" : "1";
            dp.Buyer.TaxIDAdditionalInfo = new DigiTaxIDAdditionalInfo();
            dp.Buyer.TaxIDAdditionalInfo.Info = new List<DigiInfo>();
            // Foreign buyers get "04", juridical and natural taxpayers "01", consumers "02", and
            // any other type, such as government, "03".
            dp.Buyer.TaxIDAdditionalInfo.Info.Add(new DigiInfo() { Name = "TipoReceptor", Value = typeBuyer == PrinterStatus.Ext ? "04" : (typeBuyer == PrinterStatus.Jur || typeBuyer == PrinterStatus.Nat ? "01" : (typeBuyer == PrinterStatus.Cte ? "02" : "03")) });
            elecType = typeBuyer;

            // When no check-digit value was passed, an id such as "8-123-456 DV 12" is split on "
            // DV " into taxid "8-123-456" and taxidtype "12".
            taxidtype = AppHelper.ToStringSafe(taxidtype);
            if (taxidtype == "" && taxid != "")
            {
                string[] spl;
                spl = AppHelper.SplitNonEmpty(taxid, " DV ");
                taxid = spl[0];
                if (spl.Length == 2)
                    taxidtype = spl[1];
            }
            
            // Only ids longer than five characters that contain a dash are kept. They are
            // uppercased, dots are removed, "DV" becomes a space, and the text is cut at the first
            // space, so "8-123-456 dv 12" gives "8-123-456". Anything else becomes the generic
            // "00000-0-00000".
            if (taxid.Trim().Length > 5 && taxid.IndexOf("-") != -1)
                dp.Buyer.TaxID = taxid == "" ? "00000-0-00000" : AppHelper.SplitNonEmpty(taxid.ToUpper().Replace(".", "").Replace("DV", " "), " ")[0];
            else
                dp.Buyer.TaxID = "00000-0-00000";

            // NumIdTE copies the tax id now, before the consumer branch below replaces it with
            // "CF".
            if (typeBuyer == PrinterStatus.Ext)
                dp.Buyer.TaxIDAdditionalInfo.Info.Add(new DigiInfo() { Name = "NumIdTE", Value = dp.Buyer.TaxID });

            dp.Buyer.AddressInfo = new DigiAddressInfo();
            // Names over 100 characters are normalized to 100, then 14 spaces are appended and the
            // result is normalized again for the address. ClientName itself keeps the padding and
            // is reused for the printed header and the taxpayer address below.
            if (ClientName.Length > 100)
                ClientName = InvoicePrintService.NormalizeDateText(ClientName, 100);
            ClientName += "              ";
            dp.Buyer.AddressInfo.Address = InvoicePrintService.NormalizeDateText(ClientName, 100);

            // Seller city, district and province come from the configured location code and are
            // title-cased.
            LocationCode ubit = LocationCode.Find(ConfigForm.GetSetting("elecDigiFacCodUbi"));
            dp.Seller.BranchInfo.AddressInfo.City = AppHelper.ToTitleCase(ubit.Township);
            dp.Seller.BranchInfo.AddressInfo.District = AppHelper.ToTitleCase(ubit.District);
            dp.Seller.BranchInfo.AddressInfo.State = AppHelper.ToTitleCase(ubit.Province);
            dp.Seller.BranchInfo.AddressInfo.Country = "PA";
            dp.Seller.BranchInfo.AddressInfo.Address = ConfigForm.GetSetting("elecDigiFacAddress");

            // Consumer and foreign buyers are sent as "CF" with no id type. Their location is the
            // seller's when Station is empty or "--"; otherwise it is the one found for Station,
            // and CodUbi is added only when that lookup succeeds.
            if (typeBuyer == PrinterStatus.Cte || typeBuyer == PrinterStatus.Ext)
            {
                dp.Buyer.TaxID = "CF";
                if (Station == "" || Station == "--")
                {
                    dp.Buyer.AddressInfo = new DigiAddressInfo();
                    dp.Buyer.AddressInfo.State = dp.Seller.BranchInfo.AddressInfo.State;
                    dp.Buyer.AddressInfo.District = dp.Seller.BranchInfo.AddressInfo.District;
                    dp.Buyer.AddressInfo.City = dp.Seller.BranchInfo.AddressInfo.City;
                    dp.Buyer.AddressInfo.Country = "PA";
                }
                else
                {
                    LocationCode ubi = LocationCode.Find(Station);
                    if (ubi != null)
                    {
                        dp.Buyer.TaxIDAdditionalInfo.Info.Add(new DigiInfo() { Name = "CodUbi", Value = Station });
                        dp.Buyer.AddressInfo.State = AppHelper.ToTitleCase(ubi.Province);
                        dp.Buyer.AddressInfo.District = AppHelper.ToTitleCase(ubi.District);
                        dp.Buyer.AddressInfo.City = AppHelper.ToTitleCase(ubi.Township);
                        dp.Buyer.AddressInfo.Country = "PA";
                    }
                }
                // The original id goes into CedulaCF only when it has a dash after its first
                // character.
                if (taxid != "" && taxid.IndexOf("-") >= 1)
                {
                    dp.Buyer.TaxIDAdditionalInfo.Info.Add(new DigiInfo() { Name = "CedulaCF", Value = taxid });
                }
                dp.Buyer.TaxIDType = null;
            }
            else
            {
                // Taxpayer buyers always get CodUbi from Station and a check digit.
                dp.Buyer.AddressInfo.Address = ClientName;
                dp.Buyer.TaxIDAdditionalInfo.Info.Add(new DigiInfo() { Name = "CodUbi", Value = Station });

                int n = 0;
                string dv = "";
                // A two-character numeric taxidtype is used as given. Otherwise the digit is
                // computed from the digits of TaxID, with "0" prefixed so an id without digits
                // still parses as zero; "8-123-456" yields 8123456.
                if (taxidtype.Length == 2 && int.TryParse(taxidtype, out n))
                    dv = taxidtype;
                else
                    dv = FenviNia.AppHelper.ComputeCheckDigit(long.Parse("0" + FenviNia.AppHelper.KeepDigits(dp.Buyer.TaxID))).ToString();

                // A computed result of "--" falls back to the passed taxidtype.
                if (dv == "--")
                    dv = taxidtype;
                dp.Buyer.TaxIDAdditionalInfo.Info.Add(new DigiInfo() { Name = "DigitoVerificador", Value = dv });

                // The 7-digit form gets the "y" prefix here so the phone check below can compare
                // against "y0000000"; KeepDigits strips the prefix again before formatting.
                ClientId = InvoicePrintService.FitText(AppHelper.KeepDigits(ClientId), 7);

                if (ClientId.Length == 7)
                    ClientId = "y" + ClientId;

                LocationCode ubi = LocationCode.Find(Station);
                if (ubi != null)
                {
                    dp.Buyer.AddressInfo.State = AppHelper.ToTitleCase(ubi.Province);
                    dp.Buyer.AddressInfo.District = AppHelper.ToTitleCase(ubi.District);
                    dp.Buyer.AddressInfo.City = AppHelper.ToTitleCase(ubi.Township);
                    dp.Buyer.AddressInfo.Country = "PA";
                }
            }
            
            // Commas are removed and each pair of spaces becomes one, as for the seller name.
            dp.Buyer.Name = name.Replace(",", "").Replace("  ", " ").Trim();
            
            dp.Buyer.Contact = new DigiContact();
            // A non-empty Terminal is sent as the buyer's email.
            if (Terminal != "")
            {
                dp.Buyer.Contact.EmailList = new DigiEmailList();
                dp.Buyer.Contact.EmailList.Email = Terminal;
            }
            // No phone is sent for an empty ClientId or one equal to "y0000000". Otherwise it is
            // formatted like the seller phone: "6123456" becomes "y6123456" above, is re-fitted
            // here, joined as "y612-3456", and ends as "612-3456".
            if (ClientId != "y0000000" && ClientId != "")
            {
                dp.Buyer.Contact.PhoneList = new DigiPhoneList();

                ClientId = InvoicePrintService.FitText(AppHelper.KeepDigits(ClientId), 7);
                if (ClientId.Length == 7)
                    ClientId = "y" + ClientId;

                ClientId = AppHelper.JoinStrings(AppHelper.ChunkString(ClientId, 4), "-").Replace("y", "");
                dp.Buyer.Contact.PhoneList.Phone = ClientId;
            }
            dp.Buyer.AdditionlInfo = new DigiAdditionlInfo();
            dp.Buyer.AdditionlInfo.Info = new DigiInfo() { Name = "PaisReceptorFE", Value = "PA" };

            // Items and payments start as empty lists that PrintTicket and TryAddField append to;
            // Totals is filled later by ComputeTotal.
            dp.Items = new DigiItems();
            dp.Items.Item = new List<DigiXmlItem>();

            dp.Totals = new DigiRealTotals();

            dp.Payments = new DigiPayments();
            dp.Payments.Payment = new List<DigiPayment>();

            // Starts the printed representation with the header data; the address line uses the
            // padded ClientName.
            graphicBuilder.addHeader(Customer == PrinterOption.CreditNote, IssueDate, DocumentNumber, dp.Buyer.Name, taxid, taxidtype, "Dirección: " + ClientName, cufe, 
                ClientTaxId);

            return true;
        }


        /// <summary>
        /// Appends one item to dp and updates the running totals; tax is a percentage. Amounts are
        /// rounded away from zero: price and quantity to 6 places, net to 4, tax and total to 5.
        /// For price 2.50, qty 3, discount 0.75 and tax 7: net 7.50-0.75=6.75, tax 0.4725, total
        /// 7.2225, TotalBTaxes 6.75, and the printer receives the gross 7.50. Always returns true.
        /// </summary>
        internal override bool PrintTicket(string description, string[] fixedDesc, List<string> additionalDescription, 
            decimal price, decimal discount, decimal qty, string taxCode, decimal tax, 
            decimal subtotal, decimal r, bool donot, bool auto, 
            decimal RebateItemPreviousAmount, decimal RebateItemNewAmount, string bar)
        {
            dp.Items.Item.Add(new DigiXmlItem());
            // The new item is addressed by itemCount, which is its index only while every add is
            // matched by the increment at the end.
            dp.Items.Item[itemCount].Codes = new DigiCodes();
            dp.Items.Item[itemCount].Codes.Code = new List<DigiCode>();

            dp.Items.Item[itemCount].Totals = new DigiItemTotals();

            // Description preprocessor
            dp.Items.Item[itemCount].Description = AppHelper.JoinStrings(fixedDesc, " ");
            // The description may embed "$$$" before a unit of measure and "///" before a
            // classification, and "$$$" is split first. "Cable///4311$$$m" gives unit "m", then
            // description "Cable" and classification "4311". Without "$$$" the unit stays "und".
            string unmeasure = "und";
            string[] spl;
            if (description.IndexOf("$$$") != -1)
            {
                spl = AppHelper.SplitNonEmpty(description, "$$$");
                description = spl[0];
                if (spl.Length > 1)
                    unmeasure = spl[1];
            }

            string clasified = null;
            if (description.IndexOf("///") != -1)
            {
                string[] spl2 = AppHelper.SplitByString(description, "///");
                description = spl2[0];
                if (spl2.Length > 1)
                    clasified = spl2[1];
            }

            // The product code is the description with non-alphanumeric characters replaced,
            // normalized to 20 characters.
            dp.Items.Item[itemCount].Codes.Code.Add(new DigiCode() { Name = "CodigoProd", Value = InvoicePrintService.NormalizeDateText(AppHelper.ReplaceNonAlnum(description), 20) });
            // With a classification, its first two characters go into CodCPBSabr and the whole
            // value into CodCPBScmp, so it must be at least two characters long.
            if (clasified != null && clasified != "")
            {
                dp.Items.Item[itemCount].Codes.Code.Add(new DigiCode() { Name = "CodCPBSabr", Value = clasified.Substring(0, 2) });
                dp.Items.Item[itemCount].Codes.Code.Add(new DigiCode() { Name = "CodCPBScmp", Value = clasified });
            }
            else
            {
                dp.Items.Item[itemCount].Codes.Code.Add(new DigiCode() { Name = "CodCPBSabr", Value = "43" }); // Otro
            }
            dp.Items.Item[itemCount].UnitOfMeasure = unmeasure;
            dp.Items.Item[itemCount].Qty = qty.ToString("N6");
            dp.Items.Item[itemCount].Discounts = new DigiDiscounts();
            dp.Items.Item[itemCount].Discounts.Discount = new DigiItemDiscount();
            // The discount is sent per unit, so qty must not be zero.
            dp.Items.Item[itemCount].Discounts.Discount.Amount = (discount / qty).ToString("N4");
            
            decimal SubSubTotal = AppHelper.RoundAwayFromZeroTo((AppHelper.RoundAwayFromZeroTo(price, 6) * AppHelper.RoundAwayFromZeroTo(qty, 6)) - discount, 4);
            dp.Items.Item[itemCount].Price = price.ToString("N4");

            generalSubTotal += SubSubTotal;

            decimal localTaxItbms = AppHelper.RoundAwayFromZeroTo((tax / 100) * SubSubTotal, 5);

            dp.Items.Item[itemCount].Taxes = new DigiTaxes();
            dp.Items.Item[itemCount].Taxes.Tax = new DigiTax();
            // "0" is prefixed to the rate index found for the percentage, so index 1 becomes "01".
            dp.Items.Item[itemCount].Taxes.Tax.Code = "0" + FindRateIndex(tax);
            dp.Items.Item[itemCount].Taxes.Tax.Description = "ITBMS";
            dp.Items.Item[itemCount].Taxes.Tax.Amount = localTaxItbms.ToString("N6");

            decimal localTotalItemWItbms = AppHelper.RoundAwayFromZeroTo(SubSubTotal + localTaxItbms, 5);

            dp.Items.Item[itemCount].Totals = new DigiItemTotals();
            // All three item totals carry the same tax-inclusive amount.
            dp.Items.Item[itemCount].Totals.TotalWTaxes =
                dp.Items.Item[itemCount].Totals.SpecificTotal =
                dp.Items.Item[itemCount].Totals.TotalItem = localTotalItemWItbms.ToString("N5");

            dp.Items.Item[itemCount].Totals.TotalBTaxes = (localTotalItemWItbms - localTaxItbms).ToString("N5");

            finalInvoiceTotal += localTotalItemWItbms;
            itbmstot += localTaxItbms;

            // An item whose computed tax is zero adds its net amount to exentos; any other item
            // adds it to exonerado.
            if (localTaxItbms == 0)
                exentos += SubSubTotal;
            else
                exonerado += SubSubTotal;

            // The printed line gets the gross amount, which is the net plus the line discount.
            graphicBuilder.AddItem(description, AppHelper.JoinStrings(fixedDesc, " "), qty, price, discount, tax,
                SubSubTotal + discount, bar);
            itemCount++;

            return true;
        }

        /// <summary>
        /// Appends one payment with a type code and an optional description. The code starts as
        /// "99" for a saved document and "02" otherwise, and Efe, Din, Che, NCr and Rap then set
        /// 02, 01, 03, 04 and 08. A saved document always keeps the description and its code is not
        /// changed by it. Otherwise only Cre (fixed text), Oth, Cue and Che carry one, and a
        /// non-empty description turns the code into "99": an unsaved Che with text ends as 99, and
        /// with empty text stays 03.
        /// </summary>
        internal override bool TryAddField(LineKind payType, string description, decimal amount)
        {
            string payString = IsSaved ? "99" : "02";            
            string metaDesc = "";
            if (payType == LineKind.Efe)
                payString = "02";
            
            if (payType == LineKind.Din)
                payString = "01";

            if (payType == LineKind.Che)
                payString = "03";

            if (payType == LineKind.NCr)
                payString = "04";

            if (payType == LineKind.Rap)
                payString = "08";
                        
            if (IsSaved)
            {
                metaDesc = description;
            }
            else
            {
                if (payType == LineKind.Cre)
                    metaDesc = "Pago Cheque";

                if (payType == LineKind.Oth)
                    metaDesc = description;

                if (payType == LineKind.Cue)
                    metaDesc = description;

                if (payType == LineKind.Che)
                    metaDesc = description;

                if (metaDesc != "")
                    payString = "99";
            }

            DigiPayment payment = new DigiPayment();
            dp.Payments.Payment.Add(payment);
           
            payment.Amount = InvoicePrintService.FormatCursor(amount); //current amount for type of payment
            payment.Type = payString;

            // A non-empty description is padded with 22 spaces.
            if (metaDesc != "")
                payment.Description = metaDesc + "                      ";

            finalInvoiceTotal_2 += amount;

            graphicBuilder.addPayment(amount, metaDesc, payType);

            paymentsCount++;
            return true;
        }

        /// <summary>
        /// Returns the full paths of files with extension ".error" when onlyErrors is set, else
        /// ".xml", compared case-insensitively, newest creation time first. Throws
        /// ArgumentException for a missing directory. GetExtension sees only the last extension, so
        /// "a.xml.error" counts as an error file and not as XML.
        /// </summary>
        public static List<string> ListXmlFiles(string directory, bool onlyErrors)
        {
            bool error = onlyErrors;
            if (!System.IO.Directory.Exists(directory))
            {
                throw new ArgumentException("Invalid directory path");
            }

            // Get all files from the directory
            string[] files = System.IO.Directory.GetFiles(directory);

            // Convert to FileInfo objects and sort by creation time
            List<FileInfo> fileInfos = files
                .Where(file =>
                    Path.GetExtension(file).Equals(error ? ".error" : ".xml", StringComparison.OrdinalIgnoreCase)
                )
                .Select(f => new FileInfo(f))
                .ToList();
            // Comparing f2 to f1 reverses the order, which gives newest first.
            fileInfos.Sort((f1, f2) => f2.CreationTime.CompareTo(f1.CreationTime));

            // Return the list of full file paths
            return fileInfos.Select(f => f.FullName).ToList();
        }

        /// <summary>
        /// For each failed file in Contg, reloads its ".nuc" source, replaces search with repl plus
        /// some fixed corrections, and runs offline generation again; a successful run deletes the
        /// failure files. Returns at once if IsCredit is set or search is empty. A failure file
        /// named X.xml.error maps to source X.nuc and id X, and GenerateOffline rewrites X.nuc with
        /// the corrected text.
        /// </summary>
        internal void ResendPendingInvoices(string search, string repl)
        {
            if (IsCredit) return;
            if (search == "") return;
            IsCredit = true;
            // The try wraps the whole loop, so the first exception is logged and stops the
            // remaining files; IsCredit is cleared either way.
            try
            {
                var errorFiles = ListXmlFiles(AppHelper.AppDirectory + @"\Contg", true);
                foreach (var pp in errorFiles)
                {
                    var finalFile = System.IO.File.ReadAllText(pp.Replace(".xml.error", ".nuc"));
                    finalFile = finalFile.Replace(search, repl);
                    // In production, the demo seller name and AdditionalIssueType 2 written by
                    // SaveReceipt in demo mode are replaced with production values.
                    if (!ConfigForm.IsDemoConfig())
                    {
                        finalFile = finalFile.Replace("FE generada en ambiente de pruebas - sin valor comercial ni fiscal",
                            ConfigForm.GetSetting("elecDigiFacName"));
                        finalFile = finalFile.Replace("<AdditionalIssueType>2</AdditionalIssueType>",
                            "<AdditionalIssueType>1</AdditionalIssueType>");
                    }

                    // The buyer address is found as the text right after AdditionlInfo closes.
                    // Longer than 100 characters, it is normalized to 100 and replaced everywhere
                    // the same text occurs.
                    var hh = AppHelper.ExtractBetween(finalFile, "</AdditionlInfo><AddressInfo><Address>", "</Address>");
                    if (hh.Length > 100)
                    {
                        var trunThis = InvoicePrintService.NormalizeDateText(hh, 100);
                        finalFile = finalFile.Replace(hh, trunThis);
                    }

                    // A buyer TaxID with "DV" or a space is cut the same way SaveReceipt cuts it:
                    // dots removed, "DV" turned into a space, first part kept.
                    hh = AppHelper.ExtractBetween(finalFile, "<Buyer><TaxID>", "</TaxID>");
                    if (hh.Replace(".","").ToUpper().Contains("DV") || hh.Contains(" "))
                    {
                        var cleanThis = AppHelper.SplitNonEmpty(hh.ToUpper().Replace(".", "").Replace("DV", " "), " ")[0];
                        finalFile = finalFile.Replace(hh, cleanThis);
                    }

                    var cufef = "";
                    DateTime datefef = DateTime.Now;
                    string idstd = Path.GetFileNameWithoutExtension(pp.Replace(".xml.error", ".nuc"));

                    // The same variable receives all four text outputs; only the boolean result is
                    // used here.
                    if (GenerateOffline(idstd, finalFile, ref cufef, ref cufef, ref cufef, ref cufef,
                            ref datefef))
                    {
                        // Removes the error file, its .txt message file and, if present, its .read
                        // file.
                        System.IO.File.Delete(pp);
                        System.IO.File.Delete(pp + ".txt");
                        AppHelper.DeleteFileIfExists(pp + ".read");
                    }
                }
            }
            catch (Exception ex)
            {
                AppHelper.WriteLog("Falló el proceso de envio: " + ex.Message);
            }

            IsCredit = false;
        }

        /// <summary>
        /// Writes the document to Contg\&lt;pidn&gt;.nuc and runs ContgHelper.exe with TEST or PROD
        /// and pidn, using its return value. Only code 12 counts as generated: the helper's
        /// Contg\&lt;pidn&gt;.xml is read, the &lt;dId&gt; value becomes both cufe and
        /// transacNumber, and the CDATA content becomes urlQR. Any other code reports the text of
        /// the ContgError file when it exists, or a generic message, and returns false.
        /// </summary>
        bool GenerateOffline(string pidn, string fileData, ref string outMessage, ref string transacNumber,
            ref string cufe, ref string urlQR, ref DateTime dateFirmed)
        {
            var inputFile = AppHelper.AppDirectory + @"\Contg\" + pidn + ".nuc";
            System.IO.File.WriteAllText(inputFile, fileData);

            int retVal = AppHelper.RunProcess(AppHelper.AppDirectory, "ContgHelper.exe", 
                (ConfigForm.IsDemoConfig() ? "TEST" : "PROD") + " " + pidn, false, true);

            if (retVal == 12)
            {
                string fileName = @"Contg\" + pidn + @".xml";
                string resOut = System.IO.File.ReadAllText(AppHelper.AppDirectory + @"\" + fileName);


                // An empty output file counts as failure.
                if (resOut == "")
                {
                    AppHelper.ShowNotification(outMessage = "No se generó la factura off-line", false);
                    AppHelper.WriteLog("ERR: " + outMessage);
                    return false;
                }
                
                cufe = transacNumber = AppHelper.ExtractBetween(resOut, "<dId>", "</dId>");
                urlQR = AppHelper.ExtractBetween(resOut, "CDATA[", @"]]>");
                // The signing date is the local time now, not a value read from the output.
                dateFirmed = DateTime.Now;

                AppHelper.WriteLog("Paralel Run");
                // Unless IsAlwaysTrue, CutPaper runs on a new STA thread to upload the pending
                // contingency files, including the one just produced; this method does not wait
                // for it.
                if (!ConfigForm.IsAlwaysTrue())
                {
                    Thread thr = new Thread(CutPaper);
                    thr.SetApartmentState(ApartmentState.STA);
                    thr.Start();
                }
            }
            else
            {
                if (System.IO.File.Exists(AppHelper.AppDirectory + @"\ContgError"))
                {
                    AppHelper.ShowNotification(outMessage = System.IO.File.ReadAllText(AppHelper.AppDirectory + @"\ContgError"), true);
                    AppHelper.WriteLog("ERR: " + outMessage);
                    return false;
                }
                else
                {
                    AppHelper.ShowNotification(outMessage = "Error desconocido", true);
                    AppHelper.WriteLog("ERR: " + outMessage);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Uploads each Contg\*.xml contingency document and records the outcome in
        /// TRANSACCMAESTRO. Accepted or recovered documents are deleted and marked ESTADO_FE = 1
        /// with certification date and protocol, matched by cufe in COM_FISCAL. Rejected ones are
        /// renamed to .error with a .error.txt message, which ResendPendingInvoices later picks up,
        /// and marked ESTADO_FE = 3 matched by their &lt;dId&gt;. Returns at once if IsCredit is
        /// set, or for a non-duplicate run when a BlockPrint file exists.
        /// </summary>
        internal override void CutPaper()
        {
            if (IsCredit) return;
            if (!IsDuplicate && System.IO.File.Exists(AppHelper.GetAppFilePath("BlockPrint")))
            {
                AppHelper.WriteLog("Blocker activado");
                return;
            }

            IsCredit = true;
            try
            {
                // Non-duplicate runs wait ten seconds before looking for files.
                if (!IsDuplicate)
                    Thread.Sleep(10000);

                var errorFiles = ListXmlFiles(AppHelper.AppDirectory + @"\Contg", false);
                if (errorFiles.Count != 0)
                {
                    // A failed connection clears IsCredit itself before returning, because the
                    // return skips the reset at the end.
                    var vb = AppHelper.OpenConnection(InvoicePrintService.BuildDefaultConnectionString());
                    if (vb == null)
                    {
                        AppHelper.WriteLog("Error de conexión DB");
                        IsCredit = false;
                        return;
                    }

                    string loginError = "";
                    string errLogin = "";
                    // A failed login writes its text to the ErrorNow file and throws; the catch
                    // below logs it, so no file is processed in this run.
                    string gu = GetAuthToken(out loginError);
                    if (gu == "")
                    {
                        System.IO.File.WriteAllText(Path.Combine(AppHelper.AppDirectory, "ErrorNow"), loginError);
                        throw new Exception("Error de Conexión en Off-line: " + loginError);
                    }

                    string remoteResult = "";
                    string url;
                    url = "?TAXID=" + ConfigForm.GetSetting("elecDigiFacTaxID") +
                        "&FORMAT=XML|HTML&USERNAME=" + ConfigForm.GetTfhkaToken();


                    foreach (var file in errorFiles)
                    {
                        AppHelper.WriteLog("EXEC CONTG: "+ file);
                        var finalFile = System.IO.File.ReadAllText(file);
                        var resp = AppHelper.SendRequest<ResultDocument>(
                            (ConfigForm.IsDemoConfig() ? 
                            @"https://testnucpa.digifact.com/api/v2/contingencia" : 
                            @"https://apinuc.digifact.com.pa/api/v2/contingencia")
                             + url, finalFile, gu, false, out remoteResult);

                        // Without a typed result, the raw reply is parsed as JSON; a non-JSON
                        // reply becomes codigosDGI and an empty one a generic error, so resp is
                        // not null after this block.
                        if (resp == null)
                        {
                            if (remoteResult == "")
                                resp = new ResultDocument() { codigosDGI = "Error desconocido" };
                            else
                            {
                                var ser = new JavaScriptSerializer();
                                try
                                {
                                    resp = ser.Deserialize<ResultDocument>(remoteResult);
                                }
                                catch (Exception)
                                {
                                    resp = new ResultDocument() { codigosDGI = remoteResult };
                                }

                            }
                        }
                        var date = DateTime.Now;

                        string aut = "";
                        string cufe = "";

                        // An empty authNumber means the document was not authorized.
                        if (resp.authNumber == "")
                        {
                            AppHelper.WriteLog("RE-ENTER");
                            errLogin = resp.codigosDGI+ " " + resp.descripcion + " " + resp.StatusNote + " " +resp.mensaje;

                            bool recovered = false;
                            // Result code "1513" in the first detail, or "documento duplicado" in
                            // the message, means the document is already registered; it is then
                            // looked up by the number and type taken from <dNroDF> and <iDoc> in
                            // the file.
                            if ((resp.infoDetails.Count != 0 && resp.infoDetails[0].dCodRes == "1513")
                                || errLogin.ToLower().Contains("documento duplicado"))
                            {
                                string resend;
                                // Replace changes every occurrence, so CEDULER is filled in at
                                // both places, while STAXID, NUMFACT and TIPODOC stay as literal
                                // text.
                                resend = "SHAREDINFO?TRANSACTION=SHARED_INFO_EFACE&RUC=CEDULER&DATA1=SHARED_GETDTEINFO_BYNUMDOC&DATA2=STAXID|CEDULER|NUMFACT|FACTURER|TIPODOC|TYPER&USERNAME=USUARER";
                                resend = resend.Replace("CEDULER", ConfigForm.GetSetting("elecDigiFacTaxID")).
                                    Replace("FACTURER", AppHelper.ExtractBetween(finalFile, "<dNroDF>", "</dNroDF>")).
                                    Replace("USUARER", ConfigForm.GetTfhkaToken()).
                                    Replace("TYPER", AppHelper.ExtractBetween(finalFile, "<iDoc>", "</iDoc>"));
                                var resend2 = AppHelper.SendRequest<ResultDocument>(
                                    (ConfigForm.IsDemoConfig() ? 
                                    @"get://testnucpa.digifact.com/api/" :
                                    @"get://apinuc.digifact.com.pa/api/") + resend, null,
                                     gu, false, out remoteResult);

                                RESPONSE res = null;
                                if (resend2 != null && resend2.RESPONSE != null && resend2.RESPONSE.Count != 0)
                                    res = resend2.RESPONSE[0];

                                if (res != null)
                                {
                                    cufe = res.CUFE;
                                    // DTE is base64. The decoded text is kept in
                                    // AuthorizationCode, and the protocol between the <dProtAut>
                                    // tags becomes aut.
                                    aut = AuthorizationCode = AppHelper.DecodeBase64(res.DTE);
                                    aut = AppHelper.ExtractBetween(aut, "<dProtAut>", "</dProtAut>");
                                    // The certification date must match "M/d/yyyy h:mm:ss tt" in
                                    // the invariant culture, or ParseExact throws and the catch
                                    // below ends the whole loop.
                                    date = DateTime.ParseExact(res.FECHA_DE_CERTIFICACION, "M/d/yyyy h:mm:ss tt", 
                                        System.Globalization.CultureInfo.InvariantCulture);
                                    errLogin = "";
                                    AppHelper.WriteLog("READY FOR CONTINUERS: " + aut);
                                    recovered = true;
                                }
                            }

                            if (!recovered)
                            {
                                AppHelper.WriteLog("MAIN ERROR PROCESSOR");
                                AppHelper.ShowNotification(errLogin, true);

                                AppHelper.WriteLog("ERR: " + errLogin);

                                // The message is capped at 300 characters before it is saved to
                                // the file and the database.
                                errLogin = InvoicePrintService.NormalizeDateText(errLogin, 300);

                                System.IO.File.Move(file, file + ".error");
                                System.IO.File.WriteAllText(file + ".error.txt", errLogin);

                                var doc = AppHelper.ExtractBetween(finalFile, "<dId>", "</dId>");
                                if (doc != "")
                                    AppHelper.ExecuteQuery(vb, "UPDATE TRANSACCMAESTRO SET ESTADO_FE = 3, COM_FISCAL = " + AppHelper.ToSqlLiteral(errLogin)
                                        + " WHERE COM_FISCAL = " 
                                        + AppHelper.ToSqlLiteral(doc));
                                // continue skips the delete and the success update below.
                                continue;
                            }
                        }
                        else
                        {
                            AppHelper.WriteLog("MAIN VALID PROCESSOR");
                            // An accepted document uses the protocol from additionalInfo, the
                            // enrollment timestamp, and authNumber as cufe.
                            aut = resp.additionalInfo.ProtocoloAutorizacion;
                            date = resp.enrolledTimeStamp;
                            cufe = resp.authNumber;
                        }

                        AppHelper.WriteLog("DELETE: " + file);
                        System.IO.File.Delete(file);

                        // The success update matches COM_FISCAL by cufe, the same column the
                        // failure update matches against <dId>.
                        AppHelper.ExecuteQuery(vb, "UPDATE TRANSACCMAESTRO SET ESTADO_FE = 1, FECHA_CER = " + AppHelper.ToSqlLiteral(date.ToString("yyyy-MM-dd HH:mm:ss")) + ", PROTO_AUTORIZACION = " + AppHelper.ToSqlLiteral(aut) +
                            " WHERE COM_FISCAL = " + AppHelper.ToSqlLiteral(cufe));
                    }

                    vb.Close();
                }
            }
            catch (Exception ex)
            {
                AppHelper.WriteLog("Falló el proceso de envio: " + ex.Message);
            }

            IsCredit = false;
        }
        
        /// <summary>
        /// For each row of PC_Device_FacElectronica with an empty FE_Resultado_CUFE, asks the
        /// service for the document of type "01" with that NumeroUnico and writes the protocol and
        /// CUFE back to the row. Rows not found stay pending for a later run. Reference,
        /// AuthorizationCode (the decoded DTE), CreatedAt and LastMessage are set on the instance
        /// too, so afterwards they hold the last found row's values.
        /// </summary>
        internal void ProcessPendingPrints()
        {
            if (IsCredit) return;
            IsCredit = true;
            try
            {
                AppHelper.WriteLog("Modo DB");
                DbConnection conn = null;

                conn = AppHelper.OpenDatabaseConnection("POS");
                if (conn != null)
                {
                    ConfigForm.GetSetting("listUsersNicea");

                    // ISNULL makes null and empty CUFE values both count as pending.
                    var data = AppHelper.GetTable(conn, "SELECT * FROM PC_Device_FacElectronica WHERE ISNULL(FE_Resultado_CUFE, '') = '' ");
                    if (data.Rows.Count == 0)
                    {
                        // The "nothing to print" notice is shown only outside service mode.
                        if (!AppHelper.IsServiceMode)
                            AppHelper.ShowNotification("No hay facturas que imprimir", true);
                    }
                    else
                    {
                        if (AppHelper.IsServiceMode) AppHelper.WriteLog("Inicia Impresión");
                        string loginError = "";
                        string gu = GetAuthToken(out loginError);
                        if (gu == "")
                        {
                            System.IO.File.WriteAllText(Path.Combine(AppHelper.AppDirectory, "ErrorNow"), loginError);
                            throw new Exception("Error de Conexión en Off-line: " + loginError);
                        }

                        foreach (DataRow dataRow in data.Rows)
                        {
                            // The cast throws if NumeroUnico is DBNull, which ends the loop
                            // through the catch below.
                            var claveA = (string) dataRow["NumeroUnico"];

                            string resend;
                            resend = "SHAREDINFO?TRANSACTION=SHARED_INFO_EFACE&RUC=CEDULER&DATA1=SHARED_GETDTEINFO_BYNUMDOC&DATA2=STAXID|CEDULER|NUMFACT|FACTURER|TIPODOC|TYPER&USERNAME=USUARER";
                            resend = resend.Replace("CEDULER", ConfigForm.GetSetting("elecDigiFacTaxID")).
                                Replace("FACTURER", claveA).
                                Replace("USUARER", ConfigForm.GetTfhkaToken()).
                                Replace("TYPER", "01");

                            string cufe = "";
                            string remoteResult = "";

                            var res = AppHelper.SendRequest<ResultDocument>(
                            (ConfigForm.IsDemoConfig() ?
                                @"get://testnucpa.digifact.com/api/" :
                                @"get://apinuc.digifact.com.pa/api/") + resend, null,
                             gu, false, out remoteResult);

                            RESPONSE resp = null;
                            if (res != null && res.RESPONSE != null && res.RESPONSE.Count != 0)
                                resp = res.RESPONSE[0];

                            if (resp != null)
                            {
                                cufe = resp.CUFE;
                                Reference = AuthorizationCode = AppHelper.DecodeBase64(resp.DTE);
                                Reference = AppHelper.ExtractBetween(Reference, "<dProtAut>", "</dProtAut>");
                                CreatedAt =
                                    DateTime.ParseExact(resp.FECHA_DE_CERTIFICACION, "M/d/yyyy h:mm:ss tt",
                                    CultureInfo.InvariantCulture);
                                LastMessage = "";

                                string sql = "UPDATE PC_Device_FacElectronica SET FE_Resultado_Autorizado = " + AppHelper.ToSqlLiteral(Reference) +
                                    ", FE_Resultado_CUFE = " + AppHelper.ToSqlLiteral(cufe) +
                                    " WHERE NumeroUnico = " + AppHelper.ToSqlLiteral(claveA ?? "");

                                AppHelper.ExecuteQuery(conn, sql);
                            }
                        }
                    }
                    conn.Close();
                }
                
            }
            catch (Exception ex)
            {
                AppHelper.WriteLog("Falló el proceso de envio: " + ex.Message);
            }

            IsCredit = false;
        }

        # region Traspaso para v1

        /// <summary>
        /// Returns the service token, cached in the file &lt;user&gt;.login with the expiry on the
        /// first line and the token on the second. A cached token is reused while its expiry is
        /// more than one minute after UtcNow; otherwise a new one is requested and the cache is
        /// rewritten. On failure returns "" with the reason in remoteErrors.
        /// </summary>
        internal static string GetAuthToken(out string remoteErrors)
        {
            AppHelper.EnableTls12();

            remoteErrors = "";
            string ua = BuildLoginUser();

            if (System.IO.File.Exists(AppHelper.AppDirectory + @"\" + ua + ".login"))
            {
                string[] lines = System.IO.File.ReadAllLines(AppHelper.AppDirectory + @"\" + ua + ".login");
                DateTime l7;
                // The cached expiry must match "M/d/yyyy h:mm:ss tt" in the invariant culture, or
                // ParseExact throws to the caller.
                l7 = DateTime.ParseExact(lines[0], "M/d/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);

                if(l7 > DateTime.UtcNow.AddMinutes(1))
                    return lines[1];
            }

            string h8 = "";
            string h9 = ConfigForm.IsDemoConfig() ? 
                @"https://testnucpa.digifact.com/api/login/get_token" : 
                @"https://apinuc.digifact.com.pa/api/login/get_token";

            var login = AppHelper.SendRequest<DigiLoginReturn2>(h9, BuildLoginRequest(), null, 
                false, out h8);
            if (login == null)
            {
                // Error text that contains the service's domain suffix is replaced by a fixed
                // connectivity hint; otherwise quotes, braces and "response:" are stripped.
                if (h8.IndexOf(".com.pa") != -1)
                    h8 = "Revise la conexión al internet y el firewall";

                remoteErrors = h8.Replace("\"", "").Replace("{", "").Replace("}", "").Replace("response:", "").Trim();
                return "";
            }
            
            // expira_en is stored as received, so the next call's ParseExact depends on the
            // service returning it in the format above.
            string[] c = { login.expira_en, login.Token };

            System.IO.File.WriteAllLines(AppHelper.AppDirectory + @"\" + ua + ".login", c);

            return login.Token;
        }

        /// <summary>
        /// Writes the item count and grand totals from PrintTicket's running sums and passes them
        /// to the printed totals; always returns 0. The discount is rounded to two places. With a
        /// discount, the global discount amount is finalInvoiceTotal minus general: items totalling
        /// 107.00 with general 100.00 give 7.00 and an invoice total of 100.00. Without a discount,
        /// general is replaced by the formatted item total parsed back, so InvoiceTotal equals
        /// TotalWTaxes.
        /// </summary>
        internal override decimal ComputeTotal(decimal general, decimal ship, decimal disc, decimal subTotal, decimal balance, 
            decimal finalInvoiceTotal_3, decimal finalInvoiceTotal_4, 
            bool gra, decimal pretotal, bool inter, bool gob, decimal ret, decimal totalPR, decimal totalPV, decimal itbmst)
        {
            discount = disc = AppHelper.RoundAwayFromZeroTo(disc, 2);
            generalSubTotal_2 = general;
            dp.Totals.QtyItems = itemCount.ToString();
            if (disc != 0)
            {
                dp.Totals.TotalDiscounts = new DigiTotalDiscounts();
                dp.Totals.TotalDiscounts.Discount = new DigiDiscount();
                dp.Totals.TotalDiscounts.Discount.Amount = InvoicePrintService.FormatCursor(finalInvoiceTotal - general);
                dp.Totals.TotalDiscounts.Discount.Description = "Descuento Global";
            }
            dp.Totals.GrandTotal = new DigiGrandTotal();
            dp.Totals.GrandTotal.TotalBTaxes = InvoicePrintService.FormatCursor(generalSubTotal);
            dp.Totals.GrandTotal.TotalWTaxes = dp.Totals.GrandTotal.TotalBDiscounts = InvoicePrintService.FormatCursor(finalInvoiceTotal);
            if (disc == 0)
                general = decimal.Parse(dp.Totals.GrandTotal.TotalWTaxes);
            
            dp.Totals.GrandTotal.TotalWDiscounts = dp.Totals.GrandTotal.InvoiceTotal = InvoicePrintService.FormatCursor(general);

            graphicBuilder.addTotals(general, balance, disc, generalSubTotal, exentos, exonerado);
            return 0;
        }

        /// <summary>
        /// Login body with the user from BuildLoginUser and the configured password.
        /// </summary>
        internal static DigiLogin BuildLoginRequest()
        {
            return new DigiLogin() { USEJSON_Username = BuildLoginUser(), 
                USEJSON_Password = ConfigForm.GetTfhkaPassword() };
        }

        /// <summary>
        /// "PA.", the seller tax id, ".", and the configured token; this text also names the token
        /// cache file.
        /// </summary>
        internal static string BuildLoginUser()
        {
            return "PA." + ConfigForm.GetSetting("elecDigiFacTaxID") + "." + ConfigForm.GetTfhkaToken();
        }

        /// <summary>
        /// Adds the memo, serializes dp and submits it, then stores Sequence, AuthorizationCode,
        /// Reference and CreatedAt and finishes the printed document. Offline mode, a login failure
        /// without "CREDEN", or a non-JSON reply without "Unauthor" leads to the contingency path:
        /// TipoEmision becomes "02", GenerateOffline runs and IsTaxIncluded is set. Failures return
        /// false with LastMessage set; exceptions are caught, shown and logged.
        /// </summary>
        internal override bool IsValidRate(decimal ActiPercep)
        {
            IsTaxIncluded = false;
            try
            {
                // Line breaks in the memo are replaced with spaces.
                if (Memo != "")
                {
                    dp.Header.AdditionalIssueDocInfo.Info.Add(new DigiInfo() { Name = "InfoInteres", Value = Memo.Replace("\r\n", " ") });
                }

                var key = "";
                var logError = "";
                bool forceContg = false;
                // checkContg must succeed before anything is sent, so the contingency info is
                // available if a later step falls back to it.
                if(!checkContg())
                    return false;

                ResultDocument resp = null;
                string remoteResult = "";
                bool sReal = false;
                bool finished = false;

                while (true)
                {
                    // A token is fetched unless offline mode or forced contingency is active and
                    // Contg.json exists.
                    if ((!ConfigForm.IsFlagSet("fFacilOffline") && !forceContg) ||
                        !System.IO.File.Exists(AppHelper.AppDirectory + @"\Info\Contg.json"))
                    {
                        key = GetAuthToken(out logError);

                        if (key == "")
                        {
                            if (logError.ToUpper().Contains("CREDEN"))
                            {
                                AppHelper.ShowNotification(LastMessage = logError, true);
                                AppHelper.WriteLog(logError);
                                return false;
                            }
                            else
                                forceContg = true;
                        }
                    }
                    remoteResult = "";

                    string url;
                    url = "?TAXID=" + ConfigForm.GetSetting("elecDigiFacTaxID") +
                        "&FORMAT=XML|HTML&USERNAME=" + ConfigForm.GetTfhkaToken();

                    string logErrorNB = "";
                    var da = new XmlSerializer(typeof(DigiPanamaBase));
                    // TipoEmision is changed before serialization, so the XML handed to the helper
                    // carries "02".
                    if (ConfigForm.IsFlagSet("fFacilOffline") || forceContg)
                        dinfo.Value = "02";

                    using (var gg = new StringWriter())
                    using (var writer = XmlWriter.Create(gg))
                    {
                        da.Serialize(writer, dp);
                        logErrorNB = gg.ToString();
                        // The XML declaration and the xsi/xsd namespace declarations are removed,
                        // leaving a bare <Root>.
                        logErrorNB = logErrorNB.Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>", "");
                        logErrorNB = logErrorNB.Replace($@"<Root xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">", $@"<Root>");

                    }

                    if (ConfigForm.IsFlagSet("fFacilOffline") || forceContg)
                    {
                        if (!checkContg())
                            return false;
                        var iidn = AppHelper.GenerateUniqueKey();
                        // The refs map outMessage to LastMessage, transacNumber to Sequence, cufe
                        // to Reference and urlQR to AuthorizationCode, so Sequence and Reference
                        // both get the <dId> value and AuthorizationCode the CDATA text.
                        if (!GenerateOffline(iidn, logErrorNB, ref LastMessage, ref Sequence, ref Reference, ref AuthorizationCode, ref CreatedAt))
                            return false;
                        IsTaxIncluded = true;
                        finished = true;
                        break;
                    }

                    // With a forceResult file present, fixed values are assigned and nothing is
                    // sent.
                    if (System.IO.File.Exists(AppHelper.AppDirectory + @"\forceResult"))
                    {
                        Sequence = "0120000000000-000-00000-0000002023122700000000030010126764785344";
                        AuthorizationCode = "https://dgi-fep.mef.gob.pa/Consultas/FacturasPorQR?chFE=FE0120000000000-0-000000-0000002024011800000000000010100000000000&iAmb=1&digestValue=DIGEST_PLACEHOLDER&jwt=JWT_PLACEHOLDER";
                        CreatedAt = DateTime.Now;
                        Reference = "20048746734646446";
                        finished = true;
                        break;
                    }

                    // With an antispam file, another endpoint is used and REF_INTERNA is built as
                    // "REF_", branch, "_", point, "_", doc type and number; branch 0001, point
                    // 001, type 01, number 0000000123 give REF_0001_001_010000000123.
                    sReal = System.IO.File.Exists(AppHelper.AppDirectory + @"\antispam");

                    if(sReal)
                    {
                        url += "&REF_INTERNA=" + "REF_" + ConfigForm.GetElecSucursal() + "_" + ConfigForm.GetElecSucursalPunto() + "_" + dp.Header.DocType + DocumentNumber;
                    }

                    var d1 = sReal ? "https://nucpa.digifact.com/api/v2/transform/nuc" : (ConfigForm.IsDemoConfig() ? 
                        "https://testnucpa.digifact.com/api/v2/transform/nuc" :
                        "https://apinuc.digifact.com.pa/api/v2/transform/nuc");
                    AppHelper.WriteLog("Antes");
                    resp = AppHelper.SendRequest<ResultDocument>(d1 + url, logErrorNB, key,
                        false, out remoteResult);
                    AppHelper.WriteLog("Despues");
                    // Without a typed reply, raw JSON ends the loop; non-JSON without "Unauthor"
                    // retries through contingency, and with "Unauthor" fails.
                    if (resp == null)
                    {
                        var ser = new JavaScriptSerializer();

                        try
                        {
                            resp = ser.Deserialize<ResultDocument>(remoteResult);
                            break;
                        }
                        catch (Exception)
                        {
                            AppHelper.WriteLog("ERR: " + (LastMessage = remoteResult));
                            if (LastMessage.IndexOf("Unauthor") == -1)
                            {
                                forceContg = true;
                                continue;
                            }
                            else
                            {
                                AppHelper.ShowNotification(LastMessage, true);
                                return false;
                            }
                        }
                    }
                    else break;
                }

                if (!finished)
                {
                    // For the antispam endpoint, authNumber and USEJSON_url are copied into CUFE
                    // and linkQR.
                    if (sReal)
                    {
                        resp.CUFE = resp.authNumber;
                        resp.linkQR = resp.USEJSON_url;
                    }

                    if(resp.authNumber == "")
                    {
                        LastMessage = resp.codigosDGI + " " + resp.descripcion + " " + resp.StatusNote + " " + resp.mensaje;

                        bool recovered = false;
                        // Same duplicate recovery as in CutPaper, but using DocumentNumber and
                        // DocType from SaveReceipt. AuthorizationCode becomes the CDATA text from
                        // the decoded DTE with "&amp;" unescaped, and Reference the <dProtAut>
                        // value.
                        if ((resp.infoDetails.Count != 0 && resp.infoDetails[0].dCodRes == "1513")
                                    || LastMessage.ToLower().Contains("documento duplicado"))
                        {
                            string resend;
                            resend = "SHAREDINFO?TRANSACTION=SHARED_INFO_EFACE&RUC=CEDULER&DATA1=SHARED_GETDTEINFO_BYNUMDOC&DATA2=STAXID|CEDULER|NUMFACT|FACTURER|TIPODOC|TYPER&USERNAME=USUARER";
                            resend = resend.Replace("CEDULER", ConfigForm.GetSetting("elecDigiFacTaxID")).
                                Replace("FACTURER", DocumentNumber).
                                Replace("USUARER", ConfigForm.GetTfhkaToken()).
                                Replace("TYPER", dp.Header.DocType);
                            var resend2 = AppHelper.SendRequest<ResultDocument>(
                                (ConfigForm.IsDemoConfig() ?
                                @"get://testnucpa.digifact.com/api/" :
                                @"get://apinuc.digifact.com.pa/api/") + resend, null,
                                 key, false, out remoteResult);

                            RESPONSE res = null;
                            if (resend2 != null && resend2.RESPONSE != null && resend2.RESPONSE.Count != 0)
                                res = resend2.RESPONSE[0];

                            if (res != null)
                            {
                                Sequence = res.CUFE;
                                Reference = AuthorizationCode = AppHelper.DecodeBase64(res.DTE);
                                CreatedAt = DateTime.ParseExact(res.FECHA_DE_CERTIFICACION, "M/d/yyyy h:mm:ss tt",
                                    System.Globalization.CultureInfo.InvariantCulture);
                                LastMessage = "";
                                AuthorizationCode = AppHelper.ExtractBetween(AuthorizationCode, "CDATA[", "]]").Replace("&amp;", "&");
                                Reference = AppHelper.ExtractBetween(Reference, "<dProtAut>", "</dProtAut>");
                                recovered = true;
                            }
                        }
                        if (!recovered)
                        {
                            AppHelper.ShowNotification(LastMessage, true);
                            AppHelper.WriteLog("ERR: " + LastMessage);
                            return false;
                        }
                    }
                    else
                    {
                        // An accepted reply supplies the number, link, timestamp and protocol
                        // directly.
                        Sequence = resp.authNumber;
                        AuthorizationCode = resp.USEJSON_url;
                        CreatedAt = resp.enrolledTimeStamp;
                        Reference = resp.additionalInfo.ProtocoloAutorizacion;
                    }
                }

                // Unescapes "&amp;" for every path, including offline and forced results.
                AuthorizationCode = AuthorizationCode.Replace("&amp;", "&");

                // The buyer label follows elecType, with consumer as the fallback for any other
                // type.
                graphicBuilder.addFinalData(Sequence, AuthorizationCode, Reference, elecType == PrinterStatus.Ext ? "Extranjero" : 
                    (elecType == PrinterStatus.Gob ? "Gobierno" : 
                    (elecType == PrinterStatus.Jur ? "Contribuyente Jurídico" :
                        (elecType == PrinterStatus.Nat ? "Contribuyente Natural" : "Consumidor Final"))), CreatedAt, dinfo.Value);
                graphicBuilder.createFinalFile(Customer);
                AppHelper.WriteLog("DF NUM: " + Sequence);
                AppHelper.WriteLog("DF LQR: " + AuthorizationCode);

                return true;
            }
            catch (Exception ex)
            {
                AppHelper.WriteLog(ex.StackTrace);
                AppHelper.ShowNotification(LastMessage = ex.Message, true);
                return false;
            }
        }

        /// <summary>
        /// Makes sure Info\Contg.json exists, requesting it from the RucInfo endpoint when it is
        /// missing, and returns false with LastMessage set if that fails. An antispam file or an
        /// existing Contg.json returns true without any request.
        /// </summary>
        private bool checkContg()
        {
            string key = "";
            string remoteErrors = "";
            bool forceContg = System.IO.File.Exists(AppHelper.AppDirectory + @"\antispam");
            if (forceContg) return true;
            if (!System.IO.File.Exists(AppHelper.AppDirectory + @"\Info\Contg.json"))
            {
                // The returned token is held in logError and the error text in key; an empty token
                // throws.
                string logError = GetAuthToken(out key);
                if (logError == "")
                {
                    throw new Exception("Error de Conexión: " + key);
                }
                string url = "?TAXID=" + ConfigForm.GetSetting("elecDigiFacTaxID") +
                     "&USERNAME=" + ConfigForm.GetTfhkaToken();
                AppHelper.SendRequest<ResultDocument>((ConfigForm.IsDemoConfig() ?
                                   "get://testnucpa.digifact.com/api/" :
                                       "get://apinuc.digifact.com.pa/api/") + @"Pa/Contingencia/RucInfo" + url, null,
                      logError, false, out remoteErrors);

                // The reply is saved only when there is no error text and AppHelper.LastResponse
                // is non-empty, after which later calls skip the request.
                if (remoteErrors == "" && AppHelper.LastResponse != "")
                {
                    System.IO.File.WriteAllText(AppHelper.AppDirectory + @"\Info\Contg.json", AppHelper.LastResponse);
                }
                else
                {
                    if (remoteErrors != "")
                    {
                        AppHelper.ShowNotification(LastMessage = "Error devuelto al tratar de generar factura off-line: " + remoteErrors, false);
                        AppHelper.WriteLog("ERR: " + LastMessage);
                        return false;
                    }
                    else if (AppHelper.LastResponse == "")
                    {
                        AppHelper.ShowNotification(LastMessage = "No hubo respuesta al tratar de generar factura off-line", false);
                        AppHelper.WriteLog("ERR: " + LastMessage);
                        return false;
                    }
                }
            }

            return true;
        }




        /// <summary>
        /// Looks up an id first as type "1", then as "2", and returns
        /// "OK|&lt;kind&gt;|ruc|dv|name": kind is G when Tipo is "Gobierno", N when TipoRuc is "1",
        /// otherwise J. Returns "ERROR|..." when neither lookup is Ok or an exception occurs.
        /// </summary>
        internal override string ToPrintableText(string idNumber)
        {
            try
            {
                var au = DoDigifactGetInfoRuc("1", idNumber);

                if (!au.Ok)
                    au = DoDigifactGetInfoRuc("2", idNumber);
                
                if (au.Ok)
                {
                    return @"OK|" + (au.Tipo == "Gobierno" ? "G" : (au.TipoRuc == "1" ? "N" : "J")) + "|" + au.Ruc + "|" + au.DV + "|" + au.Nombre;
                }
                return "ERROR|RUC o Cédula No encontrado";
            }
            catch (Exception ex)
            {
                AppHelper.ShowNotification(LastMessage = ex.Message, true);
                AppHelper.WriteLog(ex.Message);
                return "ERROR|" + LastMessage;
            }
        }

        /// <summary>
        /// Queries GetInfoRuc with the RUC and TIPO query parameters using a fresh or cached token;
        /// throws when no token is available. The error text from the request goes to h9 and is not
        /// used.
        /// </summary>
        private static ResultDocument DoDigifactGetInfoRuc(string type, string RUC)
        {
            string remoteErrors = "";
            string h8 = GetAuthToken(out remoteErrors);
            if (h8 == "") throw new Exception("Error de Conexión:" + remoteErrors);
            var h9 = "";
            var h10 = "?RUC=" + RUC +
                      "&TIPO=" + type;
            var h11 = AppHelper.SendRequest<ResultDocument>((ConfigForm.IsDemoConfig() ?
                @"https://testnucpa.digifact.com/api/GetInfoRuc" :
                @"https://apinuc.digifact.com.pa/api/GetInfoRuc") + h10, null, h8, true, out h9);
            return h11;
        }

        /// <summary>
        /// Fixed identifier, also returned by GetCashierName.
        /// </summary>
        internal override string GetReceiptNumber()
        {
            return "DIGIFAC_ELECTRONICA";
        }

        internal override string GetCashierName()
        {
            return "DIGIFAC_ELECTRONICA";
        }

        internal override string GetTerminalId()
        {
            // The terminal id is the configured token, the same value sent as USERNAME in the
            // queries.
            return ConfigForm.GetTfhkaToken();
        }
    #endregion
#region No usado en v1

        /// <summary>
        /// These overrides do nothing else and return fixed values: true, the number as text, or 0.
        /// </summary>
        internal override bool IsValidCode(string v)
        {
            return true;
        }

        internal override bool CanPrintTip()
        {
            return true;
        }

        internal override string GetRateLabel(int v)
        {
            return v.ToString();
        }

        internal override bool IsPrinterReady()
        {
            return true;
        }

        internal override int CountItems(PrinterOption v)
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
        #endregion
    }
}
