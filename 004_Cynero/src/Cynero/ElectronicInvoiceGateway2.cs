/*
 * Builds one electronic fiscal document through a sequence of overridden printer calls, submits
 * it, and separately resends documents that were left pending offline. SaveReceipt creates the
 * document with its header and customer data. PrintTicket appends items and adds to netTotal,
 * itemsTotal and taxTotal. TryAddField appends payments. ComputeTotal fills the totals from those
 * sums. IsValidRate then balances the change and sends the document, either straight to the web
 * service or as a pipe-delimited text file handled by an external java tool. CutPaper uploads
 * pending JSON files through the same tool and updates matching TRANSACCMAESTRO rows, and
 * ToPrintableText looks up a tax ID through the web service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DorriNix.ServiceFiscal;


namespace Cynero
{
    /// <summary>
    /// Most capability and status overrides below return constants, so the real work is in the
    /// document-building calls and in CutPaper.
    /// </summary>
    class ElectronicInvoiceGateway2 : NoCopyReceiptPrinter
    {
        /// <summary>
        /// Created by SaveReceipt and dereferenced by PrintTicket, TryAddField, ComputeTotal and
        /// IsValidRate, so SaveReceipt has to run before any of them.
        /// </summary>
        private DocumentoElectronico document;
        /// <summary>
        /// Index of the next item; PrintTicket adds an item and then addresses it by this index, so
        /// it must equal the item list's count before each call.
        /// </summary>
        private int itemCount;
        /// <summary>
        /// netTotal sums each line price rounded to 4 decimals; itemsTotal sums each line total
        /// including tax, rounded to 5 decimals.
        /// </summary>
        private decimal netTotal, itemsTotal;
        /// <summary>
        /// Index of the next payment entry, kept in step with listaFormaPago the same way itemCount
        /// is kept with the items.
        /// </summary>
        private int paymentCount;
        /// <summary>
        /// invoiceTotal is set only by ComputeTotal and is read by TryAddField to compute change;
        /// taxTotal sums the per-line tax that PrintTicket computes.
        /// </summary>
        private decimal discount, totalReceived, invoiceTotal, taxTotal;

        /// <summary>
        /// Returns the message last stored in lastError by ToPrintableText or IsValidRate.
        /// </summary>
        override internal string ReadInput()
        {
            return lastError;
        }

        /// <summary>
        /// Returns the full paths of .json files (extension matched case-insensitively) directly in
        /// folder, newest creation time first; throws ArgumentException when the folder does not
        /// exist.
        /// </summary>
        public static List<string> ListJsonFilesByCreation(string folder)
        {
            if (!Directory.Exists(folder)) { throw new ArgumentException("Invalid directory path"); }
            var files = Directory.GetFiles(folder)
                .Where(path => Path.GetExtension(path).Equals(".json", StringComparison.OrdinalIgnoreCase))
                .Select(path => new FileInfo(path))
                .ToList();
            // Comparing f2 to f1 reverses the order: a.json created at 10:00 and b.json at 10:05
            // come back as [b, a].
            files.Sort((f1, f2) => f2.CreationTime.CompareTo(f1.CreationTime));
            return files.Select(file => file.FullName).ToList();
        }

        /// <summary>
        /// Resends pending offline documents one by one through the java tool and records each
        /// outcome in the database; errors are reported, never rethrown.
        /// </summary>
        override internal void CutPaper()
        {
            // IsCredit works as a busy flag here, so a call made while a pass is running returns
            // at once.
            if (IsCredit) { return; }
            // A BlockPrint file in the application folder disables the pass, except for
            // duplicates.
            if (!IsDuplicate && File.Exists(FenviNia.AppHelper.GetAppFilePath("BlockPrint"))) { FenviNia.AppHelper.WriteLog("Blocker activado"); return; }
            // Set before any work and cleared after the try/catch, so a failed pass still releases
            // the flag.
            IsCredit = true;
            DateTime certifiedAt;
            string authorization;
            try
            {
                // Non-duplicate calls wait ten seconds before scanning the pending folder.
                if (!IsDuplicate) { System.Threading.Thread.Sleep(10000); }
                // If this folder is missing, ListJsonFilesByCreation throws and the catch below
                // reports the failure.
                List<string> pendingFiles = ListJsonFilesByCreation(FenviNia.AppHelper.AppDirectory + "\\Pa_UsoServicios\\SubirOffLine\\PendientesSubirOffLine");
                if (pendingFiles.Count != 0)
                {
                    // The database connection is opened only when at least one pending file
                    // exists.
                    System.Data.Common.DbConnection connection = FenviNia.AppHelper.OpenConnection(Iris.InvoicePrintService.BuildDefaultConnectionString());
                    // With no connection, every pending file stays where it is for a later pass.
                    if (connection == null) { FenviNia.AppHelper.WriteLog("Error de conexión DB"); }
                    else
                    {
                        foreach (var file in pendingFiles)
                        {
                            // Every pending .json needs a .cufe file with the same base name. If
                            // it is missing, the file is skipped in this pass.
                            string cufePath = FenviNia.AppHelper.AppDirectory + "\\Pa_UsoServicios\\CUFEData\\" + Path.GetFileNameWithoutExtension(file) + ".cufe";
                            if (!File.Exists(cufePath)) { continue; }
                            // The whole .cufe text becomes the key for the COM_FISCAL lookups
                            // below.
                            string cufe = File.ReadAllText(cufePath);
                            // Clearing the captured output first makes the extractions below see
                            // only this run's output.
                            FenviNia.AppHelper.LastCommandOutput = "";
                            FenviNia.AppHelper.HideConsoleWindow = true;
                            // The tool receives the file's base name without extension, which is
                            // also the name shared with the .cufe file.
                            FenviNia.AppHelper.RunAndCapture(FenviNia.AppHelper.AppDirectory + "\\Pa_UsoServicios",
                                "java",
                                " -Dfile.encoding=UTF-8 -Dstdout.encoding=UTF-8 -Dstderr.encoding=UTF-8 " + "-jar Pa_UsoServicios.jar SubirJsonOffLineGen " + Path.GetFileNameWithoutExtension(file));

                            FenviNia.AppHelper.HideConsoleWindow = false;
                            // Success is detected only by an authorization protocol label in the
                            // output, read up to the next CRLF; an empty result means the upload
                            // failed.
                            string protocol = FenviNia.AppHelper.ExtractBetween(FenviNia.AppHelper.LastCommandOutput, "NroProtAutorizacion: ", "\r\n");
                            if (protocol == "")
                            {
                                // The error message is taken from a dMsgRes JSON field if present,
                                // otherwise from the text between ".json" plus CRLF and "==", with
                                // line breaks turned into ". ".
                                string message = FenviNia.AppHelper.ExtractBetween(FenviNia.AppHelper.LastCommandOutput, "dMsgRes\":\"", "\"");
                                if (message == "")
                                {
                                    message = FenviNia.AppHelper.ExtractBetween(FenviNia.AppHelper.LastCommandOutput, ".json\r\n", "==").Replace("\r\n", ". ");
                                }
                                FenviNia.AppHelper.ShowNotification("Error al enviar contigencia de documento anterior: " + message, true);
                                // Output containing the quoted code 1513 is handled as a
                                // duplicate: both files are deleted and no database row is
                                // changed.
                                if (FenviNia.AppHelper.LastCommandOutput.IndexOf("\"1513\"") != -1)
                                {
                                    File.Delete(file);
                                    File.Delete(cufePath);
                                    FenviNia.AppHelper.WriteLog("ERR: Documento Duplicado");
                                }
                                else
                                {
                                    // Renaming to .error takes the file out of later passes,
                                    // because only .json files are listed; the tool's full output
                                    // is saved next to it.
                                    File.Move(file, file + ".error");
                                    File.WriteAllText(file + ".error.txt", FenviNia.AppHelper.LastCommandOutput);
                                    // COM_FISCAL takes this upload's own message, cut to 300 characters, so
                                    // this row no longer matches the CUFE afterwards.
                                    FenviNia.AppHelper.ExecuteQuery(connection, "UPDATE TRANSACCMAESTRO SET ESTADO_FE = 3, COM_FISCAL = " + FenviNia.AppHelper.ToSqlLiteral(Iris.InvoicePrintService.NormalizeDateText(message, 300)) + " WHERE COM_FISCAL = " + FenviNia.AppHelper.ToSqlLiteral(cufe));
                                }
                            }
                            else
                            {
                                // Success path: the captured protocol and the current local time
                                // are written to the database.
                                certifiedAt = DateTime.Now;
                                authorization = protocol;
                                // Deletes the file with the same name under
                                // ProcesadosSubirOffLine, then the .cufe file; the pending path
                                // itself is not deleted in this branch.
                                File.Delete(file.Replace("PendientesSubirOffLine", "ProcesadosSubirOffLine"));
                                File.Delete(cufePath);
                                FenviNia.AppHelper.ShowNotification("Se envió documento en contigencia exitosamente: " + cufe, false);
                                // Marks the row whose COM_FISCAL equals the CUFE with ESTADO_FE 1,
                                // the certification time as yyyy-MM-dd HH:mm:ss, and the protocol.
                                FenviNia.AppHelper.ExecuteQuery(connection, "UPDATE TRANSACCMAESTRO SET ESTADO_FE = 1, FECHA_CER = " + FenviNia.AppHelper.ToSqlLiteral(certifiedAt.ToString("yyyy-MM-dd HH:mm:ss")) + ", PROTO_AUTORIZACION = " + FenviNia.AppHelper.ToSqlLiteral(authorization) + " WHERE COM_FISCAL = " + FenviNia.AppHelper.ToSqlLiteral(cufe));
                            }
                        }
                        connection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the whole pass; files not yet reached stay pending for the
                // next call.
                FenviNia.AppHelper.ShowNotification("Falló el proceso de envio de contigencias: " + ex.Message, false);
                FenviNia.AppHelper.WriteLog("Falló el proceso de envio: " + ex.Message);
            }
            IsCredit = false;
        }

        /// <summary>
        /// Starts a new document and fills in its header and customer data; it always returns true.
        /// </summary>
        override internal bool SaveReceipt(string name, string taxId, string checkDigit, string referenceCufe, DateTime referenceDate, string reserved1, string documentNumber, string reserved2, bool reservedFlag1, bool reservedFlag2, PrinterStatus clientType, decimal retention)
        {
            IsActive2 = false;
            TaxAccumulator.UseRounding = true;
            IsPaid = true;
            document = new DocumentoElectronico();
            document.tipoSucursal = "1";
            document.datosTransaccion = new datosTransaccion();
            document.datosTransaccion.tipoEmision = "01";
            // Invoices use type 01; other documents use 04 when a reference CUFE is given and 06
            // when it is empty.
            document.datosTransaccion.tipoDocumento = Customer == PrinterOption.Invoice ? "01" : referenceCufe == "" ? "06" : "04";
            document.datosTransaccion.numeroDocumentoFiscal = Iris.InvoicePrintService.FitText(documentNumber, 10);
            // Keeps the rightmost ten characters of the fitted number.
            document.datosTransaccion.numeroDocumentoFiscal = document.datosTransaccion.numeroDocumentoFiscal.Substring(document.datosTransaccion.numeroDocumentoFiscal.Length - 10, 10);
            document.codigoSucursalEmisor = Norletia.ConfigForm.GetElecSucursal();
            document.datosTransaccion.puntoFacturacionFiscal = Norletia.ConfigForm.GetElecSucursalPunto();
            // A tax ID containing CC (dots removed, case-insensitive) forces the final-consumer
            // type, whatever clientType was passed.
            if (taxId.Replace(".", "").ToUpper().IndexOf("CC") != -1) { clientType = PrinterStatus.FinalConsumer; }
            // An issue date that is three or more whole days old is replaced by the current time;
            // for example, an issue date four days back becomes now.
            if ((DateTime.Now.Subtract(IssueDate)).Days >= 3) { IssueDate = DateTime.Now; }
            // Local time is formatted with a fixed -05:00 offset added, not the machine's actual
            // offset.
            document.datosTransaccion.fechaEmision = IssueDate.ToString("yyyy-MM-ddTHH:mm:ss") + "-05:00";
            document.datosTransaccion.fechaSalida = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "-05:00";
            document.datosTransaccion.naturalezaOperacion = "01";
            document.datosTransaccion.tipoOperacion = "1";
            // Only a credit note that has a reference CUFE gets a referenced-document list,
            // holding exactly one entry.
            if (Customer == PrinterOption.CreditNote && referenceCufe != "")
            {
                document.datosTransaccion.listaDocsFiscalReferenciados = new listaDocsFiscalReferenciados();
                document.datosTransaccion.listaDocsFiscalReferenciados.Add(new docFiscalReferenciado());
                document.datosTransaccion.listaDocsFiscalReferenciados[0].cufeFEReferenciada = referenceCufe;
                document.datosTransaccion.listaDocsFiscalReferenciados[0].fechaEmisionDocFiscalReferenciado = referenceDate.ToString("yyyy-MM-ddTHH:mm:ss") + "-05:00";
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

            // Foreigner maps to 04, legal or natural taxpayer to 01, final consumer to 02, and
            // every other type to 03.
            document.datosTransaccion.cliente.tipoClienteFE = clientType == PrinterStatus.Foreigner ? "04" : (clientType == PrinterStatus.LegalTaxpayer || clientType == PrinterStatus.NaturalTaxpayer) ? "01" : (clientType == PrinterStatus.FinalConsumer ? "02" : "03");
            // Legal taxpayers and government get taxpayer type 2, other non-foreigners get 1;
            // foreigners get an empty type and identification type 01.
            if (clientType != PrinterStatus.Foreigner) { document.datosTransaccion.cliente.tipoContribuyente = (clientType == PrinterStatus.LegalTaxpayer || clientType == PrinterStatus.Government) ? "2" : "1"; }
            else
            {
                document.datosTransaccion.cliente.tipoContribuyente = "";
                document.datosTransaccion.cliente.tipoIdentificacion = "01";
            }
            checkDigit = FenviNia.AppHelper.ToStringSafe(checkDigit);
            // Without a separate check digit, a tax ID written as "8-123-456 DV 07" is split into
            // taxId "8-123-456" and checkDigit "07".
            if (checkDigit == "" && taxId != "")
            {
                var parts = FenviNia.AppHelper.SplitNonEmpty(taxId, " DV ");
                taxId = parts[0];
                if (parts.Length == 2)
                {
                    checkDigit = parts[1];
                }
            }
            // The tax ID is used as the RUC only when its trimmed length exceeds five and it
            // contains a hyphen; otherwise the all-zero placeholder is set.
            if ((taxId.Trim()).Length > 5 && taxId.IndexOf("-") != -1) { document.datosTransaccion.cliente.numeroRUC = taxId == "" ? "00000-0-00000" : taxId; } else { document.datosTransaccion.cliente.numeroRUC = "00000-0-00000"; }
            // Customers other than final consumers that have no usable RUC get a different fixed
            // placeholder.
            if (clientType != PrinterStatus.FinalConsumer && document.datosTransaccion.cliente.numeroRUC == "00000-0-00000")
            {
                document.datosTransaccion.cliente.numeroRUC = "00010-0-00011";
            }
            if (clientType == PrinterStatus.Foreigner) { document.datosTransaccion.cliente.nroIdentificacionExtranjero = taxId; } else { document.datosTransaccion.cliente.nroIdentificacionExtranjero = ""; }
            if (document.datosTransaccion.cliente.direccion != "") { document.datosTransaccion.cliente.direccion = ClientName; }
            // Final consumers and foreigners get check digit "00"; for foreigners it is cleared
            // again further down.
            if (clientType == PrinterStatus.FinalConsumer || clientType == PrinterStatus.Foreigner)
            {
                document.datosTransaccion.cliente.digitoVerificadorRUC = "00";
            }
            else
            {
                // Only customers that are neither final consumers nor foreigners get the address,
                // the location code from Station and a computed check digit.
                var location = Norletia.LocationCode.Find(Station);
                document.datosTransaccion.cliente.direccion = ClientName;
                document.datosTransaccion.cliente.codigoUbicacion = Station;
                var parsedDigit = 0;
                if (checkDigit.Length == 2 && Int32.TryParse(checkDigit, out parsedDigit))//Se asegura de que sea un numero y hasta 2 posiciones
                {
                    document.datosTransaccion.cliente.digitoVerificadorRUC = checkDigit;
                }
                else
                {
                    // The digit is computed from the RUC's digits; the "0" prefix lets an RUC with
                    // no digits parse as 0, and "00010-0-00011" becomes 10000011.
                    document.datosTransaccion.cliente.digitoVerificadorRUC = FenviNia.AppHelper.ComputeCheckDigit(long.Parse("0" + FenviNia.AppHelper.KeepDigits(document.datosTransaccion.cliente.numeroRUC))).ToString();
                }
                // A computed "--" falls back to whatever check digit the caller supplied.
                if (document.datosTransaccion.cliente.digitoVerificadorRUC == "--")
                {
                    document.datosTransaccion.cliente.digitoVerificadorRUC = checkDigit;
                }
                if (location != null)
                {
                    // Adds the accent to PANAMA in the province name, covering PANAMA OESTE as
                    // well, before the name is copied into the customer.
                    location.Province = location.Province.Replace("PANAMA OESTE", "PANAMÁ OESTE");
                    location.Province = location.Province.Replace("PANAMA", "PANAMÁ");
                    document.datosTransaccion.cliente.provincia = location.Province;
                    document.datosTransaccion.cliente.distrito = location.District;
                    document.datosTransaccion.cliente.corregimiento = location.Township;
                }
                // The "y" placeholder makes a seven-digit number eight characters long before
                // grouping by four, and it is stripped after the groups are joined with hyphens.
                ClientId = Iris.InvoicePrintService.FitText(FenviNia.AppHelper.KeepDigits(ClientId), 7);
                if (ClientId.Length == 7) { ClientId = "y" + ClientId; }
                document.datosTransaccion.cliente.telefono1 = FenviNia.AppHelper.JoinStrings(FenviNia.AppHelper.ChunkString(ClientId, 4), "-").Replace("y", "");
            }
            document.datosTransaccion.cliente.razonSocial = name;
            // The Terminal value is used as the customer's email, and null is stored when it is
            // empty.
            document.datosTransaccion.cliente.correoElectronico1 = Terminal == "" ? null : Terminal;
            // Builds the phone number again whenever an email is present, including for final
            // consumers and foreigners, which skipped the earlier branch.
            if (FenviNia.AppHelper.ToStringSafe(document.datosTransaccion.cliente.correoElectronico1) != "" && ClientId != "")
            {
                ClientId = Iris.InvoicePrintService.FitText(FenviNia.AppHelper.KeepDigits(ClientId), 7);
                if (ClientId.Length == 7) { ClientId = "y" + ClientId; }
                document.datosTransaccion.cliente.telefono1 = FenviNia.AppHelper.JoinStrings(FenviNia.AppHelper.ChunkString(ClientId, 4), "-").Replace("y", "");
            }

            // Takes the first line of the upper-cased ClientName; the appended CRLF and space make
            // sure the split yields at least one element, so "Calle 1\r\nCity" gives "CALLE 1".
            document.datosTransaccion.cliente.paisExtranjero = ClientName != "" ? FenviNia.AppHelper.SplitNonEmpty(ClientName.ToUpper() + "\r\n ", "\r\n")[0] : "";
            document.datosTransaccion.cliente.pais = "PA";
            document.datosTransaccion.cliente.paisOtro = "";
            // Foreigners send no RUC or check digit; all other types get an empty foreign country
            // instead.
            if (clientType == PrinterStatus.Foreigner)
            {
                document.datosTransaccion.cliente.numeroRUC = "";
                document.datosTransaccion.cliente.digitoVerificadorRUC = "";
            }
            else
            {
                document.datosTransaccion.cliente.paisExtranjero = "";
            }
            // Fresh item, totals and payment containers; PrintTicket and TryAddField add to these
            // by index.
            document.listaItems = new listaItems();
            document.totalesSubTotales = new totalesSubTotales();
            document.totalesSubTotales.listaFormaPago = new listaFormaPago();
            // A retention is attached only when nonzero, with code 2 for government and 4 for
            // everyone else.
            if (retention != 0)
            {
                document.totalesSubTotales.retencion = new retencion();
                document.totalesSubTotales.retencion.codigoRetencion = clientType == PrinterStatus.Government ? "2" : "4";
                document.totalesSubTotales.retencion.montoRetencion = Iris.InvoicePrintService.FormatCursor(retention) ?? "";
            }
            return true;
        }

        /// <summary>
        /// Appends one item and adds its price, tax and total to the running sums that ComputeTotal
        /// reads.
        /// </summary>
        override internal bool PrintTicket(string code, string[] descriptionLines, List<string> notes, decimal unitPrice, decimal lineDiscount, decimal quantity, string unit, decimal taxRate, decimal extra1, decimal extra2, bool flag1, bool flag2, decimal extra3, decimal extra4, string extra5)
        {
            document.listaItems.Add(new Item());
            document.listaItems[itemCount].descripcion = FenviNia.AppHelper.JoinStrings(descriptionLines, " ");
            var unitOfMeasure = "und";
            // The code may carry a unit suffix after "$$$" and a CPBS code after "///"; "$$$" is
            // split first, so "A1///123$$$kg" gives unit "kg", then code "A1" and CPBS "123".
            if (code.IndexOf("$$$") != -1) { var parts = FenviNia.AppHelper.SplitNonEmpty(code, "$$$"); code = parts[0]; if (parts.Length > 1) { unitOfMeasure = parts[1]; } }
            string cpbsCode = null;
            if (code.IndexOf("///") != -1) { var parts = FenviNia.AppHelper.SplitNonEmpty(code, "///"); code = parts[0]; if (parts.Length > 1) { cpbsCode = parts[1]; } }
            // Non-alphanumeric characters are replaced and the code is limited to 20 characters.
            document.listaItems[itemCount].codigo = Iris.InvoicePrintService.NormalizeDateText(FenviNia.AppHelper.ReplaceNonAlnum(code), 20);
            if (cpbsCode != null) { document.listaItems[itemCount].codigoCPBS = cpbsCode; }
            document.listaItems[itemCount].unidadMedida = unitOfMeasure;
            document.listaItems[itemCount].cantidad = quantity.ToString("F6");
            document.listaItems[itemCount].fechaFabricacion = "";
            document.listaItems[itemCount].fechaCaducidad = "";
            document.listaItems[itemCount].unidadMedidaCPBS = "";
            document.listaItems[itemCount].infoItem = "";
            document.listaItems[itemCount].precioUnitario = unitPrice.ToString("F6");
            // The line discount is spread per unit; a quantity of zero throws
            // DivideByZeroException here.
            document.listaItems[itemCount].precioUnitarioDescuento = (lineDiscount / quantity).ToString("F6");
            // Parsing back the six-decimal string makes the price calculation use exactly the
            // value that was written into the item.
            var unitDiscount = decimal.Parse(document.listaItems[itemCount].precioUnitarioDescuento);
            // Example: unit price 10, line discount 3, quantity 3 gives a unit discount of 1, (10
            // - 1) * 3 = 27.0000; at a 7% rate the tax is 1.89000 and the line total 28.89000.
            var linePrice = FenviNia.AppHelper.RoundAwayFromZeroTo(FenviNia.AppHelper.RoundAwayFromZeroTo(unitPrice - unitDiscount, 6) * FenviNia.AppHelper.RoundAwayFromZeroTo(quantity, 6), 4);
            document.listaItems[itemCount].precioItem = linePrice.ToString("F4");
            netTotal += linePrice;
            document.listaItems[itemCount].codigoGTIN = "";
            document.listaItems[itemCount].cantGTINCom = "";
            document.listaItems[itemCount].codigoGTINInv = "";
            document.listaItems[itemCount].cantGTINComInv = "";
            document.listaItems[itemCount].tasaISC = "0.00";
            document.listaItems[itemCount].valorISC = "0.00";
            var lineTax = FenviNia.AppHelper.RoundAwayFromZeroTo((taxRate / 100) * linePrice, 5);
            // The rate field is "0" followed by the index that FindRateIndex returns for the
            // percentage.
            document.listaItems[itemCount].tasaITBMS = "0" + FindRateIndex(taxRate);
            document.listaItems[itemCount].valorITBMS = lineTax.ToString("F5");
            var lineTotal = FenviNia.AppHelper.RoundAwayFromZeroTo(linePrice + lineTax, 5);
            document.listaItems[itemCount].valorTotal = lineTotal.ToString("F5"); //El total del item (total = precioItem + totalTax + totalISC)
            itemsTotal += lineTotal;
            taxTotal += lineTax;
            itemCount++;
            return true;
        }

        /// <summary>
        /// Appends one payment entry and updates the running amount received and the change.
        /// </summary>
        override internal bool TryAddField(ReceiptBase.LineKind kind, string description, decimal amount)
        {
            // Saved documents default to code 99 and keep the caller's description; otherwise the
            // default is 02.
            string paymentCode = IsSaved ? "99" : "02", paymentDescription = "";
            if (kind == ReceiptBase.LineKind.Cash) { paymentCode = "02"; }
            if (kind == ReceiptBase.LineKind.Credit) { paymentCode = "01"; }
            if (kind == ReceiptBase.LineKind.CreditCard) { paymentCode = "03"; }
            if (kind == ReceiptBase.LineKind.DebitCard) { paymentCode = "04"; }
            if (kind == ReceiptBase.LineKind.Transfer) { paymentCode = "08"; }
            if (IsSaved) { paymentDescription = description; }
            else
            {
                // When not saved, checks, other, voucher and credit-card payments take a
                // description, and any non-empty description turns the code into 99, so a
                // described card payment is sent as 99 and not 03.
                if (kind == ReceiptBase.LineKind.Check) { paymentDescription = "Pago Cheque"; }
                if (kind == ReceiptBase.LineKind.Other) { paymentDescription = description; }
                if (kind == ReceiptBase.LineKind.Voucher) { paymentDescription = description; }
                if (kind == ReceiptBase.LineKind.CreditCard) { paymentDescription = description; }
                if (paymentDescription != "") { paymentCode = "99"; }
            }
            document.totalesSubTotales.listaFormaPago.Add(new FormaPago());
            document.totalesSubTotales.listaFormaPago[paymentCount].formaPagoFact = paymentCode;
            document.totalesSubTotales.listaFormaPago[paymentCount].descFormaPago = paymentDescription;
            document.totalesSubTotales.listaFormaPago[paymentCount].valorCuotaPagada = Iris.InvoicePrintService.FormatCursor(amount);
            totalReceived += amount;
            document.totalesSubTotales.totalValorRecibido = Iris.InvoicePrintService.FormatCursor(totalReceived);
            // Change is rounded received minus rounded invoiceTotal, using the last value
            // ComputeTotal set; received 20 against a total of 18.456 gives 20.00 - 18.46 = 1.54.
            document.totalesSubTotales.vuelto = Iris.InvoicePrintService.FormatCursor(FenviNia.AppHelper.RoundAwayFromZeroTo(totalReceived, 2) - FenviNia.AppHelper.RoundAwayFromZeroTo(invoiceTotal, 2));
            paymentCount++;
            return true;
        }
        /// <summary>
        /// Fills the document totals from the sums gathered by PrintTicket and always returns 0.
        /// </summary>
        override internal decimal ComputeTotal(decimal total, decimal amount1, decimal discountAmount, decimal amount3, decimal amount4, decimal amount5, decimal amount6, bool flag1, decimal amount8, bool flag2, bool flag3, decimal amount11, decimal amount12, decimal amount13, decimal amount14)
        {
            // The discount is rounded to two places, and the tax ratio divides taxTotal by
            // netTotal, so a zero net total throws DivideByZeroException.
            discount = discountAmount = FenviNia.AppHelper.RoundAwayFromZeroTo(discountAmount, 2); invoiceTotal = total; var taxRatio = taxTotal / netTotal;
            // The discount is grossed up by the tax ratio: net 100, tax 7 and discount 10 give a
            // ratio of 0.07 and a total discount of 10.70.
            decimal totalDiscount = discountAmount + discountAmount * taxRatio;
            // The net total is rounded and converted with ToString, not FormatCursor like the
            // other amounts.
            document.totalesSubTotales.totalPrecioNeto = FenviNia.AppHelper.RoundAwayFromZeroTo(netTotal, 2).ToString();
            document.totalesSubTotales.totalITBMS = Iris.InvoicePrintService.FormatCursor(taxTotal);
            document.totalesSubTotales.totalISC = "0.00";
            // The taxed-amount field receives the tax total, the same value as totalITBMS.
            document.totalesSubTotales.totalMontoGravado = Iris.InvoicePrintService.FormatCursor(taxTotal);
            document.totalesSubTotales.totalDescuento = Iris.InvoicePrintService.FormatCursor(totalDiscount);
            document.totalesSubTotales.totalAcarreoCobrado = "";
            document.totalesSubTotales.valorSeguroCobrado = "";
            document.totalesSubTotales.totalFactura = Iris.InvoicePrintService.FormatCursor(total);
            document.totalesSubTotales.tiempoPago = "1";
            document.totalesSubTotales.nroItems = itemCount.ToString();
            document.totalesSubTotales.totalTodosItems = Iris.InvoicePrintService.FormatCursor(itemsTotal);
            if (totalDiscount != 0) //Descuentos
            {
                document.totalesSubTotales.listaDescBonificacion = new listaDescBonificacion();
                document.totalesSubTotales.listaDescBonificacion.Add(new DescuentoBonificacion());
                document.totalesSubTotales.listaDescBonificacion[0].descDescuento = "Descuento Global";
                document.totalesSubTotales.listaDescBonificacion[0].montoDescuento = Iris.InvoicePrintService.FormatCursor(totalDiscount); //Descuentos
            }
            return 0;
        }

        override internal string GetReceiptNumber()
        {
            return "TFHKA_ELECTRONICA";
        }

        override internal string GetCashierName()
        {
            return "TFHKA_ELECTRONICA";
        }

        override internal string GetTerminalId()
        {
            // Returns the configured service token.
            return Norletia.ConfigForm.GetTfhkaToken();
        }

        /// <summary>
        /// Looks up tax ID f as type "1" and then as type "2" if the first answer is not 200; the
        /// reply is "OK|N or J|ruc|dv|name" or "ERROR|message".
        /// </summary>
        override internal string ToPrintableText(string f)
        {
            try
            {
                var response = QueryTaxId("1", f);
                if (response.codigo != "200") { response = QueryTaxId("2", f); }
                if (response.codigo == "200")
                {
                    // N marks tipoRuc "1"; every other type is reported as J.
                    return "OK|" + (response.infoRuc.tipoRuc == "1" ? "N" : "J") + "|" +
                        response.infoRuc.ruc + "|" + response.infoRuc.dv + "|" +
                        response.infoRuc.razonSocial;
                }
                else { return "ERROR|" + response.mensaje.Replace("|", ""); }
            }
            catch (Exception ex)
            {
                // Pipes are removed from service messages in the error branch so the reply keeps
                // its field layout, but exception text is passed through unchanged.
                FenviNia.AppHelper.ShowNotification(lastError = ex.Message, true);
                FenviNia.AppHelper.WriteLog(ex.Message);
                return "ERROR|" + lastError;
            }
        }

        /// <summary>
        /// Last error shown to the user; written by ToPrintableText and IsValidRate and returned by
        /// ReadInput.
        /// </summary>
        internal string lastError = "";
        internal ElectronicInvoiceGateway2()
        {
        }

        /// <summary>
        /// This and the following status overrides return constants, so callers always see a valid
        /// code, a ready and online device, and a tax ID.
        /// </summary>
        override internal bool IsValidCode(string f)
        { return true; }

        override internal bool CanPrintTip()
        { return true; }

        override internal string GetRateLabel(Int32 f)
        { return f.ToString(); }

        override internal bool IsPrinterReady()
        {
            return true;
        }

        override internal Int32 CountItems(PrinterOption f)
        { return 0; }

        override internal bool HasTaxId()
        { return true; }

        override internal bool IsOnline()
        { return true; }

        override internal bool PrintZReport()
        { return true; }

        /// <summary>
        /// Builds a tax-ID query from the configured token and password, calls EnableTls12 first,
        /// and returns the service reply unchanged; exceptions reach the caller.
        /// </summary>
        private static ConsultarRucDVResponse QueryTaxId(string rucType, string ruc)
        {
            var client = new ServiceClient();
            FenviNia.AppHelper.EnableTls12();
            var request = new consultarRucDVRequest();
            request.tokenEmpresa = Norletia.ConfigForm.GetTfhkaToken();
            request.tokenPassword = Norletia.ConfigForm.GetTfhkaPassword();
            request.tipoRuc = rucType;
            request.ruc = ruc;
            var response = client.ConsultarRucDV(request);
            return response;
        }

        override internal void PrintHeader()
        { }

        /// <summary>
        /// Runs ExecL99.exe from the Pa_UsoServicios folder under f with q and r as quoted
        /// arguments, waits for it, and returns true only on exit code 0; a failed start or any
        /// exception gives false.
        /// </summary>
        public static bool RunLicenseCheck(string f, string q, string r)
        {
            try
            {
                using (var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = f + "\\\\Pa_UsoServicios\\ExecL99.exe",
                    Arguments = "\"" + q + "\" \"" + r + "\" ",
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = false,
                    RedirectStandardError = false
                }))
                {
                    if (process == null) { return false; }
                    process.WaitForExit();
                    return process.ExitCode == 0;
                }
            }
            catch { return false; }
        }

        /// <summary>
        /// Balances the change and submits the document, storing the CUFE, QR and protocol on
        /// success; it returns false with lastError set on any failure.
        /// </summary>
        override internal bool IsValidRate(decimal rate)
        {
            IsTaxIncluded = false;
            try
            {
                var received = decimal.Parse(document.totalesSubTotales.totalValorRecibido);
                var invoiced = decimal.Parse(document.totalesSubTotales.totalFactura);
                document.totalesSubTotales.vuelto = Iris.InvoicePrintService.FormatCursor(received - invoiced);
                // A negative change means the payments fell short: 18.40 received against 18.46
                // gives a shortfall of 0.06, which is added to the received total and to the first
                // payment, and the change becomes 0.00.
                if (document.totalesSubTotales.vuelto.IndexOf("-") != -1)
                {
                    var shortfall = -decimal.Parse(document.totalesSubTotales.vuelto);
                    document.totalesSubTotales.totalValorRecibido = (decimal.Parse(document.totalesSubTotales.totalValorRecibido) + shortfall) + "";
                    // This line needs at least one payment entry; with none, the exception is
                    // caught below and false is returned.
                    document.totalesSubTotales.listaFormaPago[0].valorCuotaPagada = (decimal.Parse(document.totalesSubTotales.listaFormaPago[0].valorCuotaPagada) + shortfall) + "";
                    document.totalesSubTotales.vuelto = "0.00";
                }
                // The CUFE is sent empty, and the service's answer fills Sequence.
                document.usoPosterior = new usoPosterior();
                document.usoPosterior.cufe = "";
                // The memo is flattened to a single line, since it is also written into the
                // pipe-delimited L01 line.
                document.datosTransaccion.informacionInteres = Memo.Replace("\r\n", "");

                var client = new ServiceClient();
                FenviNia.AppHelper.EnableTls12();
                EnviarResponse response = null;
                string fileKey;

                FenviNia.AppHelper.EnableTls12();
                // Files go under the application folder unless the felTransServer file names a
                // server folder and cna() is false.
                string baseFolder = FenviNia.AppHelper.AppDirectory, serverFolder = FenviNia.AppHelper.ReadAppFile("felTransServer");
                if (Norletia.ConfigForm.cna()) { serverFolder = ""; }
                if (serverFolder != "") { baseFolder = serverFolder; }

                // Appending the marker and then removing it, first with a preceding backslash,
                // strips one trailing backslash: "\\srv\share\" becomes "\\srv\share".
                if (serverFolder != "") { serverFolder += "HEHEERTETGHJSSXZXXRTTT"; serverFolder = serverFolder.Replace("\\HEHEERTETGHJSSXZXXRTTT", "HEHEERTETGHJSSXZXXRTTT").Replace("HEHEERTETGHJSSXZXXRTTT", ""); }
                // The server folder is used only when its Doc-Pendientes folder exists; otherwise
                // files fall back to the application folder.
                if (serverFolder != "" && !Directory.Exists(serverFolder + "\\Pa_UsoServicios\\ProcesarTXT\\Doc-Pendientes\\")) { serverFolder = ""; }
                // The web service is called directly only when ckj() is false and no server folder
                // is in use; otherwise the text-file route runs.
                if (!Norletia.ConfigForm.ckj() && serverFolder == "")
                {
                    response = client.Enviar(
                        Norletia.ConfigForm.GetTfhkaToken(),
                        Norletia.ConfigForm.GetTfhkaPassword(),
                        document);
                }
                else
                {
                    FenviNia.AppHelper.WriteLog("Modo Licencia");
                    // One unique key names both the text file and the argument passed to the java
                    // tool.
                    fileKey = FenviNia.AppHelper.GenerateUniqueKey();
                    var lines = new List<string>();
                    var doc = document;

                    // Each line is positional and pipe-delimited, so the order of fields and the
                    // count of empty slots must be kept.
                    lines.Add("L01|01|" + doc.datosTransaccion.tipoDocumento + "|" + FenviNia.AppHelper.KeepNumeric(doc.datosTransaccion.numeroDocumentoFiscal) + "|" + doc.datosTransaccion.puntoFacturacionFiscal + "|" + doc.codigoSucursalEmisor + "|" + doc.datosTransaccion.fechaEmision + "|01|1|1|1|1|1|1|" + doc.datosTransaccion.informacionInteres + "|" + doc.datosTransaccion.tipoVenta + "|" + doc.datosTransaccion.fechaSalida + "|||1||");
                    // When no location code was set, for instance for final consumers and
                    // foreigners, it is filled from the elecDigiFacCodUbi setting; an unknown code
                    // leaves location null and throws.
                    if (doc.datosTransaccion.cliente.codigoUbicacion == null)
                    {
                        var location = Norletia.LocationCode.Find(Norletia.ConfigForm.GetSetting("elecDigiFacCodUbi"));
                        doc.datosTransaccion.cliente.codigoUbicacion = Norletia.ConfigForm.GetSetting("elecDigiFacCodUbi");
                        doc.datosTransaccion.cliente.provincia = location.Province;
                        doc.datosTransaccion.cliente.distrito = location.District;
                        doc.datosTransaccion.cliente.corregimiento = location.Township;
                    }
                    var paidTotal = 0.0M;
                    for (var i = 0; i < document.totalesSubTotales.listaFormaPago.Count; i++)
                    {
                        paidTotal += decimal.Parse(doc.totalesSubTotales.listaFormaPago[i].valorCuotaPagada);
                    }
                    if (doc.datosTransaccion.cliente.tipoClienteFE == "02")//Consumidor Final
                    {
                        // Final consumers are written with fixed RUC and taxpayer values and
                        // accent-normalized address fields.
                        lines.Add("L02|02|1|00-00-00||" + doc.datosTransaccion.cliente.razonSocial + "|" + FenviNia.AppHelper.NormalizeAccents(doc.datosTransaccion.cliente.direccion) + "|" + doc.datosTransaccion.cliente.codigoUbicacion + "|" + FenviNia.AppHelper.NormalizeAccents(doc.datosTransaccion.cliente.provincia) + "|" + FenviNia.AppHelper.NormalizeAccents(doc.datosTransaccion.cliente.distrito) + "|" + FenviNia.AppHelper.NormalizeAccents(doc.datosTransaccion.cliente.corregimiento) + "|000-0000||||||PA|||||");
                    }
                    else
                    {
                        // For other customers the address keeps only letters and digits, and the
                        // email is written only when it contains "@".
                        lines.Add("L02|" + doc.datosTransaccion.cliente.tipoClienteFE + "|" + doc.datosTransaccion.cliente.tipoContribuyente + "|" + doc.datosTransaccion.cliente.numeroRUC + "|" + doc.datosTransaccion.cliente.digitoVerificadorRUC + "|" + doc.datosTransaccion.cliente.razonSocial + "|" + FenviNia.AppHelper.KeepLettersDigits(doc.datosTransaccion.cliente.direccion) + "|" + doc.datosTransaccion.cliente.codigoUbicacion + "|" + doc.datosTransaccion.cliente.provincia + "|" + doc.datosTransaccion.cliente.distrito + "|" + doc.datosTransaccion.cliente.corregimiento + "|000-0000|" + doc.datosTransaccion.cliente.telefono1 + "|||" + (FenviNia.AppHelper.ToStringSafe(doc.datosTransaccion.cliente.correoElectronico1).Contains("@") ? doc.datosTransaccion.cliente.correoElectronico1 : "") + "||PA||" + doc.datosTransaccion.cliente.tipoIdentificacion + "|" + doc.datosTransaccion.cliente.nroIdentificacionExtranjero + "|" + doc.datosTransaccion.cliente.paisExtranjero + "|");
                    }
                    // The L04 line is written only when SaveReceipt created a reference, that is,
                    // for a credit note with a reference CUFE.
                    if (document.datosTransaccion.listaDocsFiscalReferenciados != null)
                    {
                        lines.Add("L04|" + doc.datosTransaccion.listaDocsFiscalReferenciados[0].fechaEmisionDocFiscalReferenciado + "|" + doc.datosTransaccion.listaDocsFiscalReferenciados[0].cufeFEReferenciada + "|||");
                    }
                    for (var i = 0; i < document.listaItems.Count; i++)
                    {
                        // One L06 line per item; the CPBS code is written through ToStringSafe
                        // because it stays null when the item code had no "///" part.
                        lines.Add("L06|" + doc.listaItems[i].codigo + "|" + doc.listaItems[i].descripcion + "|" + doc.listaItems[i].cantidad + "|" + doc.listaItems[i].precioUnitario + "|" + doc.listaItems[i].precioUnitarioDescuento + "|" + doc.listaItems[i].precioItem + "|||" + doc.listaItems[i].tasaITBMS + "|" + doc.listaItems[i].valorITBMS + "|||||" + doc.listaItems[i].valorTotal + "|" + doc.listaItems[i].unidadMedida + "|||||" + FenviNia.AppHelper.ToStringSafe(doc.listaItems[i].codigoCPBS) + "|" + doc.listaItems[i].unidadMedidaCPBS + "||||||");
                    }
                    // Totals line: totalTodosItems fills two positions, and the retention fields
                    // are left blank when there is no retention.
                    lines.Add("L07|" + doc.totalesSubTotales.totalPrecioNeto + "|" + doc.totalesSubTotales.totalITBMS + "||" + doc.totalesSubTotales.totalMontoGravado + "|" + doc.totalesSubTotales.totalTodosItems + "||||" + document.totalesSubTotales.totalFactura + "|" + doc.totalesSubTotales.totalTodosItems + "||" + doc.totalesSubTotales.tiempoPago + "|" + doc.totalesSubTotales.nroItems + "|" + (doc.totalesSubTotales.retencion == null ? "" : doc.totalesSubTotales.retencion.codigoRetencion) + "|" + (doc.totalesSubTotales.retencion == null ? "" : doc.totalesSubTotales.retencion.montoRetencion) + "|");
                    for (var i = 0; i < document.totalesSubTotales.listaFormaPago.Count; i++)
                    {
                        // One L08 line per payment, in the order TryAddField added them.
                        lines.Add("L08|" + doc.totalesSubTotales.listaFormaPago[i].formaPagoFact + "|" + doc.totalesSubTotales.listaFormaPago[i].valorCuotaPagada + "|" + doc.totalesSubTotales.listaFormaPago[i].descFormaPago + "|");
                    }
                    if (document.totalesSubTotales.listaDescBonificacion != null) //Descuentos
                    {
                        lines.Add("L10|" + doc.totalesSubTotales.listaDescBonificacion[0].descDescuento + "|" + doc.totalesSubTotales.listaDescBonificacion[0].montoDescuento + "|");
                    }
                    // The full text is logged before the file is written.
                    FenviNia.AppHelper.WriteLog(FenviNia.AppHelper.JoinStrings(lines, "\r\n"));
                    File.WriteAllLines(baseFolder + "\\Pa_UsoServicios\\ProcesarTXT\\Doc-Pendientes\\" + fileKey + ".txt", lines.ToArray(), Encoding.UTF8);
                    // The java step runs only when the license check passes; demo configurations
                    // pass test.json and all others rinfeld.json.
                    if (RunLicenseCheck(baseFolder, baseFolder + "\\Pa_UsoServicios\\ProcesarTXT\\Doc-Pendientes\\" + fileKey + ".txt", baseFolder + "\\Pa_UsoServicios\\" + (Norletia.ConfigForm.IsDemoConfig() ? "test.json" : "rinfeld.json")))
                    {
                        FenviNia.AppHelper.LastCommandOutput = "";

                        FenviNia.AppHelper.HideConsoleWindow = true;

                        FenviNia.AppHelper.RunAndCapture(baseFolder + "\\Pa_UsoServicios", "java", "-jar Pa_UsoServicios.jar ProcesarTxtInd " + fileKey);
                        FenviNia.AppHelper.HideConsoleWindow = false;
                    }
                    else
                    {
                        // A failed check leaves this message as the output, so the success test
                        // below fails.
                        FenviNia.AppHelper.LastCommandOutput = "Configuración inválida";
                    }
                    FenviNia.AppHelper.WriteLog("MERS: " + FenviNia.AppHelper.LastCommandOutput);
                    // Success requires "Respuesta: 200" in the output; otherwise the text after an
                    // ERROR: label is shown, or a default message when there is none.
                    if (FenviNia.AppHelper.LastCommandOutput.IndexOf("Respuesta: 200") == -1)
                    {
                        var errorMessage = FenviNia.AppHelper.ExtractBetween(FenviNia.AppHelper.LastCommandOutput, "\r\nERROR: ", "\r\n").Trim();
                        if (errorMessage == "") errorMessage = "Error de Configuración";
                        FenviNia.AppHelper.ShowNotification(lastError = errorMessage, true);
                        return false;
                    }
                    // Results are read from labeled output lines: Sequence gets the CUFE,
                    // AuthorizationCode the QR, Reference the protocol, and CreatedAt the local
                    // time.
                    Sequence = FenviNia.AppHelper.ExtractBetween(FenviNia.AppHelper.LastCommandOutput, "\r\nCufe: ", "\r\n");
                    AuthorizationCode = FenviNia.AppHelper.ExtractBetween(FenviNia.AppHelper.LastCommandOutput, "\nQr: ", "\r\n");
                    Reference = FenviNia.AppHelper.ExtractBetween(FenviNia.AppHelper.LastCommandOutput, "NroProtAutorizacion: ", "\r\n");
                    CreatedAt = DateTime.Now;
                    return true;

                }
                // The web-service reply counts as failed when it has no CUFE or an empty QR, and
                // the service message is shown.
                if (response.cufe == null || response.qr == "")
                {
                    FenviNia.AppHelper.ShowNotification(lastError = response.mensaje, true);
                    return false;
                }
                FenviNia.AppHelper.WriteLog(response.cufe ?? "");
                FenviNia.AppHelper.WriteLog(response.qr ?? "");
                FenviNia.AppHelper.WriteLog(response.nroProtocoloAutorizacion ?? "");
                FenviNia.AppHelper.WriteLog(response.fechaRecepcionDGI ?? "");
                // On the web-service path CreatedAt comes from the reception date in the reply,
                // parsed by ReceiptPrinter.ParseTimestamp.
                Sequence = response.cufe; AuthorizationCode = response.qr; Reference = response.nroProtocoloAutorizacion; CreatedAt = ReceiptPrinter.ParseTimestamp(response.fechaRecepcionDGI);

            }
            catch (Exception ex)
            {
                // Any exception during submission is shown, kept in lastError, and reported as
                // false.
                FenviNia.AppHelper.ShowNotification(lastError = ex.Message, true);
                return false;
            }
            return true;
        }
    }
}
