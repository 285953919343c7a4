/*
 * Keeps the service's settings in one static dictionary that LoadSettings fills from a text file
 * and that every accessor reads through GetSetting. Typed readers build on that single lookup:
 * IsFlagSet for switches, GetIntSetting and GetDecimalSetting for numbers with a fallback, and
 * GetSettingOrDefault for text. An absent key therefore reads as false, the given default or ""
 * instead of failing. LoadSettings has to run before the first read, because until then every
 * accessor sees an empty dictionary and UseDatabase stays false. The exchange-rate members instead
 * share tasaCambioMain and tasaChange_Backup, which LoadExchangeRate fills from the TASACAMBIO
 * table.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;

namespace Norletia
{
  /// <summary>
  /// Settings read by the service. They live in a plain key=value file in the program's folder
  /// (SettingsFileName); LoadSettings reads it and an unknown key reads as "".
  /// </summary>
  internal partial class ConfigForm
  {
     internal const String SettingsFileName = "Manager-Evbevio.settings";

     /// <summary>
     /// Each ...Key and ...KeyPrefix pair holds the same text. These fields are static and not
     /// readonly, so reassigning one changes what every later lookup through it reads.
     /// </summary>
     internal static String configPrinterKey = "configPrinter";
     internal static String configPrinterKeyPrefix = "configPrinter";
     internal static String configPortKey = "configPort";
     internal static String configPortKeyPrefix = "configPort";
     internal static String configFastFoodKey = "configFastFood";
     internal static String needsSerialValidKey = "needsSerialValid";
     internal static String serialValueKey = "serialValue";
     internal static String pollIntervalKey = "pollInterval";
     internal static String tipItemCodeKey = "tipItemCode";
     internal static String PaymentCurrencyKey = "currencyPayment";
     internal static String CurrencySymbolsKey = "currencySymbols";
     internal static String BaseSymbolsKey = "currencyBaseSymbols";
     internal static String RawRateKey = "currencyRate";
     internal static String InvertRateKey = "currencyInvert";
     internal static String ShowConvertedAmountsKey = "currencyShowConverted";
     internal static String InvoicePrefixKey = "invoicePrefix";
     internal static String ReceiptHeaderKey = "receiptHeader";
     internal static String ReceiptFooterKey = "receiptFooter";
     internal static String SequenceExpiryKey = "sequenceExpiry";

     /// <summary>
     /// LoadSettings sets this from the useDatabase flag, so it reads false until the file has been
     /// loaded.
     /// </summary>
     internal static Boolean UseDatabase = false;
     internal static DbConnection SettingsConnection = null;

     /// <summary>
     /// Keys are trimmed when stored and compared case-sensitively, so "PollInterval" and
     /// "pollInterval" are different settings. Values keep their leading and inner spaces.
     /// </summary>
     private static Dictionary<String, String> settings = new Dictionary<String, String>();

     internal static void LoadSettings()
     {
      // Clearing first makes a reload drop keys that were removed from the file. It also drops any
      // value that SetRuc put in memory.
      settings.Clear();
      // Splitting on '\n' alone handles both "\r\n" and "\n" line ends, because the stray '\r' is
      // cut from each value below.
      foreach (String line in FenviNia.AppHelper.ReadTextOrEmpty(System.IO.Path.Combine(FenviNia.AppHelper.AppDirectory, SettingsFileName)).Split('\n'))
      {
        // Only the first '=' splits the line, so "receiptFooter=Total = 5" stores the key
        // "receiptFooter" with the value "Total = 5".
        int eq = line.IndexOf('=');
        // eq > 0 skips lines with no '=' and lines that start with '=', which would give an empty
        // key. A key given twice keeps the value from its later line.
        if (eq > 0)
          settings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).TrimEnd('\r');
      }
      // This is read after the loop so the flag reflects the file just loaded, not the previous
      // contents.
      UseDatabase = IsFlagSet("useDatabase");
     }

     internal static String GetSetting(String key)
     {
      String value;
      // An absent key and a key written as "key=" both come back as "".
      return settings.TryGetValue(key, out value) ? value : "";
     }

     internal static String GetSettingOrDefault(String key, String defaultValue)
     {
      String value = GetSetting(key);
      // Only an exactly empty value falls back to the default; a value of one space is returned as
      // it is.
      return value == "" ? defaultValue : value;
     }

     internal static Boolean IsFlagSet(String key)
     {
      String value = GetSetting(key);
      // Only "1" or "true" in any letter case count. "yes", "0", "" and "true " with a trailing
      // space all read as false, since values are not trimmed.
      return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
     }

     private static int GetIntSetting(String key, int defaultValue)
     {
      int value;
      // The value is parsed with the current culture. An empty, non-numeric or out-of-range value
      // gives the default; for example, "lineWidth=abc" makes GetLineWidth return 40.
      return int.TryParse(GetSetting(key), out value) ? value : defaultValue;
     }

     private static decimal GetDecimalSetting(String key, decimal defaultValue)
     {
      decimal value;
      // The invariant culture makes the dot the decimal separator on any machine, so "12.5" reads
      // as 12.5 whatever the regional settings.
      return decimal.TryParse(GetSetting(key), NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
     }

     internal static void SetRuc(String ruc)
     {
      // This changes only the in-memory dictionary. Nothing is written back to the file, and the
      // next LoadSettings discards the value.
      settings[ELEC_EMISOR_RUC] = ruc.Trim();
     }

     /// <summary>
     /// Licence check of the serial that "TFHKA Electrónica" asks for. Its rule is not known
     /// here, so no serial passes.
     /// </summary>
     internal static Boolean ValidateSerial()
     {
      return false;
     }

     internal static Boolean IsColombiaModel(String model)
     {
      return model == "Fc. Elec. Colombia" || model == "FELCOLOMBIA" || model == "LORRINIX PROPIA" || model == "LORRINIX INTEGRADO";
     }

     internal static Boolean IsPrinterModel()
     {
      // Any non-empty configPrinter value counts as a printer model, whatever its text.
      return GetSetting(configPrinterKey) != "";
     }

     internal static Boolean IsDigiFacDominicana()
     {
      return GetSetting(configPrinterKey) == "DigiFac Dominicana";
     }

     internal static Boolean IsDemoConfig()
     {
      return IsFlagSet("elecDemo");
     }

     internal static String GetTfhkaToken()
     {
      return GetSetting(ELEC_TFHKA_TOKEN);
     }

     internal static String GetTfhkaPassword()
     {
      return GetSetting(ELEC_TFHKA_TOKEN_PASSWORD);
     }

     internal static String GetElecSucursal()
     {
      return GetSetting(ELEC_SUCURSAL);
     }

     internal static String GetElecSucursalPunto()
     {
      return GetSetting(ELEC_SUCURSAL_PUNTO);
     }

     internal static Boolean IsDebitPaymentForbidden()
     {
      return IsFlagSet("configDeactDebit");
     }

     internal static Boolean HasExchangeRate()
     {
      // Only a rate of exactly 1 counts as no exchange rate; any other value, 0 included, returns
      // true.
      return tasaCambioMain != 1M;
     }

     internal static Boolean HasVersionedCore()
     {
      return IsFlagSet("versionedCore");
     }

     internal static Boolean IsAlwaysTrue()
     {
      return true;
     }

     internal static Boolean AutoCompletePayment()
     {
      return IsFlagSet("autoCompletePayment");
     }

     internal static Boolean IsResultFileEnabled()
     {
      return IsFlagSet("resultFile");
     }

     internal static int GetLineWidth()
     {
      // Returns 40 when lineWidth is absent or not an integer; fontSize and minLines below fall
      // back to 8 and 0 the same way.
      return GetIntSetting("lineWidth", 40);
     }

     internal static int GetFontSize()
     {
      return GetIntSetting("fontSize", 8);
     }

     internal static int GetMinimumLines()
     {
      return GetIntSetting("minLines", 0);
     }

     internal static String GetPrinterName(String key)
     {
      return GetSetting(key);
     }

     internal static String GetFactLabel(String taxId)
     {
      return GetSettingOrDefault(CONFIG_LABEL_FACT, "FACTURA");
     }

     internal static int ReadIntSetting(int defaultValue, DbConnection connection)
     {
      // Reads the ticketsPerPart key and falls back to the caller's default when it is absent or
      // not an integer.
      return GetIntSetting("ticketsPerPart", defaultValue);
     }

     internal static Norletia.PrinterStatus GetTipMode(Boolean legacy, Boolean isComer, Boolean hasTip)
     {
      // Both flags are checked before the setting is read, so without isComer and hasTip the tip
      // stays off whatever the setting holds.
      if (!ShouldPrintTip(isComer, hasTip))
        return Norletia.PrinterStatus.Disabled;
      String mode = GetSetting(ADD_PROPINA);
      // "2" gives Required, "1" gives Suggested, and anything else, including "", gives Disabled.
      return mode == "2" ? Norletia.PrinterStatus.Required : mode == "1" ? Norletia.PrinterStatus.Suggested : Norletia.PrinterStatus.Disabled;
     }

     internal static Boolean ShouldPrintTip(Boolean isComer, Boolean hasTip)
     {
      return isComer && hasTip;
     }

     internal static Boolean IsServiceChargeShown(Boolean isComer, Boolean hasTip)
     {
      // True exactly when isComer and hasTip both hold and the setting is "1" or "2".
      return GetTipMode(false, isComer, hasTip) != Norletia.PrinterStatus.Disabled;
     }

     internal static String GetPropinaLabel()
     {
      return Country.GetCurrentCountry() == Country.Honduras ? "Servicio" : "Propina";
     }

     internal static decimal GetPropinaPercent()
     {
      // The setting is a percentage turned into a fraction: "15" gives 0.15. An absent or
      // unparsable value uses 10, giving 0.10.
      return GetDecimalSetting(PROPINA_DEFAULT, 10M) / 100M;
     }

     internal static Boolean cna()
     {
      return IsFlagSet("felIgnoreServerFolder");
     }

     internal static Boolean ckj()
     {
      return IsFlagSet("felUseTextFile");
     }

     /// <summary>
     /// Reads the current exchange rate from the database (tasaChange = DB) into tasaCambioMain
     /// and keeps it as the database rate in tasaChange_Backup.
     /// </summary>
     internal static void LoadExchangeRate(DbConnection connection, Boolean keepMain)
     {
      // Takes the newest rate by Fecha. When there is no row, both rate fields keep their previous
      // values.
      System.Data.DataRow row = FenviNia.AppHelper.GetFirstRow(connection, "SELECT TOP 1 Tasa FROM TASACAMBIO ORDER BY Fecha DESC");
      if (row == null)
        return;
      // Convert.ToDecimal throws on a DBNull Tasa, so a null rate in the newest row stops the load
      // with an exception.
      tasaChange_Backup = Convert.ToDecimal(row["Tasa"]);
      // With keepMain true, only the database copy is refreshed, and any rate already in
      // tasaCambioMain stays untouched.
      if (!keepMain)
        tasaCambioMain = tasaChange_Backup;
     }

     internal static void ApplyConversionFactor(DbConnection connection, Boolean ignoreFactor)
     {
      // Passes keepMain true, so this refreshes only tasaChange_Backup. With ignoreFactor true,
      // nothing is read at all.
      if (!ignoreFactor)
        LoadExchangeRate(connection, true);
     }
  }
}
