/*
 * Same as TfhkaV1Printer, except the constructor sets HasPendingPayment to true.
 */
namespace Cynero {
    class TfhkaV1PrinterFlagged : TfhkaV1Printer {
        internal TfhkaV1PrinterFlagged() {
            HasPendingPayment = true;
        }
    }
}
