/*
 * A TfhkaV2Printer whose constructor also sets WideFields to true; nothing else changes.
 */
namespace Cynero {
    class TfhkaV2PrinterVariantZ : TfhkaV2Printer {
        internal TfhkaV2PrinterVariantZ() {
            WideFields = true;
        }
    }
}
