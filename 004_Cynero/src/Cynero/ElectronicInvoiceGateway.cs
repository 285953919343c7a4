/*
 * Builds a fiscal electronic document through the receipt-printer overrides and sends it to a web
 * service client. SaveReceipt has to run first: it creates the document, fills the transaction and
 * customer data, and creates the empty item, totals and payment lists. PrintTicket then appends
 * items and adds to the net, tax and item totals. TryAddField appends payments and keeps a running
 * received total, and ComputeTotal writes the invoice totals and any global discount. IsValidRate
 * balances the received amount, sends the document and stores the returned identifiers.
 * ToPrintableText looks up a RUC through QueryRuc and returns a pipe-separated result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DorriNix;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing.Imaging;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using DorriNix.ServiceFiscal;
using FenviNia;
using Iris;
using Norletia;
using Cynero;

namespace Cynero
{
    class ElectronicInvoiceGateway : NoCopyReceiptPrinter
    {
        /// <summary>
        /// Holds the message from the last rejected submission or caught exception; ReadInput
        /// returns it and it stays empty until a failure.
        /// </summary>
        internal string lastError = "";
        /// <summary>
        /// Created in SaveReceipt; every other method that touches it dereferences it directly, so
        /// SaveReceipt must come before them.
        /// </summary>
        DocumentoElectronico document;
        /// <summary>
        /// Position of the next item in listaItems, which also makes it the item count written to
        /// nroItems in ComputeTotal.
        /// </summary>
        int itemIndex = 0;
        /// <summary>
        /// Sum of every itemPrice; ComputeTotal divides by it to get the tax ratio.
        /// </summary>
        decimal netTotal = 0;
        /// <summary>
        /// Sum of the item totals, each rounded to five places, reported as totalTodosItems.
        /// </summary>
        decimal itemsTotal = 0;
        /// <summary>
        /// Position of the next payment in listaFormaPago.
        /// </summary>
        int paymentIndex = 0;
        decimal discountAmount = 0;
        /// <summary>
        /// Running sum of payment amounts, used for totalValorRecibido and the change.
        /// </summary>
        decimal receivedTotal = 0;
        /// <summary>
        /// Set only in ComputeTotal; payments added before that call work out change against the
        /// earlier value, which starts at zero.
        /// </summary>
        decimal invoiceTotal = 0;
        /// <summary>
        /// Sum of the per-item ITBMS amounts, each already rounded to five places.
        /// </summary>
        decimal taxTotal = 0;

        internal ElectronicInvoiceGateway()
        {
        }

        /// <summary>
        /// Returns the last error text instead of reading anything.
        /// </summary>
        override internal string ReadInput()
        {
            return lastError;
        }

        /// <summary>
        /// Accepts every code.
        /// </summary>
        override internal bool IsValidCode(string code)
        {
            return true;
        }

        override internal bool SaveReceipt(string customerName, string taxId, string checkDigit, string referenceCode, DateTime referenceDate, string text, string documentNumber, string fiscalSerial, bool firstFlag, bool secondFlag, PrinterStatus status, decimal withholding)
        {

            IsActive2 = false;
            TaxAccumulator.UseRounding = true;
            IsPaid = true;

            document = new DocumentoElectronico();

            document.tipoSucursal = "1";
            document.datosTransaccion = new datosTransaccion();
            document.datosTransaccion.tipoEmision = "01";
            // Factura gives "01"; any other option gives "04" when a reference code is supplied
            // and "06" when it is not.
            document.datosTransaccion.tipoDocumento = Customer == PrinterOption.Factura ? "01" : referenceCode != "" ? "04" : "06";
            document.datosTransaccion.numeroDocumentoFiscal = InvoicePrintService.FitText(documentNumber, 10);
            // Keeps the last ten characters of the FitText result; the Substring call needs that
            // result to be at least ten characters long.
            string lastDigits = document.datosTransaccion.numeroDocumentoFiscal.Substring(document.datosTransaccion.numeroDocumentoFiscal.Length - 10, 10);
            document.datosTransaccion.numeroDocumentoFiscal = lastDigits;

            document.codigoSucursalEmisor = ConfigForm.GetElecSucursal();
            document.datosTransaccion.puntoFacturacionFiscal = ConfigForm.GetElecSucursalPunto();

            // A tax id containing "CC" after removing dots and uppercasing forces the cpf status,
            // so "c.c. 123" becomes "CC 123" and matches.
            if (taxId.Replace(".", "").ToUpper().IndexOf("CC") != -1)
            {
                status = PrinterStatus.cpf;
            }

            DateTime now = DateTime.Now;
            // The stored IssueDate is replaced only when it lies three or more whole days in the
            // past; an IssueDate from 2 days and 23 hours ago gives Days = 2 and is kept.
            if (now.Subtract(IssueDate).Days >= 3)
            {
                IssueDate = DateTime.Now;
            }

            // The local time is formatted without an offset, and a fixed -05:00 is appended to it.
            document.datosTransaccion.fechaEmision = IssueDate.ToString("yyyy-MM-ddTHH:mm:ss") + "-05:00";
            document.datosTransaccion.fechaSalida = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "-05:00";
            document.datosTransaccion.naturalezaOperacion = "01";
            document.datosTransaccion.tipoOperacion = "1";

            if (Customer == PrinterOption.NotaCredito)
            {
                // Only a credit note with a reference code gets a referenced-document list,
                // holding one entry with that code and its date.
                if (referenceCode != "")
                {
                    document.datosTransaccion.listaDocsFiscalReferenciados = new listaDocsFiscalReferenciados();
                    document.datosTransaccion.listaDocsFiscalReferenciados.Add(new docFiscalReferenciado());
                    document.datosTransaccion.listaDocsFiscalReferenciados[0].cufeFEReferenciada = referenceCode;
                    document.datosTransaccion.listaDocsFiscalReferenciados[0].fechaEmisionDocFiscalReferenciado = referenceDate.ToString("yyyy-MM-ddTHH:mm:ss") + "-05:00";
                }
            }

            document.datosTransaccion.destinoOperacion = "1";
            document.datosTransaccion.formatoCAFE = "1";
            document.datosTransaccion.entregaCAFE = "1";
            document.datosTransaccion.envioContenedor = "1";
            document.datosTransaccion.procesoGeneracion = "1";
            document.datosTransaccion.tipoVenta = "1";
            document.datosTransaccion.informacionInteres = "";

            document.datosTransaccion.cliente = new cliente();

            document.datosTransaccion.cliente.tipoIdentificacion = "";
            // exterior maps to "04", rif or niguno to "01", cpf to "02", and every other status to
            // "03".
            document.datosTransaccion.cliente.tipoClienteFE = status == PrinterStatus.exterior ? "04" : (status == PrinterStatus.rif || status == PrinterStatus.niguno) ? "01" : status == PrinterStatus.cpf ? "02" : "03";
            if (status != PrinterStatus.exterior)
            {
                // Domestic customers get "2" for rif or _rif and "1" otherwise; foreign customers
                // get a blank taxpayer type and identification type "01".
                document.datosTransaccion.cliente.tipoContribuyente = (status == PrinterStatus.rif || status == PrinterStatus._rif) ? "2" : "1";
            }
            else
            {
                document.datosTransaccion.cliente.tipoContribuyente = "";
                document.datosTransaccion.cliente.tipoIdentificacion = "01";
            }

            checkDigit = AppHelper.ToStringSafe(checkDigit);

            // With no check digit given, a tax id such as "8-123-456 DV 12" is split into taxId
            // "8-123-456" and checkDigit "12"; when the split gives other than two parts,
            // checkDigit stays empty.
            if (checkDigit == "" && taxId != "")
            {
                string[] taxIdParts = AppHelper.SplitNonEmpty(taxId, " DV ");
                taxId = taxIdParts[0];

                if (taxIdParts.Length == 2)
                {
                    checkDigit = taxIdParts[1];
                }
            }

            // The tax id is kept as the RUC only when its trimmed length is over five and it
            // contains a hyphen; otherwise the placeholder is used.
            if (taxId.Trim().Length > 5 && taxId.IndexOf("-") != -1)
            {
                document.datosTransaccion.cliente.numeroRUC = taxId == "" ? "00000-0-00000" : taxId;
            }
            else
            {
                document.datosTransaccion.cliente.numeroRUC = "00000-0-00000";
            }

            // For any status other than cpf, the placeholder is replaced by the raw tax id, so
            // only cpf customers can end up with the placeholder.
            if (status != PrinterStatus.cpf && document.datosTransaccion.cliente.numeroRUC == "00000-0-00000")
            {
                document.datosTransaccion.cliente.numeroRUC = taxId;
            }

            if (status == PrinterStatus.exterior)
            {
                document.datosTransaccion.cliente.nroIdentificacionExtranjero = taxId;
            }
            else
            {
                document.datosTransaccion.cliente.nroIdentificacionExtranjero = "";
            }

            if (document.datosTransaccion.cliente.direccion != "")
            {
                document.datosTransaccion.cliente.direccion = ClientName;
            }

            // Cédula o pasaporte no lleva los datos geograficos

            if (status != PrinterStatus.cpf && status != PrinterStatus.exterior)
            {
                // Station serves as the location code, both for this lookup and for
                // codigoUbicacion below.
                LocationCode location = LocationCode.Find(Station);

                document.datosTransaccion.cliente.direccion = ClientName;
                document.datosTransaccion.cliente.codigoUbicacion = Station;

                int digit = 0;
                // Coloca o dígimo verificador
                if (checkDigit.Length == 2 && int.TryParse(checkDigit, out digit))
                {
                    document.datosTransaccion.cliente.digitoVerificadorRUC = checkDigit;
                }
                else
                {
                    document.datosTransaccion.cliente.digitoVerificadorRUC = FenviNia.AppHelper.ComputeCheckDigit(long.Parse("0" + FenviNia.AppHelper.KeepDigits(document.datosTransaccion.cliente.numeroRUC))).ToString();
                }

                // A computed result of "--" falls back to whatever check digit was passed in.
                if (document.datosTransaccion.cliente.digitoVerificadorRUC == "--")
                {
                    document.datosTransaccion.cliente.digitoVerificadorRUC = checkDigit;
                }

                if (location != null)
                {
                    // Adds the accents in place on the found location. The second Replace leaves
                    // "PANAMÁ OESTE" alone, because the accented letter no longer matches
                    // "PANAMA".
                    location.Province = location.Province.Replace("PANAMA OESTE", "PANAMÁ OESTE");
                    location.Province = location.Province.Replace("PANAMA", "PANAMÁ");
                    document.datosTransaccion.cliente.provincia = location.Province;
                    document.datosTransaccion.cliente.distrito = location.District;
                    document.datosTransaccion.cliente.corregimiento = location.Township;
                }

                // ClientId is overwritten here. It is cut to digits and fitted to seven
                // characters, and a seven-character result gets a "y" prefix so the chunks of four
                // split it 3+4. For example, "2345678" becomes "y2345678", then "y234-5678", and
                // finally telefono1 "234-5678".
                ClientId = InvoicePrintService.FitText(AppHelper.KeepDigits(ClientId), 7);
                if (ClientId.Length == 7)
                {
                    ClientId = "y" + ClientId;
                }

                document.datosTransaccion.cliente.telefono1 = AppHelper.JoinStrings(AppHelper.ChunkString(ClientId, 4), "-").Replace("y", "");
            }
            else
            {
                // cpf and foreign customers skip the address block and get check digit "00".
                document.datosTransaccion.cliente.digitoVerificadorRUC = "00";
            }

            document.datosTransaccion.cliente.razonSocial = customerName;
            // Terminal is used as the customer email; an empty value is sent as null.
            document.datosTransaccion.cliente.correoElectronico1 = Terminal == "" ? null : Terminal;

            // With an email present, the phone number is built again from ClientId; this also
            // covers cpf and foreign customers, who skipped the block above.
            if (AppHelper.ToStringSafe(document.datosTransaccion.cliente.correoElectronico1) != "" && ClientId != "")
            {
                ClientId = InvoicePrintService.FitText(AppHelper.KeepDigits(ClientId), 7);
                if (ClientId.Length == 7)
                {
                    ClientId = "y" + ClientId;
                }

                document.datosTransaccion.cliente.telefono1 = AppHelper.JoinStrings(AppHelper.ChunkString(ClientId, 4), "-").Replace("y", "");
            }

            // Takes the first line of the uppercased client name; the foreign-country field is
            // kept only for foreign customers and cleared for all others below.
            document.datosTransaccion.cliente.paisExtranjero = ClientName != "" ? AppHelper.SplitNonEmpty(ClientName.ToUpper() + "\r\n ", "\r\n")[0] : "";
            document.datosTransaccion.cliente.pais = "PA";
            document.datosTransaccion.cliente.paisOtro = "";

            // Foreign customers send no RUC or check digit.
            if (status == PrinterStatus.exterior)
            {
                document.datosTransaccion.cliente.numeroRUC = "";
                document.datosTransaccion.cliente.digitoVerificadorRUC = "";
            }
            else
            {
                document.datosTransaccion.cliente.paisExtranjero = "";
            }


            // The item, totals and payment lists start empty here; PrintTicket, TryAddField and
            // ComputeTotal append to them and write into them.
            document.listaItems = new listaItems();
            document.totalesSubTotales = new totalesSubTotales();

            document.totalesSubTotales.listaFormaPago = new listaFormaPago();

            // A withholding block is added only for a nonzero amount, with code "2" for _rif and
            // "4" for every other status.
            if (withholding != 0)
            {
                document.totalesSubTotales.retencion = new retencion();

                document.totalesSubTotales.retencion.codigoRetencion = status == PrinterStatus._rif ? "2" : "4";
                document.totalesSubTotales.retencion.montoRetencion = InvoicePrintService.FormatCursor(withholding) ?? "";
            }

            return true;
        }

        /// <summary>
        /// Appends one item to the document and adds its price, tax and total to the running
        /// fields; SaveReceipt must already have created listaItems.
        /// </summary>
        override internal bool PrintTicket(string code, string[] descriptionLines, List<string> extraLines, decimal unitPrice, decimal lineAmount, decimal quantity, string unitText, decimal taxRate, decimal amountA, decimal amountB,
            bool flagA, bool flagB, decimal amountC, decimal amountD, string note)
        {
            document.listaItems.Add(new DorriNix.ServiceFiscal.Item());

            document.listaItems[itemIndex].descripcion = AppHelper.JoinStrings(descriptionLines, " ");

            string unit = "und";

            // Suffixes in the code are removed, with the unit first: "ABC///123$$$kg" gives unit
            // "kg" and leaves "ABC///123", and the next split gives code "ABC" and CPBS "123".
            // Without a unit suffix, "und" is used.
            if (code.IndexOf("$$$") != -1)
            {
                string[] unitParts = AppHelper.SplitNonEmpty(code, "$$$");
                code = unitParts[0];

                if (unitParts.Length > 1)
                    unit = unitParts[1];
            }

            string cpbsCode = null;

            if (code.IndexOf("///") != -1)
            {
                string[] cpbsParts = AppHelper.SplitNonEmpty(code, "///");
                code = cpbsParts[0];

                if (cpbsParts.Length > 1)
                    cpbsCode = cpbsParts[1];
            }

            document.listaItems[itemIndex].codigo = InvoicePrintService.NormalizeDateText(AppHelper.ReplaceNonAlnum(code), 20);
            if (cpbsCode != null)
            {
                document.listaItems[itemIndex].codigoCPBS = cpbsCode;
            }

            document.listaItems[itemIndex].unidadMedida = unit;
            document.listaItems[itemIndex].cantidad = quantity.ToString("N6");
            document.listaItems[itemIndex].fechaFabricacion = "";
            document.listaItems[itemIndex].fechaCaducidad = "";
            document.listaItems[itemIndex].unidadMedidaCPBS = "";
            document.listaItems[itemIndex].infoItem = "";
            document.listaItems[itemIndex].precioUnitario = unitPrice.ToString("N6");
            // Line amount divided by quantity; a zero quantity throws here.
            document.listaItems[itemIndex].precioUnitarioDescuento = (lineAmount / quantity).ToString("N6");

            decimal discountedPrice = decimal.Parse(document.listaItems[itemIndex].precioUnitarioDescuento);
            // The price is the per-unit difference between unitPrice and the N6 value just parsed
            // back, times the quantity, rounded to four places. For unitPrice 12, lineAmount 4 and
            // quantity 2: 12 - 2 = 10, times 2 gives 20.0000.
            decimal itemPrice = AppHelper.RoundAwayFromZeroTo(AppHelper.RoundAwayFromZeroTo(unitPrice - discountedPrice, 6) * AppHelper.RoundAwayFromZeroTo(quantity, 6), 4);

            document.listaItems[itemIndex].precioItem = itemPrice.ToString("N4");
            netTotal += itemPrice;

            document.listaItems[itemIndex].codigoGTIN = "";
            document.listaItems[itemIndex].cantGTINCom = "";
            document.listaItems[itemIndex].codigoGTINInv = "";
            document.listaItems[itemIndex].cantGTINComInv = "";
            document.listaItems[itemIndex].tasaISC = "0.00";
            document.listaItems[itemIndex].valorISC = "0.00";

            // Tax is the rate as a fraction of itemPrice, rounded to five places; a rate of 7 on
            // 20 gives 1.40000.
            decimal tax = AppHelper.RoundAwayFromZeroTo((taxRate / 100) * itemPrice, 5);
            document.listaItems[itemIndex].tasaITBMS = "0" + FindRateIndex(taxRate);
            document.listaItems[itemIndex].valorITBMS = tax.ToString("N5");

            decimal lineTotal = (itemPrice + tax);
            document.listaItems[itemIndex].valorTotal = AppHelper.RoundAwayFromZeroTo((itemPrice + tax), 5).ToString("N5");

            // The item total is rounded before it is added, so itemsTotal matches the sum of the
            // valorTotal strings.
            itemsTotal += AppHelper.RoundAwayFromZeroTo(lineTotal, 5);
            taxTotal += tax;

            itemIndex++;

            return true;
        }


        /// <summary>
        /// Appends one payment entry and updates the received total and change; SaveReceipt must
        /// already have created listaFormaPago.
        /// </summary>
        override internal bool TryAddField(ReceiptBase.LineKind kind, string description, decimal amount)
        {
            // The default code is "99" for a saved receipt and "02" otherwise; the specific kinds
            // below override it.
            string paymentCode = IsSaved ? "99" : "02";
            string paymentText = "";

            if (kind == ReceiptBase.LineKind.EF)
            {
                paymentCode = "02";
            }

            if (kind == ReceiptBase.LineKind.TC)
            {
                paymentCode = "03";
            }

            if (kind == ReceiptBase.LineKind.CR)
            {
                paymentCode = "01";
            }

            if (kind == ReceiptBase.LineKind.TD)
            {
                paymentCode = "04";
            }

            if (kind == ReceiptBase.LineKind.ED)
            {
                paymentCode = "08";
            }

            // A saved receipt sends the description for every kind. Otherwise only CH, AP, OT and
            // TC get text, and any non-empty text forces code "99": a TC payment with a
            // description is sent as "99", not "03".
            if (IsSaved)
            {
                paymentText = description;
            }
            else
            {
                if (kind == ReceiptBase.LineKind.CH)
                {
                    paymentText = "Pago Cheque";
                }

                if (kind == ReceiptBase.LineKind.AP)
                {
                    paymentText = description;
                }

                if (kind == ReceiptBase.LineKind.OT)
                {
                    paymentText = description;
                }

                if (kind == ReceiptBase.LineKind.TC)
                {
                    paymentText = description;
                }

                if (paymentText != "")
                {
                    paymentCode = "99";
                }
            }

            document.totalesSubTotales.listaFormaPago.Add(new FormaPago());

            document.totalesSubTotales.listaFormaPago[paymentIndex].formaPagoFact = paymentCode;
            document.totalesSubTotales.listaFormaPago[paymentIndex].descFormaPago = paymentText;
            document.totalesSubTotales.listaFormaPago[paymentIndex].valorCuotaPagada = InvoicePrintService.FormatCursor(amount);

            receivedTotal = receivedTotal + amount;

            document.totalesSubTotales.totalValorRecibido = InvoicePrintService.FormatCursor(receivedTotal);
            // Change is the rounded received total minus the rounded invoice total; it can be
            // negative here until IsValidRate settles it.
            document.totalesSubTotales.vuelto = InvoicePrintService.FormatCursor(AppHelper.RoundAwayFromZeroTo(receivedTotal, 2) - AppHelper.RoundAwayFromZeroTo(invoiceTotal, 2));

            paymentIndex++;

            return true;
        }

        /// <summary>
        /// Writes the invoice totals from the values built up by PrintTicket and always returns 0;
        /// the caller's total is stored for the change calculations.
        /// </summary>
        override internal decimal ComputeTotal(decimal total, decimal subtotal, decimal discount, decimal surcharge, decimal tip, decimal service, decimal other, bool flagA, decimal amountA, bool flagB, bool flagC, decimal amountB, decimal amountC, decimal amountD, decimal amountE)
        {
            discountAmount = discount = AppHelper.RoundAwayFromZeroTo(discount, 2);
            invoiceTotal = total;

            // With netTotal 100 and taxTotal 7 the ratio is 0.07, so a discount of 10 is reported
            // as 10.70. A netTotal of zero, as happens with no items, throws here.
            decimal taxRatio = taxTotal / netTotal;
            decimal discountWithTax = discount + (discount * taxRatio);

            document.totalesSubTotales.totalPrecioNeto = AppHelper.RoundAwayFromZeroTo(netTotal, 2).ToString();
            document.totalesSubTotales.totalITBMS = InvoicePrintService.FormatCursor(taxTotal);
            document.totalesSubTotales.totalISC = "0.00";
            document.totalesSubTotales.totalMontoGravado = InvoicePrintService.FormatCursor(taxTotal);
            document.totalesSubTotales.totalDescuento = InvoicePrintService.FormatCursor(discountWithTax);
            document.totalesSubTotales.totalAcarreoCobrado = "";
            document.totalesSubTotales.valorSeguroCobrado = "";
            document.totalesSubTotales.totalFactura = InvoicePrintService.FormatCursor(total);
            document.totalesSubTotales.tiempoPago = "1";
            document.totalesSubTotales.nroItems = "" + itemIndex;
            document.totalesSubTotales.totalTodosItems = InvoicePrintService.FormatCursor(itemsTotal);


            // A single "Descuento Global" entry is added only when the taxed discount is nonzero.
            if (discountWithTax != 0)
            {
                document.totalesSubTotales.listaDescBonificacion = new listaDescBonificacion();

                document.totalesSubTotales.listaDescBonificacion.Add(new DescuentoBonificacion());

                document.totalesSubTotales.listaDescBonificacion[0].descDescuento = "Descuento Global";
                document.totalesSubTotales.listaDescBonificacion[0].montoDescuento = InvoicePrintService.FormatCursor(discountWithTax);
            }

            return 0;
        }

        /// <summary>
        /// Returns a fixed label instead of a printer-assigned number.
        /// </summary>
        override internal string GetReceiptNumber()
        {
            return "EBI_ELECTRONICA";
        }

        override internal string GetCashierName()
        {
            return "EBI_ELECTRONICA";
        }

        /// <summary>
        /// Returns the service token from the configuration.
        /// </summary>
        override internal string GetTerminalId()
        {
            return ConfigForm.GetTfhkaToken();
        }

        /// <summary>
        /// Tries RUC type "1" and, if that does not return "200", type "2". Success gives
        /// "OK|N|ruc|dv|name", with N when tipoRuc is "1" and J otherwise. Pipes are removed from
        /// error messages so the fields keep their positions. Exceptions are shown, kept in
        /// lastError and returned as "ERROR|message".
        /// </summary>
        override internal string ToPrintableText(string ruc)
        {
            try
            {
                ConsultarRucDVResponse response = QueryRuc("1", ruc);

                if (response.codigo != "200")
                {
                    response = QueryRuc("2", ruc);
                }

                if (response.codigo == "200")
                {
                    return "OK|" + (response.infoRuc.tipoRuc == "1" ? "N" : "J") + "|" + response.infoRuc.ruc + "|" + response.infoRuc.dv + "|" + response.infoRuc.razonSocial;
                }
                else
                {
                    return "ERROR|" + response.mensaje.Replace("|", "");
                }
            }
            catch (Exception ex)
            {
                AppHelper.ShowNotification(lastError = ex.Message, true);

                return "ERROR|" + lastError;
            }
        }

        /// <summary>
        /// Each lookup creates a new service client and enables TLS 1.2 before sending credentials
        /// from the configuration.
        /// </summary>
        static ConsultarRucDVResponse QueryRuc(string rucType, string ruc)
        {
            ServiceClient client = new ServiceClient();
            AppHelper.EnableTls12();

            consultarRucDVRequest request = new consultarRucDVRequest();

            request.tokenEmpresa = ConfigForm.GetTfhkaToken();
            request.tokenPassword = ConfigForm.GetTfhkaPassword();
            request.tipoRuc = rucType;
            request.ruc = ruc;

            ConsultarRucDVResponse response = client.ConsultarRucDV(request);

            return response;

        }


        override internal bool CanPrintTip()
        {
            return true;
        }

        override internal string GetRateLabel(int number)
        {
            return number.ToString();
        }

        override internal bool IsPrinterReady()
        {
            return true;
        }

        /// <summary>
        /// Reports zero items whatever option is passed.
        /// </summary>
        override internal int CountItems(PrinterOption option)
        {
            return 0;
        }

        override internal bool HasTaxId()
        {
            return true;
        }

        override internal bool IsOnline()
        {
            return true;
        }

        override internal bool PrintZReport()
        {
            return true;
        }

        /// <summary>
        /// Ignores the rate and sends the finished document; it must follow SaveReceipt, the items,
        /// the payments and ComputeTotal.
        /// </summary>
        override internal bool IsValidRate(decimal rate)
        {

            try
            {
                // A negative change is absorbed into the payments. For example, received 9.50
                // against a total of 10.00 gives a shortfall of 0.50, so both the received total
                // and the first payment rise by 0.50 and the change becomes "0.00". With no
                // payments, the index access throws and the catch returns false.
                document.totalesSubTotales.vuelto = InvoicePrintService.FormatCursor(decimal.Parse(document.totalesSubTotales.totalValorRecibido) - decimal.Parse(document.totalesSubTotales.totalFactura));
                if (document.totalesSubTotales.vuelto.IndexOf("-") != -1)
                {
                    decimal shortfall = -decimal.Parse(document.totalesSubTotales.vuelto);
                    document.totalesSubTotales.totalValorRecibido = "" + (decimal.Parse(document.totalesSubTotales.totalValorRecibido) + shortfall);
                    document.totalesSubTotales.listaFormaPago[0].valorCuotaPagada = "" + (decimal.Parse(document.totalesSubTotales.listaFormaPago[0].valorCuotaPagada) + shortfall);
                    document.totalesSubTotales.vuelto = "0.00";
                }


                // The cufe is sent empty; the service returns the real value in its response.
                document.usoPosterior = new usoPosterior();

                document.usoPosterior.cufe = "";

                // Line breaks are removed from Memo before it is used as the free-text field.
                document.datosTransaccion.informacionInteres = Memo.Replace("\r\n", "");

                ServiceClient client = new ServiceClient();
                AppHelper.EnableTls12();

                EnviarResponse response = client.Enviar(ConfigForm.GetTfhkaToken(), ConfigForm.GetTfhkaPassword(), document);


                // Success needs a non-null cufe and a non-empty qr; anything else stores and shows
                // the service message and returns false.
                if (response.cufe == null || response.qr == "")
                {
                    AppHelper.ShowNotification(lastError = response.mensaje, true);
                    return false;
                }

                // The CUFE, QR, authorization protocol and reception time from the service are
                // stored in the inherited receipt properties.
                Sequence = response.cufe;
                AuthorizationCode = response.qr;
                Reference = response.nroProtocoloAutorizacion;
                CreatedAt = ReceiptPrinter.ParseTimestamp(response.fechaRecepcionDGI);



                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including a parse failure above, is shown, stored in lastError,
                // and ends with false.
                AppHelper.ShowNotification(lastError = ex.Message, true);
            }


            return false;
        }

        /// <summary>
        /// Prints no header.
        /// </summary>
        override internal void PrintHeader()
        {

        }

    }
}
