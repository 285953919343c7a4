/*
 * A TfhkaV2Printer whose constructor also sets UseExtendedFormat to true; nothing else changes.
 */
namespace Cynero {
    class TfhkaV2PrinterVariantY : TfhkaV2Printer {
        internal TfhkaV2PrinterVariantY() {
            UseExtendedFormat = true;
        }
    }
}
