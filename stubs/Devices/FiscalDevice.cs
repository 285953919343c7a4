// Core of the fiscal printer stand-ins in stubs/Devices: a plain fiscal printer that keeps the
// open document, adds up items with their tax and payments, numbers each closed document, counts
// X and Z reports, and writes every call it gets to a journal file. The journal is FISCAL_JOURNAL, or
// fiscal-journal.txt in the program's folder. While a file fiscal-error.txt lies beside the
// journal, every call fails and the device answers with its text ("paper out", "port closed").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace FiscalStandIn
{
    public enum DocumentKind { None = -1, Invoice = 0, CreditNote = 1, DebitNote = 2, NonFiscal = 3 }

    public class FiscalDevice
    {
        public static int LastInvoice, LastCreditNote, LastDebitNote, LastNonFiscal, XReports, ZReports;
        public const string SerialNumber = "STANDIN0001";
        public const string TaxId = "155555555-2-2020";
        public const string CompanyName = "IMPRESORA FISCAL DE PRUEBA";

        private readonly string name;
        public bool PortOpen;
        public DocumentKind Open = DocumentKind.None;
        /// <summary>The amount due of the open document, each item's tax included, and what it was paid.</summary>
        public decimal Total, Paid;
        /// <summary>The open document's net amount at each tax rate, and the rate of its last item.</summary>
        private readonly Dictionary<decimal, decimal> net = new Dictionary<decimal, decimal>();
        private decimal lastRate;
        public int Items, Payments;
        public int LastNumber;

        public FiscalDevice(string name) { this.name = name; }

        public static string JournalPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("FISCAL_JOURNAL");
                return string.IsNullOrEmpty(path) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fiscal-journal.txt") : path;
            }
        }

        /// <summary>The error the device answers with, "" when it works.</summary>
        public static string Error
        {
            get
            {
                string path = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(JournalPath)), "fiscal-error.txt");
                return File.Exists(path) ? File.ReadAllText(path).Trim() : "";
            }
        }

        private static readonly HashSet<string> printingCalls = new HashSet<string> {
            "SendCmd", "SendCmdFel", "OpenReceipt", "OpenBon", "ReportDaily", "AbrirCF", "AbrirCF_2", "AbrirCNF", "AbrirDNF",
            "ReporteX", "ReporteZ", "CierreDiario", "AbrirComprobanteFiscal", "AbrirComprobanteNoFiscal", "SendRequest", "Enviar" };

        /// <summary>Writes the call to the journal; false when the device is in error for it.</summary>
        public bool Call(string call, params object[] args)
        {
            string error = Error;
            if (!error.ToLower().Contains("port") && Open == DocumentKind.None && !printingCalls.Contains(call))
                error = "";
            string[] texts = new string[args.Length];
            for (int i = 0; i < args.Length; i++)
                texts[i] = Convert.ToString(args[i], CultureInfo.InvariantCulture);
            File.AppendAllText(JournalPath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + name + " " + call + "(" + string.Join(", ", texts) + ")" + (error != "" ? " -> ERROR " + error : "") + "\r\n");
            return error == "";
        }

        public void OpenDocument(DocumentKind kind)
        {
            Open = kind;
            Total = Paid = 0;
            Items = Payments = 0;
            net.Clear();
        }

        /// <summary>The tax rates programmed into the device, by index: 0, then those of taxes.txt beside the program (one a line), else 7, 10 and 15, as the service has them.</summary>
        public static decimal Rate(int index)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "taxes.txt");
            decimal[] rates = File.Exists(path) ? File.ReadAllLines(path).Select(line => decimal.Parse(line, CultureInfo.InvariantCulture)).ToArray() : new[] { 7m, 10m, 15m };
            return index <= 0 || index > rates.Length ? 0 : rates[index - 1];
        }

        /// <summary>Adds an item's net amount at its tax rate (a percent); the amount due takes its tax, rounded to the cent.</summary>
        public void AddItem(decimal amount, decimal rate = 0)
        {
            if (Open == DocumentKind.None)
                OpenDocument(DocumentKind.Invoice);
            Add(amount, rate);
            Items++;
        }

        private void Add(decimal amount, decimal rate)
        {
            decimal sum;
            net.TryGetValue(rate, out sum);
            net[rate] = sum + amount;
            lastRate = rate;
            Total += amount + Math.Round(amount * rate / 100, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>A net discount: off the last item, or after the subtotal off each rate in proportion to its amount.</summary>
        public void Discount(decimal amount, bool subtotal)
        {
            if (!subtotal)
            {
                Add(-amount, lastRate);
                return;
            }
            decimal all = net.Values.Sum();
            foreach (decimal rate in net.Keys.ToList())
                Add(-Math.Round(amount * net[rate] / all, 2, MidpointRounding.AwayFromZero), rate);
        }

        public void AddPayment(decimal amount)
        {
            Paid += amount;
            Payments++;
        }

        /// <summary>Closes the open document and gives it the next number of its kind.</summary>
        public int CloseDocument()
        {
            switch (Open)
            {
                case DocumentKind.Invoice: LastNumber = ++LastInvoice; break;
                case DocumentKind.CreditNote: LastNumber = ++LastCreditNote; break;
                case DocumentKind.DebitNote: LastNumber = ++LastDebitNote; break;
                case DocumentKind.NonFiscal: LastNumber = ++LastNonFiscal; break;
            }
            Open = DocumentKind.None;
            return LastNumber;
        }

        public void Cancel()
        {
            Open = DocumentKind.None;
        }

        public void Report(bool z)
        {
            if (z)
                ZReports++;
            else
                XReports++;
        }

        public static decimal Number(string digits, int decimals)
        {
            decimal value;
            if (!decimal.TryParse(digits.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out value))
                return 0;
            for (int i = 0; i < decimals; i++)
                value /= 10;
            return value;
        }
    }
}
