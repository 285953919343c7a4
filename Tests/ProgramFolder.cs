using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenviNia;
using Iris;

/// <summary>
/// A temporary program folder for the service, as it runs under Mono: the service works in the
/// upper-cased paths (TXT/SALIDA, TXT/ENTRADA, and the whole folder path) after checking the
/// mixed-case ones, so both are made, in a folder with an upper-case path (/EVB-...).
/// </summary>
sealed class ProgramFolder : IDisposable
{
    readonly string previousAppDirectory = AppHelper.AppDirectory;
    internal readonly string Root = "/EVB-" + Guid.NewGuid().ToString("N").ToUpper();

    /// <summary>
    /// Puts the program's .config back in ConfigurationManager's place: under Mono, once System.Web
    /// is in use in this process (the JSON serializer, the SOAP client), its configuration stands
    /// there and the WCF endpoint of the .config is no longer found. The service runs one model a
    /// process; the tests run many.
    /// </summary>
    internal static void UseProgramConfig()
    {
        Type manager = Type.GetType("System.Configuration.ConfigurationManager, System.Configuration, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
        manager.GetField("configSystem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
            .SetValue(null, Activator.CreateInstance(manager.Assembly.GetType("System.Configuration.ClientConfigurationSystem"), true));
    }

    internal ProgramFolder(params string[] settings)
    {
        UseProgramConfig();
        Directory.CreateDirectory(Root);
        foreach (string data in new[] { "ubicaciones.dat", "colombia_data.txt", "UnidMedida.csv", "RepresentacionGrafica.html", "wkhtmltopdf.exe", "QRCodeGenerator.exe" })
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, data), Path.Combine(Root, data));
        foreach (string dir in new[] { "Txt/Salida", "Txt/Entrada", "TXT/SALIDA", "TXT/ENTRADA", "Info" })
            Directory.CreateDirectory(Path.Combine(Root, dir));
        AppHelper.AppDirectory = Root;
        AppHelper.IsServiceMode = AppHelper.SilentMode = true;
        Settings.Load(settings);
        File.Delete(PrintFile);
        File.Delete(LogFile);
    }

    internal static string PrintFile { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cynero.Print.txt"); } }
    internal static string LogFile { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".timeline"); } }
    internal string Salida { get { return Path.Combine(Root, "TXT/SALIDA"); } }

    /// <summary>Drops a file in Txt\Salida (CRLF lines, a final CRLF) and lets the service poll once.</summary>
    internal void Process(string name, params string[] lines)
    {
        File.WriteAllText(Path.Combine(Salida, name), string.Join("\r\n", lines) + "\r\n", System.Text.Encoding.GetEncoding("ISO-8859-1"));
        new InvoicePrintService().ProcessPendingFiles();
    }

    internal string[] Status(string name)
    {
        string path = Path.Combine(Root, "TXT/ENTRADA", name.ToUpper());
        return File.Exists(path) ? File.ReadAllText(path).Split(new[] { "\r\n" }, StringSplitOptions.None) : null;
    }

    public void Dispose()
    {
        AppHelper.AppDirectory = previousAppDirectory;
        Directory.Delete(Root, true);
    }
}

/// <summary>Invoice files in the layout InvoiceFileReader reads (one value a line, headers between).</summary>
static class InvoiceFile
{
    internal struct Item { internal string Code, Description, Price, Quantity, Discount, Tax; internal string[] Notes; }

    internal static Item Line(string code, string description, string price, string quantity, string discount, string tax)
    {
        return new Item { Code = code, Description = description, Price = price, Quantity = quantity, Discount = discount, Tax = tax };
    }

    static IEnumerable<string> Items(Item[] items)
    {
        int n = 1;
        foreach (Item i in items)
        {
            yield return "ITEM " + n + ": CODIGO----"; yield return i.Code;
            yield return "ITEM " + n + ": DESCRIPCION"; yield return i.Description;
            for (int k = 0; k < 9; k++) yield return i.Notes != null && k < i.Notes.Length ? i.Notes[k] : "";
            yield return "PRECIO"; yield return i.Price;
            yield return "CANTIDAD"; yield return i.Quantity;
            yield return "ITEM " + n + ": TOTAL------------------"; yield return i.Discount;
            yield return "IMPUESTO"; yield return i.Tax;
            yield return "EXTRA"; yield return "";
            n++;
        }
    }

    static IEnumerable<string> Tail(string discount, string total, string[] payments, string change, string id)
    {
        var lines = new List<string> { "DESCUENTO", discount, "S", "", "S", "", "S", "", "TOTAL", total };
        for (int i = 0; i < payments.Length; i += 2)
            lines.AddRange(new[] { "FORMA DE PAGO--------------------------", payments[i], payments[i + 1] });
        lines.AddRange(new[] { "CAMBIO---------------------------------", change, "DOCUMENTO", id });
        return lines;
    }

    /// <summary>A FACTURA (or NOTADEB): payments are name, amount pairs.</summary>
    internal static string[] Invoice(string id, string control, string customer, Item[] items, string discount, string total, params string[] payments)
    {
        return new[] { "RIF", "J-12345678-9", "CLIENTE", customer, "FECHA", "15/03/2024 10:30", "DIRECCION", "CALLE 1", "CIUDAD", "TELEFONO", "0212-5550000",
            "CORRELATIVO", control, "ORDEN DE COMPRA", "OC-77", "L", "", "VENDEDOR", "V01" }
            .Concat(Items(items)).Concat(Tail(discount, total, payments, "0.00", id)).ToArray();
    }

    /// <summary>
    /// A document for an electronic model (any kind): tax regime (line 5), e-mail (line 7), the
    /// location code (line 14, one of ubicaciones.dat) and the date with its time (line 22) in the
    /// head; items from line 25. Payment names carry a two-digit code ("06EFECTIVO").
    /// </summary>
    internal static string[] Electronic(string id, string control, string customer, Item[] items, string discount, string total, params string[] payments)
    {
        return new[] { "RUC", "155555555-2-2020", "CLIENTE", customer, "REGIMEN", "01-2", "EMAIL", "cliente@example.test", "X", "", "DIRECCION", "CALLE 1", "CIUDAD",
            "UBICACION", "8-8-1", "TELEFONO", "66666666", "CORRELATIVO", control, "OC", "OC-77", "FECHA", "15/03/2024 10:30", "VENDEDOR", "V01" }
            .Concat(Items(items)).Concat(Tail(discount, total, payments, "0.00", id)).ToArray();
    }

    /// <summary>A NOTACREDITO or DEV: the affected invoice and its date instead of the purchase order.</summary>
    internal static string[] CreditNote(string id, string affected, string customer, Item[] items, string total, params string[] payments)
    {
        return new[] { "RIF", "V-1", "CLIENTE", customer, "FECHA", "16/03/2024", "DIR", "A", "B", "TEL", "1", "FACT AFECTADA", affected, "FECHA FACT", "15/03/2024", "VEND", "V01" }
            .Concat(Items(items)).Concat(Tail("0", total, payments, "0", id)).ToArray();
    }
}
