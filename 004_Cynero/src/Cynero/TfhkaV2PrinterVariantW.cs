/*
 * A TfhkaV2Printer whose constructor also sets AutoCut to true; nothing else changes.
 */
namespace Cynero {
    class TfhkaV2PrinterVariantW : TfhkaV2Printer {
        internal TfhkaV2PrinterVariantW() {
            AutoCut = true;
        }
    }
}
