/*
 * Sends electronic invoices, credit notes and RUC look-ups through each provider model to a local
 * service on port 8089 and checks the status file and the request body the service last received.
 * Folder supplies the settings every provider reads, Sample builds the invoice with a chosen
 * location code, and Send joins them for one document and returns the status lines. The remaining
 * tests go past the status: withholdings, Colombian taxable totals with and without a global
 * discount, the request's totals, signing with a certificate made by openssl, check digits,
 * duplicates, the graphic receipt and contingency issue.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static InvoiceFile;

public class EInvoiceTests
{
    /// <summary>A program folder with the model and the settings the providers read, pointed at the service stand-in.</summary>
    static ProgramFolder Folder(EInvoiceServer server, string model, params string[] more)
    {
        // Settings are passed in one array; more are appended last.
        return new ProgramFolder(new[] { "configPrinter=" + model, "configPort=COM1", "serviceBaseUrl=" + server.BaseUrl, "elecTFHKAToken=tok", "elecTFHKATokenPassword=pw",
            "elecDigiFacTaxID=155555555-2-2020", "elecDigiFacCodUbi=" + (model.Contains("Dominicana") ? "010203" : "8-8-1"), "elecDigiFacAddress=CALLE 1", "elecDigiFacName=EMPRESA",
            "elecColToken=ctok", "elecDemo=1", "elecSucursal=0001", "elecSucursalPunto=001", "elecColFix=SETP", "elecColAuth=18760000001" }.Concat(more).ToArray());
    }

    /// <summary>The sample electronic invoice, its location code (line 14) as given.</summary>
    static string[] Sample(string location = "8-8-1")
    {
        // One taxed line: 2 × 10.00 at 7 % gives 21.40.
        string[] invoice = Electronic("FAC-0001", "00000001", "CLIENTE DE PRUEBA", new[] { Line("P001", "PRODUCTO UNO", "10.00", "2", "0.00", "7") }, "0.00", "21.40", "06EFECTIVO", "21.40");
        invoice[14] = location;
        return invoice;
    }

    /// <summary>Sends the sample electronic invoice with the model through the local service stand-in and reads the status file.</summary>
    static string[] Send(string model, string location, string name = "FACTURA0001")
    {
        // Both the server and the folder are disposed when the status has been read, so each Send
        // starts with neither.
        using (var server = new EInvoiceServer(8089))
        using (var folder = Folder(server, model))
        {
            folder.Process(name + ".txt", Sample(location));
            // The status is read under the upper-case .TXT name, not the name the document was
            // dropped under.
            return folder.Status(name + ".TXT");
        }
    }

    [Theory]
    [InlineData("EBI Electrónica", "8-8-1")]
    [InlineData("TFHKA Electrónica", "8-8-1")]
    [InlineData("Factura Facil", "8-8-1")]
    [InlineData("DigiFac Panama", "8-8-1")]
    [InlineData("DigiFac Dominicana", "01-010203")]
    [InlineData("DigiFac Dominicana", "")]
    [InlineData("TFHKA Digital (VE)", "8-8-1")]
    [InlineData("SATCOM", "8-8-1")]
    [InlineData("Fc. Elec. WEBPOS", "8-8-1")]
    [InlineData("FELCOLOMBIA", "11001")]
    [InlineData("LORRINIX PROPIA", "11001")]
    [InlineData("Fc. Elec. Colombia", "8-8-1")]
    public void InvoiceAndCreditNoteAreSentAndTheStatusCarriesTheServiceAnswer(string model, string location)
    {
        // Each case sends the invoice and then the same lines as a credit note, named
        // NOTACREDITO0003.
        foreach (string[] status in new[] { Send(model, location), Send(model, location, "NOTACREDITO0003") })
        {
            // Field 0 is the document's control number.
            Assert.Equal("FAC-0001", status[0]);
            Assert.NotEqual("ERROR", status[2]);
            // The stand-in derives the CUFE from the document it got; it comes back as the sequence, the QR or the authorization.
            Assert.Contains(status, line => Regex.IsMatch(line, "FE[0-9A-F]{38}"));
        }
    }

    [Fact]
    public void DocumentTheServiceRejectsEndsAsErrorWithItsMessage()
    {
        // A La Nube's document has no receiver: the service names the missing field.
        string[] status = Send("A La Nube Panama", "8-8-1");

        // The first four status fields are the control number, the document number, ERROR and the
        // service's message.
        Assert.Equal(new[] { "FAC-0001", "00000001", "ERROR", "EL CAMPO RECEIVER ES REQUERIDO" }, status.Take(4));
    }

    /// <summary>DigiFac Panama and SATCOM ask for a natural person first and then for a juridical one.</summary>
    [Theory]
    [InlineData("EBI Electrónica", "155555555-2-2020", "OK|N")]
    [InlineData("Factura Facil", "8-765-4321", "OK|N")]
    [InlineData("DigiFac Panama", "155555555-2-2020", "OK|J")]
    [InlineData("SATCOM", "155555555-2-2020", "OK|J")]
    [InlineData("SATCOM", "12345", "ERROR|RUC o Cédula No encontrado")]
    public void RucLookUpIsAnsweredByTheServiceIntoRucResult(string model, string ruc, string answer)
    {
        using (var server = new EInvoiceServer(8089))
        using (var folder = Folder(server, model))
        {
            // The look-up is called directly; no document file is processed.
            new Iris.InvoicePrintService().WriteRucResult(ruc);

            // The result file is split on bars, and field 0 is OK or ERROR.
            string[] result = System.IO.File.ReadAllText(System.IO.Path.Combine(folder.Root, "Txt/RUCResult")).Split('|');
            // Field 1 is N for a natural person, J for a juridical one, or the service's error
            // text.
            Assert.Equal(answer.Split('|'), result.Take(2));
            if (result[0] == "OK")
                Assert.Equal(new[] { ruc, "CONTRIBUYENTE " + ruc }, new[] { result[2], result[4] });
        }
    }

    [Fact]
    public void WithholdingIsTheDocumentsRetencionesAmount()
    {
        using (var server = new EInvoiceServer(8089))
        using (var folder = Folder(server, "EBI Electrónica"))
        {
            // The withholding is given as a RETENCIONES header line followed by the amount.
            folder.Process("FACTURA0001.txt", Sample().Concat(new[] { "RETENCIONES----------------------------", "2.50" }).ToArray());
            // The body is captured before the second document replaces LastRequest, and the d4p1:
            // prefix is removed so the assertion does not depend on it.
            string withheld = Regex.Replace(server.LastRequest, "d4p1:", "");
            folder.Process("FACTURA0002.txt", Sample());

            Assert.Contains("<codigoRetencion>4</codigoRetencion><montoRetencion>2.50</montoRetencion>", withheld);
            // The second document has no withholding, so no Retencion element may reach its
            // request.
            Assert.DoesNotContain("Retencion", server.LastRequest);
        }
    }

    [Fact]
    public void ColombianTaxableTotalAddsEachTaxedLineOnce()
    {
        using (var server = new EInvoiceServer(8089))
        using (var folder = Folder(server, "Fc. Elec. Colombia"))
        {
            // The exempt line and the 10000.00 discount shape the taxable base.
            Item[] items = { Line("P001", "IVA UNO", "90000.00", "1", "0.00", "19"), Line("P002", "IVA DOS", "60000.00", "1", "10000.00", "19"),
                Line("P003", "IVA CINCO", "42000.00", "1", "0.00", "5"), Line("P004", "EXENTO", "20000.00", "1", "0.00", "0") };
            folder.Process("FACTURA0001.txt", Electronic("FAC-0001", "00000001", "CLIENTE", items, "0.00", "230700.00", "06EFECTIVO", "230700.00"));

            // 90000 + (60000 − 10000) + 42000 = 182000; the exempt 20000 is left out, and each
            // taxed line counts once.
            Assert.Contains("\"tax_exclusive_amount\":182000", server.LastRequest);
        }
    }

    /// <summary>With a global discount each tax total is its rate of the discounted base (an invoice, and a support document).</summary>
    [Theory]
    [InlineData("FELCOLOMBIA", "FACTURA0001.txt")]
    [InlineData("Fc. Elec. Colombia", "FACTURA_SUPPORT0001.txt")]
    public void ColombianTaxWithAGlobalDiscountIsTheRateOfTheDiscountedBase(string model, string name)
    {
        using (var server = new EInvoiceServer(8089))
        using (var folder = Folder(server, model))
        {
            Item[] items = { Line("P001", "IVA", "100000.00", "1", "0.00", "19"), Line("P002", "EXENTO", "20000.00", "1", "0.00", "0") };
            // The star before 11900.00 gives the global discount; 100000 × 1.19 + 20000 − 11900 =
            // 127100.
            string[] document = Electronic("FAC-0001", "00000001", "CLIENTE", items, "*11900.00", "127100.00", "06EFECTIVO", "127100.00");
            // A fixed date and a Colombian location code replace the sample's fields 9 and 14.
            document[9] = "15/03/2024";
            document[14] = "11001";
            folder.Process(name, document);

            // Each match yields the pair tax amount, taxable amount.
            var taxes = Regex.Matches(server.LastRequest, "\"tax_amount\":([0-9.]+),\"taxable_amount\":([0-9.]+)").Cast<Match>()
                .Select(tax => new[] { decimal.Parse(tax.Groups[1].Value, CultureInfo.InvariantCulture), decimal.Parse(tax.Groups[2].Value, CultureInfo.InvariantCulture) });
            // At least one base must be below 100000, so the discount reduced it.
            Assert.Contains(taxes, tax => tax[1] < 100000m);
            // Every tax is 19 % of its base rounded to cents, which also holds for the exempt line
            // when its base is 0.
            Assert.All(taxes, tax => Assert.Equal(Math.Round(tax[1] * 0.19m, 2), tax[0]));
        }
    }

    [Fact]
    public void RequestCarriesEachItemsTaxTheGlobalDiscountAndTheTotals()
    {
        using (var server = new EInvoiceServer(8089))
        using (var folder = Folder(server, "EBI Electrónica"))
        {
            Item[] items = { Line("P001", "GRAVADO", "10.00", "2", "0.00", "7"), Line("P002", "EXENTO", "5.00", "1", "0.00", "0") };
            // The star before 2.00 marks a global discount.
            folder.Process("FACTURA0001.txt", Electronic("FAC-0001", "00000001", "CLIENTE", items, "*2.00", "24.40", "06EFECTIVO", "24.40"));
            string body = Regex.Replace(server.LastRequest, "d4p1:", "");

            // P001: 2 × 10.00 at 7 % gives ITBMS 1.40 with rate code 01; the exempt P002 has code
            // 00 and 0.
            Assert.Matches("<codigo>P001</codigo>.*<tasaITBMS>01</tasaITBMS><valorITBMS>1.40000</valorITBMS>.*<codigo>P002</codigo>.*<tasaITBMS>00</tasaITBMS><valorITBMS>0.00000</valorITBMS>", body);
            // Net 25.00 is 20.00 + 5.00 before tax.
            Assert.Contains("<totalPrecioNeto>25.00</totalPrecioNeto><totalITBMS>1.40</totalITBMS>", body);
            Assert.Contains("<descDescuento>Descuento Global</descDescuento>", body);
            Assert.Contains("<totalFactura>24.40</totalFactura>", body);
            // 25.00 net + 1.40 tax = 26.40, and 26.40 − 2.00 discount is the 24.40 invoice total.
            Assert.Contains("<nroItems>2</nroItems><totalTodosItems>26.40</totalTodosItems>", body);
        }
    }

    static void Run(string file, string arguments)
    {
        using (var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardError = true }))
        {
            // Standard error is drained before WaitForExit, so the child cannot block on a full
            // pipe while this thread waits for it.
            process.StandardError.ReadToEnd();
            process.WaitForExit();
        }
    }

    [Fact]
    public void IntegratedColombianModelSignsWithItsCertificateAndGetsTheCufeFromDian()
    {
        // The model reads Certificado.p12 (with the password its code names) from the working directory.
        string key = System.IO.Path.GetTempFileName(), certificate = System.IO.Path.GetTempFileName(), p12 = System.IO.Path.GetFullPath("Certificado.p12");
        // A throwaway key and self-signed certificate for CN EMPRESA, valid 30 days.
        Run("openssl", "req -x509 -newkey rsa:2048 -nodes -keyout " + key + " -out " + certificate + " -subj /CN=EMPRESA -days 30");
        // The key and certificate are exported into Certificado.p12 in the working directory,
        // encrypted with SHA1 and 3DES.
        Run("openssl", "pkcs12 -export -in " + certificate + " -inkey " + key + " -out " + p12 + " -passout pass:YOUR_CERT_PASSWORD -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
        // The finally block removes all three files even when Send or the assertion throws.
        try
        {
            string[] status = Send("LORRINIX INTEGRADO", "11001");

            // The CUFE is the whole of field 2: FE followed by 38 hexadecimal digits.
            Assert.Matches("^FE[0-9A-F]{38}$", status[2]);
        }
        finally
        {
            System.IO.File.Delete(p12);
            System.IO.File.Delete(key);
            System.IO.File.Delete(certificate);
        }
    }

    [Fact]
    public void CheckDigitFollowsTheNitRule()
    {
        // 11 less the weighted sum's remainder; a remainder of 0 or 1 is the digit itself; over 15 digits is refused.
        Assert.Equal(new[] { 4, 8, 1, 0, -11 }, new[] { 800197268L, 890903938L, 800197266L, 800197262L, 1234567890123456L }.Select(FenviNia.AppHelper.ComputeCheckDigit));
    }

    [Fact]
    public void DuplicateDocumentIsRecoveredFromWhatTheServiceCertifiedBefore()
    {
        using (var server = new EInvoiceServer(8089))
        using (var folder = Folder(server, "DigiFac Panama"))
        {
            string[] invoice = Sample();
            // The same file is processed twice with identical contents.
            folder.Process("FACTURA0001.txt", invoice);
            string[] first = folder.Status("FACTURA0001.TXT");
            folder.Process("FACTURA0001.txt", invoice);
            string[] again = folder.Status("FACTURA0001.TXT");

            // The first pass yields a fresh CUFE in field 2.
            Assert.Matches("^FE[0-9A-F]{38}$", first[2]);
            // The service answers "duplicado"; the CUFE, QR and protocol come from its record of the first.
            Assert.Equal(new[] { first[2], first[4], first[6] }, new[] { again[2], again[4], again[6] });
        }
    }

    [Fact]
    public void PanamaGraphicReceiptIsAPdfShowingTheCufeProtocolAndQr()
    {
        // In the header, **ENTER** becomes a <br> line break in the HTML.
        using (var server = new EInvoiceServer(8089))
        using (var folder = Folder(server, "DigiFac Panama", "receiptHeader=EMPRESA S.A.**ENTER**CALLE 1"))
        {
            folder.Process("NOTACREDITO0003.txt", Sample());
            string[] status = folder.Status("NOTACREDITO0003.TXT");
            // Exactly one HTML file other than RepresentacionGrafica.html must exist; Single
            // throws otherwise.
            string html = System.IO.Directory.GetFiles(folder.Root, "*.html").Single(name => !name.EndsWith("RepresentacionGrafica.html"));

            // A PDF with the same base name lies beside the HTML.
            Assert.True(System.IO.File.Exists(System.IO.Path.ChangeExtension(html, "pdf")));
            // Newlines are removed so that .* can span the page; É appears as &#201;, and the QR
            // is embedded as a base64 PNG data URI.
            Assert.Matches("EMPRESA S.A.<br>CALLE 1<br>.*NOTA DE CR&#201;DITO.*PRODUCTO UNO.*CUFE: " + status[2] + "<br>Protocolo de autorización: " + status[6]
                + ".*<img src=\"data:image/png;base64,", System.IO.File.ReadAllText(html).Replace("\n", ""));
        }
    }

    [Fact]
    public void OfflineDocumentIsIssuedByTheContingencyHelper()
    {
        // fFacilOffline=1 sends the document through the contingency helper.
        using (var server = new EInvoiceServer(8089))
        using (var folder = Folder(server, "DigiFac Panama", "fFacilOffline=1"))
        {
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(folder.Root, "Contg"));
            // The helper executable is copied from the test output directory into the program
            // folder.
            System.IO.File.Copy(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "ContgHelper.exe"), System.IO.Path.Combine(folder.Root, "ContgHelper.exe"));
            folder.Process("FACTURA0001.txt", Sample());
            string[] status = folder.Status("FACTURA0001.TXT");

            Assert.Matches("^FE[0-9A-F]{38}$", status[2]);
            // Field 4 holds the QR text, which carries the CUFE as chFE.
            Assert.Contains("chFE=" + status[2], status[4]);
            // The contingency mark (issued offline) and the document kept for its later upload.
            Assert.Equal("2", status.Last(line => line != ""));
            Assert.Single(System.IO.Directory.GetFiles(System.IO.Path.Combine(folder.Root, "Contg"), "*.xml"));
        }
    }
}
