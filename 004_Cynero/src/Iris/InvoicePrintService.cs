/*
 * Polls a request folder for text files and, for each invoice or credit/debit note file, builds a
 * header DataRow and a line DataTable and prints them through a receipt driver chosen from
 * configuration. Control files trigger X/Z reports and email files are sent by SMTP. With the
 * database option on, pending rows are first exported from FACTURAFISCAL as request files, and
 * status files are later written back. The timer handler runs ProcessPendingFiles, then
 * ProcessInputFolder, which calls PrintInvoiceBody once per request. PrintInvoiceBody fills the
 * static pendingPayments queue through AddPayment and drains it with TakeNextPayment. Static mode
 * flags, tax rates, the exchange rate and payment state are shared between passes, so passes must
 * not overlap.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using System.Timers;
using Cynero;
using FiscalInvoices;
using Inventory;
using FenviNia;
using Norletia;

namespace Iris
{
  /// <summary>
  /// Windows service whose poll timer drives every pass; most members are static so the printing
  /// helpers can be called without an instance and share the flags below.
  /// </summary>
  class InvoicePrintService : ServiceBase
  {
    internal const bool EnableLegacyPrinting = true;
    /// <summary>
    /// Upper-cased into the "PAGO-" label of the card entry that PrintInvoiceBody queues.
    /// </summary>
    internal const string CardPaymentLabel = "Tarjeta";
    internal const string CreditPaymentLabel = "Crédito";
    internal const string DisplayName = "Manager de Facturas Evbevio";
    internal const string ApplicationTitle = "Aplicaciones QUASAREN: LansatoADM Manager";
    internal const string ServiceInternalName = "Manager-Evbevio";
    internal const string InvoiceSequenceLabel = "Correlativo Factura";
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// When set, PrintHeaderLines prints only a date line, PrintAmountLine casts the driver to
    /// ReceiptPrinter, and PrintInvoiceBody prints the tip block and customer customization lines
    /// but skips the payment section.
    /// </summary>
    internal static bool IsLegacyMode;
    internal static bool IsTestMode;
    /// <summary>
    /// Replaces the tip lines with the annulment signature block in PrintInvoiceBody.
    /// </summary>
    internal static bool IsVoidInvoice;
    internal static int RetryCount;
    /// <summary>
    /// Created in the constructor; its handler turns it off while a pass runs.
    /// </summary>
    internal System.Timers.Timer PollTimer;

    [DllImport("user32.dll")]
    internal static extern bool RegisterHotKey(IntPtr hWnd, int id, int fsModifiers, int vk);

    [DllImport("user32.dll")]
    internal static extern bool UnregisterHotKey(IntPtr hWnd, int id);

    [DllImport("EvbevioLib.dll", CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.LPStr)]
    internal static extern string verifyVirtualUI([MarshalAs(UnmanagedType.LPStr)] string s1);

    [DllImport("Confx.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
    internal static extern decimal ParseDecimalText([MarshalAs(UnmanagedType.BStr)] string p0);

    [DllImport("Confx.dll", CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.LPStr)]
    internal static extern string FormatAmount(decimal p0);

    [DllImport("Confx.dll", CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.LPStr)]
    internal static extern string FormatAmountPlain(decimal p0);

    [DllImport("Confx.dll", CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.LPStr)]
    internal static extern string FormatCurrency(decimal p0);

    [DllImport("Confx.dll", CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.LPStr)]
    internal static extern string ReadCursorText([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Norletia.NorletiaCur")] object p0);

    /// <summary>
    /// PrintInvoiceBody formats 0.1m with this first and stops before printing anything when the
    /// result is empty, so an empty result blocks every document.
    /// </summary>
    [DllImport("Confx.dll", CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.LPStr)]
    internal static extern string FormatCursor([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Norletia.NorletiaCur")] object p0);

    [DllImport("Confx.dll", CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.LPStr)]
    internal static extern string ExportCursor([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Norletia.NorletiaCur")] object p0);

    [DllImport("Confx.dll", CallingConvention = CallingConvention.StdCall)]
    internal static extern void ResetPrinter();

    [DllImport("Confx.dll", CallingConvention = CallingConvention.StdCall)]
    internal static extern string GetPrinterStatus();

    /// <summary>
    /// PrintSeparator fills an empty string with "-" up to the configured line width.
    /// </summary>
    [DllImport("Confx.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.LPStr)]
    internal static extern string PadTextWithChar([MarshalAs(UnmanagedType.BStr)] string p0, int newsize, [MarshalAs(UnmanagedType.BStr)] string padChar);
    [DllImport("Confx.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.LPStr)]
    internal static extern string TruncateText([MarshalAs(UnmanagedType.BStr)] string p0, int newsize);

    [DllImport("Confx.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.LPStr)]
    internal static extern string FitText([MarshalAs(UnmanagedType.BStr)] string p0, int newsize);

    [DllImport("Confx.dll", CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.LPStr)]
    internal static extern string FormatIntPadded(int p0, int newsize);

    [DllImport("Confx.dll", CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.LPStr)]
    internal static extern string FormatUIntPadded(uint p0, int newsize);

    /// <summary>
    /// Called with width 16 before the result is parsed with "dd/MM/yyyy HH:mm", a pattern that is
    /// 16 characters long, and with width 19 for the terminal id written to status files.
    /// </summary>
    [DllImport("Confx.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.LPStr)]
    internal static extern string NormalizeDateText([MarshalAs(UnmanagedType.BStr)] string p0, int newsize);

    [DllImport("Confx.dll", CallingConvention = CallingConvention.StdCall)]
    internal static extern void SetWindowOwner(IntPtr hwnd, int handle);

    /// <summary>
    /// PrintHeaderLines returns at once when this is false, so no header lines are added.
    /// </summary>
    internal static bool IsActive = true;
    internal static bool UseAlternatePrinter = false;
    /// <summary>
    /// Suffix that selects alternate printer-model and port setting keys; CreatePrinterDriver
    /// clears it after reading, so it affects one driver creation only.
    /// </summary>
    internal static string printerTypeOverride = "";
    /// <summary>
    /// When set, the port is read from the COM file in the application folder instead of from
    /// settings.
    /// </summary>
    internal static bool ReadComFileOverride = false;
    /// <summary>
    /// Set by CreatePrinterDriver for some models and not cleared anywhere in this class;
    /// ProcessInputFolder passes it to PrintInvoiceBody as useAlternateSlip.
    /// </summary>
    internal static bool IsBematechMode = false;
    /// <summary>
    /// Raised by ProcessInputFolder only while the driver for a support document ("_S" type) is
    /// created, and cleared right after; CreatePrinterDriver then picks ColombiaInvoiceProvider for
    /// three model names.
    /// </summary>
    internal static bool IsColombiaMode = false;
    internal static bool IsBanescoPrintRequest = false;
    /// <summary>
    /// Set together with HasConfigError when serial validation fails in CreatePrinterDriver.
    /// </summary>
    internal static bool HasPrinterError = false;
    internal static bool HasConfigError = false;
    /// <summary>
    /// Makes the first ProcessPendingFiles call load the included tax table from the database;
    /// cleared after that call even if no connection was opened, so the load is not tried again.
    /// </summary>
    internal static bool IsFirstRun = true;
    /// <summary>
    /// Upper-cased names of email files already tried; a name is added after any attempt, so a
    /// failed send is not retried until the process restarts, and the list is never cleared.
    /// </summary>
    private static List<string> processedEmailFiles = new List<string>();
    /// <summary>
    /// Lets ImportDatabaseInvoices run its ALTER TABLE statements once per process.
    /// </summary>
    private static bool pendingSchemaUpdate = true;
    /// <summary>
    /// Set before the payment loop so TakeNextPayment returns a leading foreign-currency entry
    /// first; TakeNextPayment clears it on that first pick.
    /// </summary>
    private static bool firstPaymentIsForeign = false;
    /// <summary>
    /// Payment queue filled by AddPayment and drained by TakeNextPayment during one
    /// PrintInvoiceBody call; cleared before each fill.
    /// </summary>
    private static List<PaymentEntry> pendingPayments = new List<PaymentEntry>();
    /// <summary>
    /// Amount AddPayment subtracts from the first queued payment large enough to cover it; reset to
    /// zero once used.
    /// </summary>
    private static decimal cashAdjustment = 0m;
    /// <summary>
    /// Reset to zero at the start of each PrintInvoiceBody call.
    /// </summary>
    internal static decimal AccumulatedDiscount = 0m;
    internal static bool IsDebugLogging = false;
    internal static bool IsVerbose = true;
    /// <summary>
    /// Plain static flag set and cleared around each pass so a second call returns at once while
    /// one is running.
    /// </summary>
    private static bool isProcessing = false;

    /// <summary>
    /// Queue entry for the payment loop; distinct from FiscalInvoices.PaymentEntry, which
    /// ApplyTaxGroupRules and SumPayments handle.
    /// </summary>
    private class PaymentEntry
    {
      internal decimal Amount;
      internal ReceiptBase.LineKind Method;
      internal string Label;
    }

    /// <summary>
    /// Output maps to Txt\Salida, where requests are read; Input maps to Txt\Entrada, where status
    /// files are written and later uploaded.
    /// </summary>
    internal enum FolderKind
    {
      Output = 0,
      Input = 1,
    }

    /// <summary>
    /// Adds the customer, date, credit, tax-notice, seller and footer lines to the driver and
    /// copies some of the values into driver properties (ClientName, ClientId, Memo, IssueDate);
    /// addBlankLines receives PrintInvoiceBody's isComer argument.
    /// </summary>
    private static void PrintHeaderLines(ReceiptBase printer, MoneyFormat invoice, string sequence, string sellerSuffix, decimal taxReduction, bool addBlankLines)
    {
      if (!IsActive) return;

      if (!IsLegacyMode)
      {
        // The two address fields are joined and trimmed, stored as ClientName by the inner
        // assignment, then split on the "»" marker into separate printed lines.
        String[] addrs = AppHelper.SplitNonEmpty(printer.ClientName = (invoice.GetAddress1() + invoice.GetAddress2()).Trim(), "»");
        // The sequence line is left out in Ecuador and for the "No Fiscal" model.
        if (Country.GetCurrentCountry() != Country.Ecuador && ConfigForm.GetSetting(ConfigForm.configPrinterKey) != "No Fiscal")
          printer.AddFooterLine("", "Correlativo: " + sequence, false);
        if (addrs.Length >= 1)
        {
          // Only the first address part gets the "Dirección: " prefix, and one configured model
          // prints it with no prefix.
          addrs[0] = (ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "TFHKA TALLY (PA)" ? "" : "Dirección: ") + addrs[0];
          if (addBlankLines)
          {
            printer.AddFooterLine("", "   ", addBlankLines);
            printer.AddFooterLine("", "   ", addBlankLines);
          }
          for (int i = 0; i < addrs.Length; i++)
          {
            // Electronic drivers get only the first address part; other drivers get all parts.
            if (i == 0 || !printer.IsElectronic)
            {
              printer.AddFooterLine("", addrs[i], addBlankLines);
            }
          }
        }
        string telef = invoice.GetPhone();
        string oc = invoice.GetPurchaseOrder();
        if (telef != string.Empty)
          printer.AddFooterLine("", "Telef. " + (printer.ClientId = telef), false);
        if (oc != string.Empty)
        {
          // The purchase order goes both into Memo and onto a printed line.
          printer.Memo = printer.Memo + "Orden de Compra: " + oc + ". ";
          printer.AddFooterLine("", "Orden de Compra: " + oc, false);
        }
        // fc stays at the current time unless an authorization date exists; the due-date line
        // below prints only when the due date differs from fc.
        DateTime fc = DateTime.Now;
        if (invoice.HasAuthorizationDate())
        {
          printer.IssueDate = invoice.GetAuthorizationDate();
          // The "configDeactDec" flag shortens the label from "Fecha" to "F".
          printer.AddFooterLine("", (!ConfigForm.IsFlagSet("configDeactDec") ? "Fecha" : "F") + ": " + invoice.GetAuthorizationDate().ToString("dd-MM-yyyy hh:mm tt"), false);
          fc = invoice.GetAuthorizationDate();
        }
        else
        {
          printer.IssueDate = invoice.GetIssueDate();
        }

        if (!printer.IsOffline && invoice.GetDueDate() != fc)
          printer.AddFooterLine("", (!ConfigForm.IsFlagSet("configDeactDec") ? "Fecha" : "F") + " Venc: " + invoice.GetDueDate().ToString("dd-MM-yyyy hh:mm tt"), false);

        // Mostrar días de crédito si los hay
        int days = invoice.GetCreditDays();
        // Zero credit days prints nothing; any other count, negative included, is printed.
        if (days != 0)
          printer.AddFooterLine("", "Días de Cred: " + days, false);

        // Aviso de rebaja
        if (taxReduction != 0 && invoice.GetTaxAmount() != 0)
        {
          String ss = "";
          if (taxReduction == 9)
            ss = "3";
          if (taxReduction == 7)
            ss = "5";
          printer.AddFooterLine("", "*Se aplicó una rebaja del " + ss + ".00% al IVA*", false);
          printer.AddFooterLine("", "*Según decreto 3.085/G.O.41.239*", false);
        }
      }
      else
      {
        // Legacy mode prints only the due date, in 24-hour format.
        printer.AddFooterLine("", "Fecha: " + invoice.GetDueDate().ToString("dd-MM-yyyy HH:mm"), false);
      }

      // The record-card, seller, footer and balance lines below print in both modes.
      String ficha = invoice.GetRecordCard();
      if (ficha != "")
        printer.AddFooterLine("", "FICHA: " + ficha, false);
      String tv = ConfigForm.GetSetting("tipoVend");
      // A "tipoVend" setting replaces the "Vendedor" label; sellerSuffix is appended after the
      // seller name.
      if (invoice.GetSeller() != null && invoice.GetSeller() != "")
        printer.AddFooterLine("", (tv == "" ? "Vendedor" : tv) + ": " + invoice.GetSeller() + " " + sellerSuffix, false);
      PrintFooterLines(printer, invoice);
      // The balance line needs a fiscal model and a nonzero ServiceCharge on the driver.
      if (ConfigForm.GetSetting(ConfigForm.configPrinterKey) != "No Fiscal" && printer.ServiceCharge != 0)
        printer.AddFooterLine("", "NUEVO SALDO: " + FormatCursor(printer.ServiceCharge), false);
    }

    /// <summary>
    /// Returns "" when the settings file is missing or empty, and callers treat "" as no database;
    /// otherwise the four fields become server, catalog, user and password, and a list shorter than
    /// four throws.
    /// </summary>
    internal static string BuildConnectionStringFromFolder(string tcp)
    {
      string[] t = ReadDatabaseSettings(tcp);
      if (t == null)
        return "";
      else
        return "Data Source=" + t[0] + ";Persist Security Info=true;" +
            "Initial Catalog=" + t[1] + ";User Id=" + t[2] + ";Password=" + t[3];
    }

    internal static string BuildDefaultConnectionString()
    {
      // Uses the application folder as the location of the settings file.
      return BuildConnectionStringFromFolder(AppHelper.AppDirectory);
    }

    /// <summary>
    /// Gets the servername, database, user, password strings
    /// </summary>
    internal static string[] ReadDefaultDatabaseSettings()
    {
      return ReadDatabaseSettings(AppHelper.AppDirectory);
    }

    /// <summary>
    /// Gets the servername, database, user, password strings
    /// </summary>
    internal static string[] ReadDatabaseSettings(string s)
    {
      // Reads the .ini file in the given folder and takes the text from "MSSQL=" to the next CRLF,
      // split on commas; for example "MSSQL=srv,db,usr,pw" followed by CRLF yields four fields.
      // Returns null only when the file reads as empty.
      string tp = s + "\\LansatoADM.ini";
      string c = AppHelper.ReadTextOrEmpty(tp);
      if (c == "")
        return null;
      String cs = AppHelper.ExtractBetween(c, "MSSQL=", "\r\n");
      String[] tt = AppHelper.SplitNonEmpty(cs, ",");
      return tt;
    }

    internal static ReceiptBase OpenPrinter()
    {
      // Shortcut that never requests the alternate driver.
      return OpenPrinterWithOptions(false);
    }


    /// <summary>
    ///  Initializes a fiscal printer
    /// </summary>
    /// <returns>Fiscal printer object</returns>
    internal static ReceiptBase OpenPrinterWithOptions(bool useBanescoPrinter)
    {

      // Both the argument and the configuration flag are needed to build the driver with banCom
      // true, which swaps in PanamaFiscalInvoicer.
      if (useBanescoPrinter && ConfigForm.IsFlagSet("useBanescoPrinter"))
      {
        return CreatePrinterDriver(true);
      }
      // For the normal path the static KeepConnection switch is turned off and a request flag is
      // raised only for the duration of the creation call.
      TfhkaPrinter.KeepConnection = false;
      IsBanescoPrintRequest = true;
      ReceiptBase printer = CreatePrinterDriver(false);
      IsBanescoPrintRequest = false;

      return printer;
    }

    internal static ReceiptBase CreateDefaultPrinter()
    {
      // Builds the configured driver without the alternate swap.
      return CreatePrinterDriver(false);
    }

    /// <summary>
    /// Maps the configured model string to a driver, checks its port with IsValidCode and returns
    /// it, or null. Null comes back when a serial model has no port, the model is unknown or
    /// deliberately empty, serial validation fails, or the port check fails. The model tests are
    /// independent ifs, so for a given string only the later matching assignments override earlier
    /// ones.
    /// </summary>
    internal static ReceiptBase CreatePrinterDriver(bool banCom)
    {
      // With an override suffix set, the model and port are read from the prefixed keys plus that
      // suffix instead of the default keys.
      string sour = printerTypeOverride == "" ? ConfigForm.GetSetting(ConfigForm.configPrinterKey) : ConfigForm.GetSetting(ConfigForm.configPrinterKeyPrefix + printerTypeOverride);
      string comSour = printerTypeOverride == "" ? ConfigForm.GetSetting(ConfigForm.configPortKey) : ConfigForm.GetSetting(ConfigForm.configPortKeyPrefix + printerTypeOverride);
      AppHelper.WriteLog("CLASE: " + sour);
      AppHelper.WriteLog("COM: " + comSour);


      // The COM file's whole text replaces the port, with no trimming.
      if (ReadComFileOverride)
      {
        comSour = File.ReadAllText(AppHelper.AppDirectory + "\\COM");
      }
      // Cleared here so the override applies to this one call.
      printerTypeOverride = "";
      // Serial models cannot open without a port, so this returns null after a notification.
      if (comSour == "" && InstallerForm.IsSerialFiscalModel(sour))
      {
        AppHelper.ShowNotification("", true);
        return null;
      }
      ReceiptBase printer = null;
      if (sour == FiscalModels.FormatMode)
        printer = new PrintLogger();
      if (sour == "No Fiscal")
      {
        if (Country.GetCurrentCountry() == Country.Ecuador && UseAlternatePrinter)
        {
          printer = new MultiPartDocument();
        }
        else
        {
          printer = new ReceiptPrinter();
        }
      }
      if (sour == "Sewoo (PA)")
        printer = new SewooPrinter();
      if (sour == "Sewoo VS (PA)")
        printer = new DfiscalPrinter();
      if (sour == "Fiscat (PA)")
        printer = new CatPosPrinterDriver();
      if (sour == "Epson")
        printer = new EpsonHostFiscalPrinter();
      if (sour == "EpsonDOM")
        printer = new EpsonLibFiscalPrinter();
      if (sour == "PNP (VE)")
        printer = new PnpFiscalPrinter();
      if (sour == "AEG (VE)")
        printer = new AegPrinter();
      if (sour == "Hasar")
        printer = new HasarPrinterDriver(true, false);
      if (sour == "Hasar 330")
        printer = new HasarPrinterDriver(true, true);
      if (sour == "Hasar 1120")
        printer = new HasarPrinterDriver(false, false);
      if (sour == "Hasar 15")
        printer = new HasarScriptDriver();
      // This model string deliberately leaves the driver null, which later returns null.
      if (sour == "Hasar (VE)")
        printer = null;
      if (sour == "Tremol (PA)")
        printer = new ZekaPrinter();
      // The mode flag is raised here and stays set for later documents.
      if (sour == "Bematech" || sour == "Bematech (VE)")
      {
        IsBematechMode = true;
        printer = new BematechPrinter(sour == "Bematech (VE)");
      }

      if (sour == "Vmax (PA)")
      {
        IsBematechMode = true;
        printer = new ComPrinter();
      }
      if (sour == "Vmax (DO)")
        printer = new DomPrinter();
      if (sour == "Vmax (VE)")
        printer = new OcxPrinter();

      if (sour == "TFHKA (PA) 1.0")
        printer = new AlternateTfhkaDriver();
      if (sour == "TFHKA TALLY (PA)")
        printer = new TfhkaV1PrinterTallied();
      if (sour == "TFHKA STAR (PA)")
        printer = new TfhkaV1PrinterFlagged();
      if (sour == "TFHKA (PA) 2.0")
        printer = new TfhkaV1Printer();
      if (sour == "TFHKA (DO)")
        printer = new TfhkaPrinterDriver();
      if (sour == "TFHKA (VE)")
        printer = new TfhkaV2Printer();
      if (sour == "HKA80 (VE)")
        printer = new TfhkaV2PrinterVariantY();
      if (sour == "PP9 PLUS (VE)")
        printer = new TfhkaV2PrinterVariantZ();

      // When the needs-serial setting is "1", an empty or invalid serial sets both error flags and
      // returns null before the driver is built.
      if (sour == "TFHKA Electrónica")
      {
        if (ConfigForm.GetSetting(ConfigForm.needsSerialValidKey) == "1")
        {
          if (ConfigForm.GetSetting(ConfigForm.serialValueKey) == "" || !ConfigForm.ValidateSerial())
          {
            HasConfigError = true;
            HasPrinterError = true;
            AppHelper.ReportMessage("", true);
            return null;
          }
        }
        printer = new ElectronicInvoiceGateway2();
      }
      if (sour == "EBI Electrónica")
        printer = new ElectronicInvoiceGateway();
      if (sour == "DigiFac Panama")
        printer = new ElectronicInvoiceBuilder2();
      if (sour == "DigiFac Dominicana")
        printer = new DigiInvoiceProcessor();
      if (sour == "TFHKA Elec Dominicana")
        printer = new TfhkaProvider();
      if (sour == "TFHKA Digital (VE)")
        printer = new VenezuelaInvoice();
      if (sour == "SATCOM")
        printer = new SatcomElectronicInvoice();
      if (sour == "A La Nube Panama")
        printer = new AlanubeElectronicBilling();
      if (sour == "Factura Facil")
        printer = new ElectronicInvoiceBuilder();
      if (sour == "Fc. Elec. WEBPOS")
        printer = new WebposElectronicBilling();

      if (sour == "FELCOLOMBIA")
        printer = new ColombiaProvider(false);
      if (sour == "LORRINIX PROPIA")
        printer = new ColombiaProvider(true);
      if (sour == "LORRINIX INTEGRADO")
        printer = new DorriNix.printerFactColombiaWCF();

      if (sour == "Fc. Elec. Colombia")
        printer = new ColombiaInvoiceProvider2();

      // In support-document mode these three model names replace the drivers chosen above; the
      // other Colombian model is unaffected.
      if (IsColombiaMode)
      {
        if (sour == "Fc. Elec. Colombia")
          printer = new ColombiaInvoiceProvider(false);
        if (sour == "FELCOLOMBIA")
          printer = new ColombiaInvoiceProvider(false);
        if (sour == "LORRINIX PROPIA")
          printer = new ColombiaInvoiceProvider(true);
      }

      // The banCom swap applies only when the configuration flag is also set, and overrides
      // whatever model was chosen.
      if (ConfigForm.IsFlagSet("useBanescoPrinter"))
      {
        if (banCom)
        {
          printer = new PanamaFiscalInvoicer();
        }
      }

      if (printer == null)
      {
        return null;
      }
      // On a successful port check a non-empty RUC file is copied into the configuration before
      // the driver is returned.
      if (printer.IsValidCode(comSour))
      {
        string r = AppHelper.ReadAppFile("RUC");
        if (r != "")
          ConfigForm.SetRuc(r);
        return printer;
      }
      else
      {
        // The port is named in the error text only for serial models.
        string defList = "";
        if (!InstallerForm.IsSerialFiscalModel(sour))
          defList = "";
        else
          defList = ": " + comSour;
        AppHelper.ShowNotification("No se puede abrir puerto" + defList + ". " + printer.ReadInput(), true);
        return null;
      }
    }

    /// <summary>
    /// Timer entry point: on the first run loads included taxes from the database, then runs one
    /// folder pass. Errors from the tax load and from the pass are shown, not thrown, and the busy
    /// flag is cleared afterwards.
    /// </summary>
    internal void ProcessPendingFiles()
    {
      if (isProcessing)
        return;
      isProcessing = true;

      if (IsFirstRun)
      {
        string c = BuildDefaultConnectionString();
        DbConnection co = null;
        if (c != "")
          co = AppHelper.OpenConnection(c);

        if (co != null)
        {
          try
          {
            TaxDataTables.LoadIncludedTaxes(co);
          }
          catch (Exception e)
          {
            AppHelper.ShowNotification("Ocurrió un error: " + e.Message, true);
          }
          // The connection is closed whether or not the tax load threw.
          co.Close();
        }
        IsFirstRun = false;
      }

      try
      {
        ProcessInputFolder();
      }
      catch (Exception e)
      {
        AppHelper.ShowNotification("Ocurrió un error: " + e.ToString() + "; " + e.StackTrace, true);
      }

      isProcessing = false;
    }

    /// <summary>
    /// Same pass as ProcessPendingFiles without the first-run tax load.
    /// </summary>
    internal void RunPendingFiles()
    {
      if (isProcessing)
        return;
      isProcessing = true;

      try
      {
        ProcessInputFolder();
      }
      catch (Exception e)
      {
        AppHelper.ShowNotification("Ocurrió un error: " + e.ToString() + "; " + e.StackTrace, true);
      }

      isProcessing = false;
    }

    internal static List<string> GetInputFileNames()
    {
      // Requests live in the Output folder; only names accepted by IsInvoiceFileName are kept.
      List<string> ts = AppHelper.ListFiles(GetFolderPath(FolderKind.Output), false);

      List<string> tx = new List<string>();
      foreach (string r in ts)
      {
        if (IsInvoiceFileName(r))
          tx.Add(r);
      }

      return tx;
    }

    internal static bool IsNoFiscalFile(string s)
    {
      // Files whose name starts with "NF" are printed through a ReceiptPrinter wrapper around the
      // configured driver.
      return s.IndexOf("NF") == 0;
    }

    internal static bool IsControlFileName(string s)
    {
      // Exact match, so callers pass upper-cased names.
      return s == "X.TXT" || s == "Z.TXT";
    }

    internal static bool IsEmailFile(string s)
    {
      return s.IndexOf("CORREO") == 0;
    }

    /// <summary>
    /// Writes the driver's printable text for rucSeq to Txt\RUCResult; each use of a driver in this
    /// class ends with HasTaxId.
    /// </summary>
    internal void WriteRucResult(string rucSeq)
    {
      AppHelper.SetInvariantCulture();
      ReceiptBase printer = CreateDefaultPrinter();
      if (printer != null)
      {
        AppHelper.WriteAppFile("Txt\\RUCResult", printer.ToPrintableText(rucSeq));
        printer.HasTaxId();
      }
    }

    /// <summary>
    /// Runs CanPrintTip, the same call PrintInvoiceBody makes when an item fails, and then
    /// HasTaxId.
    /// </summary>
    internal void CancelCurrentDocument()
    {
      AppHelper.SetInvariantCulture();
      ReceiptBase printer = CreateDefaultPrinter();
      if (printer != null)
      {
        printer.CanPrintTip();
        printer.HasTaxId();
      }
    }

    /// <summary>
    /// Normalizes payment codes in place for one configured model: 7 becomes 6 and 5, 9 and 10
    /// become 4. It then makes sure some positive payment carries code 4 and reassigns repeated
    /// codes among positive payments to the next unused code in order. Code 11 entries are always
    /// skipped, and a code missing from order makes IndexOf return -1, so indexing found throws.
    /// </summary>
    public void ApplyTaxGroupRules(FiscalInvoices.PaymentEntry[] a)
    {
      bool d = false;
      // Priority list of codes; found runs parallel to it and marks codes already taken.
      int[] order = new int[] { 0, 2, 3, 1, 6, 4, 8 };
      bool[] found = new bool[order.Length];
      for (int i = 0; i < a.Length; i++)
      {
        if (a[i].PaymentCode == 7)
          a[i].PaymentCode = 6;
        else if (a[i].PaymentCode == 5 || a[i].PaymentCode == 9 || a[i].PaymentCode == 10)
          a[i].PaymentCode = 4;
        // d records whether a nonzero code-4 payment exists after remapping.
        if (a[i].Amount != 0 && a[i].PaymentCode != 11 && a[i].PaymentCode == 4)
        {
          d = true;
        }
      }
      // If none exists, the first positive payment is turned into code 4 and the loop stops; for
      // example codes 0 (10.00) and 1 (5.00) become 4 and 1.
      for (int i = 0; i < a.Length; i++)
      {
        if (a[i].Amount > 0 && a[i].PaymentCode != 11)
        {
          if (d)
          {
            found[Array.IndexOf(order, a[i].PaymentCode)] = true;
          }
          else if (a[i].PaymentCode == 4)
          {
            d = true;
          }
          else
          {
            a[i].PaymentCode = 4;
            d = true;
            break;
          }
        }
      }
      // Each positive payment keeps its code if unused, otherwise takes the first unused code in
      // order; when all seven are used the code stays as it is.
      for (int i = 0; i < a.Length; i++)
      {
        if (a[i].Amount > 0 && a[i].PaymentCode != 11)
        {
          int index = Array.IndexOf(order, a[i].PaymentCode);
          if (found[index])
          {
            for (int j = 0; j < order.Length; j++)
            {
              if (!found[j])
              {
                a[i].PaymentCode = order[j];
                found[j] = true;
                break;
              }
            }
          }
          else
          {
            found[index] = true;
          }
        }
      }
    }

    /// <summary>
    /// One full pass: fix the exchange rate, export database rows to files, handle control and
    /// email files, then convert and print each invoice request and upload results. Files are taken
    /// oldest first by creation time.
    /// </summary>
    private void ProcessInputFolder()
    {
      AppHelper.SetInvariantCulture();

      ConfigForm.tasaCambioMain = 1m;

      AppHelper.WriteLog("Config.askNorletia(Config.TASA_CHANGE) " + ConfigForm.GetSetting("tasaChange"));
      // An unparsable or zero "tasaChange" setting falls back to a rate of 1.
      if (!decimal.TryParse(ConfigForm.GetSetting("tasaChange"), out ConfigForm.tasaCambioMain))
        ConfigForm.tasaCambioMain = 1m;
      if (ConfigForm.tasaCambioMain == 0)
        ConfigForm.tasaCambioMain = 1m;
      AppHelper.WriteLog("Config.tasaChange " + ConfigForm.tasaCambioMain);

      // Database rows are written as request files before the folder is listed, so they are
      // printed in the same pass.
      ImportDatabaseInvoices();

      String si = GetFolderPath(FolderKind.Output);
      String so = GetFolderPath(FolderKind.Input);

      // GetFolderPath has already notified about a missing folder, so the pass just stops.
      if (si == "" || so == "")
        return;

      DirectoryInfo di = new DirectoryInfo(si);
      FileInfo[] fi = GetFilesByCreation(di);

      List<PrintRequest> requests = new List<PrintRequest>();

      foreach (FileInfo r in fi)
      {
        String jfname = r.FullName;
        String fn = r.Name.ToUpper();

        // X and Z control files run the matching report and are deleted even when no driver could
        // be created.
        if (IsControlFileName(fn))
        {
          ReceiptBase printer = CreateDefaultPrinter();
          if (printer != null)
          {
            String content = File.ReadAllText(jfname).Replace("\r\n", "");
            if (content == "X")
              printer.IsOnline();
            if (content == "Z")
              printer.PrintZReport();
            printer.HasTaxId();
          }
          AppHelper.DeleteFileIfExists(jfname);
        }

        // Invoice files are only collected here and printed after the listing loop; the NF prefix
        // marks non-fiscal printing.
        if (IsInvoiceFileName(fn))
        {
          requests.Add(new PrintRequest(jfname, IsNoFiscalFile(fn)));
        }

        // An email file is tried once per process; it is deleted only after a successful send, and
        // a format error shows the reader's error line.
        if (!processedEmailFiles.Contains(fn) && IsEmailFile(fn))
        {
          string errorLine;
          ReportDocument iofmail = InvoiceFileReader.ReadReportDocument(jfname, out errorLine);

          if (iofmail != null)
          {
            if (SendEmail(iofmail))
              AppHelper.DeleteFileIfExists(jfname);
          }
          else
          {
            AppHelper.ShowNotification("Error de formato en Correo " + fn.ToUpper().Replace(".TXT", "").Replace("CORREO", "") + ". " + errorLine, true);
          }

          processedEmailFiles.Add(fn);

        }
      }

      // With no files at all the pass ends, notifying only outside service mode; if files exist
      // but none are requests, the pass still reaches UploadResults.
      if (fi.Length == 0)
      {
        if (!AppHelper.IsServiceMode)
        {
          AppHelper.ShowNotification("", true);
        }
        return;
      }
      String error;

      InvoiceDocument io;

      DataRow dr;
      DataTable data = TaxDataTables.CreateInvoiceTable();

      foreach (PrintRequest a in requests)
      {
        // True for the electronic-invoice models; it is passed to the reader and also decides
        // whether the pays list is built.
        bool efectivo = ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "TFHKA Electrónica"
        || ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "EBI Electrónica"
        || ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "DigiFac Panama"
        || ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "DigiFac Dominicana"
        || ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "SATCOM"
        || ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "Fc. Elec. WEBPOS"
        || ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "Factura Facil"
        || ConfigForm.IsColombiaModel(ConfigForm.GetSetting(ConfigForm.configPrinterKey))
        || ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "A La Nube Panama"
        || ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "TFHKA Digital (VE)";

        io = InvoiceFileReader.ReadInvoiceFile(a.path, efectivo, ConfigForm.IsColombiaModel(ConfigForm.GetSetting(ConfigForm.configPrinterKey)), out error);
        if (io != null)
        {
          dr = data.NewRow();
          dr["Descrip"] = io.Header.CustomerName;
          if (io.Header.Reference == null)
            io.Header.Reference = "";
          dr["ID3"] = io.Header.Reference;
          // "N/D" maps to "D" (debit note), "N/C" to "B" (credit note) and anything else to "A";
          // support documents get "_S", which is stripped again before printing.
          dr["TipoFac"] = (io.DocumentType == "N/D" ? "D" : (io.DocumentType == "N/C" ? "B" : "A")) + (io.IsSupportDocument ? "_S" : "");
          dr["Telef"] = io.Header.Address;
          dr["Direc1"] = io.Header.IssueDate;
          dr["Notas1"] = io.Header.Notes;
          dr["OrdenC"] = io.Header.PostalCode != null ? io.Header.PostalCode : null;
          dr["Notas2"] = io.Header.Comment;
          dr["CodVend"] = io.Header.Memo;
          dr["FechaCred"] = "0";
          dr["refDataPrinter"] = "";
          dr["refFactura"] = "";
          decimal descuento = 0m;

          // A nonzero header discount recomputes NetAmount as dift × GrandTotal / (GrandTotal +
          // dift); for example dift 10 and GrandTotal 90 give 9. A sum of zero divides by zero and
          // throws.
          decimal dift = io.Header.DiscountAmount;
          if (dift != 0m)
          {
            io.Header.NetAmount = dift * io.Header.GrandTotal / (io.Header.GrandTotal + dift);
          }
          dr["Descto1"] = descuento = io.Header.NetAmount;
          // The "0" prefix makes an empty setting parse as 0; a failed parse, such as "DB", also
          // leaves 0, and both are turned into 1 below unless the database rate is loaded.
          decimal.TryParse("0" + ConfigForm.GetSetting("tasaChange"), out ConfigForm.tasaCambioMain);
          if (ConfigForm.GetSetting("tasaChange").ToUpper().Trim() == "DB")
          {
            DbConnection co = AppHelper.OpenConnection(BuildDefaultConnectionString());
            if (co != null)
            {
              ConfigForm.LoadExchangeRate(co, false);
              co.Close();
            }

          }
          if (ConfigForm.tasaCambioMain == 0)
            ConfigForm.tasaCambioMain = 1;

          dr["IGTFBase"] = io.Header.IgtfTax;
          dr["igtfPercent"] = io.Header.IgtfTotal;
          dr["IGTFPago"] = io.Header.IgtfBase;

          // Codes must be normalized before the sums below, because SumPayments groups by code.
          if (ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "SATCOM")
          {
            ApplyTaxGroupRules(io.Header.Payments);
          }
          // Each sum also stamps the matching kind onto the entries, which the pays loop below
          // reads; codes 6 and 7 are cash, 4, 5, 9 and 10 are other, and unlisted codes such as 11
          // keep their earlier kind.
          dr["CancelE"] = SumPayments(io.Header, new int[] { 6, 7 }, ReceiptBase.LineKind.Cash);
          dr["CancelC"] = SumPayments(io.Header, new int[] { 1 }, ReceiptBase.LineKind.Check);
          dr["CancelT"] = SumPayments(io.Header, new int[] { 0 }, ReceiptBase.LineKind.Card);
          dr["CancelN"] = SumPayments(io.Header, new int[] { 2 }, ReceiptBase.LineKind.Transfer);
          dr["CancelR"] = SumPayments(io.Header, new int[] { 4, 5, 9, 10 }, ReceiptBase.LineKind.Other);
          dr["CancelD"] = SumPayments(io.Header, new int[] { 3 }, ReceiptBase.LineKind.Debit);
          dr["CancelA"] = SumPayments(io.Header, new int[] { 8 }, ReceiptBase.LineKind.Deposit);
          List<PaymentData2> pays = null;
          // The pays list is built only for electronic models or when an exchange rate is
          // configured; on-account, credit-named and zero entries are left out, and Insert(0)
          // reverses their order.
          if (efectivo || ConfigForm.HasExchangeRate())
          {
            pays = new List<PaymentData2>();
            foreach (FiscalInvoices.PaymentEntry ag in io.Header.Payments)
            {
              if (ag.PaymentKind != ReceiptBase.LineKind.OnAccount && ag.PaymentName != "CREDITO" && ag.PaymentName != "11 CREDITO" && ag.Amount != 0)
              {
                PaymentData2 t = new PaymentData2();
                t.label = ag.PaymentName;
                t.amount = ag.Amount;
                t.kind = ag.PaymentKind;
                if (t.amount != 0)
                  pays.Insert(0, t);
              }
            }
          }
          dr["MONTORETIMP"] = io.Header.RetentionTotal;
          dr["Cambio"] = 0;
          dr["MONTOIMPFIJO"] = io.Header.ExciseTotal;
          dr["MONTORECARGO"] = io.Header.SurchargeTotal;
          dr["MtoTotal"] = io.Header.GrandTotal;

          // Both date strings are reshaped to 16 characters before exact parsing; an empty or null
          // value uses the current time, and both FechaE and FechaV get the event time.
          io.Header.IssueDateTime = NormalizeDateText(io.Header.IssueDateTime, 16);
          io.Header.EventTime = NormalizeDateText(io.Header.EventTime, 16);

          dr["refDate"] = io.Header.IssueDateTime == null || io.Header.IssueDateTime == "" ? DateTime.Now : DateTime.ParseExact(io.Header.IssueDateTime, "dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture);
          dr["FechaE"] = dr["FechaV"] = io.Header.EventTime == null || io.Header.EventTime == "" ? DateTime.Now : DateTime.ParseExact(io.Header.EventTime, "dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture);
          // Serial and branch land in refFactura and refDataPrinter, which PrintInvoiceBody reads
          // from the child row for notes.
          dr["refFactura"] = io.Header.Serial;
          dr["refDataPrinter"] = io.Header.Branch;
          DataTable data2 = TaxDataTables.CreateLineTable();
          decimal pretotal = 0, total = 0;
          int nroLinea = 0; string separator = "*---*";
          foreach (InvoiceLine3 b in io.Lines)
          {
            nroLinea++;
            DataRow dr2 = data2.NewRow();
            // The parsed value becomes the line's tax percent; decimal.Parse throws on text it
            // cannot read.
            decimal tax = decimal.Parse(b.DiscountRate);
            // Commas are turned into dots before parsing, so "1,5" reads as 1.5.
            decimal qty = decimal.Parse(b.Quantity.Replace(",", "."));
            decimal itemPrice = b.UnitPrice;
            decimal itemDiscount = b.LineTotal;
            decimal itemMoreCost = b.ExciseAmount;
            decimal itemPercent = b.SurchargeAmount;

            // The tax is appended after the "*---*" separator; PrintInvoiceBody splits on the same
            // separator to recover the item code.
            dr2["CodItem"] = b.ItemCode + separator + tax;
            dr2["Tax"] = tax;
            dr2["EsServ"] = 0;
            dr2["NroLinea"] = nroLinea;
            dr2["EsExento"] = tax == 0 ? 1 : 0;
            dr2["Descrip1"] = b.Description;
            dr2["Cantidad"] = qty;

            // The line total is turned into a per-unit discount; a zero quantity throws here.
            itemDiscount = itemDiscount / qty;

            dr2["Descto"] = -itemDiscount;
            dr2["IsGratis"] = b.IsFree;
            dr2["IsSpecialTax"] = b.HasSurcharge;

            dr2["PERCENIMPFIJO2"] = b.SurchargeRate;
            dr2["PERCENIMPFIJO1"] = b.SurchargePercent;
            dr2["MONTOIMPFIJO"] = itemMoreCost;
            dr2["PORCENTAJEFIJO"] = itemPercent;
            // For example price 10, line total 4 and quantity 2 give a per-unit discount of 2 and
            // a TotalItem of 16; at 7% tax, 1.12 is added to total.
            dr2["TotalItem"] = ((itemPrice - Math.Abs(itemDiscount)) * qty);
            decimal pup = (itemPrice - Math.Abs(itemDiscount)) * qty;
            pretotal += pup;
            total += (pup) * (tax / 100);
            data2.Rows.Add(dr2);
          }
          decimal fdm = pretotal - descuento;
          // The raw tax is scaled by (pretotal − header discount) / pretotal, rounded to 2 places,
          // then excise and surcharge are added; pretotal 100, discount 10 and raw tax 7 give 6.30
          // plus extras.
          total = AppHelper.RoundAwayFromZeroTo(total == 0 ? 0 : total * (fdm / pretotal), 2) + io.Header.ExciseTotal + io.Header.SurchargeTotal;
          dr["MtoTax"] = total;
          dr["Monto"] = pretotal = AppHelper.RoundAwayFromZeroTo(pretotal, 2);

          // The header table holds only the current request's row.
          data.Rows.Clear();
          data.Rows.Add(dr);

          // Rates are rebuilt for each request: 0 first, then one rate per line of taxes.txt, or
          // 7, 10 and 15 when the file is absent.
          TaxDataTables.TaxRates.Clear();
          TaxDataTables.TaxRates.Add(0m);
          string file = AppHelper.GetAppDirectory() + "\\taxes.txt";
          if (File.Exists(file))
          {
            string[] lines = File.ReadAllLines(file);
            foreach (string line in lines)
            {
              decimal itax = 0;
              // One unreadable line ends the whole pass, leaving remaining requests unprinted and
              // skipping UploadResults.
              if (!decimal.TryParse(line, out itax))
              {
                AppHelper.ReportMessage("", true);
                return;
              }
              TaxDataTables.TaxRates.Add(itax);
            }
          }
          else
          {
            TaxDataTables.TaxRates.Add(7);
            TaxDataTables.TaxRates.Add(10);
            TaxDataTables.TaxRates.Add(15);
          }

          foreach (DataRow row in data.Rows)
          {
            DataRow child = null;
            PrinterOption type;

            String pType2 = row["TipoFac"].ToString().Replace("_S", "");
            bool isSub = pType2 != row["TipoFac"].ToString();
            row["TipoFac"] = pType2;
            // Notes pass their own row as the child row so PrintInvoiceBody can read the reference
            // number, branch and date; bills pass null.
            if (row["TipoFac"].ToString() == "D")
            {
              type = PrinterOption.IG_DEBIT_NOTE;
              child = dr;
            }
            else if (row["TipoFac"].ToString() == "B")
            {
              type = PrinterOption.IG_CREDIT_NOTE;
              child = dr;
            }
            else
            {
              type = PrinterOption.IG_BILL;
            }

            // The support-document flag is raised only while the driver is created.
            IsColombiaMode = isSub;
            ReceiptBase printer = CreateDefaultPrinter();
            IsColombiaMode = false;
            // An NF request wraps the configured driver in a ReceiptPrinter.
            if (printer != null && a.noFiscal)
              printer = new ReceiptPrinter(printer);
            if (printer != null)
            {
              printer.Terminal = io.Header.TaxpayerId;
              printer.Station = io.Header.ContactEmail;
              printer.Branch = io.Header.TaxFlags;
              printer.Operator = io.Header.TaxCode;

              // A zero fee total sets IsLocked on the driver.
              if (io.Header.FeeTotal == 0)
                printer.IsLocked = true;
              bool t = true;

              // special is true when the control number starts with one fixed prefix for bills or
              // another for notes.
              bool special = type == PrinterOption.IG_BILL ? io.Header.ControlNumber.IndexOf("00000000B01") == 0 : io.Header.ControlNumber.IndexOf("00000000B04") == 0;
              t = PrintInvoiceBody(printer, type, io.Header.ControlNumber, "", row, child, data2, new List<AssetRecord>(), false, "", "", IsBematechMode, true, true, 0, false, false, special, false, false, dift, io.Header.TaxRateKind, pays, null, false);

              // The request file is deleted before the status file is written. The status path is
              // formed by swapping folder names in the upper-cased path, which works because
              // GetFolderPath returns upper-cased paths.
              AppHelper.DeleteFileIfExists(a.path);
              string filter = a.path.ToUpper().Replace(GetFolderPath(FolderKind.Output), GetFolderPath(FolderKind.Input));
              // On success the status carries the 19-character terminal id and the sequence; on
              // failure those are empty and the driver's error text is written instead.
              io.WriteStatusFile(filter, t ? NormalizeDateText(printer.GetTerminalId(), 19) : "", t ? (printer.Sequence ?? "") : "", printer.Serial, printer.Code, printer.AuthorizationCode, t ? "" : printer.ReadInput(), printer.CreatedAt, printer.Reference, printer.IsTaxIncluded);
              AppHelper.ShowNotification("", false);

              printer.HasTaxId();

              // Stops the row loop; since the table holds one row, the next request is still
              // processed.
              if (!t)
                break;

            }
          }
        }
        else
        {
          AppHelper.ShowNotification("Error de formato en " + a + ". " + error, true);
        }
      }
      // Runs after every request so the status files written above reach the database in the same
      // pass.
      UploadResults();
    }

    /// <summary>
    /// Sums payments whose code is in va and stamps their kind as vb as a side effect; returned as
    /// object so it can be stored in a DataRow.
    /// </summary>
    private object SumPayments(InvoiceHeader ai, int[] va, ReceiptBase.LineKind vb)
    {
      decimal total = 0m;
      foreach (FiscalInvoices.PaymentEntry bc in ai.Payments)
      {
        if (va.Contains(bc.PaymentCode))
        {
          total += bc.Amount;
          bc.PaymentKind = vb;
        }
      }
      return total;
    }

    /// <summary>
    /// With the database option on, writes each unconfirmed, error-free FACTURAFISCAL row to a
    /// request file in the Output folder. Rows remain selected, and are rewritten every pass, until
    /// UploadResults sets Confirmacion or Error.
    /// </summary>
    private void ImportDatabaseInvoices()
    {

      if (ConfigForm.UseDatabase)
      {
        string c = BuildDefaultConnectionString();
        DbConnection co = null;
        if (c != "")
          co = AppHelper.OpenConnection(c);


        if (co != null)
        {
          DataTable data;

          if (pendingSchemaUpdate)
          {
            // Schema additions needed by UploadResults; run once per process.
            AppHelper.ExecuteQuerySafe(co, "ALTER TABLE FACTURAFISCAL ADD Error int NOT NULL DEFAULT 0;");
            AppHelper.ExecuteQuerySafe(co, "ALTER TABLE dbo.TRANSACCMAESTRO ALTER COLUMN COM_FISCAL varchar(300);");
            AppHelper.ExecuteQuerySafe(co, "ALTER TABLE dbo.TRANSACCMAESTRO ADD URLCONSULTAFEL varchar(800) NULL;");
            AppHelper.ExecuteQuerySafe(co, "ALTER TABLE dbo.TRANSACCMAESTRO ADD FECHA_CER varchar(32) NULL;");
            AppHelper.ExecuteQuerySafe(co, "ALTER TABLE dbo.TRANSACCMAESTRO ADD PROTO_AUTORIZACION varchar(64) NULL;");
            pendingSchemaUpdate = false;
          }

          string fil = "ESTACION-------------------------------|";
          // With a station configured, only rows whose Detalle contains the station marker
          // followed by "|" are selected.
          string filter = ConfigForm.GetSetting("evbevioEstacion") == "" ? "" : fil + ConfigForm.GetSetting("evbevioEstacion") + "|";

          data = AppHelper.GetTable(co, "SELECT * FROM FACTURAFISCAL WHERE ISNULL(Confirmacion, '0') = '0' AND (Error = 0)" +
            (filter == "" ? "" : " AND (CHARINDEX(" + AppHelper.ToSqlLiteral(filter) + ",Detalle) > 0)"));

          foreach (DataRow row in data.Rows)
          {
            // The direct casts need an int Codigo and a byte Tipo column; any other column type
            // throws.
            int code = (int)row["Codigo"];
            string det = ((string)row["Detalle"]) + "|";

            // Without a configured station, the marker of the first row that carries one is reused
            // for every later row.
            if (filter == "" && det.IndexOf(fil) != -1)
            {
              string x = AppHelper.ExtractBetween(det, fil, "|");
              filter = fil + x + "|";
            }
            if (filter != "")
              det = det.Replace(filter, "");
            // The marker is removed and the remaining "|" separators become line breaks in the
            // written file.
            det = det.Replace("|", "\r\n");
            // Tipo 2 writes NOTADEB, 0 writes FACTURA and any other value NOTACREDITO, followed by
            // Codigo and ".TXT".
            File.WriteAllText(GetFolderPath(FolderKind.Output) + "\\" + ((byte)row["Tipo"] == 2 ? "NOTADEB" : ((byte)row["Tipo"] == 0 ? "FACTURA" : "NOTACREDITO"))
            + code + ".TXT", det);
          }
          co.Close();
        }
        else
        {
          AppHelper.WriteLog("La conexión SQL falló");
        }
      }
    }

    /// <summary>
    /// Reads each status file from the Input folder and writes its result back to FACTURAFISCAL and
    /// TRANSACCMAESTRO; a file is deleted only when all updates succeed, otherwise the error is
    /// logged and the file is retried next pass.
    /// </summary>
    private void UploadResults()
    {
      if (ConfigForm.UseDatabase)
      {

        string c = BuildDefaultConnectionString();
        DbConnection co = null;
        if (c != "")
          co = AppHelper.OpenConnection(c);


        if (co != null)
        {
          DirectoryInfo di = new DirectoryInfo(GetFolderPath(FolderKind.Input));
          FileInfo[] fi = GetFilesByCreation(di);

          foreach (FileInfo r in fi)
          {
            try
            {
              // The type comes from the name prefix and must match what ImportDatabaseInvoices
              // wrote; the code is the text between the prefix and ".TXT".
              int type = r.Name.IndexOf("NOTADEB") == 0 ? 2 : (r.Name.IndexOf("FACTURA") == 0 ? 0 : 1);
              string codeStr = AppHelper.ExtractBetween(r.Name, type == 2 ? "NOTADEB" : (type == 0 ? "FACTURA" : "NOTACREDITO"), ".TXT");
              string content = (File.ReadAllText(r.FullName) + "|").Replace("\r\n", "|");

              // Lines become fields; for example "C1", "X" and "ERROR" on three lines give three
              // fields. Fewer than three fields throw and leave the file in place.
              string[] gg = AppHelper.SplitNonEmpty(content, "|");
              // An "ERROR" third field flags the row, and any other value stores the whole content
              // as the confirmation.
              if (gg[2] == "ERROR")
              {
                AppHelper.ExecuteQuery(co, "UPDATE FACTURAFISCAL SET Error = 1 WHERE Codigo = " + AppHelper.ToSqlLiteral(codeStr) + " AND Tipo = " + type);
              }
              else
              {
                AppHelper.ExecuteQuery(co, "UPDATE FACTURAFISCAL SET Confirmacion = " + AppHelper.ToSqlLiteral(content) + " WHERE Codigo = " + AppHelper.ToSqlLiteral(codeStr) + " AND Tipo = " + type);
              }
              // COM_FISCAL takes the third field for the row whose Control is the first field;
              // with seven or more fields, fields five to seven also fill the URL, certification
              // date and authorization columns.
              AppHelper.ExecuteQuery(co, "UPDATE TRANSACCMAESTRO SET COM_FISCAL = " + AppHelper.ToSqlLiteral(gg[2]) + ", SERIALIMP = " + AppHelper.ToSqlLiteral("COLOMBIA") +
                  (gg.Length >= 7 ? ", URLCONSULTAFEL = " + AppHelper.ToSqlLiteral(gg[4]) + ", FECHA_CER = " + AppHelper.ToSqlLiteral(gg[5]) + ", PROTO_AUTORIZACION = " + AppHelper.ToSqlLiteral(gg[6]) : "") +
                  " WHERE Control = " + AppHelper.ToSqlLiteral(gg[0]));
              File.Delete(r.FullName);
            }
            catch (Exception aq)
            {
              AppHelper.WriteLog("Error al subir:" + aq.Message);
            }
          }

          co.Close();
        }
        else
        {
          AppHelper.WriteLog("La conexión SQL falló");
        }


      }
    }

    /// <summary>
    /// Sends an HTML message: Title holds recipients separated by semicolons, Subtitle the subject
    /// and Body the HTML text. It uses port 587 with SSL and credentials from settings, and a
    /// default host when none is set. Any exception is shown and returns false, so the file is
    /// kept.
    /// </summary>
    private bool SendEmail(ReportDocument ou)
    {
      try
      {
        SmtpClient sc = new SmtpClient();
        sc.Host = ConfigForm.GetSetting("smtpHost") == "" ? "smtp.mail.yahoo.com" : ConfigForm.GetSetting("smtpHost");
        sc.Port = 587;
        sc.DeliveryMethod = SmtpDeliveryMethod.Network;
        sc.UseDefaultCredentials = false;
        sc.Credentials = new System.Net.NetworkCredential(ConfigForm.GetSetting("smtpSender"), ConfigForm.GetSetting("smtpPassword"));
        MailMessage mm = new MailMessage();
        mm.From = new MailAddress(ConfigForm.GetSetting("smtpSender"));
        string[] toAdd = AppHelper.SplitNonEmpty(ou.Title, ";");
        foreach (var s in toAdd)
        {
          mm.To.Add(new MailAddress(s));
        }
        mm.Subject = ou.Subtitle;
        mm.IsBodyHtml = true;
        mm.Body = ou.Body;
        sc.EnableSsl = true;
        sc.Send(mm);
        return true;
      }
      catch (Exception e)
      {
        AppHelper.ShowNotification(e.Message, true);
        return false;
      }
    }

    /// <summary>
    /// Standard component disposal.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void SetServiceName()
    {
      // Appends the configured sub-service name to the fixed internal name.
      this.ServiceName = ServiceInternalName + ConfigForm.nameSubService;
    }

    /// <summary>
    /// Prints one document and returns whether it succeeded. It opens the receipt with SaveReceipt,
    /// prints each line row, settles totals through ComputeTotal, adds tip or signature lines, then
    /// prints payments from the static queue and closes with IsValidRate. dr is the header row, dr2
    /// an optional referenced row for notes, and data2 must hold at least one line row.
    /// </summary>
    internal static bool PrintInvoiceBody(ReceiptBase printer, PrinterOption type, String sliceLine, string extraRef, DataRow dr, DataRow dr2, DataTable data2, List<AssetRecord> list, bool allExempt, string reference, string sellerSuffix, bool useAlternateSlip,
          bool hascp, bool nolc, decimal salesTax, bool appendExtra, bool prefixDescription, bool forceNote, bool isComer, bool hasTip, decimal dift, Cynero.PrinterStatus status, List<PaymentData2> pays,
          List<LineItemData> saves, bool doCopy)
    {
      AccumulatedDiscount = 0m;
      bool retVal = true;
      // A fresh accumulator per document, so tax totals never carry over between documents.
      printer.Settings = new TaxAccumulator();
      MoneyFormat invoice = new MoneyFormat(dr, IsLegacyMode);
      string mm = invoice.GetDocumentNumber();
      string sendedNro = invoice.GetInternalNumber();
      // May rewrite sliceLine, which is then used in the header and the SaveReceipt call.
      invoice.ResolveControlNumber(ref sliceLine);
      if (reference == "")
        reference = invoice.GetReference();
      bool isPrinted = true;
      bool fastFood = ConfigForm.IsFlagSet(ConfigForm.configFastFoodKey);
      string id = "";
      string fr = "";
      DateTime date = DateTime.Now;
      id = "00000";
      if (dr2 != null)
      {
        // "CUT_IT" marks the end so only a trailing "|" is dropped: "A12|" becomes "A12" while
        // "A|B" stays as it is.
        id = (dr2["refFactura"].ToString() + "CUT_IT").Replace("|CUT_IT", "").Replace("CUT_IT", "");
        fr = dr2["refDataPrinter"].ToString();

        date = (DateTime)dr2["refDate"];
        // Two-digit years are lifted by 2000, so year 24 becomes 2024; the cast needs a DateTime
        // in refDate.
        if (date.Year < 2000)
          date = date.AddYears(2000);
      }
      printer.Customer = type;

      // Both branches show the same notification and return false before anything is sent to the
      // driver.
      if (FormatCursor(0.1m) == "")
      {
        if (printer.GetCashierName() == "TFHKA_ELECTRONICA")
        {
          AppHelper.ShowNotification("", true);
        }
        else
        {
          AppHelper.ShowNotification("", true);
        }

        return false;
      }

      PrintHeaderLines(printer, invoice, sliceLine, sellerSuffix, salesTax, isComer);

      // A year past 4000 is brought back by 2000, so 4024 becomes 2024.
      if ((date.Year > 4000))
        date = new DateTime(date.Year - 2000, date.Month, date.Day, date.Hour, date.Minute, date.Second);
      // When appendExtra is set, a non-empty extra number is added after ":" to the internal
      // number.
      string id2 = appendExtra ? invoice.GetExtraNumber() : "";
      if (id2 != "")
        sendedNro += ":" + id2;

      printer.HasDiscount = doCopy;
      printer.Footer = invoice.GetSeller();

      string errorText;
      // Retried every 500 ms only while the driver is electronic and reports exactly "No Error";
      // any other failure shows the error text and ends the document.
      while (!printer.SaveReceipt(mm, sendedNro, reference, id, date, fr, sliceLine, extraRef, useAlternateSlip && printer.IsVisible, forceNote, status, invoice.GetCurrencyRate()))
      {
        errorText = printer.ReadInput();
        if (!printer.IsElectronic || errorText != "No Error")
        {
          AppHelper.ShowNotification("Ocurrió algún error. " + errorText, true);
          return false;
        }
        Thread.Sleep(500);
      }

      // When the static RescueDone is set, the document counts as printed and no lines, totals or
      // payments are sent.
      if (FiscalPrinterBase.RescueDone)
        return true;

      printer.FlushBody();
      // Reads the first line row, so an empty line table throws here.
      new InvoiceLineReader(invoice, data2.Rows[0]).IsService();
      decimal grossTotal = invoice.GetGrossTotal();
      decimal discount = invoice.GetDiscount();
      // grossTotal is net of the header discount from here on; adding discount back gives the
      // original gross.
      grossTotal -= discount;
      ConfigForm.IsFlagSet("uniteLinesItem");
      int lineCount = 0;
      Norletia.PrinterStatus tipMode = ConfigForm.GetTipMode(IsLegacyMode, isComer, hasTip);
      bool itemFailed = false;

      foreach (DataRow row in data2.Rows)
      {
        InvoiceLineReader line = new InvoiceLineReader(invoice, row);
        lineCount++;
        // Offline drivers stop after TaxRate lines.
        if (printer.IsOffline && lineCount > printer.TaxRate)
          break;
        string code = line.GetCode();
        bool exempt = false;
        // An exempt line leaves taxes empty, so its tax percent is 0.
        if (line.GetExemptFlag().ToString() == "1" || allExempt)
          exempt = true;
        List<decimal> taxes = new List<decimal>();
        if (!exempt)
          taxes.Add(line.GetTaxRate());
        string separator = "*---*";
        // Removes the "*---*tax" suffix added by ProcessInputFolder.
        code = AppHelper.SplitNonEmpty(code, separator)[0];
        string[] descriptions = new string[10];
        decimal amount = line.GetAmount();
        // Zero-amount lines are skipped only when IsActive2 is set and the invoice gross is
        // positive.
        if (!printer.IsActive2 || amount != 0 || !(invoice.GetGrossTotal() > 0))
        {
          decimal qty = line.GetQuantity();
          decimal lineDiscount = AppHelper.RoundAwayFromZeroTo(Math.Abs(line.GetDiscount()), TaxDataTables.GetRoundingDigits());
          // The stored amount is net of the line discount, so the discount is added back before
          // dividing by quantity: amount 16, discount 4 and quantity 2 give a unit price of 10. A
          // zero quantity throws.
          amount = AppHelper.RoundAwayFromZeroTo(amount + lineDiscount, TaxDataTables.GetRoundingDigits());
          decimal unitPrice = amount / qty;
          // Description slots 1 to 9 are used and slot 0 stays empty.
          for (int n = 1; n <= 9; n++)
            descriptions[n] = line.GetDescription(n);
          string weight = AppHelper.RoundAwayFromZero(line.GetWeight()).ToString();
          // A zero weight is sent as an empty string.
          if (weight == "0")
            weight = "";
          int serialIndex = 0;
          List<string> serials = new List<string>();
          foreach (AssetRecord asset in list)
          {
            // serialIndex stays 0, so only assets whose Count is 0 contribute serials.
            if (asset.Count == serialIndex)
              serials.Add(asset.Serial);
          }
          ConfigForm.IsColombiaModel(ConfigForm.GetSetting(ConfigForm.configPrinterKey));
          if (prefixDescription)
          {
            short mode = line.GetDescriptionMode();
            string prefix = line.GetPrefix();
            string altPrefix = line.GetAltPrefix();
            // Description mode 1 uses the alternate prefix; otherwise a non-empty prefix is used.
            if (mode == 1)
              descriptions[1] = altPrefix + " " + descriptions[1];
            else if (prefix != "")
              descriptions[1] = prefix + " " + descriptions[1];
          }
          // Legacy mode skips zero-price lines unless the header is already printed.
          if (!IsLegacyMode || unitPrice != 0 || printer.IsHeaderPrinted)
          {
            decimal price = unitPrice;
            decimal printedDiscount = lineDiscount;
            decimal taxPercent = 0m;
            foreach (decimal rate in taxes)
              taxPercent += rate;
            // For drivers whose prices include tax, the price is grossed up and rounded to 4
            // places (10 at 7% gives 10.70) and the discount to 2; the fast-food flag leaves the
            // discount untaxed.
            if (printer.PricesIncludeTax)
            {
              decimal priceTax = unitPrice * taxPercent / 100;
              decimal discountTax = lineDiscount * taxPercent / 100;
              if (fastFood)
                discountTax = 0;
              price = TaxAccumulator.RoundTo(unitPrice + priceTax, 4);
              printedDiscount = TaxAccumulator.RoundTo(lineDiscount + discountTax, 2);
            }
            // The marker is removed and a prorated amount is appended to description 9: quantity
            // 1, price 50, header discount 10 and original gross 100 give 50 − 10×50/100 = 45.
            if (discount != 0 && descriptions[1].IndexOf("DISCNTSTRL") != -1)
            {
              descriptions[1] = descriptions[1].Replace("DISCNTSTRL", "");
              descriptions[9] = descriptions[9] + " (CON DESCUENTO: " + FormatCursor(qty * price - discount * (qty * price) / (grossTotal + discount)) + ")";
            }
            if (ConfigForm.IsFlagSet("configHideProduct"))
              code = " ";
            // Lines carrying the configured tip item code are skipped unless the integrated-tip
            // flag is set.
            if (ConfigForm.GetSetting(ConfigForm.tipItemCodeKey) != code || ConfigForm.IsFlagSet("configPropinaIntegra"))
            {
              line.IsService();
              // On a failed line the error is shown, CanPrintTip is called and the loop stops;
              // itemFailed then skips totals and payments.
              if (!printer.PrintTicket(code, descriptions, serials, price, printedDiscount, qty, "0", taxPercent, line.GetUnitCost(), line.GetDiscountRate(), line.IsService(), line.IsExempt(), line.GetFixedTax(), line.GetFixedTaxPercent(), weight))
              {
                AppHelper.ShowNotification("Error en item. " + printer.ReadInput(), true);
                retVal = false;
                printer.CanPrintTip();
                itemFailed = true;
                break;
              }
              // The undiscounted unit price and the line discount feed the accumulator, whose tax
              // total is compared with the invoice tax further down.
              printer.Settings.Accumulate(unitPrice, qty, lineDiscount, false, taxes);
            }
          }
        }
      }

      if (!itemFailed)
      {
        AppHelper.WriteLog("Parte de footer, " + printer.IsPrinted);
        // When IsPrinted is already set the footer is flushed here; otherwise it goes out after
        // the payments.
        if (printer.IsPrinted)
        {
          printer.HasFooterLine = true;
          printer.FlushFooter();
        }

        decimal difference = 0m;
        decimal due = 0m;
        // Offline drivers use their own accumulated amounts; others use the invoice values.
        decimal taxAmount = printer.IsOffline ? printer.TaxAmount : invoice.GetTaxAmount();
        decimal fixedTax = printer.IsOffline ? 0m : invoice.GetFixedTax();
        decimal surcharge = printer.IsOffline ? 0m : invoice.GetSurcharge();
        decimal gross = printer.IsOffline ? printer.TipAmount : invoice.GetGrossTotal();
        decimal discountTotal = printer.IsOffline ? printer.DiscountAmount : invoice.GetDiscount();
        // For example gross 100, tax 7 and discount 10 give a due amount of 97.
        due = gross + taxAmount - discountTotal;
        // An offline driver with a zero TaxRate skips settlement, and later prints the
        // previous-balance lines.
        bool noCharge = printer.TaxRate == 0 && printer.IsOffline;
        decimal tipBase = 0m;
        decimal insertPayment = 0m;

        if (!noCharge)
        {
          printer.Settings.ApplyPayment(printer.IsOffline ? discountTotal : discount, printer.IsOffline ? gross - discountTotal : grossTotal);
          if (ConfigForm.ShouldPrintTip(isComer, hasTip))
          {
            tipBase = invoice.GetTip();
          }
          // A nonzero result replaces the amount of every non-deposit payment and the final
          // on-account amount below.
          insertPayment = printer.ComputeTotal(
           printer.IsOffline ? due : invoice.GetTotal(),
           due,
           printer.IsOffline ? discountTotal : discount,
           printer.IsOffline ? gross - discountTotal : grossTotal,
           taxAmount - (fixedTax + surcharge),
           fixedTax + surcharge,
           tipBase,
           tipMode == Norletia.PrinterStatus.Required && IsLegacyMode,
           salesTax,
           isComer,
           hasTip,
           dift,
           invoice.GetForeignPayment(),
           invoice.GetIgtfBase(),
           invoice.GetIgtfAmount());
          if (insertPayment != 0)
          {
            AppHelper.WriteLog("Insert Payment is: " + insertPayment);
          }
        }

        decimal rateValue = ConfigForm.tasaCambioMain;
        // difference is the accumulator tax plus fixed taxes minus the invoice tax; accumulator
        // 7.02 against 7.00 gives 0.02, which is added to the first printed payment.
        decimal taxedTotal = printer.Settings.GetTaxTotal() + fixedTax + surcharge;
        if (rateValue != 0)
        {
          AppHelper.WriteLog("Si entró");
          difference = taxedTotal - taxAmount;
          // Outside Venezuela a negative difference becomes 0, and for electronic models it is
          // always 0.
          if (difference < 0 && Country.GetCurrentCountry() != Country.Venezuela)
            difference = 0;

          bool bw1 = ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "TFHKA Electrónica"
            || ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "EBI Electrónica"
            || ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "DigiFac Panama"
            || ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "DigiFac Dominicana"
            || ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "TFHKA Elec Dominicana"
            || ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "TFHKA Digital (VE)"
            || ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "SATCOM"
            || ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "Fc. Elec. WEBPOS"
            || ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "Factura Facil"
            || ConfigForm.IsColombiaModel(ConfigForm.GetSetting(ConfigForm.configPrinterKey))
            || ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "A La Nube Panama";

          if (bw1)
            difference = 0;
        }
        AppHelper.WriteLog("Diff es " + difference);
        // Tip lines and the void or customization blocks print only when ShouldPrintTip allows.
        if (ConfigForm.ShouldPrintTip(isComer, hasTip))
        {
          if (invoice.ShowsTip() && !IsVoidInvoice)
          {
            if (IsLegacyMode)
            {
              if (tipMode != Norletia.PrinterStatus.Disabled)
              {
                // The tip is the configured percent of the net gross, rounded by the accumulator.
                decimal tip = printer.Settings.RoundTotal(grossTotal * ConfigForm.GetPropinaPercent());

                // bgs marks the suggested tip mode in Panama, which adds "SUGERIDA" to the label
                // and drops the suggested total.
                bool bgs = tipMode == Norletia.PrinterStatus.Suggested && Country.GetCurrentCountry() == Country.Panama;
                if (Country.GetCurrentCountry() != Country.Guatemala)
                {
                  if (tipMode != Norletia.PrinterStatus.Required || !IsLegacyMode)
                  {
                    // Suggested or required modes print 10, 15 and 20 percent lines; other modes
                    // print a single tip line, labelled voluntary when the invoice-tip flag is
                    // set.
                    if (tipMode == Norletia.PrinterStatus.Suggested || tipMode == Norletia.PrinterStatus.Required)
                    {
                      printer.PrintLine(ConfigForm.GetPropinaLabel().ToUpper() + (bgs ? " SUGERIDA" : ""));
                      PrintAmountLine(printer, "10 %:", grossTotal * 0.1m, false);
                      PrintAmountLine(printer, "15 %:", grossTotal * 0.15m, false);
                      PrintAmountLine(printer, "20 %:", grossTotal * 0.2m, false);
                    }
                    else
                    {
                      PrintAmountLine(printer, ConfigForm.GetPropinaLabel().ToUpper() +
                        (ConfigForm.IsFlagSet("configPropinaFactura") ? " VOLUNTARIA:" : " " + ConfigForm.GetSettingOrDefault(ConfigForm.PROPINA_DEFAULT, "10") + "%:"), tip, false);
                    }

                    if (!ConfigForm.IsFlagSet("configPropinaFactura"))
                      PrintSeparator(printer);
                  }
                  // Total = net gross + tip + accumulated tax − the driver's Subtotal.
                  if (ConfigForm.IsFlagSet("configPropinaFactura") || !bgs)
                    PrintAmountLine(printer, "TOTAL " + (ConfigForm.IsFlagSet("configPropinaFactura") ? "A PAGAR:" : "SUGERIDO"), grossTotal + tip + printer.Settings.GetTaxTotal() - printer.Subtotal, true);
                  if (Country.GetCurrentCountry() == Country.Panama)
                  {
                    if (ConfigForm.IsFlagSet("configPropinaFactura") || !bgs)
                      PrintSeparator(printer);
                    printer.PrintLine("CUMPLIENDO LEY 34 DEL 2-AGO-2016");
                  }
                }
              }
            }
            else
            {
              // Outside legacy mode only a nonzero invoice tip not already included by the driver
              // is printed.
              if (invoice.GetTip() != 0 && !printer.IsTipIncluded)
                PrintAmountLine(printer, ConfigForm.GetPropinaLabel() + ":", invoice.GetTip(), false);
            }
          }

          if (IsVoidInvoice)
          {
            printer.PrintLine(" ");
            printer.PrintLine("ANULACIÓN DE FACTURA");
            printer.PrintLine("AUTORIZADA POR:");
            printer.PrintLine("_____________________________");
            printer.PrintLine("FIRMA :");
            printer.PrintLine("_____________________________");
          }
          else if (IsLegacyMode)
          {
            printer.PrintLine(" ");
            printer.PrintLine("INFORMACION PARA");
            printer.PrintLine("PERSONALIZACION DE FACTURA");
            printer.PrintLine("Nombre / Razon Social:");
            printer.PrintLine("_____________________________");
            printer.PrintLine(CountryTaxLabels.TaxIdNames.GetForCurrentCountry() + ": ");
            printer.PrintLine("_____________________________");
          }
        }

        // The payment section runs only outside legacy mode and for non-preview drivers.
        if (!IsLegacyMode && !printer.IsPreview)
        {
          decimal change = invoice.GetChange();
          // Change is counted toward paid from the start, and it is also added to the printed
          // amount of the cash entry when that is the last one taken.
          decimal paid = change;

          // Offline drivers print balance and signature lines and then clear the invoice's
          // outstanding amount.
          if (printer.IsOffline)
          {
            isPrinted = true;
            decimal qty = invoice.GetTotal();
            if (noCharge)
            {
              printer.PrintLine(" ");
              printer.PrintLine(" ");
              PrintAmountLine(printer, "SALDO ANTERIOR:", qty - printer.AmountPaid, false);
            }
            PrintAmountLine(printer, "ABONO:", printer.ChangeAmount, false);
            PrintAmountLine(printer, (noCharge ? "NUEVO " : "") + "SALDO:", printer.ItemTotal - (printer.AmountPaid + printer.ChangeAmount), false);
            printer.PrintLine(" ");
            printer.PrintLine(" ");
            printer.PrintLine("_____________________________");
            printer.PrintLine("FIRMA DEL CLIENTE");

            invoice.SetOutstanding(0m);
          }

          decimal abo = invoice.GetTotal();

          // Must be set before the AddPayment calls, which consume it.
          SetCashAdjustment(invoice.GetCashAdjustment());

          // Queue order: foreign, deposit, cash, check, card and currency; then debit when hascp
          // (queued as on-account when debit is forbidden), and transfer and other when nolc. Zero
          // amounts are queued too and filtered in the loop.
          pendingPayments.Clear();
          AddPayment(invoice.GetForeignPayment(), ReceiptBase.LineKind.Foreign, "PAGO-DIVISA");
          AddPayment(invoice.GetDepositPayment(), ReceiptBase.LineKind.Deposit, "PAGO-ABONO");
          AddPayment(invoice.GetCashPayment(), ReceiptBase.LineKind.Cash, "PAGO-EFECTIVO");
          AddPayment(invoice.GetCheckPayment(), ReceiptBase.LineKind.Check, "PAGO-CHEQUE");
          AddPayment(invoice.GetCardPayment(), ReceiptBase.LineKind.Card, "PAGO-" + CardPaymentLabel.ToUpper());
          AddPayment(invoice.GetCurrencyPayment(), ReceiptBase.LineKind.Foreign, "PAGO-DIVISA");
          if (hascp)
          {
            if (!ConfigForm.IsDebitPaymentForbidden())
              AddPayment(invoice.GetDebitPayment(), ReceiptBase.LineKind.Debit, "PAGO-DEBITO");
            else
              AddPayment(invoice.GetDebitPayment(), ReceiptBase.LineKind.OnAccount, "PAGO-OTROS");
          }
          if (nolc)
          {
            AddPayment(invoice.GetTransferPayment(), ReceiptBase.LineKind.Transfer, "PAGO-TRANSFERENCIA");
            AddPayment(invoice.GetOtherPayment(), ReceiptBase.LineKind.Other, "PAGO-OTROS");
          }
          firstPaymentIsForeign = true;

          List<PaymentData2> tags = new List<PaymentData2>();
          PaymentEntry i;
          while ((i = TakeNextPayment(change)) != null)
          {
            bool isOnline = i.Method == ReceiptBase.LineKind.Deposit;
            // Taken entries print when positive, when they are nonzero deposits, or for a
            // zero-gross invoice when they are deposits or cash.
            if (i.Amount > 0 || (i.Amount != 0 && isOnline) || (invoice.GetGrossTotal() == 0 && (isOnline || i.Method == ReceiptBase.LineKind.Cash)))
            {
              if (isOnline)
              {
                // A deposit counts toward paid only up to the invoice total abo.
                if (i.Amount > abo)
                {
                  paid += abo;
                }
                else
                {
                  paid += i.Amount;
                }
              }
              else
              {
                if (insertPayment != 0)
                {
                  AppHelper.WriteLog("Insert Payment Occured");
                  i.Amount = insertPayment;
                }

                paid += i.Amount;
                // Only the cash entry taken last absorbs the change, so the printed cash matches
                // what was tendered.
                if (pendingPayments.Count == 0 && i.Method == ReceiptBase.LineKind.Cash)
                {
                  i.Amount += change;
                  change = 0;
                }
              }

              bool isPay2 = true;
              bool sia = ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "SATCOM";
              bool satc = Country.GetCurrentCountry() == Country.Venezuela;
              bool isOnline2 = i.Method == ReceiptBase.LineKind.Deposit;
              // isPay2 is fixed at true, so soloVuelto is always true, and the first branch runs
              // whenever the country is not Venezuela, the model is not the one tested by sia, and
              // pays exists.
              bool soloVuelto = !isOnline2 || isPay2 || i.Amount != 0;

              if (soloVuelto)
              {
                bool RrPay = sia && isPay2;
                if (isPay2 && !satc && !sia && pays != null)
                {
                  foreach (PaymentData2 pay in pays)
                  {
                    // Every pays entry of the current method is printed with kind Other, its
                    // amount converted by the exchange rate, and IsSaved cleared before each.
                    if (pay.kind == i.Method)
                    {
                      printer.IsSaved = false;
                      string tagHere = pay.label == "" ? "Otros" : pay.label;
                      decimal Rr6 = MoneyFormat.ConvertAmount(pay.amount, invoice.ExchangeRate, IsLegacyMode);
                      isPrinted = printer.TryAddField(ReceiptBase.LineKind.Other, FormatPaymentLabel(tagHere), Rr6);
                    }
                  }
                }
                else if (pays != null && (satc || i.Method == ReceiptBase.LineKind.Card))
                {
                  foreach (PaymentData2 pay in pays)
                  {
                    // Card and foreign entries print once each; tags remembers them so later
                    // payments do not repeat them, and with RrPay only entries of the current
                    // method are printed.
                    bool ss = pay.kind == ReceiptBase.LineKind.Card || pay.kind == ReceiptBase.LineKind.Foreign;
                    if (ss)
                    {
                      if (!RrPay || i.Method == pay.kind)
                      {
                        if (!tags.Contains(pay))
                        {
                          tags.Add(pay);
                          string tagHere = pay.label == "" ? "Otros" : pay.label;
                          decimal Rr6 = MoneyFormat.ConvertAmount(pay.amount, invoice.ExchangeRate, IsLegacyMode);
                          isPrinted = printer.TryAddField(i.Method, "Pago por " + tagHere, Rr6);
                        }
                      }
                    }
                  }
                }
                else if (isOnline2 && saves != null)
                {
                  // Deposits with a saves list print one line per saved item, then whatever
                  // remains of the amount plus difference.
                  decimal dif = i.Amount + difference;
                  foreach (LineItemData save in saves)
                  {
                    decimal Rr12 = MoneyFormat.ConvertAmount(save.amount, invoice.ExchangeRate, IsLegacyMode);
                    isPrinted = printer.TryAddField(i.Method, "Abono por " + save.code, Rr12);
                    dif -= save.amount;
                  }
                  if (dif > 0)
                  {
                    decimal Rr13 = MoneyFormat.ConvertAmount(dif, invoice.ExchangeRate, IsLegacyMode);
                    isPrinted = printer.TryAddField(i.Method, i.Label, Rr13);
                  }
                }
                else
                {
                  decimal qty2 = difference;
                  // difference is dropped when it would make the printed amount zero or negative.
                  if (i.Amount + difference <= 0)
                    qty2 = 0;
                  if (!RrPay)
                  {
                    isPrinted = printer.TryAddField(i.Method, i.Label, i.Amount + qty2);
                  }
                  else
                  {
                    foreach (PaymentData2 pay in pays)
                    {
                      if (pay.kind == i.Method)
                      {
                        printer.IsSaved = false;
                        string tagHere = pay.label == "" ? "Otros" : pay.label;
                        decimal Rr6 = MoneyFormat.ConvertAmount(pay.amount, invoice.ExchangeRate, IsLegacyMode);
                        isPrinted = printer.TryAddField(i.Method, FormatPaymentLabel(tagHere), Rr6);
                      }
                    }
                  }
                }
              }
              // Reset so only the first printed payment carries the difference.
              difference = 0;
            }

          }

          // A positive diff means the payments did not cover the due amount.
          decimal diff = due - paid;

          // NO IMPRIMIR SI VAMOS A USAR PUNTO FISCAL EN DIGIFAC DOMINICANA
          if (diff > 0 && ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "DigiFac Dominicana" && due > abo)
          {
            // For one model, when due exceeds the invoice total, the gap is measured against the
            // invoice total instead.
            due = invoice.GetTotal();
            diff = due - paid;
          }

          if (ConfigForm.GetSetting(ConfigForm.configPrinterKey) == "TFHKA Digital (VE)")
            diff = 0;

          // A remaining balance above zero after rounding to cents is printed as an on-account
          // "PAGO-OTROS" line and marks PaymentPending; a nonzero insertPayment replaces it.
          if (AppHelper.RoundAwayFromZeroTo(diff, 2) > 0 && !printer.IsOffline)
          {
            if (insertPayment != 0)
            {
              diff = insertPayment;
            }

            FiscalPrinterBase.PaymentPending = true;

            isPrinted = printer.TryAddField(ReceiptBase.LineKind.OnAccount, "PAGO-OTROS", diff + difference);
            difference = 0;
          }


          if (printer.IsReprint)
          {
            // Reprints add a fixed 1.00 cash line.
            printer.TryAddField(ReceiptBase.LineKind.Cash, "efect", 1.00m);
          }
        }
      }

      // isPrinted reflects only the last TryAddField call, or stays true when no payment was
      // printed.
      if (!isPrinted)
      {
        AppHelper.ShowNotification("Fallo al pagar. " + printer.ReadInput(), true);
      }
      else
      {
        AppHelper.WriteLog("Antes de footer, " + printer.IsPrinted);
        if (!printer.IsPrinted)
          printer.FlushFooter();
      }

      // Its result decides retVal, but when IsPrinterReady returns false retVal is set back to
      // true.
      isPrinted = printer.IsValidRate(invoice.GetForeignPayment());
      if (!isPrinted)
      {
        AppHelper.WriteLog("CloseDoc retornó falso");
        retVal = false;
      }
      if (!printer.IsPrinterReady())
        retVal = true;

      // A copy is printed only on success, when the "doCopy" flag or the argument asks for one.
      bool makeCopy = ConfigForm.IsFlagSet("doCopy") ? true : doCopy;
      if (makeCopy)
      {
        if (retVal)
        {
          printer.PrintCopy(type, printer.Sequence);
          printer.IsPrinterReady();
        }
      }

      AppHelper.WriteLog("El valor de retorno fue: " + retVal);

      return retVal;
    }

    /// <summary>
    /// Labels shorter than 10 characters get "Pago por " in front, so "Bono" prints as "Pago por
    /// Bono"; longer ones pass unchanged.
    /// </summary>
    private static string FormatPaymentLabel(string s)
    {
      if (s.Length < 10)
        return "Pago por " + s;
      else
        return s;
    }

    /// <summary>
    /// Removes and returns the next payment: a leading foreign entry on the first call, a lone
    /// remaining foreign entry, or else the non-foreign entry with the smallest amount, with cash
    /// counted as amount plus mx. For example, with foreign 5, deposit 0, cash 20, card 30 and mx
    /// 3, the order is foreign, deposit, cash (23), card. It returns null when the queue is empty
    /// or only foreign entries remain beside others.
    /// </summary>
    private static PaymentEntry TakeNextPayment(decimal mx)
    {
      PaymentEntry result = null;

      // Sentinel bound; an entry at or above it is never chosen.
      decimal biggest = 1000000000000m;

      if (pendingPayments.Count != 0 && pendingPayments[0].Method == ReceiptBase.LineKind.Foreign && firstPaymentIsForeign)
      {
        result = pendingPayments[0];
        firstPaymentIsForeign = false;
      }
      else if (pendingPayments.Count == 1 && pendingPayments[0].Method == ReceiptBase.LineKind.Foreign)
      {
        result = pendingPayments[0];
      }
      else
      {
        foreach (PaymentEntry tag in pendingPayments)
        {
          if (tag.Method != ReceiptBase.LineKind.Foreign)
          {
            if (tag.Amount + (tag.Method == ReceiptBase.LineKind.Cash ? mx : 0) < biggest)
            {
              result = tag;
              biggest = tag.Amount + (tag.Method == ReceiptBase.LineKind.Cash ? mx : 0);
            }
          }
        }
      }

      if (result != null)
      {
        pendingPayments.Remove(result);
      }

      return result;
    }


    private static void SetCashAdjustment(decimal mx)
    {
      cashAdjustment = mx;
    }

    /// <summary>
    /// The first entry whose amount is at least the pending adjustment absorbs it: with adjustment
    /// 2, queued zero amounts are left alone and a cash 50 becomes 48.
    /// </summary>
    private static void AddPayment(decimal mx, ReceiptBase.LineKind kind, string dh)
    {
      if (cashAdjustment > 0 && mx >= cashAdjustment)
      {
        mx -= cashAdjustment;
        cashAdjustment = 0;
      }

      PaymentEntry h = new PaymentEntry();
      h.Amount = mx;
      h.Method = kind;
      h.Label = dh;
      pendingPayments.Add(h);
    }

    internal static void PrintFooterLines(ReceiptBase printer, MoneyFormat invoice)
    {
      if (invoice.GetFooterLine(1) != "")
      {
        printer.AddFooterLine("", invoice.GetFooterLine(1), false);
        printer.Memo += invoice.GetFooterLine(1);
      }
      if (invoice.GetFooterLine(2) != "")
      {
        printer.AddFooterLine("", invoice.GetFooterLine(2), false);
      }
      if (invoice.GetFooterLine(3) != "")
        printer.AddFooterLine("", invoice.GetFooterLine(3), false);
      if (invoice.GetFooterLine(4) != "")
        printer.AddFooterLine("", invoice.GetFooterLine(4), false);
    }

    internal static void PrintSeparator(ReceiptBase printer)
    {
      printer.PrintLine(PadTextWithChar("", ConfigForm.GetLineWidth(), "-"));
    }

    internal static void PrintAmountLine(ReceiptBase printer, string a, decimal v, bool bold)
    {
      // Legacy mode casts to ReceiptPrinter, so any other driver type throws InvalidCastException
      // here.
      if (IsLegacyMode)
      {
        ReceiptPrinter printerForOnlyPrint = (ReceiptPrinter)printer;
        printerForOnlyPrint.WriteAmountLine(a, v, bold);
      }
      else
      {
        // An empty main currency symbol falls back to "$".
        string c = CurrencyRates.MainCurrencySymbol;
        if (c == "")
          c = "$";
        printer.PrintAmountLine(a, c, v);
      }
    }

    /// <summary>
    /// Returns all the files ordered by creation time in a given directory.
    /// </summary>
    /// <param name="di"></param>
    /// <returns>Ordered array of files</returns>
    private static FileInfo[] GetFilesByCreation(DirectoryInfo di)
    {
      // The extension in any case, as Windows matches "*.txt" (Mono matches patterns by case).
      return di.GetFiles().Where(f => f.Extension.Equals(".txt", StringComparison.OrdinalIgnoreCase)).OrderBy(f => f.CreationTime).ToArray();
    }

    /// <summary>
    /// Returns input or output directory depending on the kind requested
    /// </summary>
    /// <param name="fi"></param>
    /// <returns>std Input|std Output dir</returns>
    internal static String GetFolderPath(FolderKind fi)
    {
      // Returns the folder path upper-cased, or "" after a notification when it does not exist;
      // the upper-casing lets ProcessInputFolder swap folder names inside upper-cased file paths.
      String ds = "";
      if (fi == FolderKind.Output)
        ds = Path.Combine(AppHelper.AppDirectory, "Txt", "Salida");

      if (fi == FolderKind.Input)
        ds = Path.Combine(AppHelper.AppDirectory, "Txt", "Entrada");

      // ds stays empty only for a value outside the two enum members.
      if (ds == "")
        AppHelper.ShowNotification("", true);
      else
      if (!Directory.Exists(ds))
      {
        AppHelper.ShowNotification("Directorio no existente: " + ds, true);
        return "";
      }
      return ds.ToUpper();
    }

    /// <summary>
    /// Determines whether a bill request should be done from file.
    /// </summary>
    /// <param name="s1"></param>
    /// <returns>if is a bill public bool</returns>
    internal static bool IsInvoiceFileName(string s1)
    {
      // Every "NF" is removed first, so "NFFACTURA1.TXT" still counts as an invoice request.
      s1 = s1.Replace("NF", "");
      return s1.IndexOf("FACTURA") == 0 || s1.IndexOf("NOTACREDITO") == 0 || s1.IndexOf("NOTADEB") == 0 || s1.IndexOf("DEV") == 0;
    }

    internal static string MapLegacyFileName(string s)
    {
      // Upper-cases the name and replaces FACTI with FACMV and NCTI with NCMV, so "facti1.txt"
      // becomes "FACMV1.TXT".
      return s.ToUpper().Replace("FACTI", "FACMV").Replace("NCTI", "NCMV");
    }

    /// <summary>
    /// Replaced in the constructor by the configured value, or by 3000 ms.
    /// </summary>
    private int pollInterval = 50;

    #region Constructors


    public InvoicePrintService()
    {
      SetServiceName();

      // Settings are loaded here in service mode so the interval below can be read.
      if (AppHelper.IsServiceMode)
      {
        ConfigForm.LoadSettings();
      }

      int.TryParse(ConfigForm.GetSetting(ConfigForm.pollIntervalKey), out pollInterval);
      // Values under 100 ms, including a failed parse that leaves 0, become 3000; "500" stays 500.
      if (pollInterval < 100)
        pollInterval = 3000;

      // The first tick comes after 50 ms; the handler then switches to the configured interval.
      PollTimer = new System.Timers.Timer(50);
      PollTimer.Elapsed += OnPollTimerElapsed;
    }
    #endregion

    /// <summary>
    /// Polls the input folder for pending files.
    /// </summary>
    /// <param name="s">string</param>
    /// <param name="e">IEAE</param>
    public void OnPollTimerElapsed(object s, ElapsedEventArgs e)
    {
      // The timer is off during a pass so ticks cannot overlap, and the interval is set before it
      // is turned back on.
      PollTimer.Enabled = false;
      PollTimer.Interval = pollInterval;

      AppHelper.SetInvariantCulture();
      ProcessPendingFiles();
      // Errors inside the pass are caught by ProcessPendingFiles, so the timer normally resumes.
      PollTimer.Enabled = true;
    }

    protected override void OnStart(string[] args)
    {
      // Starts polling; the first pass follows about 50 ms later.
      PollTimer.Start();
    }

    protected override void OnStop()
    {
      PollTimer.Stop();
    }
  }
}
