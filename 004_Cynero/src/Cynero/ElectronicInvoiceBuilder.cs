/*
 * Builds an electronic fiscal document from the calls that the receipt-printer base class makes,
 * and submits it to a web service instead of printing. SaveReceipt must run first, because it
 * creates the document and its item, total and payment lists. PrintTicket adds one item per call
 * and accumulates net, tax and item totals in fields. ComputeTotal writes the document totals from
 * those sums. TryAddField appends payments and recomputes change against the invoice total that
 * ComputeTotal stored. IsValidRate then balances any shortfall, sends the document and copies the
 * returned authorization data onto the receipt.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;

using DorriNix;
using DorriNix.ServiceFiscal;
using FenviNia;
using Iris;
using Norletia;

namespace Cynero
{
    /// <summary>
    /// Most printer queries are answered with fixed values. The document and the running sums below
    /// carry state from one call to the next.
    /// </summary>
    internal class ElectronicInvoiceBuilder : NoCopyReceiptPrinter
    {
        /// <summary>
        /// Created by SaveReceipt; every other builder method dereferences it or its lists, so
        /// calling them earlier throws.
        /// </summary>
        private DorriNix.ServiceFiscal.DocumentoElectronico document;
        /// <summary>
        /// The running sums are only ever added to. SaveReceipt replaces the document but leaves
        /// these sums as they are.
        /// </summary>
        private int itemCount;
        private decimal netTotal;
        private decimal itemsTotal;
        private int paymentCount;
        private decimal discountTotal;
        private decimal receivedTotal;
        /// <summary>
        /// Set by ComputeTotal and read by TryAddField to compute change, so payments added before
        /// ComputeTotal compute change against the earlier value.
        /// </summary>
        private decimal invoiceTotal;
        private decimal taxTotal;

        /// <summary>
        /// Holds the message from the last failed lookup or submission; ReadInput returns it to the
        /// caller.
        /// </summary>
        internal string lastError = "";
        internal ElectronicInvoiceBuilder() { }
        internal override string ReadInput() { return lastError; }

        internal override bool IsValidCode(string code)
        {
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
        /// Adds one line item and updates the running totals. The code may carry a unit after "$$$"
        /// and a secondary code after "///". The "$$$" split runs first, so "ABC///123$$$kg" gives
        /// unit "kg", then code "ABC" and secondary code "123". In "ABC$$$kg///123", the "///" part
        /// stays inside the unit.
        /// </summary>
        internal override bool PrintTicket(string code, string[] descriptionLines, List<string> extraLines, decimal unitPrice, decimal discount, decimal quantity, string text1, decimal taxRate, decimal value1, decimal value2, bool flag1, bool flag2, decimal value3, decimal value4, string text2)
        {
            Item item = new Item();
            this.document.listaItems.Add(item);
            item.descripcion = FenviNia.AppHelper.JoinStrings((IEnumerable<string>)descriptionLines, " ");
            string unit = "und";
            if (code.IndexOf("$$$") != -1)
            {
                string[] strArray = FenviNia.AppHelper.SplitNonEmpty(code, "$$$");
                code = strArray[0];
                if (strArray.Length > 1)
                    unit = strArray[1];
            }
            string cpbsCode = (string)null;
            if (code.IndexOf("///") != -1)
            {
                string[] strArray = FenviNia.AppHelper.SplitNonEmpty(code, "///");
                code = strArray[0];
                if (strArray.Length > 1)
                    cpbsCode = strArray[1];
            }
            item.codigo = InvoicePrintService.NormalizeDateText(FenviNia.AppHelper.ReplaceNonAlnum(code), 20);
            if (cpbsCode != null)
                item.codigoCPBS = cpbsCode;
            item.unidadMedida = unit;
            // Quantity and prices are sent as fixed six-decimal strings.
            item.cantidad = quantity.ToString("F6");
            item.fechaFabricacion = "";
            item.fechaCaducidad = "";
            item.unidadMedidaCPBS = "";
            item.infoItem = "";
            item.precioUnitario = unitPrice.ToString("F6");
            // The line discount is spread over the quantity. The six-decimal string is parsed
            // back, so the rounded per-unit discount is used in the price. With price 10, discount
            // 2 and quantity 4, the unit discount is 0.500000 and the line price is (10 - 0.5) * 4
            // = 38.0000.
            item.precioUnitarioDescuento = (discount / quantity).ToString("F6");
            decimal unitDiscount = decimal.Parse(item.precioUnitarioDescuento);
            decimal itemPrice = FenviNia.AppHelper.RoundAwayFromZeroTo(FenviNia.AppHelper.RoundAwayFromZeroTo(unitPrice - unitDiscount, 6) * FenviNia.AppHelper.RoundAwayFromZeroTo(quantity, 6), 4);
            item.precioItem = itemPrice.ToString("F4");
            this.netTotal += itemPrice;
            item.codigoGTIN = "";
            item.cantGTINCom = "";
            item.codigoGTINInv = "";
            item.cantGTINComInv = "";
            item.tasaISC = "0.00";
            item.valorISC = "0.00";
            // Tax is the rate percentage of the already-rounded line price, kept to five decimals.
            // At 7%, 38 gives 2.66000 and a line total of 40.66000, which is added to itemsTotal.
            decimal itemTax = FenviNia.AppHelper.RoundAwayFromZeroTo(taxRate / new decimal(100) * itemPrice, 5);
            // The tax-rate field holds "0" followed by the index that FindRateIndex returns, not
            // the percentage itself.
            item.tasaITBMS = "0" + this.FindRateIndex(taxRate);
            item.valorITBMS = itemTax.ToString("F5");
            decimal itemTotal = FenviNia.AppHelper.RoundAwayFromZeroTo(itemPrice + itemTax, 5);
            item.valorTotal = itemTotal.ToString("F5");
            this.itemsTotal += itemTotal;
            this.taxTotal += itemTax;
            ++this.itemCount;
            return true;
        }

        /// <summary>
        /// Appends one payment entry. The entry is written at index paymentCount, so the list and
        /// the counter must grow together, one per call. The starting code depends on IsSaved, and
        /// the first switch overrides it for five payment kinds.
        /// </summary>
        internal override bool TryAddField(ReceiptBase.LineKind kind, string description, decimal amount)
        {
            string paymentCode = this.IsSaved ? "99" : "02";
            string paymentDescription = "";
            switch (kind)
            {
                case ReceiptBase.LineKind.Cash:
                    paymentCode = "02";
                    break;
                case ReceiptBase.LineKind.CreditCard:
                    paymentCode = "03";
                    break;
                case ReceiptBase.LineKind.Credit:
                    paymentCode = "01";
                    break;
                case ReceiptBase.LineKind.DebitCard:
                    paymentCode = "04";
                    break;
                case ReceiptBase.LineKind.Transfer:
                    paymentCode = "08";
                    break;
            }
            // When IsSaved is true, the caller's description is used as given, and the code from
            // the first switch is kept.
            if (this.IsSaved)
                paymentDescription = description;
            else
            {
                // Otherwise only cheque, other, voucher and credit-card payments get a
                // description. Any non-empty description forces code "99". A cheque therefore
                // always ends as "99", and a credit card with a description changes from "03" to
                // "99".
                switch (kind)
                {
                    case ReceiptBase.LineKind.Check:
                        paymentDescription = "Pago Cheque";
                        break;
                    case ReceiptBase.LineKind.Other:
                        paymentDescription = description;
                        break;
                    case ReceiptBase.LineKind.Voucher:
                        paymentDescription = description;
                        break;
                    case ReceiptBase.LineKind.CreditCard:
                        paymentDescription = description;
                        break;
                }
                if (paymentDescription != "")
                    paymentCode = "99";
            }
            this.document.totalesSubTotales.listaFormaPago.Add(new FormaPago());
            this.document.totalesSubTotales.listaFormaPago[this.paymentCount].formaPagoFact = paymentCode;
            this.document.totalesSubTotales.listaFormaPago[this.paymentCount].descFormaPago = paymentDescription;
            this.document.totalesSubTotales.listaFormaPago[this.paymentCount].valorCuotaPagada = InvoicePrintService.FormatCursor(amount);
            // Received and change are recomputed after every payment. Both operands are rounded to
            // two places first: received 50 against a total of 40.66 gives change 9.34, and a
            // shortfall gives a negative value here.
            this.receivedTotal += amount;
            this.document.totalesSubTotales.totalValorRecibido = InvoicePrintService.FormatCursor(this.receivedTotal);
            this.document.totalesSubTotales.vuelto = InvoicePrintService.FormatCursor(FenviNia.AppHelper.RoundAwayFromZeroTo(this.receivedTotal, 2) - FenviNia.AppHelper.RoundAwayFromZeroTo(this.invoiceTotal, 2));
            ++this.paymentCount;
            return true;
        }

        /// <summary>
        /// Writes the document totals from the sums that PrintTicket accumulated. Only total,
        /// discount and those sums are used, and the method always returns 0.
        /// </summary>
        internal override decimal ComputeTotal(decimal total, decimal value1, decimal discount, decimal value2, decimal value3, decimal value4, decimal value5, bool flag1, decimal value6, bool flag2, bool flag3, decimal value7, decimal value8, decimal value9, decimal value10)
        {
            // The discount is rounded to two places, both for the stored field and for the rest of
            // this method.
            this.discountTotal = discount = FenviNia.AppHelper.RoundAwayFromZeroTo(discount, 2);
            this.invoiceTotal = total;
            // The net discount is grossed up by the average tax ratio of the items. With net 38,
            // tax 2.66 (ratio 0.07) and discount 5, the global discount becomes 5.35.
            decimal taxRatio = this.taxTotal / this.netTotal;
            decimal globalDiscount = discount + discount * taxRatio;
            // This total uses the decimal's own ToString, not FormatCursor like the neighbouring
            // fields.
            this.document.totalesSubTotales.totalPrecioNeto = FenviNia.AppHelper.RoundAwayFromZeroTo(this.netTotal, 2).ToString();
            this.document.totalesSubTotales.totalITBMS = InvoicePrintService.FormatCursor(this.taxTotal);
            this.document.totalesSubTotales.totalISC = "0.00";
            this.document.totalesSubTotales.totalMontoGravado = InvoicePrintService.FormatCursor(this.taxTotal);
            this.document.totalesSubTotales.totalDescuento = InvoicePrintService.FormatCursor(globalDiscount);
            this.document.totalesSubTotales.totalAcarreoCobrado = "";
            this.document.totalesSubTotales.valorSeguroCobrado = "";
            this.document.totalesSubTotales.totalFactura = InvoicePrintService.FormatCursor(total);
            this.document.totalesSubTotales.tiempoPago = "1";
            this.document.totalesSubTotales.nroItems = this.itemCount.ToString();
            this.document.totalesSubTotales.totalTodosItems = InvoicePrintService.FormatCursor(this.itemsTotal);
            // A discount entry is added only when the grossed-up discount is non-zero, and it is
            // the only entry in that list.
            if (globalDiscount != 0M)
            {
                this.document.totalesSubTotales.listaDescBonificacion = new listaDescBonificacion();
                this.document.totalesSubTotales.listaDescBonificacion.Add(new DescuentoBonificacion());
                this.document.totalesSubTotales.listaDescBonificacion[0].descDescuento = "Descuento Global";
                this.document.totalesSubTotales.listaDescBonificacion[0].montoDescuento = InvoicePrintService.FormatCursor(globalDiscount);
            }
            return 0M;
        }

        /// <summary>
        /// Starts a new document and fills in the transaction and customer data, then creates empty
        /// item, total and payment lists for the later calls. It also sets the base-class flags for
        /// rounding, paid and active state.
        /// </summary>
        internal override bool SaveReceipt(string customerName, string taxId, string checkDigit, string referenceCufe, DateTime referenceDate, string text1, string documentNumber, string text2, bool flag1, bool flag2, PrinterStatus customerType, decimal retention)
        {
            this.IsActive2 = false;
            TaxAccumulator.UseRounding = true;
            this.IsPaid = true;
            this.document = new DorriNix.ServiceFiscal.DocumentoElectronico();
            this.document.tipoSucursal = "1";
            this.document.datosTransaccion = new datosTransaccion();
            this.document.datosTransaccion.tipoEmision = "01";
            // An invoice gets "01". Any other document gets "04" when a reference CUFE is given,
            // or "06" otherwise, although the reference itself is attached only for a credit note.
            this.document.datosTransaccion.tipoDocumento = this.Customer == PrinterOption.Invoice ? "01" : (referenceCufe != "" ? "04" : "06");
            this.document.datosTransaccion.numeroDocumentoFiscal = InvoicePrintService.FitText(documentNumber, 10);
            // Keeps the last ten characters of the fitted number. If the fitted text is shorter
            // than ten, Substring throws.
            this.document.datosTransaccion.numeroDocumentoFiscal = this.document.datosTransaccion.numeroDocumentoFiscal.Substring(this.document.datosTransaccion.numeroDocumentoFiscal.Length - 10, 10);
            this.document.codigoSucursalEmisor = Norletia.ConfigForm.GetElecSucursal();
            this.document.datosTransaccion.puntoFacturacionFiscal = Norletia.ConfigForm.GetElecSucursalPunto();
            // A tax id containing "CC", ignoring dots and case, makes the customer a final
            // consumer, whatever type was passed.
            if (taxId.Replace(".", "").ToUpper().IndexOf("CC") != -1)
                customerType = PrinterStatus.FinalConsumer;
            // An issue date three or more whole days old is replaced by the current time. Dates
            // are sent with a fixed "-05:00" offset appended, not the machine's zone.
            if (DateTime.Now.Subtract(this.IssueDate).Days >= 3)
                this.IssueDate = DateTime.Now;
            this.document.datosTransaccion.fechaEmision = this.IssueDate.ToString("yyyy-MM-ddTHH:mm:ss") + "-05:00";
            this.document.datosTransaccion.fechaSalida = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "-05:00";
            this.document.datosTransaccion.naturalezaOperacion = "01";
            this.document.datosTransaccion.tipoOperacion = "1";
            if (this.Customer == PrinterOption.CreditNote && referenceCufe != "")
            {
                this.document.datosTransaccion.listaDocsFiscalReferenciados = new listaDocsFiscalReferenciados();
                this.document.datosTransaccion.listaDocsFiscalReferenciados.Add(new docFiscalReferenciado());
                this.document.datosTransaccion.listaDocsFiscalReferenciados[0].cufeFEReferenciada = referenceCufe;
                this.document.datosTransaccion.listaDocsFiscalReferenciados[0].fechaEmisionDocFiscalReferenciado = referenceDate.ToString("yyyy-MM-ddTHH:mm:ss") + "-05:00";
            }
            this.document.datosTransaccion.destinoOperacion = "1";
            this.document.datosTransaccion.formatoCAFE = "1";
            this.document.datosTransaccion.entregaCAFE = "1";
            this.document.datosTransaccion.envioContenedor = "1";
            this.document.datosTransaccion.procesoGeneracion = "1";
            this.document.datosTransaccion.tipoVenta = "1";
            this.document.datosTransaccion.informacionInteres = "";
            this.document.datosTransaccion.cliente = new DorriNix.ServiceFiscal.cliente();
            this.document.datosTransaccion.cliente.tipoIdentificacion = "";
            // Foreign gives "04", either taxpayer kind gives "01", final consumer gives "02", and
            // every other type, government included, gives "03".
            this.document.datosTransaccion.cliente.tipoClienteFE = customerType != PrinterStatus.Foreign ? (customerType != PrinterStatus.LegalTaxpayer && customerType != PrinterStatus.NaturalTaxpayer ? (customerType != PrinterStatus.FinalConsumer ? "03" : "02") : "01") : "04";
            if (customerType != PrinterStatus.Foreign)
            {
                this.document.datosTransaccion.cliente.tipoContribuyente = (customerType == PrinterStatus.LegalTaxpayer || customerType == PrinterStatus.Government ? "2" : "1");
            }
            else
            {
                this.document.datosTransaccion.cliente.tipoContribuyente = "";
                this.document.datosTransaccion.cliente.tipoIdentificacion = "01";
            }
            checkDigit = FenviNia.AppHelper.ToStringSafe(checkDigit);
            // A tax id such as "8-123-456 DV 07" with no separate check digit is split into the id
            // "8-123-456" and check digit "07".
            if (checkDigit == "" && taxId != "")
            {
                string[] strArray = FenviNia.AppHelper.SplitNonEmpty(taxId, " DV ");
                taxId = strArray[0];
                if (strArray.Length == 2)
                    checkDigit = strArray[1];
            }
            // Only an id longer than five characters that contains a dash is sent as the registry
            // number; otherwise the placeholder number is used.
            if (taxId.Trim().Length > 5 && taxId.IndexOf("-") != -1)
                this.document.datosTransaccion.cliente.numeroRUC = taxId == "" ? "00000-0-00000" : taxId;
            else
                this.document.datosTransaccion.cliente.numeroRUC = "00000-0-00000";
            if (customerType == PrinterStatus.Foreign)
                this.document.datosTransaccion.cliente.nroIdentificacionExtranjero = taxId;
            else
                this.document.datosTransaccion.cliente.nroIdentificacionExtranjero = "";
            if (this.document.datosTransaccion.cliente.direccion != "")
                this.document.datosTransaccion.cliente.direccion = this.ClientName;
            // Only taxpayer and government customers get an address, location, check digit and
            // phone here.
            if (customerType != PrinterStatus.FinalConsumer && customerType != PrinterStatus.Foreign)
            {
                LocationCode location = Norletia.LocationCode.Find(this.Station);
                this.document.datosTransaccion.cliente.direccion = this.ClientName;
                this.document.datosTransaccion.cliente.codigoUbicacion = this.Station;
                int result = 0;
                // A two-character numeric check digit is accepted as given. Otherwise one is
                // computed from the digits of the registry number; the "0" prefix keeps long.Parse
                // from failing when there are no digits. A computed "--" falls back to the
                // caller's value.
                if (checkDigit.Length == 2 && int.TryParse(checkDigit, out result))
                    this.document.datosTransaccion.cliente.digitoVerificadorRUC = checkDigit;
                else
                    this.document.datosTransaccion.cliente.digitoVerificadorRUC = FenviNia.AppHelper.ComputeCheckDigit(long.Parse("0" + FenviNia.AppHelper.KeepDigits(this.document.datosTransaccion.cliente.numeroRUC))).ToString();
                if (this.document.datosTransaccion.cliente.digitoVerificadorRUC == "--")
                    this.document.datosTransaccion.cliente.digitoVerificadorRUC = checkDigit;
                if (location != null)
                {
                    // Adds the accent to the province name by editing the found location object in
                    // place.
                    location.Province = location.Province.Replace("PANAMA OESTE", "PANAMÁ OESTE");
                    location.Province = location.Province.Replace("PANAMA", "PANAMÁ");
                    this.document.datosTransaccion.cliente.provincia = location.Province;
                    this.document.datosTransaccion.cliente.distrito = location.District;
                    this.document.datosTransaccion.cliente.corregimiento = location.Township;
                }
                // The phone number is at most seven digits, and a seven-digit one is prefixed with
                // "y" so that the four-character chunks split after three digits. "5551234"
                // becomes "y555" and "1234", then "555-1234" once the "y" is removed.
                this.ClientId = InvoicePrintService.FitText(FenviNia.AppHelper.KeepDigits(this.ClientId), 7);
                if (this.ClientId.Length == 7)
                    this.ClientId = "y" + this.ClientId;
                this.document.datosTransaccion.cliente.telefono1 = FenviNia.AppHelper.JoinStrings((IEnumerable<string>)FenviNia.AppHelper.ChunkString(this.ClientId, 4), "-").Replace("y", "");
            }
            else
                this.document.datosTransaccion.cliente.digitoVerificadorRUC = "00";
            this.document.datosTransaccion.cliente.razonSocial = customerName;
            // The terminal value is used as the customer e-mail, and null replaces an empty
            // string.
            this.document.datosTransaccion.cliente.correoElectronico1 = this.Terminal == "" ? (string)null : this.Terminal;
            // The phone is formatted again whenever an e-mail and a client id exist, which also
            // covers final consumers and foreign customers. KeepDigits drops a "y" left in
            // ClientId by the earlier block.
            if (FenviNia.AppHelper.ToStringSafe(this.document.datosTransaccion.cliente.correoElectronico1) != "" && this.ClientId != "")
            {
                this.ClientId = InvoicePrintService.FitText(FenviNia.AppHelper.KeepDigits(this.ClientId), 7);
                if (this.ClientId.Length == 7)
                    this.ClientId = "y" + this.ClientId;
                this.document.datosTransaccion.cliente.telefono1 = FenviNia.AppHelper.JoinStrings((IEnumerable<string>)FenviNia.AppHelper.ChunkString(this.ClientId, 4), "-").Replace("y", "");
            }
            // Takes the first line of the upper-cased client name. The appended "\r\n " makes sure
            // the split yields at least one element. The value is kept only for foreign customers
            // and cleared below for everyone else.
            this.document.datosTransaccion.cliente.paisExtranjero = !(this.ClientName != "") ? "" : FenviNia.AppHelper.SplitNonEmpty(this.ClientName.ToUpper() + "\r\n ", "\r\n")[0];
            this.document.datosTransaccion.cliente.pais = "PA";
            this.document.datosTransaccion.cliente.paisOtro = "";
            if (customerType == PrinterStatus.Foreign)
            {
                this.document.datosTransaccion.cliente.numeroRUC = "";
                this.document.datosTransaccion.cliente.digitoVerificadorRUC = "";
            }
            else
                this.document.datosTransaccion.cliente.paisExtranjero = "";
            this.document.listaItems = new listaItems();
            this.document.totalesSubTotales = new totalesSubTotales();
            this.document.totalesSubTotales.listaFormaPago = new listaFormaPago();
            // A retention block is added only for a non-zero amount, with code "2" for government
            // customers and "4" otherwise.
            if (retention != 0M)
            {
                this.document.totalesSubTotales.retencion = new retencion();
                this.document.totalesSubTotales.retencion.codigoRetencion = customerType == PrinterStatus.Government ? "2" : "4";
                this.document.totalesSubTotales.retencion.montoRetencion = InvoicePrintService.FormatCursor(retention) ?? "";
            }
            return true;
        }

        internal override string GetReceiptNumber()
        {
            return "EBI_ELECTRONICA";
        }

        internal override string GetCashierName()
        {
            return "EBI_ELECTRONICA";
        }

        /// <summary>
        /// The configured service token doubles as the terminal id.
        /// </summary>
        internal override string GetTerminalId()
        {
            return Norletia.ConfigForm.GetTfhkaToken();
        }

        /// <summary>
        /// Looks up a tax id with a GET request. The host is chosen by whether the demo
        /// configuration is active, and the configured password is part of the path. The message
        /// returned through the out parameter is ignored.
        /// </summary>
        private static PanamaDocumentResult CheckRuc(string taxId)
        {
            string message = "";
            return FenviNia.AppHelper.SendRequest<PanamaDocumentResult>((!Norletia.ConfigForm.IsDemoConfig() ? "get://api.facturafacil.com.pa/api/gateway/wp/prod" : "get://backend-qa-api.facturafacil.com.pa/api/gateway/wp/test") + "/checkRUC/" + Norletia.ConfigForm.GetTfhkaPassword() + "/" + taxId + "/N", null, "", false, out message);
        }

        /// <summary>
        /// Returns a pipe-separated result for the caller to split. A valid lookup gives
        /// "OK|N|ruc|dv|name" when the registry type is "1", or "J" in place of "N" otherwise;
        /// anything else starts with "ERROR|".
        /// </summary>
        internal override string ToPrintableText(string taxId)
        {
            try
            {
                PanamaDocumentResult panamaDocumentResult = ElectronicInvoiceBuilder.CheckRuc(taxId);
                if (panamaDocumentResult != null && panamaDocumentResult.valido)
                    return "OK|" + (panamaDocumentResult.tipoRuc == "1" ? "N" : "J") + "|" + panamaDocumentResult.ruc + "|" + panamaDocumentResult.dv + "|" + panamaDocumentResult.razonSocial;
                return "ERROR|RUC o Cédula No encontrado";
            }
            catch (Exception ex)
            {
                FenviNia.AppHelper.ShowNotification(this.lastError = ex.Message, true);
                FenviNia.AppHelper.WriteLog(ex.Message);
                return "ERROR|" + this.lastError;
            }
        }

        /// <summary>
        /// Despite its name, this finalizes and submits the document, and the rate argument is not
        /// used. A failure stores the message in lastError and returns false.
        /// </summary>
        internal override bool IsValidRate(decimal rate)
        {
            try
            {
                decimal change = decimal.Parse(this.document.totalesSubTotales.totalValorRecibido) - decimal.Parse(this.document.totalesSubTotales.totalFactura);
                this.document.totalesSubTotales.vuelto = InvoicePrintService.FormatCursor(change);
                // A negative change means the payments fall short of the total. The shortfall is
                // added to the received total and to the first payment, so at least one payment
                // must exist. Received 40.00 against 40.66 becomes 40.66 with change "0.00".
                if (this.document.totalesSubTotales.vuelto.IndexOf("-") != -1)
                {
                    decimal missing = -decimal.Parse(this.document.totalesSubTotales.vuelto);
                    this.document.totalesSubTotales.totalValorRecibido = (decimal.Parse(this.document.totalesSubTotales.totalValorRecibido) + missing).ToString();
                    this.document.totalesSubTotales.listaFormaPago[0].valorCuotaPagada = (decimal.Parse(this.document.totalesSubTotales.listaFormaPago[0].valorCuotaPagada) + missing).ToString();
                    this.document.totalesSubTotales.vuelto = "0.00";
                }
                this.document.usoPosterior = new usoPosterior();
                this.document.usoPosterior.cufe = "";
                this.document.datosTransaccion.informacionInteres = this.Memo.Replace("\r\n", "");
                EnviarResponse enviarResponse;
                ServiceClient serviceClient = new ServiceClient();
                // The extra HTTP header is attached only to calls made inside this scope, so the
                // Enviar call must stay within it.
                using (OperationContextScope operationContextScope = new OperationContextScope((IContextChannel)serviceClient.InnerChannel))
                {
                    HttpRequestMessageProperty requestMessageProperty = new HttpRequestMessageProperty();
                    requestMessageProperty.Headers["X-FF-Source"] = "LANSATO";
                    OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = requestMessageProperty;
                    enviarResponse = serviceClient.Enviar(Norletia.ConfigForm.GetTfhkaToken(), Norletia.ConfigForm.GetTfhkaPassword(), this.document);
                }
                // Success requires both a CUFE and a non-empty QR value. Otherwise the service
                // message becomes lastError and nothing is copied onto the receipt.
                if (enviarResponse.cufe == null || enviarResponse.qr == "")
                {
                    FenviNia.AppHelper.ShowNotification(this.lastError = enviarResponse.mensaje, true);
                    return false;
                }
                // The CUFE, QR data, authorization protocol and reception time returned by the
                // service are stored on the receipt for later printing.
                this.Sequence = enviarResponse.cufe;
                this.AuthorizationCode = enviarResponse.qr;
                this.Reference = enviarResponse.nroProtocoloAutorizacion;
                this.CreatedAt = ReceiptPrinter.ParseTimestamp(enviarResponse.fechaRecepcionDGI);
                return true;
            }
            catch (Exception ex)
            {
                FenviNia.AppHelper.ShowNotification(this.lastError = ex.Message, true);
                return false;
            }
        }

        internal override void PrintHeader() { }
    }
}
