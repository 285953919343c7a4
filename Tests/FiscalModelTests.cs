/*
 * Drives each fiscal printer model through the service and checks the calls written to a journal
 * file and the status file each document leaves. Device points the FISCAL_JOURNAL environment
 * variable at a temporary journal, creates the program folder, can plant an error the device calls
 * then report, and drops a one-line invoice. Tests compare journal text with the commands each
 * model family is expected to send: item and payment encodings, X and Z reports, reprints,
 * non-fiscal copies, error reporting, and the installer probe and Epson program.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using static InvoiceFile;

/// <summary>Runs the service with a fiscal model and the device stand-ins, journaling to a temporary file.</summary>
sealed class Device : IDisposable
{
    /// <summary>
    /// Each Device gets its own temporary directory holding the journal.
    /// </summary>
    internal readonly string Journal = Path.Combine(Path.GetTempPath(), "journal-" + Guid.NewGuid().ToString("N"), "fiscal-journal.txt");
    internal readonly ProgramFolder Folder;

    internal Device(params string[] settings)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Journal));
        // Set before the folder is created; the variable is process-wide, and Dispose clears it.
        Environment.SetEnvironmentVariable("FISCAL_JOURNAL", Journal);
        Folder = new ProgramFolder(settings);
    }

    /// <summary>
    /// Empty until the first call is journaled.
    /// </summary>
    internal string Calls { get { return File.Exists(Journal) ? File.ReadAllText(Journal) : ""; } }
    /// <summary>
    /// The error file sits beside the journal, so each Device has its own.
    /// </summary>
    internal void Fail(string error) { File.WriteAllText(Path.Combine(Path.GetDirectoryName(Journal), "fiscal-error.txt"), error); }

    internal string[] Invoice(string number, string payment = "EFECTIVO")
    {
        Item[] items = { Line("P001", "PRODUCTO UNO", "10.00", "2", "0.00", "7") };
        // The control number is FAC- followed by the document number; 2 × 10.00 at 7 % gives
        // 21.40.
        Folder.Process("FACTURA" + number + ".txt", InvoiceFile.Invoice("FAC-" + number, number, "CLIENTE DE PRUEBA", items, "0.00", "21.40", payment, "21.40"));
        return Folder.Status("FACTURA" + number + ".TXT");
    }

    public void Dispose()
    {
        // The folder is disposed before the variable is cleared and the journal directory is
        // deleted.
        Folder.Dispose();
        Environment.SetEnvironmentVariable("FISCAL_JOURNAL", null);
        Directory.Delete(Path.GetDirectoryName(Journal), true);
    }
}

public class FiscalModelTests
{
    /// <summary>
    /// Fiscal numbers are compared as integers: 00000002 becomes 2.
    /// </summary>
    static long Number(string text) { return long.Parse(text); }

    [Theory]
    [InlineData("TFHKA (PA) 2.0", "SendCmd(I0X)", "SendCmd(I0Z")]
    [InlineData("TFHKA (PA) 1.0", "TFHKADIR SendCmd(I0X)", "TFHKADIR SendCmd(I0Z")]
    [InlineData("TFHKA (DO)", "TfhkaNet.DO SendCmd(I0X)", "TfhkaNet.DO SendCmd(I0Z")]
    [InlineData("HKA80 (VE)", "TfhkaNet.VE SendCmd(I0X)", "TfhkaNet.VE SendCmd(I0Z")]
    [InlineData("Bematech (VE)", "BemaFi32 LecturaX()", "BemaFi32 ReduccionZ(")]
    [InlineData("Hasar 330", "HASAR_PA ReporteX()", "HASAR_PA ReporteZ()")]
    [InlineData("Hasar 15", "HASAR_PA ReporteX()", "HASAR_PA ReporteZ()")]
    [InlineData("Tremol (PA)", "ReportDaily(0, 0)", "ReportDaily(1, 0)")]
    [InlineData("Sewoo (PA)", "DfiscalCom ReporteX()", "DfiscalCom ReporteZ()")]
    [InlineData("Vmax (PA)", "VmaxCom ReporteX()", "VmaxCom ReporteZ()")]
    [InlineData("EpsonDOM", "VmaxDom ReporteX()", "VmaxDom ReporteZ(1)")]
    [InlineData("Vmax (VE)", "CierreDiario(X)", "CierreDiario(Z)")]
    [InlineData("Fiscat (PA)", "SendRequest(0x45, X", "SendRequest(0x45, Z")]
    public void ModelFamilyPrintsThroughItsStandIn(string model, string xReport, string zReport)
    {
        using (var device = new Device("configPrinter=" + model, "configPort=COM1"))
        {
            // Two invoices in a row, so their fiscal numbers can be compared.
            string[] first = device.Invoice("00000001"), second = device.Invoice("00000002");
            Item[] items = { Line("P001", "DEVOLUCION", "10.00", "1", "0.00", "7") };
            device.Folder.Process("NOTACREDITO0003.txt", CreditNote("NC-3", "00000001", "JUAN", items, "10.70", "EFECTIVO", "10.70"));
            // A file holding X asks for the X report, and the Z file that follows asks for the Z
            // report.
            device.Folder.Process("X.txt", "X");
            device.Folder.Process("Z.txt", "Z");

            Assert.Equal(new[] { "FAC-00000002", "00000002" }, second.Take(2));
            // Status field 2 is the fiscal number, and the second must follow the first by one.
            Assert.Equal(Number(first[2]) + 1, Number(second[2]));
            Assert.True(Number(device.Folder.Status("NOTACREDITO0003.TXT")[2]) > 0);
            Assert.Contains(xReport, device.Calls);
            Assert.Contains(zReport, device.Calls);
            // An empty Salida means every dropped file was consumed.
            Assert.Empty(Directory.GetFiles(device.Folder.Salida));
        }
    }

    /// <summary>Hasar opens the receipt with its date as dd/MM/yyyy, Bematech (VE) asks for the Z count, and Tremol sells a free item.</summary>
    [Theory]
    [InlineData("Hasar 1120", "10.00", "21.40", @"AbrirComprobanteFiscal\(CLIENTE DE PRUEBA, .*, \d\d/\d\d/\d{4}, \d\d:\d\d, ")]
    [InlineData("Bematech (VE)", "10.00", "21.40", @"BemaFi32 NumeroReducciones\(\)")]
    [InlineData("Tremol (PA)", "0.00", "0.00", @"SellArticle\(P001, PRODUCTO UNO *, , , , 65, 0, 0, 2, 0\)")]
    public void JournalCarriesTheDateTheZCountAndAFreeItem(string model, string price, string total, string call)
    {
        using (var device = new Device("configPrinter=" + model, "configPort=COM1"))
        {
            Item[] items = { Line("P001", "PRODUCTO UNO", price, "2", "0.00", "7") };
            device.Folder.Process("FACTURA0001.txt", Invoice("FAC-1", "00000001", "CLIENTE DE PRUEBA", items, "0.00", total, "EFECTIVO", total));

            Assert.Matches(call, device.Calls);
        }
    }

    /// <summary>
    /// Rate character, price in 10 digits (4.25 becomes 0000000425), quantity in 8 (3 becomes
    /// 00003000), then code and name; a payment is 205 and the amount in 12 digits of cents, 22.99
    /// as 000000002299.
    /// </summary>
    const string HkaPaJournal = "SendCmd(!000000042500003000P001 UNO)|SendCmd( 000000011000002000P002 DOS)|SendCmd(\"000000065000001000P003 TRES)"
        + "|SendCmd(205000000002299)|SendCmd(d1000000042500001000P001 DEVOLUCION)|SendCmd(205000000000455)";
    /// <summary>
    /// Each total is the items with their tax: 3 × 4.25 × 1.07 + 2 × 1.10 + 6.50 × 1.10 = 22.9925,
    /// paid as 22.99; the return is 4.25 × 1.07 = 4.5475, paid as 4.55.
    /// </summary>
    const string HasarJournal = "ImprimirItem(UNO        , 3, 4.25, 7, )|ImprimirItem(DOS        , 2, 1.1, 0, )|ImprimirItem(TRES        , 1, 6.5, 10, )"
        + "|ImprimirPago(PAGO-EFECTIVO, 22.99, opBase, mpEfectivo)|ImprimirItem(DEVOLUCION        , 1, 4.25, 7, )|ImprimirPago(PAGO-EFECTIVO, 4.55, opBase, mpEfectivo)";

    /// <summary>
    /// The drivers pay what the device reports as due (HKA: the amount payable, Epson mode: the
    /// subtotal in cents, given to each payment), so the device's sum of the items with their
    /// tax, read in the widths the model writes, decides the journal's payments.
    /// </summary>
    [Theory]
    [InlineData("TFHKA (PA) 2.0", HkaPaJournal)]
    [InlineData("TFHKA (PA) 1.0", HkaPaJournal)]
    [InlineData("TFHKA TALLY (PA)", HkaPaJournal)]
    [InlineData("TFHKA (DO)", "SendCmd(!000000042500000300P001 UNO)|SendCmd( 000000011000000200P002 DOS)|SendCmd(\"000000065000000100P003 TRES)|SendCmd(202000000002299)|SendCmd(!000000042500000100P001 DEVOLUCION)|SendCmd(202000000000455)")]
    [InlineData("Hasar 1120", HasarJournal)]
    [InlineData("Epson", HasarJournal)]
    public void JournalCarriesTheDocumentsItemsAndPayments(string model, string itemsAndPayments)
    {
        using (var device = new Device("configPrinter=" + model, "configPort=COM1"))
        {
            Item[] items = { Line("P001", "UNO", "4.25", "3", "0.00", "7"), Line("P002", "DOS", "1.10", "2", "0.00", "0"), Line("P003", "TRES", "6.50", "1", "0.00", "10") };
            device.Folder.Process("FACTURA0001.txt", Invoice("FAC-1", "00000001", "CLIENTE", items, "0.00", "22.99", "EFECTIVO", "22.99"));
            device.Folder.Process("NOTACREDITO0002.txt", CreditNote("NC-2", "00000001", "JUAN", new[] { Line("P001", "DEVOLUCION", "4.25", "1", "0.00", "7") }, "4.55", "EFECTIVO", "4.55"));

            // Each line is cut after the first space at or past position 20, leaving only the call
            // text.
            var calls = device.Calls.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Select(line => line.Substring(line.IndexOf(' ', 20) + 1));
            // Only item commands (rate character, or d with a digit for returns), commands
            // starting with 2 for payments, and Hasar item and payment calls are kept for the
            // comparison.
            Assert.Equal(itemsAndPayments.Split('|'), calls.Where(call => System.Text.RegularExpressions.Regex.IsMatch(call, "^(SendCmd\\(([ !\"#2]|d\\d)\\d|Imprimir(Item|Pago)\\()")));
        }
    }

    [Theory]
    [InlineData("TFHKA (VE)", "PAPER OUT")]
    [InlineData("Bematech", "FIN DE PAPEL; ")]
    public void PaperOutIsReportedInTheStatusFile(string model, string error)
    {
        using (var device = new Device("configPrinter=" + model, "configPort=COM1"))
        {
            device.Fail("paper out");
            // A paper-out status has the control number, the document number, ERROR and the
            // model's own wording.
            Assert.Equal(new[] { "FAC-00000001", "00000001", "ERROR", error }, device.Invoice("00000001"));
        }
    }

    [Fact]
    public void ClosedPortLeavesTheFileAndLogsIt()
    {
        using (var device = new Device("configPrinter=TFHKA (DO)", "configPort=COM1"))
        {
            device.Fail("port closed");
            // A closed port yields no status, and the dropped file stays in Salida.
            Assert.Null(device.Invoice("00000001"));
            Assert.Single(Directory.GetFiles(device.Folder.Salida));
            Assert.Contains("No se puede abrir puerto", File.ReadAllText(ProgramFolder.LogFile));
        }
    }

    [Fact]
    public void HkaCommandsCarryRateCodesPaymentCodesDiscountsAndReprint()
    {
        using (var device = new Device("configPrinter=TFHKA (PA) 2.0", "configPort=COM1", "doCopy=1"))
        {
            Item[] items = { Line("P001", "SIETE", "10.00", "2", "0.00", "7"), Line("P002", "EXENTO", "5.00", "1", "0.00", "0") };
            // Two payments: 10.00 by card and 15.40 in cash.
            device.Folder.Process("FACTURA0005.txt", Invoice("FAC-5", "00000005", "CLIENTE", items, "*1.00", "25.40", "TARJETA", "10.00", "EFECTIVO", "15.40"));
            // The fiscal number is padded to seven digits to build the reprint command.
            string calls = device.Calls, number = device.Folder.Status("FACTURA0005.TXT")[2].PadLeft(7, '0');

            // Rate character ' ' + index (7 % is the first rate), price in 10 digits, quantity in 8.
            Assert.Contains("SendCmd(!000000100000002000P001 SIETE)", calls);
            Assert.Contains("SendCmd( 000000050000001000P002 EXENTO)", calls);
            // The gross 1.00 discount is sent as 0.96 off the subtotal, spread over the rates; the
            // card pays the cent the device's total then differs by.
            Assert.Contains("SendCmd(q-000000096)", calls);
            Assert.Contains("SendCmd(209000000000999)", calls);
            // Cash pays 15.40, encoded as 000000001540.
            Assert.Contains("SendCmd(205000000001540)", calls);
            // doCopy reprints the invoice by its number.
            Assert.Contains("SendCmd(RF" + number + number + ")", calls);
        }
    }

    [Fact]
    public void BanescoPrinterPrintsTheNonFiscalCopy()
    {
        using (var device = new Device("configPrinter=TFHKA (PA) 2.0", "configPort=COM1", "useBanescoPrinter=1"))
        {
            Item[] items = { Line("P001", "PRODUCTO UNO", "10.00", "2", "0.00", "7") };
            // The NF prefix asks for the non-fiscal copy.
            device.Folder.Process("NFFACTURA0001.txt", Invoice("FAC-1", "00000001", "CLIENTE", items, "0.00", "21.40", "EFECTIVO", "21.40"));

            Assert.Equal("FAC-1", device.Folder.Status("NFFACTURA0001.TXT")[0]);
            Assert.Contains("TfhkaNet.PA SendCmdFel({\"type\":\"print\"", device.Calls);
        }
    }

    [Fact]
    public void BematechPrintsTheNonFiscalCopyAsOneReportOfLines()
    {
        using (var device = new Device("configPrinter=Bematech (VE)", "configPort=COM1"))
        {
            Item[] items = { Line("P001", "PRODUCTO UNO", "10.00", "2", "0.00", "7") };
            device.Folder.Process("NFFACTURA0001.txt", Invoice("FAC-1", "00000001", "CLIENTE", items, "0.00", "21.40", "EFECTIVO", "21.40"));

            Assert.Contains("P001\nPRODUCTO UNO\n", device.Calls);
            // All lines go into a single report, so it is closed only once.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(device.Calls, "CierraInformeGerencial"));
        }
    }

    [Fact]
    public void AnItemWithLongNotesIsPrinted()
    {
        using (var device = new Device("configPrinter=TFHKA (PA) 2.0", "configPort=COM1"))
        {
            Item item = Line("P001", "PRODUCTO UNO", "10.00", "2", "0.00", "7");
            // Eight notes of 150 characters each.
            item.Notes = Enumerable.Repeat(new string('N', 150), 8).ToArray();
            device.Folder.Process("FACTURA0001.txt", Invoice("FAC-1", "00000001", "CLIENTE", new[] { item }, "0.00", "21.40", "EFECTIVO", "21.40"));

            // The status alone shows that printing completed.
            Assert.Equal("FAC-1", device.Folder.Status("FACTURA0001.TXT")[0]);
            Assert.Contains("PRODUCTO UNO", device.Calls);
        }
    }

    [Fact]
    public void InstallerProbeAndEpsonProgramReachTheStandIns()
    {
        // Without settings the Device still sets up the journal that the probe and the Epson
        // program write to.
        using (var device = new Device())
        {
            Cynero.DeviceDriverBase probe = Iris.DeviceConnector.OpenDevice("TFHKA (VE)", "COM1");
            // The version comes from the device opened directly, not through a document.
            Assert.Equal("STANDIN0001", probe.GetVersion());
            Assert.True(probe.IsReady());

            // Main returns 0 after sending its frame on Com4 and closing the handle.
            Assert.Equal(0, FiscalPrinterEpsonFiscal32.EpsonFiscal.Main(new string[0]));
            Assert.Contains("Com4 frame 1: seq E5 cmd 00 01", device.Calls);
            Assert.Contains("Com4 CloseHandle", device.Calls);

            device.Fail("port closed");
            // After a closed port is planted, the same program returns 1.
            Assert.Equal(1, FiscalPrinterEpsonFiscal32.EpsonFiscal.Main(new string[0]));
        }
    }
}
