/*
 * Adapts one receipt printer object to the DeviceDriverBase calls: each override forwards to one
 * ReceiptBase method, and Open also records its result in Connected. The one-line subclasses each
 * create a new printer object of one model when the probe is constructed, so every probe instance
 * drives its own printer. HasarDriver is the only subclass that takes arguments, and
 * BematechDriver always passes false to its printer.
 */
namespace Cynero
{
    /// <summary>
    /// Printer probe of the installer (Iris.DeviceConnector.OpenDevice): opens the model's own
    /// receipt driver on the port; GetVersion gives its fiscal serial, IsReady releases the port.
    /// </summary>
    class ReceiptDriverProbe : DeviceDriverBase
    {
        /// <summary>
        /// Set once in the constructor, so a probe keeps the same printer object for its whole
        /// life.
        /// </summary>
        private readonly ReceiptBase printer;

        internal ReceiptDriverProbe(ReceiptBase printer)
        {
            this.printer = printer;
        }

        /// <summary>
        /// Connected is assigned, not only set on success, so a failed Open after a successful one
        /// leaves Connected false.
        /// </summary>
        internal override bool Open(string puerto)
        {
            Connected = printer.IsValidCode(puerto);
            return Connected;
        }

        /// <summary>
        /// The result is the printer's HasTaxId answer, and the call is forwarded whether or not
        /// Open succeeded.
        /// </summary>
        internal override bool IsReady()
        {
            return printer.HasTaxId();
        }

        /// <summary>
        /// This is the runtime class of the printer object, not of the probe: a SewooDriver reports
        /// "SewooPrinter".
        /// </summary>
        internal override string GetModelName()
        {
            return printer.GetType().Name;
        }

        internal override string GetStatus()
        {
            // Status text is whatever the printer's ReadInput returns, passed through unchanged.
            return printer.ReadInput();
        }

        internal override string GetVersion()
        {
            // The version text comes from the printer's GetTerminalId.
            return printer.GetTerminalId();
        }
    }

    /// <summary>
    /// Each subclass below only picks the printer class; all behaviour comes from
    /// ReceiptDriverProbe.
    /// </summary>
    class StandardDriver : ReceiptDriverProbe { internal StandardDriver() : base(new PrintLogger()) { } }
    class TfhkaDriver : ReceiptDriverProbe { internal TfhkaDriver() : base(new ElectronicInvoiceGateway2()) { } }
    class DigiFacDriver : ReceiptDriverProbe { internal DigiFacDriver() : base(new ElectronicInvoiceBuilder2()) { } }
    class ColombiaDriver : ReceiptDriverProbe { internal ColombiaDriver() : base(new ColombiaInvoiceProvider2()) { } }
    class SewooDriver : ReceiptDriverProbe { internal SewooDriver() : base(new SewooPrinter()) { } }
    class SewooVsDriver : ReceiptDriverProbe { internal SewooVsDriver() : base(new DfiscalPrinter()) { } }
    class EpsonDriver : ReceiptDriverProbe { internal EpsonDriver() : base(new EpsonHostFiscalPrinter()) { } }
    /// <summary>The probe's first flag is the reverse of the driver's: (true, false) is the 1120.</summary>
    class HasarDriver : ReceiptDriverProbe { internal HasarDriver(bool model1120, bool model330) : base(new HasarPrinterDriver(!model1120, model330)) { } }
    class TremolDriver : ReceiptDriverProbe { internal TremolDriver() : base(new ZekaPrinter()) { } }
    class BematechDriver : ReceiptDriverProbe { internal BematechDriver() : base(new BematechPrinter(false)) { } }
    class VmaxDriver : ReceiptDriverProbe { internal VmaxDriver() : base(new ComPrinter()) { } }
    class Tfhka1Driver : ReceiptDriverProbe { internal Tfhka1Driver() : base(new AlternateTfhkaDriver()) { } }
    class TfhkaStarDriver : ReceiptDriverProbe { internal TfhkaStarDriver() : base(new TfhkaV1PrinterFlagged()) { } }
    class TfhkaTallyDriver : ReceiptDriverProbe { internal TfhkaTallyDriver() : base(new TfhkaV1PrinterTallied()) { } }
    class Tfhka2Driver : ReceiptDriverProbe { internal Tfhka2Driver() : base(new TfhkaV1Printer()) { } }
    class VmaxDominicanaDriver : ReceiptDriverProbe { internal VmaxDominicanaDriver() : base(new DomPrinter()) { } }
    class TfhkaDominicanaDriver : ReceiptDriverProbe { internal TfhkaDominicanaDriver() : base(new TfhkaPrinterDriver()) { } }
    class EpsonDominicanaDriver : ReceiptDriverProbe { internal EpsonDominicanaDriver() : base(new EpsonLibFiscalPrinter()) { } }
    class TfhkaVenezuelaDriver : ReceiptDriverProbe { internal TfhkaVenezuelaDriver() : base(new TfhkaV2Printer()) { } }
    class PnpVenezuelaDriver : ReceiptDriverProbe { internal PnpVenezuelaDriver() : base(new PnpFiscalPrinter()) { } }
    class AegVenezuelaDriver : ReceiptDriverProbe { internal AegVenezuelaDriver() : base(new AegPrinter()) { } }
}
