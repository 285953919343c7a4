// Stand-in for ContgHelper.exe, the outside program that DigiFac Panama starts to issue a document
// in contingency (offline): "ContgHelper.exe TEST|PROD <id>" in the program folder reads
// Contg\<id>.nuc, the document the service built, and writes Contg\<id>.xml with the document's
// CUFE (dId, derived here from the document: "FE" and its SHA-1) and its QR (the consult address
// with the CUFE), answering 12. Anything else writes the reason to ContgError and answers 1.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

static class ContgHelper
{
    static int Main(string[] args)
    {
        try
        {
            string document = File.ReadAllText(Path.Combine("Contg", args[1] + ".nuc"));
            if (!document.Contains("<Header>")) throw new InvalidDataException("Documento sin encabezado: " + args[1]);
            string cufe;
            using (SHA1 sha = SHA1.Create())
                cufe = "FE" + BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(document))).Replace("-", "").Substring(0, 38);
            string qr = "https://dgi-fep.mef.gob.pa/Consultas/FacturasPorQR?chFE=" + cufe + "&iAmb=" + (args[0] == "TEST" ? "2" : "1");
            File.WriteAllText(Path.Combine("Contg", args[1] + ".xml"), "<rFE><dId>" + cufe + "</dId><gNoFirm><dQRCode><![CDATA[" + qr + "]]></dQRCode></gNoFirm>" + document + "</rFE>");
            return 12;
        }
        catch (Exception ex)
        {
            File.WriteAllText("ContgError", ex.Message);
            return 1;
        }
    }
}
