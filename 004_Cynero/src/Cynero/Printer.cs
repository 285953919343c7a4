/*
 * Wraps the machine's installed printer names in Printer objects. LoadPrinters and FillPrinters
 * read the names through GetInstalledPrinters. That method catches any failure of
 * PrinterSettings.InstalledPrinters, shows a notification through AppHelper and returns an empty
 * collection, so a failed lookup gives an empty list instead of an exception.
 */
using FenviNia;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Cynero
{
	internal class Printer
	{
		internal const string PrintBoldCode = "PRINTBOLD";

		internal const string PrintNormalCode = "PRINTNORMAL";

		internal string printerName;

        internal List<string> entries = new List<string>();

        internal Printer(string f)
        {
            this.printerName = f;
        }

        internal static List<Printer> LoadPrinters()
        {
            List<Printer> f = new List<Printer>();
            Printer.FillPrinters(f);
            return f;
        }

        internal static void FillPrinters(List<Printer> f)
        {
            // Clearing first makes a refill replace the list's contents instead of appending
            // duplicates.
            f.Clear();
            foreach (string current in Printer.GetInstalledPrinters())
            {
                f.Add(new Printer(current));
            }
        }

        internal static Printer FindPrinterByName(List<Printer> f, string q)
        {
            foreach (Printer current in f)
            {
                // The string == is an exact, case-sensitive match; the first hit wins, and null is
                // returned when nothing matches or f is empty.
                bool flag = current.printerName == q;
                if (flag)
                {
                    return current;
                }
            }
            return null;
        }
        internal static PrinterSettings.StringCollection GetInstalledPrinters()
        {
            PrinterSettings.StringCollection result;
            try
            {
                result = PrinterSettings.InstalledPrinters;
            }
            catch
            {
                AppHelper.ShowNotification("", true);
                PrinterSettings.StringCollection stringCollection = new PrinterSettings.StringCollection(new string[0]);
                result = stringCollection;
            }
            return result;
        }

        /// <summary>
        /// Neither q nor r is cleared. Example: f holds "A" and the installed names are "A" and
        /// "B"; r gains both names, while q gains only "B".
        /// </summary>
        internal static void AddNewPrinters(IList f, IList q, IList r)
        {
            PrinterSettings.StringCollection stringCollection = Printer.GetInstalledPrinters();
            foreach (string current in stringCollection)
            {
                r.Add(current);
                bool flag = f.IndexOf(current) == -1;
                if (flag)
                {
                    q.Add(current);
                }
            }
        }
    }
}
