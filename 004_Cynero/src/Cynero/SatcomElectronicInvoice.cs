/*
 * Builds an electronic invoice or credit note request for a remote web service while a receipt is
 * printed, and mirrors each step into graphicBuilder for a printable copy. SaveReceipt creates the
 * shared ReqModel with issuer, client and any credit-note reference, and the other steps assume it
 * exists. PrintTicket then appends one detail per item, and TryAddField one payment per tender.
 * ComputeTotal spreads the document discount over the details, sums taxes per code and writes the
 * summary. IsValidRate serializes and compresses the request, posts it with Basic authentication
 * and stores the authorization data returned. ToPrintableText separately looks up a taxpayer
 * number against the same service.
 */
using KApplications;
using FenviNia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Text;
using System.IO.Compression;
using System.IO;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using FileStream = System.IO.FileStream;
using Norletia;
using System.Windows.Forms;

namespace Cynero
{
    /// <summary>
    /// Overrides the printer hooks of NoCopyReceiptPrinter so that a receipt run fills ReqModel and
    /// the graphic copy rather than driving a device; several capability and status queries simply
    /// answer true or a fixed value.
    /// </summary>
    internal class SatcomElectronicInvoice : NoCopyReceiptPrinter
    {
        private const string PaymentCodeCash = "02";
        private const string PaymentCodeOnCredit = "01";
        private const string PaymentCodeCard = "03";
        private const string PaymentCodeCredit = "04";
        private const string PaymentCodeLease = "08";
        private const string PaymentCodeDebit = "09";
        private const string PaymentCodeOther = "99";

        /// <summary>
        /// Text of the last error shown to the user by IsValidRate; ReadInput hands it back to
        /// callers.
        /// </summary>
        internal string LastMessage = "";
        internal string ExtraNote = "";
        internal string ExtraReference = "";

        internal SatcomElectronicInvoice()
        {
            HasPendingLines = true;
        }

        #region PREFACTURA
        internal override bool IsValidCode(string code)
        {
            // Accepts every code; no pre-invoice validation happens here.
            return true;

        }
        #endregion

        #region ENCABEZADO E ITEMS
        override internal bool CanPrintTip()
        {
            return true;
        }
        internal override string GetRateLabel(int year)
        {
            return year.ToString();

        }
        internal override bool IsPrinterReady()
        {
            return true;
        }
        override internal int CountItems(PrinterOption option)
        {
            return 0;
        }

        /// <summary>
        /// Sum of every payment amount passed to TryAddField; IsValidRate sends it as the amount
        /// received and derives the change from it.
        /// </summary>
        internal decimal AmountReceived = 0.00M;

        /// <summary>
        /// Request for the current document, replaced by SaveReceipt and read or extended by every
        /// later step.
        /// </summary>
        KApplications.Requerimiento ReqModel;
        /// <summary>
        /// Number of items already added; PrintTicket uses it to give each detail a 1-based Id.
        /// </summary>
        int lineCount;
        /// <summary>
        /// Running sum of line subtotals after each line discount, before proration; ComputeTotal
        /// passes it to the printable totals.
        /// </summary>
        decimal subtotalSum;
        decimal totalWithTax;
        decimal taxSum;
        int paymentCount;
        decimal paymentTotal;
        decimal discountAmount;
        decimal totalAmount;
        /// <summary>
        /// Sum of line tax values; PrintTicket adds to it and ComputeTotal rebuilds it from the
        /// prorated details before using it in the summary.
        /// </summary>
        decimal taxTotal;
        decimal taxableBase;

        /// <summary>
        /// Starts a new document by replacing ReqModel with a fresh request whose lists are empty,
        /// filling the issuer from configuration and the client from the arguments, then writing
        /// the printable header. It returns true, unless documentNumber is not a whole number, in
        /// which case long.Parse throws.
        /// </summary>
        internal override bool SaveReceipt(string clientName, string clientId, string checkDigit, string referenceDocument, DateTime referenceDate, string extra, string documentNumber, string item, bool optionA, bool optionB, PrinterStatus idType, decimal amount)
        {
            IsActive2 = false;
            TaxAccumulator.UseRounding = true;
            IsPaid = true;

            ReqModel = new KApplications.Requerimiento();
            // Document type code: boleta gives "01", nota_credito gives "04", and any other
            // Customer option gives "06".
            ReqModel.Codigo = "0" + (Customer == PrinterOption.boleta ? "1" : (Customer == PrinterOption.nota_credito ? "4" : "6"));
            ReqModel.NaturalezaOperacion = "01";
            ReqModel.TipoOperacion = 1;
            ReqModel.DestinoOperacion = 1;
            ReqModel.TipoEmision = "01";
            ReqModel.FechaEmision = IssueDate;
            ReqModel.RucEmisor = Norletia.ConfigForm.GetSetting("elecDigiFacTaxID");
            ReqModel.Establecimiento = Norletia.ConfigForm.GetElecSucursal();
            ReqModel.Punto = Norletia.ConfigForm.GetElecSucursalPunto();
            ReqModel.NumeroDocumento = long.Parse(documentNumber);
            ReqModel.Cliente = new KApplications.Cliente();
            ReqModel.Detalles = new KApplications.Detalles { Detalle = new List<KApplications.Detalle>() };
            ReqModel.Impuestos = new KApplications.Impuestos();
            ReqModel.Pagos = new KApplications.Pagos { Pago = new List<KApplications.Pago>() };
            ReqModel.ResumenComprobante = new KApplications.ResumenComprobante();
            ReqModel.InformacionAdicional = new KApplications.InformacionAdicional { Campo = new List<KApplications.Campo>() };
            ReqModel.Cliente.RazonSocial = clientName;
            ReqModel.Cliente.NumeroIdentificacion = clientId;
            int checkDigitValue;
            // A check digit that is not a whole number, including null or empty, is sent as 0.
            if (!int.TryParse(checkDigit, out checkDigitValue))
                checkDigitValue = 0;
            ReqModel.Cliente.DigitoVerificador = checkDigitValue;
            // Identification type: ruc gives "04", cedula or vacio "01", pasaporte "02", anything
            // else "03". On the next line TipoCliente is 2 only for cedula and consumidor_final,
            // otherwise 1.
            ReqModel.Cliente.TipoIdentificacion = idType == PrinterStatus.ruc ? "04" : (idType == PrinterStatus.cedula || idType == PrinterStatus.vacio ? "01" : (idType == PrinterStatus.pasaporte ? "02" : "03"));
            ReqModel.Cliente.TipoCliente = (idType == PrinterStatus.cedula || idType == PrinterStatus.consumidor_final) ? 2 : 1;
            // Add Email, Phone and Address
            ReqModel.Cliente.Email = Terminal;
            ReqModel.Cliente.Telefono = ClientId;
            ReqModel.Cliente.Direccion = ClientName;
            // Add Address Code
            if (!string.IsNullOrEmpty(Station) && Station != "--")
            {
                // Create object
                Norletia.LocationCode location = Norletia.LocationCode.Find(Station);
                // Ubicacion is set only when Station is non-empty, is not "--" and Find returns a
                // match; otherwise the client is sent without a location.
                if (location != null)
                {
                    ReqModel.Cliente.Ubicacion = new KApplications.Ubicacion
                    {
                        DireccionSAT = new KApplications.DireccionSAT
                        {
                            CodigoUbicacion = Station,
                            Provincia = location.Province,
                            Canton = location.District,
                            Distrito = location.Township
                        }
                    };
                }
            }

            // Check for Nota de Credito
            if (Customer == PrinterOption.nota_credito)
            {
                // Nota de Credito requires the reference to the invoice
                if (!string.IsNullOrEmpty(referenceDocument))
                {
                    // A credit note without referenceDocument is sent with no associated document.
                    // When one is given, the same value fills both NumeroDocumento and Cufe, with
                    // a fixed return reason.
                    ReqModel.DocumentosAsociados = new KApplications.DocumentosAsociados
                    {
                        Documento = new KApplications.Documento
                        {
                            Codigo = "01",
                            NumeroDocumento = referenceDocument,
                            Cufe = referenceDocument,
                            FechaEmision = referenceDate,
                            Motivos = new KApplications.Motivos
                            {
                                Motivo = new KApplications.Motivo
                                {
                                    Descripcion = "Devolución",
                                    Valor = "01"
                                }
                            }
                        }
                    };
                }
            }

            // The header flag is true only for credit notes; the address line uses the same
            // ClientName value stored as the client's address, prefixed with a label.
            graphicBuilder.addHeader((Customer == PrinterOption.nota_credito ? true : false), IssueDate, documentNumber, ReqModel.Cliente.RazonSocial, clientId, checkDigit, "Dirección: " + ClientName, referenceDocument, ClientTaxId);
            return true;
        }

        /// <summary>
        /// Adds one item. It parses the unit and product code out of code, computes the line
        /// subtotal and tax, and appends a Detalle to ReqModel. It then updates the running sums,
        /// prints the line and returns true.
        /// </summary>
        internal override bool PrintTicket(string code, string[] descriptionLines, List<string> extraLines, decimal unitPrice, decimal discount, decimal quantity, string unitText, decimal taxRate, decimal amount1, decimal amount2, bool option1, bool option2, decimal amount3, decimal amount4, string rich)
        {
            string unitName = "und";

            string[] parts;
            // code may carry a unit after "$$$" and a product code after "///", split in that
            // order. For example, "ABC///5010$$$kg" yields unit "kg", then code "ABC" and product
            // code "5010". Without "$$$" the unit stays "und".
            if (code.IndexOf("$$$") != -1)
            {
                parts = AppHelper.SplitNonEmpty(code, "$$$");
                code = parts[0];
                if (parts.Length > 1)
                    unitName = parts[1];
            }

            string productCode = null;
            string[] parts2;
            if (code.IndexOf("///") != -1)
            {
                parts2 = AppHelper.SplitNonEmpty(code, "///");
                code = parts2[0];
                if (parts2.Length > 1)
                    productCode = parts2[1];
            }

            // Recreates the detail list if it is null so the Add further down cannot fail.
            if (ReqModel.Detalles.Detalle == null)
                ReqModel.Detalles.Detalle = new List<KApplications.Detalle>();
            // Subtotal is price times quantity, each rounded to 6 places, minus discount, rounded
            // to 4; tax is the rate percent of that, rounded to 5. Example: 2.50 × 3 − 0.50 =
            // 7.00, and at rate 7 the tax is 0.49.
            decimal subtotal = AppHelper.RoundAwayFromZeroTo(AppHelper.RoundAwayFromZeroTo(unitPrice, 6) * AppHelper.RoundAwayFromZeroTo(quantity, 6) - discount, 4);
            decimal taxValue = AppHelper.RoundAwayFromZeroTo(taxRate / 100 * subtotal, 5);
            // Amounts go through "N6" text and back, so each is stored with six decimal places.
            KApplications.Detalle detail = new KApplications.Detalle
            {
                Id = lineCount + 1,
                Cantidad = decimal.Parse(quantity.ToString("N6")),
                Descuento = decimal.Parse(discount.ToString("N6")),
                Producto = new KApplications.Producto
                {
                    Codigo = code,
                    Descripcion = string.Join(" ", descriptionLines),
                    UnidadMedida = unitName,
                    ValorUnitario = decimal.Parse(unitPrice.ToString("N6"))
                },
                SubTotal = decimal.Parse(subtotal.ToString("N6")),
                Impuestos = new KApplications.Impuestos
                {
                    Impuesto = new List<KApplications.Impuesto>()
                    {
                        new KApplications.Impuesto
                        {
                            // A zero rate gets the codes "01" and "00"; any other rate uses "0"
                            // followed by FindRateIndex for both codes. Porcentaje is kept as text
                            // because ComputeTotal parses it back to recompute the tax.
                            CodigoImpuesto = (taxRate == 0)? "01" : "0" + FindRateIndex(taxRate),
                            CodigoPorcentaje = (taxRate == 0) ? "00" : "0" + FindRateIndex(taxRate),
                            NombreImpuesto = "ITBMS",
                            Porcentaje = taxRate + ".00",
                            BaseImponible = decimal.Parse(subtotal.ToString("N6")),
                            Valor = decimal.Parse(taxValue.ToString("N6"))
                        }
                    }
                }
            };

            int fieldId = 1;

            // The extra fields are added only for a non-empty product code. Its first two
            // characters form the abbreviated field, so a one-character code makes Substring
            // throw.
            if (productCode != null && productCode != "")
            {
                detail.InformacionAdicional = new KApplications.InformacionAdicional
                {
                    Campo = new List<KApplications.Campo>()
                    {
                        new KApplications.Campo
                        {
                            Id= fieldId,
                            Descripcion = "dCodCPBSabr",
                            Valor = productCode.Substring(0,2)
                        },
                        new KApplications.Campo
                        {
                            Id = fieldId + 1,
                            Descripcion = "dCodCPBScmp",
                            Valor = productCode
                        }
                    }
                };
            }

            // The running sums use the unprorated subtotal; ComputeTotal later rewrites the detail
            // amounts but not subtotalSum.
            ReqModel.Detalles.Detalle.Add(detail);
            subtotalSum += subtotal;
            totalWithTax += subtotal + taxValue;
            taxSum += taxValue;

            taxTotal += taxValue;

            // The printed line shows the amount before the line discount, since discount is added
            // back to the subtotal.
            graphicBuilder.AddItem(code, string.Join(" ", descriptionLines), quantity, unitPrice, discount, taxRate, subtotal + discount, rich);

            lineCount++;

            return true;
        }
        #endregion

        #region PAGOS


        /// <summary>
        /// Records one tender and always returns true. It adds the amount to AmountReceived and
        /// paymentTotal, appends a Pago with the code mapped from kind, updates the sale condition
        /// and prints the payment line.
        /// </summary>
        internal override bool TryAddField(ReceiptBase.LineKind kind, string description, decimal amount)
        {
            AmountReceived += amount;

            if (ReqModel.Pagos.Pago == null)
                ReqModel.Pagos.Pago = new List<KApplications.Pago>();

            string paymentCode = "99";
            // cash maps to "02", cheque "01", card "03", credit "04", lease "08", debit "09", and
            // any other kind to "99".
            switch (kind)
            {
                case ReceiptBase.LineKind.cash: paymentCode = "02"; break;
                case ReceiptBase.LineKind.cheque: paymentCode = "01"; break;
                case ReceiptBase.LineKind.card: paymentCode = "03"; break;
                case ReceiptBase.LineKind.credit: paymentCode = "04"; break;
                case ReceiptBase.LineKind.lease: paymentCode = "08"; break;
                case ReceiptBase.LineKind.debit: paymentCode = "09"; break;
                default: paymentCode = "99"; break;
            }

            // CondicionVenta accumulates across payments, starting from 0. Payments that are all
            // "01" give 2, payments with only other codes give 1, and a mix gives 3. Example: a
            // cheque then cash moves it 0 → 2 → 3.
            if (paymentCode == "01")
            {
                // Cuenta por Cobrar
                if (ReqModel.CondicionVenta == 2 || ReqModel.CondicionVenta == 0)
                    ReqModel.CondicionVenta = 2;
                else
                    ReqModel.CondicionVenta = 3;
            }
            else
            {
                // Contado
                if (ReqModel.CondicionVenta == 1 || ReqModel.CondicionVenta == 0)
                    ReqModel.CondicionVenta = 1;
                else
                    ReqModel.CondicionVenta = 3;
            }
            // Only "01" payments get a 30-day term; all others get 0.
            KApplications.Pago payment = new KApplications.Pago
            {
                CodigoFormaPago = paymentCode,
                Total = amount,
                Descripcion = description,
                Plazo = (paymentCode == "01") ? 30 : 0
            };
            ReqModel.Pagos.Pago.Add(payment);
            paymentTotal += amount;

            graphicBuilder.addPayment(amount, description, kind);

            // If the payment method is "credit" (paymentCode == "01"), we need to add the PlazosPago section
            if (paymentCode == "01")
            {
                // Each "01" payment replaces PlazosPago. With several such payments, the last
                // one's amount becomes the single instalment, due 30 days after IssueDate.
                ReqModel.PlazosPago = new KApplications.PlazosPagoBase();
                ReqModel.PlazosPago.PlazosPago = new KApplications.PlazosPago();

                ReqModel.PlazosPago.PlazosPago.Secuencia = 1;
                ReqModel.PlazosPago.PlazosPago.ValorCuota = amount;

                // Add 30 days to the invoice date for the due date.
                ReqModel.PlazosPago.PlazosPago.FechaVencimiento = IssueDate.AddDays(30);
            }

            paymentCount++;

            return true;
        }


        /// <summary>
        /// Finishes the amounts. It spreads the document discount over the details in proportion to
        /// their subtotals, recomputes each line tax and sums taxes per code into
        /// ReqModel.Impuestos. It then builds ResumenComprobante and prints the totals.
        /// </summary>
        internal override decimal ComputeTotal(decimal total, decimal amount, decimal discount, decimal subtotal, decimal totalDiscount, decimal extraAmount1, decimal extraAmount2, bool option1, decimal extraAmount3, bool option2, bool option3, decimal extraAmount4, decimal extraAmount5, decimal extraAmount6, decimal extraAmount7)
        {
            // Resets the sale condition, so payments added through TryAddField after this call
            // build it up again from 0.
            ReqModel.CondicionVenta = 0;
            // The document discount is rounded to 2 places and stored before proration.
            discountAmount = discount = AppHelper.RoundAwayFromZeroTo(discount, 2);
            totalAmount = total;
            // calculamos el desc prorrateado
            decimal grossSubtotal = subtotal + discount;
            // ratio is the share of the gross amount left after the discount: subtotal 90 with
            // discount 10 gives 90 / 100 = 0.9. If subtotal plus discount is zero, this division
            // throws.
            decimal ratio = subtotal / grossSubtotal;

            foreach (KApplications.Detalle detail in ReqModel.Detalles.Detalle)
            {
                // Each line is scaled by ratio and the amount removed is added to its discount. A
                // line of 40 becomes 36 with 4 more discount, and its tax is recomputed from
                // Porcentaje on the new base, so "7.00" gives 2.52.
                decimal currentSubtotal = AppHelper.RoundAwayFromZeroTo(detail.SubTotal, 6);
                decimal proratedSubtotal = AppHelper.RoundAwayFromZeroTo(currentSubtotal * ratio, 6);
                detail.Descuento = AppHelper.RoundAwayFromZeroTo(detail.Descuento + (currentSubtotal - proratedSubtotal), 6);
                detail.SubTotal = proratedSubtotal;

                foreach (var tax in detail.Impuestos.Impuesto)
                {
                    tax.Valor = AppHelper.RoundAwayFromZeroTo(decimal.Parse(tax.Porcentaje) / 100 * proratedSubtotal, 6);
                    tax.BaseImponible = proratedSubtotal;
                }
            }
            ReqModel.TotalSinImpuestos = subtotal;
            ReqModel.TotalConImpuestos = total;

            {
                // Taxes are grouped by CodigoImpuesto. Lines sharing a code have their values and
                // bases summed into one new entry, copied from the first such line, so the detail
                // taxes themselves are not changed.
                Dictionary<string, KApplications.Impuesto> ImpuestosDict = new Dictionary<string, KApplications.Impuesto>();
                taxTotal = 0;

                foreach (KApplications.Detalle det in ReqModel.Detalles.Detalle)
                {
                    if (det.Impuestos != null && det.Impuestos.Impuesto != null)
                    {
                        // Iterate over Impuesto items in each Detalle
                        foreach (var imp in det.Impuestos.Impuesto)
                        {
                            if (ImpuestosDict.ContainsKey(imp.CodigoImpuesto))
                            {
                                ImpuestosDict[imp.CodigoImpuesto].Valor += imp.Valor;
                                ImpuestosDict[imp.CodigoImpuesto].BaseImponible += imp.BaseImponible;
                            }
                            else
                            {
                                ImpuestosDict[imp.CodigoImpuesto] = new KApplications.Impuesto
                                {
                                    Valor = imp.Valor,
                                    CodigoImpuesto = imp.CodigoImpuesto,
                                    CodigoPorcentaje = imp.CodigoPorcentaje,
                                    BaseImponible = imp.BaseImponible,
                                    Porcentaje = imp.Porcentaje
                                };
                            }
                            taxTotal += imp.Valor;
                            taxableBase += imp.BaseImponible;
                        }
                    }
                }

                // The document-level tax list is set only when some tax was found; with all-zero
                // taxes it keeps the Impuestos object created in SaveReceipt.
                if (taxTotal != 0)
                {
                    // Adding the aggregated Impuestos to the Requerimiento
                    ReqModel.Impuestos.Impuesto = ImpuestosDict.Values.ToList();
                }


            }

            // ResumenComprobante
            ReqModel.ResumenComprobante = new KApplications.ResumenComprobante
            {
                CodigoMoneda = "USD",
                TipoCambio = 0,
                TotalGravado = AppHelper.RoundAwayFromZeroTo(taxTotal, 2),
                TotalITBMS = AppHelper.RoundAwayFromZeroTo(taxTotal, 2),
                TotalISC = 0M,
                TotalAcarreo = 0M,
                TotalSeguro = 0M,
                TotalRecibido = total,
                TotalDescuentos = 0M,
                TotalComprobante = total,
            };
            // Add Totales para impresion
            graphicBuilder.addTotals(total, totalDiscount, discount, subtotalSum, 0M, 0M);

            // The return value is always 0. The summary built above sets the received and document
            // totals both to total; IsValidRate later overwrites the received amount and adds the
            // change.
            return 0M;
        }
        #endregion

        #region FINALIZACION

        /// <summary>
        /// Makes payment codes unique in place. Every repeat of a code already seen becomes the
        /// first unused code from "08 03 04 99 02 09". If "99" is still absent, the first payment
        /// coded "03", "04" or "08" is recoded "99". Example: 02, 02, 03 becomes 02, 08, 03 and
        /// then 02, 99, 03. A repeat stays "PENDING" when all six fallbacks are taken; an empty
        /// list is left unchanged.
        /// </summary>
        public static void NormalizePaymentCodes(List<KApplications.Pago> pagos)
        {
            var allCodes = new HashSet<string>();
            string fallbackOrder = "08 03 04 99 02 09";
            var fallbackList = fallbackOrder.Split(' ');

            // Replace duplicates with "PENDING"
            foreach (var pago in pagos)
            {
                if (allCodes.Contains(pago.CodigoFormaPago))
                {
                    pago.CodigoFormaPago = "PENDING";
                }
                else
                {
                    allCodes.Add(pago.CodigoFormaPago);
                }
            }

            // Assign new codes to "PENDING" items
            foreach (var pago in pagos)
            {
                if (pago.CodigoFormaPago == "PENDING")
                {
                    foreach (var fallback in fallbackList)
                    {
                        if (!allCodes.Contains(fallback))
                        {
                            pago.CodigoFormaPago = fallback;
                            allCodes.Add(fallback);
                            break;
                        }
                    }
                }
            }

            // Ensure mandatory code "99" is present
            if (!allCodes.Contains("99"))
            {
                // Find a code to replace
                foreach (var pago in pagos)
                {
                    if (pago.CodigoFormaPago != "99" && (pago.CodigoFormaPago == "03" || pago.CodigoFormaPago == "04" || pago.CodigoFormaPago == "08"))
                    {
                        pago.CodigoFormaPago = "99";
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sends the finished request and completes the document. It fills change and comments,
        /// serializes and compresses ReqModel, posts it, and resolves a duplicate by one lookup of
        /// the document number. It then stores the authorization data and writes the final
        /// printable file. On any failure it shows and logs the error and returns false.
        /// </summary>
        internal override bool IsValidRate(decimal rate)
        {
            IsTaxIncluded = false;

            try
            {
                // Reads the summary that ComputeTotal built. Change is received minus document
                // total, floored at 0, for example 20.00 − 17.35 = 2.65.
                ReqModel.ResumenComprobante.TotalRecibido = AmountReceived;
                ReqModel.ResumenComprobante.Vuelto = AmountReceived - ReqModel.ResumenComprobante.TotalComprobante;

                if (ReqModel.ResumenComprobante.Vuelto < 0)
                    ReqModel.ResumenComprobante.Vuelto = 0M;

                #region COMENTARIOS DE LA COMPRA

                // Line breaks in Memo become spaces so the comment travels as one field value.
                if (!string.IsNullOrEmpty(Memo))
                {
                    if (ReqModel.InformacionAdicional.Campo == null)
                        ReqModel.InformacionAdicional.Campo = new List<KApplications.Campo>();

                    KApplications.Campo cmp_comentarios = new KApplications.Campo
                    {
                        Id = 1,
                        Descripcion = "Comentarios",
                        Valor = Memo.Replace("\r\n", " ")
                    };
                    ReqModel.InformacionAdicional.Campo.Add(cmp_comentarios);
                }

                #endregion

                #region CREACION DEL XML A ENVIAR AL WS

                string req = "";
                // Serializes with an empty default namespace and no XML declaration, so the text
                // starts directly at the root element.
                XmlSerializer serializer = new XmlSerializer(typeof(KApplications.Requerimiento));
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                ns.Add(string.Empty, string.Empty);

                using (StringWriter writer = new StringWriter())
                {
                    using (XmlWriter xmlWriter = XmlWriter.Create(writer, new XmlWriterSettings { OmitXmlDeclaration = true }))
                    {
                        serializer.Serialize(xmlWriter, this.ReqModel, ns);
                        req = writer.ToString();
                    }
                }

                #endregion

                #region GZIP COMPRESSION
                string req1 = "";

                // The compressed text is URL-encoded into both the query string and the body
                // object sent with the request.
                req1 = AppHelper.CompressXml(req);

                AppHelper.WriteLog("Sender: " + req);
                #endregion
                // The host depends on whether the demo configuration is active.
                string url = (Norletia.ConfigForm.IsDemoConfig() ? "https://webapi-testing.mysatcomla.com" : "https://api-app-prod.mysatcomla.com/client") + "/api/integraciones/Comprobante/Procesar?comprobanteComprimido=" + HttpUtility.UrlEncode(req1);

                string error = "";

                string user = Norletia.ConfigForm.GetTfhkaToken();
                string pass = Norletia.ConfigForm.GetTfhkaPassword();


                // The Basic authentication header is Base64 of "token:password" encoded as ASCII.
                string credentials = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(user + ":" + pass));
                KApplications.SatSender sender = new KApplications.SatSender { comprobanteComprimido = HttpUtility.UrlEncode(req1) };

                AppHelper.EnableTls12();
                KApplications.SatResponse resp = AppHelper.SendRequest<KApplications.SatResponse>(url, sender, "Basic " + credentials, false, out error);

                bool retryConsulta = true;
                // The loop ends only on an authorized response or by returning. A null response
                // shows the transport error, and the duplicate state checked below triggers one
                // lookup by document type and establishment-point-number. Any other rejection
                // shows its state and message.
                while (resp == null || !resp.Autorizado)
                {
                    if (resp == null)
                    {
                        AppHelper.ShowNotification(LastMessage = error, true);
                        AppHelper.WriteLog(error);
                        return false;
                    }
                    else if (resp.Autorizado)
                    {
                        break;
                    }
                    else if (retryConsulta && resp.EstadoComprobante == "DuplicadoSatcom")
                    {
                        url = (Norletia.ConfigForm.IsDemoConfig() ? "https://webapi-testing.mysatcomla.com" : "https://api-app-prod.mysatcomla.com/client") + "/api/integraciones/Comprobante/ConsultaComprobantePorNumero" +
                            "?codigoTipoDocumento=" + ReqModel.Codigo +
                            "&numeroDocumento=" + ReqModel.Establecimiento + "-" + ReqModel.Punto + "-" + Iris.InvoicePrintService.FitText(ReqModel.NumeroDocumento + "", 10) +
                            "";
                        resp = AppHelper.SendRequest<KApplications.SatResponse>(url, null, "Basic " + credentials, true, out error);
                        // Cleared so the lookup happens at most once; a second duplicate answer
                        // falls through to the error branch.
                        retryConsulta = false;
                        continue;
                    }
                    else
                    {
                        AppHelper.ShowNotification(LastMessage = "Error: " + resp.EstadoComprobante + " " + resp.MensajeError, true);
                        AppHelper.WriteLog("ERR: " + resp.EstadoComprobante + " " + resp.MensajeError);
                        return false;
                    }

                }

                // Stores the access key, authorization number and date in inherited fields, which
                // feed the final printable data.
                Sequence = resp.ClaveAcceso;

                if (resp.InformacionAdicional != null && !string.IsNullOrEmpty(resp.InformacionAdicional.UrlQRCode))
                {
                    // The QR value arrives Base64-encoded and is decoded as UTF-8 into
                    // AuthorizationCode. Invalid Base64 throws and is handled by the catch, which
                    // returns false.
                    var qrBytes = Convert.FromBase64String(resp.InformacionAdicional.UrlQRCode);
                    AuthorizationCode = Encoding.UTF8.GetString(qrBytes);
                }
                else
                {
                    AuthorizationCode = "";
                }

                Reference = resp.NumeroAutorizacion;
                CreatedAt = resp.FechaAutorizacion;

                graphicBuilder.addFinalData(Sequence, AuthorizationCode, Reference, "", CreatedAt, "");
                graphicBuilder.createFinalFile(Customer);

                AppHelper.WriteLog("SATCOM NUM: " + Sequence);
                AppHelper.WriteLog("SATCOM LQR: " + AuthorizationCode);

                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged with its stack trace, shown to the user and kept in
                // LastMessage.
                AppHelper.WriteLog(ex.StackTrace);
                AppHelper.ShowNotification(LastMessage = ex.Message, true);
                return false;
            }
        }
        #endregion

        #region FUNCIONES DEL WS


        /// <summary>
        /// Queries the service for a taxpayer number: tf "N" sends TipoRuc 1 and any other value
        /// sends 2. It returns whatever SendRequest yields and discards the error text.
        /// </summary>
        private static DorriNix.PanamaDocumentResult ConsultaRuc(string tf, string ruc)
        {
            string error = "";

            string url = (Norletia.ConfigForm.IsDemoConfig() ? "https://webapi-testing.mysatcomla.com" : "https://api-app-prod.mysatcomla.com/client")
                + "/api/integraciones/Comprobante/ConsultaRUCyDV?Ruc=" + ruc + "&TipoRuc=" + (tf == "N" ? "1" : "2");

            string user = Norletia.ConfigForm.GetTfhkaToken();
            string pass = Norletia.ConfigForm.GetTfhkaPassword();

            string credentials = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(user + ":" + pass));

            AppHelper.EnableTls12();
            DorriNix.PanamaDocumentResult resp = AppHelper.SendRequest<DorriNix.PanamaDocumentResult>(url, null, "Basic " + credentials, true, out error);
            return resp;
        }

        /// <summary>
        /// Resolves a taxpayer number by trying "N" first, and "J" only when the first answer lacks
        /// a "CONTRIBUYENTE EXISTENTE" message. Success returns "OK|type|ruc|dv|name"; otherwise it
        /// returns "ERROR|" with a reason, and exceptions are also shown and logged.
        /// </summary>
        internal override string ToPrintableText(string fdm)
        {
            try
            {
                DorriNix.PanamaDocumentResult resp1;
                string tf;

                // Primero intentar con N (Natural)
                resp1 = ConsultaRuc("N", fdm);
                tf = "N";

                // Si falla N, intentar con J (Jurídico)
                if (resp1 == null || !(resp1 != null && resp1.gResProcField != null && resp1.gResProcField.Any(filter => filter.dMsgResField == "CONTRIBUYENTE EXISTENTE")))
                {
                    resp1 = ConsultaRuc("J", fdm);
                    tf = "J";
                }

                if (resp1 != null && resp1.gResProcField != null && resp1.gResProcField.Any(filter => filter.dMsgResField == "CONTRIBUYENTE EXISTENTE"))
                {
                    // Return RUC, DV, Nombre
                    return "OK|" + tf + "|" + resp1.dRucField + "|" + resp1.dDVField + "|" + resp1.dNombField;
                }
                else
                {
                    return "ERROR|RUC o Cédula No encontrado";
                }
            }
            catch (Exception ex)
            {
                string errorMsg = "Error processing RUC: " + fdm + ", Error: " + ex.Message;
                AppHelper.ShowNotification(errorMsg, true);
                AppHelper.WriteLog(errorMsg);
                return "ERROR|" + ex.Message;
            }
        }

        #endregion

        #region PROPIEDADES
        /// <summary>
        /// Returns the last error message set by IsValidRate, which is empty until a failure.
        /// </summary>
        internal override string ReadInput()
        {
            return LastMessage;
        }

        internal override string GetReceiptNumber()
        {
            return "SATCOM_ELECTRONICA";
        }

        internal override string GetCashierName()
        {
            return "SATCOM_ELECTRONICA";
        }

        /// <summary>
        /// Reports the configured token, the same value used as the Basic authentication user.
        /// </summary>
        internal override string GetTerminalId()
        {
            return Norletia.ConfigForm.GetTfhkaToken();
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
