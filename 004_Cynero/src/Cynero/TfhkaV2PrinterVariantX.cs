/*
 * A TfhkaV2Printer whose constructor also sets PrintHeader2 to true; nothing else changes.
 */
namespace Cynero {
    class TfhkaV2PrinterVariantX : TfhkaV2Printer {
        internal TfhkaV2PrinterVariantX() {
            PrintHeader2 = true;
        }
    }
}
