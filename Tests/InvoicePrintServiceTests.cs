/*
 * Runs the invoice print service end to end through ProgramFolder. Each test builds a folder from
 * settings lines and hands it invoice, note or control files with Process, sometimes dropping
 * extra files straight into Salida first so that one run picks them all up. It then checks three
 * things: the answer read back by Status, whether the input left Salida, and the text written to
 * the print or log file. The receipt and log paths are static on ProgramFolder, and the exchange
 * rate and FISCAL_JOURNAL are process-wide, so these tests rely on the assembly-wide
 * DisableTestParallelization setting to run one at a time. StatusFileTests checks
 * WriteStatusFile's output format directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using static InvoiceFile;

public class InvoicePrintServiceTests
{
    /// <summary>
    /// Two units at 10.00 with 16 % tax give 20.00 plus 3.20, which is the 23.20 that every invoice
    /// built from this item declares and pays.
    /// </summary>
    static readonly Item[] OneItem = { Line("P001", "PRODUCTO UNO", "10.00", "2", "0.00", "16") };
    /// <summary>
    /// This settings line selects the model whose receipts end up as text in
    /// ProgramFolder.PrintFile, which Receipt reads back.
    /// </summary>
    static readonly string FormatMode = "configPrinter=" + Cynero.PrinterModels.FormatMode;

    /// <summary>
    /// The file is read anew on each call, so a check after a second Process sees what has been
    /// written up to then.
    /// </summary>
    static string Receipt() { return File.ReadAllText(ProgramFolder.PrintFile); }

    [Fact]
    public void FreeFormInvoiceIsPrintedToTheTextFileAndAnswered()
    {
        using (var folder = new ProgramFolder(FormatMode))
        {
            // The arguments are the invoice id, control number, client, items, global discount and
            // total, followed by payment method and amount pairs.
            folder.Process("FACTURA0001.txt", Invoice("FAC-0001", "00000001", "CLIENTE DE PRUEBA", OneItem, "0.00", "23.20", "EFECTIVO", "23.20"));

            // Answers are looked up by the upper-cased file name; this one repeats the id and
            // control number and ends with PRINTER-TESTER.
            Assert.Equal(new[] { "FAC-0001", "00000001", "00000001", "PRINTER-TESTER" }, folder.Status("FACTURA0001.TXT"));
            // A printed file is taken out of Salida; in the malformed case it stays.
            Assert.False(File.Exists(Path.Combine(folder.Salida, "FACTURA0001.txt")));
            Assert.Contains("CLIENTE: CLIENTE DE PRUEBA", Receipt());
            // Totals carry the B/. sign, with the amount right-aligned in ten characters.
            Assert.Contains("TOTAL A PAGAR:             B/.     23.20", Receipt());
        }
    }

    [Fact]
    public void PaymentsDiscountAndTaxesAddUpOnTheReceipt()
    {
        using (var folder = new ProgramFolder(FormatMode))
        {
            Item[] items = { Line("P001", "GRAVADO", "10.00", "2", "0.00", "16"), Line("P002", "EXENTO", "5.00", "1", "0.00", "0") };
            // The file declares 26.20, but the receipt prints the total it works out itself: net
            // 25.00 less 1.86 plus 2.96 tax gives 26.10.
            folder.Process("FACTURA0002.txt", Invoice("FAC-0002", "00000002", "CLIENTE", items, "*2.00", "26.20", "TARJETA", "10.00", "CHEQUE", "6.20", "EFECTIVO", "20.00"));

            string receipt = Receipt();
            Assert.Equal("FAC-0002", folder.Status("FACTURA0002.TXT")[0]);
            // A "*" discount is a gross amount: 2.00 of 28.20 comes off the net 25.00 as 1.86.
            Assert.Contains("DESC GLOB -7%              B/.     -1.86", receipt);
            Assert.Contains("ITBMS, 16%:                B/.      2.96", receipt);
            Assert.Contains("TOTAL A PAGAR:             B/.     26.10", receipt);
            Assert.Contains("Cheque:                             6.20", receipt);
            Assert.Contains("Tarjeta:                           10.00", receipt);
            Assert.Contains("Efectivo:                          20.00", receipt);
            // The payments add up to 36.20, so the change is 36.20 − 26.10 = 10.10.
            Assert.Contains("CAMBIO:                 10.10", receipt);
        }
    }

    [Fact]
    public void TaxInclusiveGlobalDiscountCarriesItsRatesTax()
    {
        // This is the same format model with configCountry=GT added; the checks below show amounts
        // printed with their 12 % tax included.
        using (var folder = new ProgramFolder(FormatMode, "configCountry=GT"))
        {
            Item[] items = { Line("P001", "GRAVADO", "10.00", "2", "0.00", "12") };
            folder.Process("FACTURA0002.txt", Invoice("FAC-0002", "00000002", "CLIENTE", items, "*2.00", "20.40", "EFECTIVO", "20.40"));

            // The discount's net share, 1.83, with 12 % of it.
            Assert.Contains("DESC GLOB 12.0%            B/.     -2.05", Receipt());

            // The unit price and the line carry their own tax, the item discount its own, and the paid total is the whole.
            items[0].Discount = "1.00";
            // Worked example: 10.00 plus 12 % is 11.20 a unit and 22.40 a line; the 1.00 discount
            // with its tax is 1.12, and 22.40 − 1.12 = 21.28, the declared and paid total.
            folder.Process("FACTURA0003.txt", Invoice("FAC-0003", "00000003", "CLIENTE", items, "0.00", "21.28", "EFECTIVO", "21.28"));
            Assert.Contains("2 x 11.20                  B/.     22.40\nDESCUENTO:                 B/.     -1.12", Receipt());
            // Paying exactly the 21.28 must leave no PENDIENTE text on the receipt.
            Assert.DoesNotContain("PENDIENTE", Receipt());
        }
    }

    [Fact]
    public void TheTotalsCurrencyAndRateGoToTheNote()
    {
        using (var folder = new ProgramFolder(FormatMode))
        {
            try
            {
                // Currency and rate ride in the total field after the amount, and 23.20 at rate 2
                // gives the 11.60 in the note.
                folder.Process("FACTURA0007.txt", Invoice("FAC-7", "00000007", "CLIENTE", OneItem, "0.00", "23.20 MONEDA:USD TASA:2", "EFECTIVO", "23.20"));

                Assert.Contains(". En USD  es 11.60 con Tasa de Cambio de 2", Receipt());
            }
            finally { Cynero.VenezuelaInvoice.exchangeRateUsd = 0; }
        }
    }

    [Fact]
    public void CreditAndDebitNotesAndReturnsAreAnswered()
    {
        using (var folder = new ProgramFolder(FormatMode))
        {
            Item[] items = { Line("P001", "DEVOLUCION", "10.00", "1", "0.00", "16") };
            // Two more files go straight into Salida, so the one Process call below has three to
            // answer; all three get a status and Salida ends up empty.
            File.WriteAllText(Path.Combine(folder.Salida, "NOTADEB0004.txt"), string.Join("\r\n", CreditNote("ND-4", "00000001", "JUAN", items, "11.60", "EFECTIVO", "11.60")) + "\r\n");
            File.WriteAllText(Path.Combine(folder.Salida, "DEV0005.txt"), string.Join("\r\n", CreditNote("NC-5", "00000001", "JUAN", items, "11.60", "EFECTIVO", "11.60")) + "\r\n");
            // Only the part of the control number before the slash comes back in the answer.
            folder.Process("NOTACREDITO0003.txt", CreditNote("NC-3", "00000001/Z1B0001", "JUAN", items, "11.60", "EFECTIVO", "11.60"));

            Assert.Equal(new[] { "NC-3", "00000001", "00000001", "PRINTER-TESTER" }, folder.Status("NOTACREDITO0003.TXT"));
            Assert.Equal("ND-4", folder.Status("NOTADEB0004.TXT")[0]);
            Assert.Equal("NC-5", folder.Status("DEV0005.TXT")[0]);
            Assert.Empty(Directory.GetFiles(folder.Salida));
        }
    }

    [Fact]
    public void NonFiscalCopyGoesThroughTheReceiptPrinter()
    {
        using (var folder = new ProgramFolder(FormatMode))
        {
            // The NF prefix gives a non-fiscal copy, which is still answered and printed to the
            // same receipt file.
            folder.Process("NFFACTURA0006.txt", Invoice("FAC-6", "00000006", "COPIA", OneItem, "0.00", "23.20", "EFECTIVO", "23.20"));

            Assert.Equal("FAC-6", folder.Status("NFFACTURA0006.TXT")[0]);
            Assert.Contains("CLIENTE: COPIA", Receipt());
        }
    }

    [Fact]
    public void ControlFilesRunTheReportsOnTheConfiguredPrinterAndGo()
    {
        // The printer layer records its SendCmd calls in the file named by FISCAL_JOURNAL, and a
        // fresh temp file keeps earlier calls out.
        string journal = Path.GetTempFileName();
        Environment.SetEnvironmentVariable("FISCAL_JOURNAL", journal);
        try
        {
            // This uses a fiscal model on COM1 instead of the text format, so the X and Z reports
            // go out as printer commands.
            using (var folder = new ProgramFolder("configPrinter=TFHKA (VE)", "configPort=COM1"))
            {
                File.WriteAllText(Path.Combine(folder.Salida, "X.txt"), "X\r\n");
                // X is written straight into Salida and Z comes through Process; both are run and
                // both are removed.
                folder.Process("Z.txt", "Z");

                Assert.Empty(Directory.GetFiles(folder.Salida));
                string calls = File.ReadAllText(journal);
                Assert.Contains("SendCmd(I0X)", calls);
                Assert.Contains("SendCmd(I0Z", calls);
            }
        }
        finally
        {
            // The variable is cleared and the journal deleted even on failure, so later tests do
            // not write to it.
            Environment.SetEnvironmentVariable("FISCAL_JOURNAL", null);
            File.Delete(journal);
        }
    }

    [Fact]
    public void MalformedFileStaysAndTheErrorIsLogged()
    {
        using (var folder = new ProgramFolder(FormatMode))
        {
            // These three lines are no invoice, so the file stays in Salida, gets no status answer
            // and leaves a format error in the log.
            folder.Process("FACTURA0009.txt", "NADA", "QUE", "LEER");

            Assert.True(File.Exists(Path.Combine(folder.Salida, "FACTURA0009.txt")));
            Assert.Null(folder.Status("FACTURA0009.TXT"));
            Assert.Contains("Error de formato", File.ReadAllText(ProgramFolder.LogFile));
        }
    }

    [Fact]
    public void NoFiscalModelPrintsToTheConfiguredPrinter()
    {
        // PDF output lands in HOME/PDF; counting the files first lets the test look for exactly
        // one new one.
        string pdfs = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
        int before = Directory.Exists(pdfs) ? Directory.GetFiles(pdfs).Length : 0;
        using (var folder = new ProgramFolder("configPrinter=No Fiscal", "usePrinters=PDF"))
        {
            folder.Process("FACTURA0007.txt", Invoice("FAC-7", "00000007", "PAPEL", OneItem, "0.00", "23.20", "EFECTIVO", "23.20"));

            Assert.Equal("FAC-7", folder.Status("FACTURA0007.TXT")[0]);
        }
        // The PDF can appear only after processing ends, so the test polls up to 100 times at 200
        // ms, about 20 s, before counting.
        for (int i = 0; i < 100 && (!Directory.Exists(pdfs) || Directory.GetFiles(pdfs).Length == before); i++)
            Thread.Sleep(200);
        Assert.Equal(before + 1, Directory.GetFiles(pdfs).Length);
    }
}

public class StatusFileTests
{
    [Fact]
    public void FailureWritesErrorAndTheTextWithoutAccentsOrBars()
    {
        string path = Path.GetTempFileName();
        var document = new FiscalInvoices.InvoiceDocument();
        document.Header.id = "FAC-1";
        document.Header.ControlNumber = "00000001";

        // On failure the file holds the id, the control number, ERROR and the message upper-cased
        // with accents and the bar removed, keeping both spaces beside the bar; lines are
        // CRLF-joined with none after the last.
        document.WriteStatusFile(path, "", "", "", "", "", "Impresora sin papel | revisión", DateTime.Now, "", false);
        Assert.Equal("FAC-1\r\n00000001\r\nERROR\r\nIMPRESORA SIN PAPEL  REVISION", File.ReadAllText(path));

        document.WriteStatusFile(path, "2024-03-15 10:31:00", "00000123", "", "", "AUT-9", "", new DateTime(2024, 3, 15, 10, 31, 0), "", true);
        // On success the file holds the id, the control number, the third argument, the date text,
        // the sixth argument, then the DateTime as dd-MM-yyyy HH:mm, followed by * and 2.
        Assert.Equal("FAC-1\r\n00000001\r\n00000123\r\n2024-03-15 10:31:00\r\nAUT-9\r\n15-03-2024 10:31\r\n*\r\n2", File.ReadAllText(path));
        File.Delete(path);
    }
}
