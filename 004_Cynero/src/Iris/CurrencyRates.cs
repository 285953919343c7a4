/*
 * Builds the exchange rate lists from configuration settings, downloading a rate over HTTP when no
 * rate is configured for a currency. LoadRates clears four static lists (RateValues, RateCodes,
 * RateDescriptions and Rates) and refills them in step, so position k in each refers to the same
 * currency. Values are added only after a rate has been read and parsed, so an entry that fails
 * there is skipped in every list. ExchangeRateEntry holds one currency pair, its rate and the
 * settings index it came from.
 */
using DorriNix;
using FenviNia;
using Norletia;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Net;

namespace Iris
{
    class ExchangeRateEntry : ServiceBase2
    {
        internal ExchangeRateEntry(string baseCurrency, string targetCurrency, decimal rate, int index)
        {
            this.BaseCurrency = baseCurrency;
            this.TargetCurrency = targetCurrency;
            // Index −1 discards the given rate and uses 1.
            if (index != -1)
            {
                this.Rate = rate;
            }
            else this.Rate = 1;
            this.Index = index;
        }

        internal string BaseCurrency, TargetCurrency;
        internal decimal Rate;
        /// <summary>
        /// Settings index; once an earlier entry has been skipped, it no longer matches the entry's
        /// position in Rates.
        /// </summary>
        internal int Index;
    }

    internal static class CurrencyRates
    {
        internal static void LoadRates(DbConnection db)
        {
            // Runs before the early return, so the conversion factor is applied even when no main
            // symbol is set.
            ConfigForm.ApplyConversionFactor(db, ConfigForm.IsFlagSet("ignoreFactorConv"));

            QuoteCurrency = "";
            MainCurrencySymbol = ConfigForm.GetSetting("currencyMainSymbol");
            // With no main symbol the lists are left as they were, not cleared, and QuoteCurrency
            // stays empty.
            if (MainCurrencySymbol == "") return;
            string currencyFromSymbol = ConfigForm.GetSetting(ConfigForm.PaymentCurrencyKey);
            // PAB is replaced by USD here and for each base code below.
            if (currencyFromSymbol == "PAB") currencyFromSymbol = "USD";
            QuoteCurrency = currencyFromSymbol;
            WebClient wc = new WebClient();
            // ss and tt are paired by position; if tt is shorter, tt[i] throws inside the try and
            // that entry is skipped with a notification.
            string[] ss = AppHelper.SplitNonEmpty(ConfigForm.GetSetting(ConfigForm.CurrencySymbolsKey), "[,]");
            string[] tt = AppHelper.SplitNonEmpty(ConfigForm.GetSetting(ConfigForm.BaseSymbolsKey), "[,]");
            Rates.Clear();
            RateCodes.Clear();
            RateValues.Clear();
            RateDescriptions.Clear();

            for (int i = 0; i < ss.Length; i++)
            {
                try
                {
                    if (tt[i] == "PAB") tt[i] = "USD";
                    decimal exchangeRate = 0, defaultRate = 0;

                    // Commas become dots so the invariant-culture parse accepts either separator.
                    String rawData = ConfigForm.GetSetting(ConfigForm.RawRateKey + i).Replace(",", ".");

                    if (rawData == "")
                    {
                        string url = "http://finance.yahoo.com/d/quotes.csv?e=.csv&f=sl1d1t1&s=" + currencyFromSymbol + tt[i] + "=X";
                        string s = wc.DownloadString(url);
                        // Only used when no rate is configured; the second comma-separated field
                        // of the response is parsed as the rate.
                        defaultRate = exchangeRate = decimal.Parse(AppHelper.SplitNonEmpty(s, ",")[1], System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // monAlwaysDB only applies when a value is configured, and then replaces
                        // that value with tasaChange_Backup.
                        if (ConfigForm.IsFlagSet("monAlwaysDB"))
                        {
                            rawData = ConfigForm.tasaChange_Backup.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }
                        defaultRate = exchangeRate = decimal.Parse(rawData, System.Globalization.CultureInfo.InvariantCulture);

                        // Inversion applies only to configured rates and skips zero, which would
                        // otherwise divide by zero.
                        if (ConfigForm.IsFlagSet(ConfigForm.InvertRateKey) && exchangeRate != 0) exchangeRate = 1 / exchangeRate;
                    }
                    RateValues.Add(exchangeRate);

                    RateCodes.Add(ss[i]);
                    // A different value means the rate was inverted, so the text shows the
                    // configured value per one unit of the code. Otherwise it shows one quote unit
                    // against the rate. A configured rate of 1 inverts to 1 and takes the second
                    // form.
                    if (defaultRate != exchangeRate)
                        RateDescriptions.Add("" + AppHelper.RoundAwayFromZeroTo(defaultRate, 2)
                            + " " + QuoteCurrency + " / 1 " + ss[i]);
                    else
                        RateDescriptions.Add("1 " + QuoteCurrency + " / "
                                    + AppHelper.RoundAwayFromZeroTo(defaultRate, 2) + " " + ss[i]);

                    Rates.Add(new ExchangeRateEntry(ss[i], tt[i], exchangeRate, i));
                }
                catch
                {
                    // Shown once per failed entry; loading then continues with the next index.
                    AppHelper.ShowNotification("No se pudieron cargar quotas monetaria", true);
                }
            }

        }

        internal static ExchangeRateEntry DefaultRate = null;
        internal static List<ExchangeRateEntry> Rates = new List<ExchangeRateEntry>();
        internal static List<string> RateCodes = new List<string>();
        internal static List<decimal> RateValues = new List<decimal>();
        internal static List<string> RateDescriptions = new List<string>();
        /// <summary>
        /// QuoteCurrency is reset to empty at the start of every LoadRates and then set to the
        /// payment currency.
        /// </summary>
        internal static string QuoteCurrency, MainCurrencySymbol;
        internal static int CurrentIndex = 0;
        internal static int SelectedIndex = -1;
    }
}
namespace FenviNia
{
    /// <summary>
    /// Has only an empty public constructor, so deriving from it adds no state or behaviour to
    /// ExchangeRateEntry.
    /// </summary>
    class ServiceBase2
    {
        public ServiceBase2()
        {
        }
    }
}
