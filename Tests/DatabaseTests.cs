/*
 * Runs the invoice service against a local TDS server backed by a temporary file, with the
 * installer's schema loaded. The tests check that rows tagged for this station are printed and
 * confirmed back, that a failed row is marked and not taken again, that script batches run without
 * a closing GO, that printing goes on without the tax table, and that taxes and the stored rate
 * reach the service's static state. Each test creates its ProgramFolder first and the Database in
 * that folder's root, so both are disposed in reverse order.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using FenviNia;
using Iris;
using Xunit;
using static InvoiceFile;

public class DatabaseTests
{
    /// <summary>
    /// Header line that Row puts in front of the station name; the station field follows the final
    /// bar.
    /// </summary>
    const string Station = "ESTACION-------------------------------|";

    /// <summary>The SQL Server stand-in on 1433 (LansatoADM.ini names no port) with the installer's schema run through the program's script runner.</summary>
    sealed class Database : IDisposable
    {
        /// <summary>
        /// A fresh file name per instance, so tests never share database contents.
        /// </summary>
        readonly string file = Path.Combine(Path.GetTempPath(), "evbevio-" + Guid.NewGuid().ToString("N") + ".db");
        readonly TdsServer server;

        internal Database(string root)
        {
            server = new TdsServer(1433, file);
            // Written into the program folder before any connection is opened, because
            // BuildDefaultConnectionString is called only after this file exists.
            File.WriteAllText(Path.Combine(root, "LansatoADM.ini"), "MSSQL=127.0.0.1,EVBEVIO,sa,clave\r\n");
            InvoicePrintService.IsFirstRun = true;
            // The Assert makes a broken install script fail inside the constructor, before the
            // test body runs.
            using (DbConnection connection = AppHelper.OpenConnection(InvoicePrintService.BuildDefaultConnectionString()))
                Assert.True(AppHelper.ExecuteScriptFile(connection, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update/EvbevioInstall.sql"), false));
        }

        /// <summary>
        /// Query, Execute and the constructor each open their own connection and close it when the
        /// call ends.
        /// </summary>
        internal DataTable Query(string sql)
        {
            using (DbConnection connection = AppHelper.OpenConnection(InvoicePrintService.BuildDefaultConnectionString()))
                return AppHelper.GetTable(connection, sql);
        }

        internal void Execute(string sql)
        {
            using (DbConnection connection = AppHelper.OpenConnection(InvoicePrintService.BuildDefaultConnectionString()))
                Assert.True(AppHelper.ExecuteQuery(connection, sql));
        }

        public void Dispose()
        {
            // Pooled connections are dropped before the server stops, so none of them still points
            // at the port when the file is deleted.
            System.Data.SqlClient.SqlConnection.ClearAllPools();
            server.Dispose();
            File.Delete(file);
        }
    }

    /// <summary>
    /// Joins the header, the station and the document lines with bars, then doubles single quotes
    /// so the text fits inside a SQL literal: O'NEIL becomes O''NEIL.
    /// </summary>
    static string Row(string station, string[] lines) { return (Station + station + "|" + string.Join("|", lines)).Replace("'", "''"); }

    [Fact]
    public void RowsOfThisStationArePrintedAndConfirmedBack()
    {
        // Only rows for station CAJA1 are expected to be printed.
        using (var folder = new ProgramFolder("configPrinter=" + Cynero.PrinterModels.FormatMode, "useDatabase=1", "evbevioEstacion=CAJA1"))
        using (var db = new Database(folder.Root))
        {
            Item[] items = { Line("P001", "PRODUCTO UNO", "10.00", "2", "0.00", "16") };
            db.Execute("INSERT INTO FACTURAFISCAL (Codigo, Tipo, Detalle) VALUES (1, 0, '" + Row("CAJA1", Invoice("FAC-0001", "00000001", "CLIENTE UNO", items, "0.00", "23.20", "EFECTIVO", "23.20")) + "')");
            // A second row tagged CAJA2, which must stay unconfirmed.
            db.Execute("INSERT INTO FACTURAFISCAL (Codigo, Tipo, Detalle) VALUES (2, 0, '" + Row("CAJA2", Invoice("FAC-0002", "00000002", "CLIENTE DOS", items, "0.00", "23.20", "EFECTIVO", "23.20")) + "')");
            // Master record whose Control matches the first document, so COM_FISCAL can be written
            // back to it.
            db.Execute("INSERT INTO TRANSACCMAESTRO (Control) VALUES ('FAC-0001')");

            new InvoicePrintService().ProcessPendingFiles();

            DataTable rows = db.Query("SELECT Codigo, Confirmacion, Error FROM FACTURAFISCAL ORDER BY Codigo");
            // The confirmation holds the control number, the document number twice, the printer
            // name and a trailing bar.
            Assert.Equal("FAC-0001|00000001|00000001|PRINTER-TESTER|", rows.Rows[0]["Confirmacion"]);
            Assert.Equal(DBNull.Value, rows.Rows[1]["Confirmacion"]);
            Assert.Equal("00000001", db.Query("SELECT COM_FISCAL FROM TRANSACCMAESTRO").Rows[0][0]);
            Assert.Contains("CLIENTE: CLIENTE UNO", File.ReadAllText(ProgramFolder.PrintFile));
        }
    }

    [Fact]
    public void FailedDocumentSetsErrorAndIsNotTakenAgain()
    {
        using (var device = new Device("configPrinter=TFHKA (PA) 2.0", "configPort=COM1", "useDatabase=1"))
        using (var db = new Database(device.Folder.Root))
        {
            device.Fail("paper out");
            Item[] items = { Line("P001", "PRODUCTO UNO", "10.00", "2", "0.00", "7") };
            // This row's text is the bare document lines with no station header.
            db.Execute("INSERT INTO FACTURAFISCAL (Codigo, Tipo, Detalle) VALUES (5, 0, '" + string.Join("|", Invoice("FAC-0005", "00000005", "CLIENTE", items, "0.00", "21.40", "EFECTIVO", "21.40")) + "')");

            new InvoicePrintService().ProcessPendingFiles();
            // The journal is read after the first pass, so any device call made by the second pass
            // would show up as a difference.
            string calls = device.Calls;
            new InvoicePrintService().ProcessPendingFiles();

            // Error is 1 once printing fails.
            Assert.Equal(1, Convert.ToInt32(db.Query("SELECT Error FROM FACTURAFISCAL WHERE Codigo = 5").Rows[0][0]));
            // An unchanged journal shows the second pass did not send the failed row to the device
            // again.
            Assert.Equal(calls, device.Calls);
        }
    }

    [Fact]
    public void ScriptsLastBatchRunsWithoutAClosingGo()
    {
        using (var folder = new ProgramFolder())
        using (var db = new Database(folder.Root))
        {
            string script = Path.Combine(folder.Root, "script.sql");
            // The second INSERT is the last batch and has no GO after it.
            File.WriteAllText(script, "INSERT INTO TASACAMBIO (Tasa, Fecha) VALUES (1, '2024-01-01')\r\nGO\r\nINSERT INTO TASACAMBIO (Tasa, Fecha) VALUES (2, '2024-01-02')\r\n");
            using (DbConnection connection = AppHelper.OpenConnection(InvoicePrintService.BuildDefaultConnectionString()))
                Assert.True(AppHelper.ExecuteScriptFile(connection, script, false));

            // Two rows show that the text after the last GO was executed too.
            Assert.Equal(2, db.Query("SELECT Tasa FROM TASACAMBIO").Rows.Count);
        }
    }

    [Fact]
    public void DocumentsArePrintedWhenTheTaxTableCannotBeRead()
    {
        using (var folder = new ProgramFolder("configPrinter=" + Cynero.PrinterModels.FormatMode, "useDatabase=1"))
        using (var db = new Database(folder.Root))
        {
            // The tax table is dropped after the install script runs, so reading it fails while
            // the document is processed.
            db.Execute("DROP TABLE BASEIMPUESTOS");
            folder.Process("FACTURA0010.txt", Invoice("FAC-0010", "00000010", "CLIENTE", new[] { Line("P001", "PRODUCTO", "10.00", "1", "0.00", "16") }, "0.00", "11.60", "EFECTIVO", "11.60"));

            Assert.Contains("FACTURA #00000010", File.ReadAllText(ProgramFolder.PrintFile));
        }
    }

    [Fact]
    public void IncludedTaxesAndTheDatabaseRateReachTheService()
    {
        // tasaChange=DB asks for the exchange rate from the database.
        using (var folder = new ProgramFolder("configPrinter=" + Cynero.PrinterModels.FormatMode, "useDatabase=1", "tasaChange=DB"))
        using (var db = new Database(folder.Root))
        {
            db.Execute("INSERT INTO BASEIMPUESTOS (VALORIMP, DESCRIPIMP) VALUES (8, 'IMPUESTO INC'), (16, 'IVA')");
            // 37.25 is both the later date and the last row inserted.
            db.Execute("INSERT INTO TASACAMBIO (Tasa, Fecha) VALUES (36.50, '2024-01-01'), (37.25, '2024-02-01')");

            folder.Process("FACTURA0009.txt", Invoice("FAC-0009", "00000009", "CLIENTE", new[] { Line("P001", "PRODUCTO", "10.00", "1", "0.00", "16") }, "0.00", "11.60", "EFECTIVO", "11.60"));

            // Only the 8 % tax is expected in IncludedTaxes, though 16 is also in the table.
            Assert.Equal(new[] { 8m }, Inventory.TaxDataTables.IncludedTaxes);
            Assert.Equal(37.25m, Norletia.ConfigForm.tasaChange_Backup);
        }
    }
}
