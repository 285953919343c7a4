using Cynero;

namespace Cynero
{
    /// <summary>
    /// Phase places the line at one step of FiscalPrinterBase.ReceiptPhase.
    /// </summary>
    class ReceiptLine
    {
        internal string Description;
        internal decimal Amount;
        internal FiscalPrinterBase.ReceiptPhase Phase;
    }
}
