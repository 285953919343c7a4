/*
 * Drops CORREO files, with sections PARA, ASUNTO and CUERPO, into a program folder while a local
 * SMTP server on port 587 stores what it receives in a temporary directory, then checks the stored
 * message, whether the file was left in Salida and the log. Send creates both, processes one file
 * and gives back every stored message together with whether the file was kept. The last test calls
 * the reader directly to check how the sections map onto ReportDocument.
 */
using System;
using System.IO;
using System.Linq;
using FiscalInvoices;
using Xunit;

public class EmailTests
{
    static readonly string FormatMode = "configPrinter=" + Cynero.PrinterModels.FormatMode;

    /// <summary>Drops the CORREO file with the SMTP stand-in listening on 587 and gives the messages it stored.</summary>
    static string[] Send(string name, string recipients, out bool kept)
    {
        // A fresh directory per call keeps each test's messages apart.
        string mail = Path.Combine(Path.GetTempPath(), "mail-" + Guid.NewGuid().ToString("N"));
        using (new SmtpServer(587, mail, SmtpServer.DefaultCertificate, "clave"))
        using (var folder = new ProgramFolder(FormatMode, "smtpHost=127.0.0.1", "smtpSender=facturas@example.test", "smtpPassword=clave"))
        {
            // The recipients come right after PARA, and the two lines after CUERPO make up the
            // body.
            folder.Process(name, "PARA", recipients, "ASUNTO", "Factura FAC-0001", "CUERPO", "Estimado cliente,", "<b>Total: 23.20</b>");
            // A file still in Salida after processing means it was not consumed.
            kept = File.Exists(Path.Combine(folder.Salida, name));
            string[] messages = Directory.GetFiles(mail).Select(File.ReadAllText).ToArray();
            // The directory is deleted only after every message has been read into memory.
            Directory.Delete(mail, true);
            return messages;
        }
    }

    [Fact]
    public void CorreoFileIsSentAsOneMessageToItsRecipients()
    {
        bool kept;
        // Single fails unless both recipients got one shared message.
        string message = Send("CORREO0001.txt", "uno@example.test;dos@example.test", out kept).Single();

        Assert.False(kept);
        Assert.Contains("X-Envelope-From: facturas@example.test", message);
        // The semicolon-separated recipients appear comma-separated in the envelope.
        Assert.Contains("X-Envelope-To: uno@example.test, dos@example.test", message);
        Assert.Contains("Subject: Factura FAC-0001", message);
        Assert.Contains("text/html", message);
        // Each body line is followed by <br/>, including the last one.
        Assert.Contains("Estimado cliente,<br/><b>Total: 23.20</b><br/>", message);
    }

    [Fact]
    public void MalformedAddressKeepsTheFileAndLogsTheError()
    {
        bool kept;
        // An address with two @ signs is not sent at all.
        Assert.Empty(Send("CORREO0002.txt", "uno@@example", out kept));

        Assert.True(kept);
        Assert.Contains("ERROR: ", File.ReadAllText(ProgramFolder.LogFile));
    }

    [Fact]
    public void ReaderTakesRecipientsSubjectAndBodyLinesAndRefusesAShortFile()
    {
        string file = Path.GetTempFileName(), error;
        // Sections follow one another: PARA, its recipients, ASUNTO, the subject, CUERPO, and then
        // the body lines.
        File.WriteAllText(file, "PARA\r\na@b.test\r\nASUNTO\r\nHola\r\nCUERPO\r\nuno\r\ndos");
        ReportDocument document = InvoiceFileReader.ReadReportDocument(file, out error);
        // The same file is rewritten with only the recipients section.
        File.WriteAllText(file, "PARA\r\na@b.test");
        ReportDocument shortOne = InvoiceFileReader.ReadReportDocument(file, out string shortError);
        File.Delete(file);

        // Recipients map to Title and the subject to Subtitle, and the error stays empty when
        // reading succeeds.
        Assert.Equal(new[] { "a@b.test", "Hola", "uno<br/>dos<br/>", "" }, new[] { document.Title, document.Subtitle, document.Body, error });
        Assert.Null(shortOne);
        Assert.NotEqual("", shortError);
    }
}
