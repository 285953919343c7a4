using FiscalPrinterLibPA;

namespace Cynero
{
    partial class HasarPrinterDriver
    {
        /// <summary>
        /// The service creates "Hasar" as (true, false), "Hasar 330" as (true, true) and
        /// "Hasar 1120" as (false, false); the first flag picks the Hasar 3nF command set, otherwise
        /// the Epson TM-T900FA one. The device's error events feed ReadInput and HasPrinterError2.
        /// </summary>
        internal HasarPrinterDriver(bool hasarModel, bool model330)
        {
            HasarPrinter = new HASAR_PAClass();
            printerModel = hasarModel ? ModelosDeImpresoras.mi3nF : ModelosDeImpresoras.miEpsonTMT900FA;
            HasarPrinter.ErrorImpresora += OnPrinterStatusError;
            HasarPrinter.ErrorFiscal += OnFiscalStatusError;
            HasarPrinter.ImpresoraNoResponde += OnPrinterNotResponding;
        }
    }
}
