using Cynero;

namespace Cynero
{
    /// <summary>
    /// Phase places the line at one step of DeviceDriverBase.ReceiptPhase.
    /// </summary>
    class ReceiptLine
    {
        internal string Description;
        internal decimal Amount;
        internal DeviceDriverBase.ReceiptPhase Phase;
    }
}
