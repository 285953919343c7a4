namespace Cynero
{
    // Printer models that CreatePrinterDriver offers and that run on the driver of their family.

    /// <summary>"Sewoo (PA)": the Sewoo driver of "Sewoo VS (PA)".</summary>
    class SewooPrinter : DfiscalPrinter
    {
    }

    /// <summary>"Epson" (Panama): the Epson TM-T900FA model of the fiscal library the Hasar driver uses.</summary>
    class EpsonHostFiscalPrinter : HasarPrinterDriver
    {
        internal EpsonHostFiscalPrinter() : base(false, false)
        {
        }
    }

    /// <summary>"EpsonDOM": the Dominican fiscal printer driver.</summary>
    class EpsonLibFiscalPrinter : DomPrinter
    {
    }

    /// <summary>"PNP (VE)": the Venezuelan fiscal protocol of the TFHKA (VE) driver.</summary>
    class PnpFiscalPrinter : TfhkaV2Printer
    {
    }

    /// <summary>"AEG (VE)": the Venezuelan fiscal protocol of the TFHKA (VE) driver.</summary>
    class AegPrinter : TfhkaV2Printer
    {
    }
}
