/*
 * Builds an electronic invoice as a JSON document and sends it to a fiscal device through the
 * TfhkaNet library, with many ReceiptBase overrides left empty or returning fixed values.
 * SaveReceipt must run first: it creates the invoice payload, resets the running totals and fills
 * the header and client data. PrintTicket then appends each item and adds to the net, tax and item
 * totals, TryAddField appends payments, and ComputeTotal writes those totals and any global
 * discount into the payload. IsValidRate, also reached through OpenDrawer, works out the change
 * and hands the payload to SendToDevice; once HasPaper has run, it sends the print-only payload
 * instead. FiscalModels holds the model names offered for selection, and the last two classes are
 * plain data holders.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using DorriNix;
using FenviNia;
using Iris;
using Norletia;

namespace Cynero
{
    class PanamaFiscalInvoicer : ReceiptBase
    {
        /// <summary>
        /// Invoice payload for the current receipt: created by SaveReceipt, filled by PrintTicket,
        /// TryAddField and ComputeTotal, and sent by IsValidRate. It is null until SaveReceipt
        /// runs, so the item and payment methods must not be called before it.
        /// </summary>
        private TFHKARoot inv;

        /// <summary>
        /// Print-only payload; it stays null until HasPaper creates it, and PrintRawLine appends to
        /// it.
        /// </summary>
        private TFHKARoot printerAnsw;
        /// <summary>
        /// Sum of the per-item tax amounts, each rounded to five decimals in PrintTicket;
        /// ComputeTotal divides it by TotalNeto to add tax to the discount.
        /// </summary>
        private decimal TotalIGV;
        /// <summary>
        /// Sum of the per-item net amounts (price minus discount, times quantity, rounded to four
        /// decimals).
        /// </summary>
        private decimal TotalNeto;
        /// <summary>
        /// Sum of net plus tax per item, sent as the items total.
        /// </summary>
        private decimal TotalItems;
        /// <summary>
        /// Running sum of payment amounts; it feeds totalReceived in TryAddField and the change in
        /// IsValidRate.
        /// </summary>
        private decimal TotalPagos;
        private decimal TotalAux;
        /// <summary>
        /// Incremented once per item by PrintTicket, as PAYCOUNT is once per payment by
        /// TryAddField; SaveReceipt does not reset either.
        /// </summary>
        private int INVOICECOUNT;
        private int PAYCOUNT;
        /// <summary>
        /// Message from the last failed send; SaveReceipt clears it and ReadInput returns it.
        /// </summary>
        private string lastError = "";
        private string extraInfo = "";
        internal override string ToPrintableText(string rsp)
        {
            return "OK|" + rsp;
        }
        internal override void CutPaper()
        {
        }

        internal override bool PrintCopy(PrinterOption tipoDoc, string razSoc)
        {
            return true;
        }

        internal override void OpenCashDrawer()
        {

        }

        internal override void PrintLine(string fileName)
        {
        }

        /// <summary>
        /// Returns an empty string after SaveReceipt until a send fails, then the device or
        /// exception message.
        /// </summary>
        internal override string ReadInput()
        {
            return lastError;
        }

        /// <summary>
        /// Starts a new receipt and always returns true. The invoice, client and totals are rebuilt
        /// from scratch, and the running totals are zeroed so amounts from an earlier receipt do
        /// not carry over.
        /// </summary>
        internal override bool SaveReceipt(string razSocial, string rucIn, string rucDv, string refInv, DateTime date, string infInv, string numInv, string numInv2, bool proforma, bool cfRes, PrinterStatus FISCALIDTYPE, decimal TMDE)
        {
            inv = new TFHKARoot { USEJSON_type = "document", invoice = new TFHKAInvoice { referenceInvoice = null, USEJSON_info = "", USEJSON_docType = "", senEmail = 0, USEJSON_print = 0, emissionType = "", QrCode = "", Cufe = "", protocolAuth = "", USEJSON_client = new TFHKAClient(), USEJSON_items = new List<TFHKAItem>(), totals = new TFHKATotals { globalDiscount = null, Payments = new List<TFHKAPay>(), totalDiscount = "0.00", totalInvoice = "0.00", totalISC = "0.00", totalITBMS = "0.00", totalAmountGrabbed = "0.00", amountNet = "0.00", USEJSON_totalItems = "0.00", totalReceived = "0.00", change = "0.00" } } ,linesPrint = new List<string>() };
            TotalIGV = 0;
            TotalNeto = 0;
            TotalItems = 0;
            TotalPagos = 0;
            TotalAux = 0;
            lastError = "";
            inv.USEJSON_type = "document";
            inv.invoice.USEJSON_info = "Correlativo: " + numInv; 
            // Document type: "01" when Customer is Invoice; otherwise "04" if a reference invoice
            // is given and "06" if refInv is empty. For example, a credit note with refInv "ABC"
            // gets "04".
            inv.invoice.USEJSON_docType = (Customer == PrinterOption.Invoice ? "01" : (refInv != "" ? "04" : "06"));
            inv.invoice.emissionType = "01";
            inv.invoice.senEmail = 1;
            inv.invoice.USEJSON_print = 1;
            inv.invoice.QrCode = AuthorizationCode;
            inv.invoice.Cufe = Sequence;
            inv.invoice.protocolAuth = Reference;
            // The fixed "-05:00" offset is appended as text, not derived from CreatedAt, so the
            // emitted time is CreatedAt's clock time as it stands.
            inv.invoice.dateEmit = CreatedAt.ToString("yyyy-MM-ddTHH:mm:ss") + "-05:00";
            inv.invoice.dateAuth = CreatedAt.ToString("yyyy-MM-ddTHH:mm:ss") + "-05:00";

            // A reference invoice is attached only for credit notes with a non-empty refInv; every
            // other case sends null.
            if (Customer == PrinterOption.CreditNote && !string.IsNullOrEmpty(refInv))
                inv.invoice.referenceInvoice = new TFHKAReferenceInvoice
                {
                    Cufe = refInv,
                };
            else
                inv.invoice.referenceInvoice = null;

            var qR = new TFHKAClient();
            // Client type: Extranjero gives "04", RUC or an unset (zero) value gives "01",
            // DatosConsumidorFinal gives "02", and any other status gives "03".
            qR.USEJSON_type = FISCALIDTYPE == PrinterStatus.Extranjero ? "04" :
                (FISCALIDTYPE == PrinterStatus.RUC || FISCALIDTYPE == 0) ? "01" :
                (FISCALIDTYPE == PrinterStatus.DatosConsumidorFinal) ? "02" : "03";
            // Contributor type "2" only for RUC or Consumidor; every other status sends "1".
            qR.typeContributor = FISCALIDTYPE == PrinterStatus.RUC || FISCALIDTYPE == PrinterStatus.Consumidor ? "2" : "1";
            qR.typeId = "";
            qR.socialReason = razSocial;
            // DvValue and UbiCode fall back to "" when the values are null; DvValue is set again
            // below for clients that are neither final consumers nor foreign.
            qR.DvValue = ClientName ?? "";
            qR.USEJSON_phone = "";
            qR.UbiCode = Terminal ?? "";
            qR.country = "PA";
            qR.countryForeign = "";
            //DATA CLIENTE

            rucDv = AppHelper.ToStringSafe(rucDv);
            // When no separate check digit is given, rucIn may carry it after " DV ". For example,
            // "8-123-456 DV 12" splits into rucIn "8-123-456" and rucDv "12"; with only one part,
            // rucDv stays empty and only rucIn is replaced by the first part.
            if (rucDv == "" && rucIn != "")
            {
                var txt = AppHelper.SplitNonEmpty(rucIn, " DV ");
                rucIn = txt[0];
                if (txt.Length == 2)
                    rucDv = txt[1];
            }

            //RUC QEncabezado

            if (rucIn != "" && rucIn.Contains("-"))
                qR.rucID = rucIn;
            else
                qR.rucID = "00000-0-00000";

            // Clients other than final consumers get a second fixed placeholder instead of the
            // first.
            if (FISCALIDTYPE != PrinterStatus.DatosConsumidorFinal && qR.rucID == "00000-0-00000")
                qR.rucID = "00010-0-00011";

            // Foreign clients always send an empty RUC, whatever was set above.
            if (FISCALIDTYPE == PrinterStatus.Extranjero)
                qR.rucID = "";

            //DV QEncabezado
            if (int.TryParse(rucDv, out var tmp) && rucDv.Length == 2)
                qR.dv = rucDv;
            else {
                qR.dv = FenviNia.AppHelper.ComputeCheckDigit(long.Parse("0" + FenviNia.AppHelper.KeepDigits(qR.rucID))).ToString();
                if (qR.dv == "--")
                    qR.dv = rucDv;
            }

            //PROVINCIA QEncabezado
            if (FISCALIDTYPE != PrinterStatus.DatosConsumidorFinal && FISCALIDTYPE != PrinterStatus.Extranjero)
            {
                LocationCode.Find(Station);
                qR.DvValue = ClientName;
                qR.codeUbi = Station;
                // ClientId is reduced to digits and fitted to seven characters. A seven-character
                // result is prefixed with "y", so that chunking by four splits it as "y123" and
                // "4567". Removing the "y" after joining gives "123-4567".
                ClientId = InvoicePrintService.FitText(AppHelper.KeepDigits(ClientId), 7);
                if (ClientId.Length == 7)
                    ClientId = "y" + ClientId;
                qR.USEJSON_phone = AppHelper.JoinStrings(AppHelper.ChunkString(ClientId, 4), "-").Replace("y", "");
            }

            inv.invoice.USEJSON_client = qR;

            // Items and totals restart empty and at "0.00", so a receipt with no items or payments
            // still serializes with zero totals.
            inv.invoice.USEJSON_items = new List<TFHKAItem>();

            inv.invoice.totals.globalDiscount = null;
            inv.invoice.totals.Payments = new List<TFHKAPay>();
            inv.invoice.totals.totalDiscount = "0.00";
            inv.invoice.totals.totalInvoice = "0.00";
            inv.invoice.totals.totalISC = "0.00";
            inv.invoice.totals.totalITBMS = "0.00";
            inv.invoice.totals.totalAmountGrabbed = "0.00";
            inv.invoice.totals.amountNet = "0.00";
            inv.invoice.totals.USEJSON_totalItems = "0.00";
            inv.invoice.totals.totalReceived = "0.00";
            inv.invoice.totals.change = "0.00";
            return true;
        }

        /// <summary>
        /// Appends one item and always returns true; SaveReceipt must have run first. The
        /// description may carry a unit after "$$$": "Tornillo$$$caja" gives a code built from
        /// "Tornillo" and the unit "caja", while a description without "$$$" gets "und".
        /// </summary>
        internal override bool PrintTicket(string descripcion, string[] codInfo, List<string> notas, decimal base1, decimal porcentajeDescuento, decimal cantidad, string unidad, decimal tasa, decimal tmde, decimal igtfItem, bool anul, bool tax0, decimal servicio, decimal itbmt, string apl)
        {
            var qItem = new TFHKAItem();
            // Quantity, price and discount are sent as text with six decimals.
            qItem.Quantity = cantidad.ToString("F6");
            qItem.USEJSON_code = InvoicePrintService.NormalizeDateText(AppHelper.ReplaceNonAlnum(descripcion.Contains("$$$") ? descripcion.Split(new string[] { "$$$" }, StringSplitOptions.None)[0] : descripcion), 20);
            qItem.LineNote = AppHelper.JoinStrings(codInfo, " ");
            qItem.USEJSON_unit = descripcion.Split(new string[] { "$$$" }, StringSplitOptions.None).Length > 1 ? descripcion.Split(new string[] { "$$$" }, StringSplitOptions.None)[1] : "und";
            qItem.unitCBPS = "";

            //PRECIO
            qItem.amountDiscount = porcentajeDescuento.ToString("F6");
            qItem.baseAmount = base1.ToString("F6");
            // LineReference carries the same unit price as baseAmount.
            qItem.LineReference = base1.ToString("F6");

            //BRUTO
            var debAm = decimal.Parse(qItem.amountDiscount);
            // The discount is parsed back from its F6 text, so the value subtracted is the one
            // sent. Example: base 10.50, discount 0.50, quantity 2 gives (10.50 - 0.50) * 2 =
            // 20.0000.
            var netTot = AppHelper.RoundAwayFromZeroTo(AppHelper.RoundAwayFromZeroTo(base1 - debAm, 6) * AppHelper.RoundAwayFromZeroTo(cantidad, 6), 4);
            qItem.USEJSON_total = netTot.ToString("F4");

            //ITBMS rateITBMS amountITBMS
            var THIS_AMOUNT_TAX = AppHelper.RoundAwayFromZeroTo(tasa / 100 * netTot, 5);
            // The rate is sent as FindRateIndex's result plus one, as text; an index of 1 sends
            // "2".
            qItem.rateITBMS = (FindRateIndex(tasa) + 1).ToString();
            qItem.amountITBMS = THIS_AMOUNT_TAX.ToString("F5");

            //ISC
            qItem.rateISC = "0.0000";
            qItem.amountISC = "0.000000";

            //para dif pag
            TotalNeto += netTot;
            TotalIGV += THIS_AMOUNT_TAX;

            // Line total including tax: 20.0000 + 1.40000 gives 21.40000, added to TotalItems.
            var totalItemBase = AppHelper.RoundAwayFromZeroTo(netTot + THIS_AMOUNT_TAX, 5);
            TotalItems += totalItemBase;

            inv.invoice.USEJSON_items.Add(qItem);
            INVOICECOUNT++;
            return true;
        }

        /// <summary>
        /// Appends one payment and always returns true. totalReceived is rewritten from the running
        /// TotalPagos on each call, so payments of 10 and 5.50 leave it at the formatted 15.50.
        /// </summary>
        internal override bool TryAddField(ReceiptBase.LineKind metodo, string nref, decimal amount)
        {
            // This default applies only to kinds the switch does not list: "99" when the receipt
            // is saved and "02" otherwise.
            var tipo = IsSaved ? "99" : "02";
            switch (metodo)
            {
                case ReceiptBase.LineKind.Efectivo:
                    tipo = "02";
                    break;
                case ReceiptBase.LineKind.Credito:
                    tipo = "01";
                    break;
                case ReceiptBase.LineKind.Debito:
                    tipo = "03";
                    break;
                case ReceiptBase.LineKind.AddPago:
                    tipo = "04";
                    break;
                case ReceiptBase.LineKind.ValesDigitales:
                    tipo = "08";
                    break;
                // Transferencia, CxC and P2P all share code "99".
                case ReceiptBase.LineKind.Transferencia:
                    tipo = "99";
                    break;
                case ReceiptBase.LineKind.CxC:
                    tipo = "99";
                    break;
                case ReceiptBase.LineKind.P2P:
                    tipo = "99";
                    break;
            }

            TFHKAPay pay = new TFHKAPay { USEJSON_code = tipo, amount = InvoicePrintService.FormatCursor(amount) };
            TotalPagos += amount;
            inv.invoice.totals.totalReceived = InvoicePrintService.FormatCursor(TotalPagos);
            inv.invoice.totals.Payments.Add(pay);
            PAYCOUNT++;
            return true;
        }

        /// <summary>
        /// Writes the accumulated totals into the payload and always returns 0. The final discount
        /// has tax added at the ratio TotalIGV / TotalNeto. For example, a discount of 2.00 with
        /// tax 1.40 on a net of 20 gives 2.00 + 2.00 × 0.07 = 2.14. A zero net uses a ratio of 0,
        /// which avoids dividing by zero.
        /// </summary>
        internal override decimal ComputeTotal(decimal totalFactura, decimal descuentoFinalOriginal, decimal descuentoFinal, decimal subTotal, decimal totalItems, decimal totalPagos, decimal totalImpuesto, bool isc, decimal tasaIsc, bool tax0, bool anulada, decimal itbmsAcumulado, decimal tasaItbms, decimal igtfPaymentt, decimal mtoISCAcumPPer)
        {
            var THIS_DETAIL_DISCOUNT = (AppHelper.RoundAwayFromZeroTo(descuentoFinal, 2) + (AppHelper.RoundAwayFromZeroTo(descuentoFinal, 2) * (TotalNeto == 0 ? 0 : TotalIGV / TotalNeto)));

            //Datos totales
            inv.invoice.totals.amountNet = InvoicePrintService.FormatCursor(TotalNeto);
            inv.invoice.totals.totalITBMS = InvoicePrintService.FormatCursor(TotalIGV);
            inv.invoice.totals.totalISC = "0.00";
            // totalAmountGrabbed is sent with the same value as totalITBMS.
            inv.invoice.totals.totalAmountGrabbed = InvoicePrintService.FormatCursor(TotalIGV);
            inv.invoice.totals.totalDiscount = InvoicePrintService.FormatCursor(THIS_DETAIL_DISCOUNT);
            inv.invoice.totals.USEJSON_totalItems = InvoicePrintService.FormatCursor(TotalItems);
            // Keeps the value TryAddField last wrote; with no payments, the "0.00" from
            // SaveReceipt stays.
            inv.invoice.totals.totalReceived = inv.invoice.totals.totalReceived ?? "0.00";
            // The invoice total comes from the caller's totalFactura, not from TotalItems;
            // IsValidRate parses this text back to compute change.
            inv.invoice.totals.totalInvoice = InvoicePrintService.FormatCursor(totalFactura);


            // A global discount block is added only when the discount is non-zero; otherwise the
            // null set by SaveReceipt remains.
            if (THIS_DETAIL_DISCOUNT != 0)
                inv.invoice.totals.globalDiscount = new TFHKAGlobalDiscount
                {
                    DiscountRate = "Descuento Global",
                    amount = InvoicePrintService.FormatCursor(THIS_DETAIL_DISCOUNT)
                };

            return 0;
        }

        internal override string GetReceiptNumber()
        {
            return "JSON_ELECTRONICA";
        }

        internal override string GetCashierName()
        {
            return "JSON_ELECTRONICA";
        }

        internal override string GetTerminalId()
        {
            // Returns the token read from configuration, not a terminal number.
            return ConfigForm.GetTfhkaToken();
        }

        static private string SendRequest(string uri, string jsonDataBytes)
        {
            return string.Empty;
        }

        internal override void PrintHeader()
        {
        }

        internal override bool IsValidCode(string asp)
        {
            return true;
        }

        internal override bool CanPrintTip()
        {
            return true;
        }

        internal override string GetRateLabel(int numero)
        {
            return numero.ToString();
        }

        internal override bool IsPrinterReady()
        {
            return true;
        }

        internal override int CountItems(PrinterOption tipoDoc)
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
        /// Sends the pending payload and reports success; PMT is not read. Change is TotalPagos
        /// minus the invoice total: paying 25.00 on 21.40 sends 3.60. A device code other than
        /// "200" stores the message, shows a notification and returns false. Exceptions, such as a
        /// total that does not parse, only store their message, with no notification.
        /// </summary>
        internal override bool IsValidRate(decimal PMT)
        {
            try
            {
                // Before SaveReceipt, inv is null, so change is skipped.
                if (inv != null)
                    inv.invoice.totals.change = InvoicePrintService.FormatCursor(TotalPagos - decimal.Parse(inv.invoice.totals.totalInvoice));

                var thisResult = SendToDevice(printerAnsw == null ? inv : printerAnsw);
                // When the device cannot be opened, SendToDevice returns code "0" with a
                // connection error message, so that case fails here too.
                if (thisResult.USEJSON_code != "200")
                {
                    lastError = thisResult.USEJSON_message;
                    AppHelper.ShowNotification(lastError, true);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Sends one payload and returns the device's first result. The connection settings are
        /// written to config.txt before the device is opened and deleted after the exchange,
        /// whether or not opening succeeded.
        /// </summary>
        internal static TFHKAResult SendToDevice(TFHKARoot inv)
        {
            AppHelper.EnableTls12();

            var serializerMem = new JavaScriptSerializer();
            var TfhkaIP = new TfhkaNet.IF.PA.Tfhka();
            var resResult = new TFHKAResult { USEJSON_code = "0", USEJSON_message = "Error al conectarse al dispositivo" };

            // The MYIP and MYPORT placeholders become the tarjetaComLocal and tarjetaComRemoto
            // settings, in both the heading and the IPADDRESS and PORT lines.
            var configTxt = ("##INFORMACION DE CONFIGURACION## " +
                "MYIP " +
                "MYPORT" +
                "\r\nDEBUG=TRUE" +
                "\r\nIPADDRESS=MYIP" +
                "\r\nPORT=MYPORT")
                .Replace("MYIP",
                ConfigForm.GetSetting("tarjetaComLocal"))
                .Replace("MYPORT",
                ConfigForm.GetSetting("tarjetaComRemoto"));

            AppHelper.WriteTextFile("config.txt", configTxt, true);

            // If opening fails, nothing is sent and the default code "0" result is returned.
            bool openStatus = TfhkaIP.OpenFpCtrl("");
            if (openStatus)
            {
                string jsonSend = serializerMem.Serialize(inv);
                jsonSend = AppHelper.CleanJson(jsonSend);
                AppHelper.WriteLog("Enviado: " + jsonSend);
                var sendThisSerialize = TfhkaIP.SendCmdFel(jsonSend);
                AppHelper.WriteLog("Recibido: " + sendThisSerialize);
                // The reply is read as a JSON array. Its "code" and "message" keys are renamed to
                // match the result class's field names; an empty array keeps the default result.
                var sendThisDeserialize = serializerMem.Deserialize<List<TFHKAResult>>(sendThisSerialize.Replace("\"code", "\"USEJSON_code").Replace("\"message", "\"USEJSON_message"));
                if (sendThisDeserialize.Count >= 1)
                    resResult = sendThisDeserialize[0];
                // An exception thrown before this line propagates to the caller, skipping both the
                // close and the config.txt deletion.
                TfhkaIP.CloseFpCtrl();
            }

            AppHelper.TryDeleteFile(AppHelper.GetAppFilePath("config.txt"));
            return resResult;
        }


        internal override bool HasPaper()
        {
            // Starts a new print payload. PrintRawLine needs it, and IsValidRate sends it instead
            // of the invoice from then on.
            printerAnsw = new TFHKARoot { USEJSON_type = "print", linesPrint = new List<string>() };
            return true;
        }

        /// <summary>
        /// Each line is logged and then appended, keeping the order of the calls.
        /// </summary>
        internal override void PrintRawLine(string linea)
        {
            AppHelper.WriteLog("Linea: " + linea);
            printerAnsw.linesPrint.Add(linea);
        }

        /// <summary>
        /// Triggers the send; the result is discarded, so a failure shows only through lastError
        /// and the notification.
        /// </summary>
        internal override void OpenDrawer()
        {
            AppHelper.WriteLog("Fase final");
            IsValidRate(0);
        }
    }

    /// <summary>
    /// Model names for fiscal devices and electronic-invoice services, with lists built from them.
    /// </summary>
    static class FiscalModels
    {
        public const string NoFiscal = "No Fiscal";
        public const string TfhkaElectronica = "TFHKA Electrónica";
        public const string EbiElectronica = "EBI Electrónica";
        public const string ColombiaElectronic = "Fc. Elec. Colombia";
        public const string FelColombia = "FELCOLOMBIA";
        public const string InnovasoftOwn = "INNOVASOFT PROPIA";
        public const string InnovasoftIntegrated = "INNOVASOFT INTEGRADO";
        public const string WebposElectronic = "Fc. Elec. WEBPOS";
        public const string EasyInvoice = "Factura Facil";
        public const string DigiFacPanama = "DigiFac Panama";
        public const string DigiFacDominicana = "DigiFac Dominicana";
        public const string Satcom = "SATCOM";
        public const string ANubePanama = "A La Nube Panama";
        public const string TfhkaDominicanaElectronic = "TFHKA Elec Dominicana";
        public const string TfhkaDigitalVe = "TFHKA Digital (VE)";
        public const string SewooPa = "Sewoo (PA)";
        public const string SewooVsPa = "Sewoo VS (PA)";
        public const string TremolPa = "Tremol (PA)";
        public const string Bematech = "Bematech";
        public const string VmaxPa = "Vmax (PA)";
        public const string VmaxDo = "Vmax (DO)";
        public const string Tfhka10Pa = "TFHKA (PA) 1.0";
        public const string Tfhka20Pa = "TFHKA (PA) 2.0";
        public const string TfhkaTallyPa = "TFHKA TALLY (PA)";
        public const string TfhkaStarPa = "TFHKA STAR (PA)";
        public const string TfhkaDo = "TFHKA (DO)";
        public const string Hasar = "Hasar";
        public const string Hasar330 = "Hasar 330";
        public const string Hasar1120 = "Hasar 1120";
        public const string Hasar15 = "Hasar 15";
        public const string HasarVe = "Hasar (VE)";
        public const string Epson = "Epson";
        public const string FiscatPa = "Fiscat (PA)";
        public const string EpsonDom = "EpsonDOM";
        public const string BematechVe = "Bematech (VE)";
        public const string VmaxVe = "Vmax (VE)";
        public const string TfhkaVe = "TFHKA (VE)";
        public const string PnpVe = "PNP (VE)";
        public const string AegVe = "AEG (VE)";
        public const string Hka80Ve = "HKA80 (VE)";
        public const string Pp9PlusVe = "PP9 PLUS (VE)";

        /// <summary>
        /// Returns a new list, so callers can change it without touching ModelList.
        /// </summary>
        public static List<string> ListModels()
        {
            List<string> mInv = new List<string>();
            mInv.AddRange(ModelList);
            return mInv;
        }
        /// <summary>
        /// Matches only TfhkaVe, Hka80Ve and Pp9PlusVe; it does not consult the VenezuelaModels
        /// array.
        /// </summary>
        internal static bool IsVenezuelaModel(string impSt)
        {
            return (impSt == TfhkaVe || impSt == Hka80Ve || impSt == Pp9PlusVe);
        }

        /// <summary>
        /// "FORMA LIBRE" when ReadAppFile returns non-empty text for "compiler.venz", else
        /// "STANDARD". Static initializers run in textual order, so this must stay above ModelList
        /// and VenezuelaModels, which copy its value; placed below them, they would hold null.
        /// </summary>
        static public string FormatMode = AppHelper.ReadAppFile("compiler.venz") != "" ? "FORMA LIBRE" : "STANDARD";
        /// <summary>
        /// Display order of the selectable models; the FormatMode entry holds one of its two
        /// strings, not a constant.
        /// </summary>
        public static string[] ModelList = { SewooPa, SewooVsPa, Hasar, Hasar330, Hasar1120, Hasar15, TremolPa, Bematech, BematechVe, FiscatPa, Epson, EpsonDom, VmaxPa, VmaxVe, VmaxDo, Tfhka20Pa, TfhkaTallyPa, TfhkaStarPa, TfhkaDo, TfhkaVe, PnpVe, AegVe, Hka80Ve, Pp9PlusVe, HasarVe, EbiElectronica, TfhkaElectronica, ColombiaElectronic, FelColombia, InnovasoftOwn, InnovasoftIntegrated, WebposElectronic, EasyInvoice, FormatMode, NoFiscal, DigiFacPanama, DigiFacDominicana, TfhkaDominicanaElectronic, TfhkaDigitalVe, Satcom, ANubePanama };

        public static string[] VenezuelaModels = {BematechVe, VmaxVe, TfhkaVe, PnpVe,
                                                AegVe, Hka80Ve, Pp9PlusVe,
                                                HasarVe, TfhkaDigitalVe,FormatMode};
    }

    class LineItemData
    {
        internal string description;
        internal decimal amount;
        internal string code;
    }

    class PaymentData2
    {
        internal string label;
        internal decimal amount;
        internal ReceiptBase.LineKind kind;
    }

}
