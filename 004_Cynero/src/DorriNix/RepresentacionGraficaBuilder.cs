/*
 * Renders a sent invoice or credit note as HTML and then as a PDF through external tools. A caller
 * fills an in-memory FeDocument with addHeader, AddItem, addTotals and addPayment, with addTotals
 * before addPayment because addPayment uses the totals it creates, then passes fiscal results
 * through addFinalData and calls createFinalFile. CrearHtml loads a template whose repeatable or
 * optional areas are bracketed by &label and !label and whose placeholders are #label or
 * #label[?]; it copies, removes or fills these by plain string replacement on the shared html
 * field. ObtenerPdf then writes that html and converts it with wkhtmltopdf.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using Cynero;
using Iris;
using Norletia;
using FenviNia;
using DorriNix;
namespace DorriNix
{
    class RepresentacionGraficaBuilder
    {
        /// <summary>
        /// Working copy of the template; CrearHtml loads it, and every helper below rewrites it in
        /// place by string replacement.
        /// </summary>
        internal string html;
        /// <summary>
        /// Counts AddItem calls; copied into the totals by addTotals and again by each addPayment.
        /// </summary>
        int countItems;
        string biz; //Codigo CUFE de la DGI de Panama
        string my_iTpEmis;
        /// <summary>
        /// A null or empty URL makes CrearHtml remove the QR area instead of generating an image.
        /// </summary>
        string url_consulta_resultado;
        string nu_autorizacion_fiscal;
        DateTime fe_envio_entidad_fiscal;
        string tipoCliente;

        /// <summary>
        /// The document the add methods fill and CrearHtml reads; each builder holds its own
        /// instance.
        /// </summary>
        FeDocument xml_objeto = new FeDocument();

        /// <summary>
        /// Path of the QR image made by CrearHtml; stays empty when no QR was made, which tells
        /// createFinalFile there is nothing to delete.
        /// </summary>
        string deleteQRStr = "";

        internal RepresentacionGraficaBuilder()
        {

        }

        internal void addHeader(Boolean isNotaCredito, DateTime myFechaEm, string myNumberFac, string myClientName, string myClientRUC, string myDV, string myComments, string origCUFE, String myDocLetter)
        {
            // A new header replaces any earlier one, so calling this twice keeps only the second
            // call's values.
            xml_objeto.myHeader = new rFEGDGen();
            // Stores the two-digit type code: "04" for a credit note, "01" for an invoice.
            xml_objeto.myHeader.myDoc = Tipos.ConvertirAFormatoDGI(isNotaCredito ? Tipos.TIPO_TRANSACCION.nota_credito : Tipos.TIPO_TRANSACCION.Factura);
            xml_objeto.myHeader.myFechaEm = myFechaEm;
            xml_objeto.myHeader.myNumberFac = myNumberFac;
            xml_objeto.myHeader.myClient = new rFEGDGenGDatRec();
            xml_objeto.myHeader.myClient.myName = myClientName;            
            xml_objeto.myHeader.myComentarios = myComments;
            xml_objeto.myHeader.myDocumentLetter = myDocLetter;
            // Compares against the empty string only, so a null RUC still creates the RUC object,
            // holding a null number.
            if (myClientRUC != "")
            {
                xml_objeto.myHeader.myClient.myRUCObj = new rFEGDGenGDatRecGRucRec();
                xml_objeto.myHeader.myClient.myRUCObj.RucNumber = myClientRUC;
                xml_objeto.myHeader.myClient.myRUCObj.VerifierDigit = myDV;
            }
            // The original-document chain is built only for a non-empty CUFE; CrearHtml then
            // renders that CUFE in the origen area.
            if (origCUFE != "")
            {
                xml_objeto.myHeader.myOrigFact = new rFEGDGenGDFRef();
                xml_objeto.myHeader.myOrigFact.myOrigFact2 = new OriginalRef();
                xml_objeto.myHeader.myOrigFact.myOrigFact2.myOrigFact3 = new gDFRefGDFRefNumGDFRefFE();
                xml_objeto.myHeader.myOrigFact.myOrigFact2.myOrigFact3.myCUFE = origCUFE;
            }
        }

        internal void AddItem(string code, string itemName, decimal itemCantidad, decimal itemPrecio, decimal itemPrecioDescuentoTotal, decimal itemITBMs, decimal itemTotal, string strPercent)
        {
            // The list is made on the first call, so a document without items keeps a null list.
            if (xml_objeto.gItem == null)
            {
                xml_objeto.gItem = new List<rFEGItem>();
            }
            rFEGItem tmp = new rFEGItem();
            // The item is added before its fields are set; the list holds the same reference, so
            // the later assignments still show in it.
            xml_objeto.gItem.Add(tmp);
            tmp.cix = code;
            tmp.itemName = itemName;
            tmp.itemCantidad = itemCantidad;
            tmp.myPrecios = new rFEGItemGPrecios();
            tmp.myPrecios.itemPrecio = itemPrecio;
            tmp.myPrecios.itemPrecioDescuentoTotal = itemPrecioDescuentoTotal;
            tmp.myPrecios.strPercent = strPercent;
            tmp.myTaxes = new rFEGItemGITBMSItem();
            tmp.myTaxes.itemITBMs = itemITBMs;
            tmp.myPrecios.itemTotal = itemTotal;
            // The count reaches the articulos placeholder through the totals, so items added after
            // the last addTotals or addPayment are not counted there.
            countItems++;
        }

        internal void addTotals(decimal myTotal, decimal myITBMS, decimal myDescuento, decimal extraTotal,decimal dTotExento,decimal dTotGravado)
        {            
            // Replaces any earlier totals, which discards payments already recorded; call it once,
            // before addPayment.
            xml_objeto.myTotals = new DocumentTotals();
            xml_objeto.myTotals.countItems = countItems;
            xml_objeto.myTotals.myTotal =myTotal;
            xml_objeto.myTotals.myITBMS = myITBMS;
            xml_objeto.myTotals.myDescuento = myDescuento;
            // Seeds the change value with the total and each addPayment subtracts its amount, e.g.
            // a 45.00 total and a 50.00 payment leave -5.00, shown as 5.00 change.
            xml_objeto.myTotals.myVuelto = myTotal;
            xml_objeto.myTotals.extraTotal = extraTotal;
            xml_objeto.myTotals.dTotExento = dTotExento;
            xml_objeto.myTotals.dTotGravado = dTotGravado;
        }

        internal void addPayment(decimal myPayments, string myPaymentDesc, ReceiptBase.LineKind paymentType)
        {

            // Cash and check lines get fixed descriptions; any other kind keeps the caller's text.
            if (paymentType == ReceiptBase.LineKind.CA)
            {
                myPaymentDesc = "Efectivo";
            }
            if (paymentType == ReceiptBase.LineKind.CD)
            {
                myPaymentDesc = "Cheque";
            }
            // Throws NullReferenceException if addTotals has not run, since myTotals is still null
            // then.
            xml_objeto.myTotals.countItems = countItems;
            xml_objeto.myTotals.myVuelto -= myPayments;
            if (xml_objeto.myTotals.myPagos == null)
            {
                xml_objeto.myTotals.myPagos = new List<rFEGTotGFormaPago>();
            }
            // Appends a new payment entry and fills it through the last index.
            xml_objeto.myTotals.myPagos.Add(new rFEGTotGFormaPago());
            xml_objeto.myTotals.myPagos[xml_objeto.myTotals.myPagos.Count - 1].dVlrCuota = myPayments;
            xml_objeto.myTotals.myPagos[xml_objeto.myTotals.myPagos.Count - 1].descrPago = myPaymentDesc;
        }

        public void addFinalData(string _myCufe, string _url_consulta_resultado, string _nu_autorizacion_fiscal, string _tipoCliente, DateTime _fe_envio_entidad_fiscal, string _my_iTpEmis)
        {
            biz = _myCufe;
            url_consulta_resultado = _url_consulta_resultado;
            nu_autorizacion_fiscal = _nu_autorizacion_fiscal;
            fe_envio_entidad_fiscal = _fe_envio_entidad_fiscal;
            tipoCliente = _tipoCliente;
            my_iTpEmis = _my_iTpEmis;
        }

        /// <summary>
        /// Fills the template RepresentacionGrafica.html of the program folder with the receipt
        /// header lines, the document collected so far and the data of addFinalData.
        /// </summary>
        public void CrearHtml()
        {
            // The template must sit in the program folder; ReadAllText throws if it is missing.
            html = File.ReadAllText(Path.Combine(AppHelper.AppDirectory, "RepresentacionGrafica.html"));
            // Header lines come from one setting split on the **ENTER** marker; each piece gets
            // its own copy of the encabezado area.
            string[] encabezado = AppHelper.SplitNonEmpty(ConfigForm.GetSetting(ConfigForm.ReceiptHeaderKey), "**ENTER**");
            CrearIndicesTemplate("encabezado", encabezado.Length);
            for (int f = 0; f < encabezado.Length; f++)
            {
                ReemplazarTemplate("encabezado", encabezado[f], -1, f);
            }
            // Reading header without a check relies on addHeader having run; the totals read later
            // likewise need addTotals.
            rFEGDGen header = xml_objeto.myHeader;
            ReemplazarTemplate("numero", header.myNumberFac);
            ReemplazarTemplate("emision", header.myFechaEm.ToString("dd/MM/yyyy HH:mm:ss"));
            ReemplazarTemplate("tipoEmision", my_iTpEmis);
            ReemplazarTemplate("receptor", header.myClient.myName, 40);
            ReemplazarTemplate("tipoReceptor", tipoCliente);
            ReemplazarTemplate("comentarios", header.myComentarios, 40);
            // An optional area is either removed whole or kept, with its markers stripped when its
            // placeholders are filled.
            if (header.myClient.myRUCObj == null)
            {
                RemoverTemplateNulo("ruc");
            }
            else
            {
                ReemplazarTemplate("ruc", header.myClient.myRUCObj.RucNumber);
                ReemplazarTemplate("digito", header.myClient.myRUCObj.VerifierDigit);
            }
            if (header.myOrigFact == null)
            {
                RemoverTemplateNulo("origen");
            }
            else
            {
                ReemplazarTemplate("origen", header.myOrigFact.myOrigFact2.myOrigFact3.myCUFE);
            }
            // A null item or payment list renders as zero copies, which removes that area from the
            // page.
            List<rFEGItem> items = xml_objeto.gItem ?? new List<rFEGItem>();
            CrearIndicesTemplate("item", items.Count);
            for (int f = 0; f < items.Count; f++)
            {
                ReemplazarTemplate("codigo", items[f].cix, -1, f);
                ReemplazarTemplate("descripcion", items[f].itemName, 40, f);
                ReemplazarTemplate("cantidad", items[f].itemCantidad, -1, f);
                ReemplazarTemplate("precio", items[f].myPrecios.itemPrecio, -1, f);
                ReemplazarTemplate("descuento", items[f].myPrecios.itemPrecioDescuentoTotal, -1, f);
                ReemplazarTemplate("itbms", items[f].myTaxes.itemITBMs, -1, f);
                ReemplazarTemplate("importe", items[f].myPrecios.itemTotal, -1, f);
            }
            DocumentTotals totals = xml_objeto.myTotals;
            ReemplazarTemplate("articulos", totals.countItems.ToString());
            ReemplazarTemplate("subtotal", totals.extraTotal);
            ReemplazarTemplate("gravado", totals.dTotGravado);
            ReemplazarTemplate("exento", totals.dTotExento);
            ReemplazarTemplate("rebaja", totals.myDescuento);
            ReemplazarTemplate("impuesto", totals.myITBMS);
            ReemplazarTemplate("total", totals.myTotal);
            List<rFEGTotGFormaPago> pagos = totals.myPagos ?? new List<rFEGTotGFormaPago>();
            CrearIndicesTemplate("pago", pagos.Count);
            for (int f = 0; f < pagos.Count; f++)
            {
                ReemplazarTemplate("formaPago", pagos[f].descrPago, -1, f);
                ReemplazarTemplate("valorPago", pagos[f].dVlrCuota, -1, f);
            }
            // myVuelto is the total less the payments, so the change is its opposite.
            ReemplazarTemplate("vuelto", -totals.myVuelto);
            ReemplazarTemplate("cufe", biz);
            ReemplazarTemplate("autorizacion", nu_autorizacion_fiscal);
            ReemplazarTemplate("recepcion", fe_envio_entidad_fiscal.ToString("dd/MM/yyyy HH:mm:ss"));
            if (string.IsNullOrEmpty(url_consulta_resultado))
            {
                RemoverTemplateNulo("qr");
            }
            else
            {
                // The PNG is embedded as a base64 data URI, so the HTML no longer needs the image
                // file, which createFinalFile deletes after conversion.
                deleteQRStr = CrearCodigoQR(url_consulta_resultado);
                ReemplazarTemplate("qr", "data:image/png;base64," + Convert.ToBase64String(File.ReadAllBytes(deleteQRStr)));
                ReemplazarTemplate("consulta", url_consulta_resultado, 40);
            }
        }


        /// <summary>
        /// Writes the graphic representation of the sent document as a PDF in the program folder
        /// (its name goes to the log) and deletes the QR image it was made with.
        /// </summary>
        internal void createFinalFile(PrinterOption option)
        {
            // In test mode nothing is rendered, written or logged.
            if (InvoicePrintService.IsTestMode)
            {
                return;
            }
            CrearHtml();
            // The document title is filled after CrearHtml, so the #documento placeholder has to
            // survive until this call.
            ReemplazarTemplate("documento", option == PrinterOption.CreditNote ? "NOTA DE CRÉDITO" : "FACTURA");
            // The QR file is deleted only after conversion has run, and the PDF name is logged
            // whether or not the file was produced.
            string pdf = ObtenerPdf();
            if (deleteQRStr != "")
            {
                File.Delete(deleteQRStr);
            }
            AppHelper.WriteLog("Representación gráfica: " + pdf);
        }


        /// <summary>
        /// Retorna el nombre del archivo pdf creado
        /// </summary>
        /// <returns></returns>
        public string ObtenerPdf()
        {
            string name = AppHelper.GenerateUniqueKey();
            // The html and the pdf share one base name from AppHelper.GenerateUniqueKey, written
            // into the program folder.
            File.WriteAllText(Path.Combine(AppHelper.AppDirectory, name + ".html"), html);           
            AppHelper.HideConsoleWindow = true;
            int retorno;
            // For the two PDF-printer settings no page size is passed; for any other printer the
            // page is 210mm wide and 2000mm tall.
            bool bMicrosoftVPr = ConfigForm.GetSetting("usePrinters") == "Microsoft Print to PDF" || ConfigForm.GetSetting("usePrinters") == "Virtual Printer";
            // File names are bare and relative to the folder passed first; the output name swaps
            // .html for .pdf, so K.html becomes K.pdf.
            retorno = AppHelper.RunAndCapture(AppHelper.AppDirectory, "wkhtmltopdf.exe", "--disable-smart-shrinking --enable-local-file-access -T 0 -B 0 -L 0 -R 0 --print-media-type " + (bMicrosoftVPr ? "" : " --page-width 210mm --page-height 2000mm ") + name + ".html " + (name + ".html").Replace(".html", ".pdf"));
            // A missing PDF is only logged with the process result; the name is returned
            // regardless.
            if (!File.Exists(Path.Combine(AppHelper.AppDirectory, name + ".pdf")))
            {
                AppHelper.WriteLog("No se pudo crear el PDF: " + retorno);
            }
            return name + ".pdf";
        }

        string CrearCodigoQR(string myUrl)
        {
            string name = AppHelper.GenerateUniqueKey();
            // The URL reaches the generator through a file named by a unique key, and the returned
            // path assumes the generator writes that name plus .png in the program folder.
            File.WriteAllText(Path.Combine(AppHelper.AppDirectory, name), myUrl);            
            AppHelper.HideConsoleWindow = true;
            AppHelper.RunProcess(AppHelper.AppDirectory, "QRCodeGenerator.exe", name, false, true);
            File.Delete(name);
            return AppHelper.AppDirectory + @"\" + name + ".png";
        }

        void CrearIndicesTemplate(string lbel, int nroitems)
        {
            string template = ExtraerAreaTemplate(lbel);
            string templateOut = "";
            for (int f = 0; f < nroitems; f++)
            {
                // Each copy gets its [?] replaced by its index and both markers removed: for two
                // items, #codigo[?] becomes #codigo[0] and #codigo[1]. Zero entries replace the
                // area with nothing.
                templateOut += template.Replace("[?]", "[" + f + "]").Replace("&" + lbel, "").Replace("!" + lbel, "");
            }
            // Replace acts on every occurrence of the area text, not only the first.
            html = html.Replace(template, templateOut);
        }

        void RemoverTemplateNulo(string lbel)
        {
            string template = ExtraerAreaTemplate(lbel);
            html = html.Replace(template, "");
        }

        string ExtraerAreaTemplate(string lbel)
        {
            string template = CopiarArea("&" + lbel, "!" + lbel);
            return template;
        }

        string CopiarArea(string lbel1, string lbel2)
        {
            // Uses the first occurrence of each marker; both must exist with the opening one
            // first, otherwise Substring throws ArgumentOutOfRangeException.
            int pos1 = html.IndexOf(lbel1);
            int pos2 = html.IndexOf(lbel2);
            // The result runs from the start of the opening marker through the end of the closing
            // one.
            string ret = html.Substring(pos1, pos2 - pos1 + lbel2.Length);
            return ret;
        }

        void ReemplazarTemplate(string lbel, decimal text, int split_area)
        {
            ReemplazarTemplate(lbel, text, split_area, -1);
        }

        void ReemplazarTemplate(string lbel, decimal text)
        {
            ReemplazarTemplate(lbel, text, -1, -1);
        }

        void ReemplazarTemplate(string lbel, string text, int split_area)
        {
            ReemplazarTemplate(lbel, text, split_area, -1);
        }

        void ReemplazarTemplate(string lbel, string text)
        {
            ReemplazarTemplate(lbel, text, -1, -1);
        }

        void ReemplazarTemplate(string lbel, decimal text, int split_area, int pos)
        {
            // Decimals use the current culture's N2 format, so 1234.5 becomes 1,234.50 where a
            // comma groups thousands.
            ReemplazarTemplate(lbel, text.ToString("N2"), split_area, pos);
        }

        void ReemplazarTemplate(string lbel, string text, int split_area, int pos)
        {
            if (split_area != -1)
            {
                // With a width, the trimmed text is split by AppHelper.ChunkString, and each piece
                // is HTML-encoded and trimmed, with empty pieces dropped before the join with
                // <br>; encoding before the join keeps the inserted breaks as markup.
                List<string> items = AppHelper.ChunkString(text.Trim(), split_area);
                for (int i = 0; i < items.Count; i++)
                {
                    items[i] = HttpUtility.HtmlEncode(items[i]);
                }
                List<string> items1 = new List<string>();
                foreach (string str in items)
                {
                    string str1 = str.Trim();
                    if (str1 != "")
                    {
                        items1.Add(str1);
                    }
                }
                text = AppHelper.JoinStrings(items1, "<br>");
            }
            else
            {
                // Without a width the whole value is HTML-encoded, so characters such as < or & in
                // the data cannot break the markup.
                text = HttpUtility.HtmlEncode(text);
            }
            // A pos of -1 targets #label, any other pos targets #label[pos]; every occurrence is
            // replaced, and the label's area markers are stripped as well.
            html = html.Replace("#" + lbel + (pos == -1 ? "" : "[" + pos + "]"), text).Replace("&" + lbel, "").Replace("!" + lbel, "");
        }

        internal void saveHTMLSpecial(PrinterOption option, string htmlCoder)
        {
        }
    }    
}
