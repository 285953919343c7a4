/*
 * Adapts the TfhkaNet.IF.PA driver to the TfhkaPrinter base. It creates the driver handle, reads
 * the amount still payable and the printer's status counters, and fills the base class's command
 * prefixes and payment codes. Status data is fetched once and kept in PaStatus until ResetState
 * clears it. Callers that need fresh numbers after printing must call ResetState before GetField.
 */
namespace Cynero {
    using TfhkaNet.IF;


    class TfhkaV1Printer : TfhkaPrinter {
        internal TfhkaNet.IF.PA.Tfhka PaPrinter;
        /// <summary>
        /// Cached result of GetS1PrinterData; null means it has not been read yet or the last read
        /// failed.
        /// </summary>
        internal TfhkaNet.IF.PA.S1PrinterData PaStatus;
        #region GetPrinterHandle
        internal override TfhkaCommon GetPrinterHandle() {
            Printer = null;
            return PaPrinter = new TfhkaNet.IF.PA.Tfhka();
        }
        #endregion
        #region ResetState
        internal override void ResetState() {
            PaStatus = null;
        }
        #endregion
        #region GetPendingTotal
        internal override decimal GetPendingTotal() {
            TfhkaNet.IF.PA.S2PrinterData data = PaPrinter.GetS2APrinterData();
            decimal total = (decimal)data.AmountPayable;
            return total;
        }
        #endregion
        #region GetField
        internal override string GetField(PrinterCommand type) {
            if (PaStatus == null) {
                // Two tries at most. Exceptions are only logged, and if both tries fail GetField
                // returns an empty string instead of throwing.
                for( int attempt = 0 ; attempt < 2 ; ++attempt) {
                    try {
                        PaStatus = PaPrinter.GetS1PrinterData();
                        if( PaStatus != null) {
                            break;
                        }
                    }
                    catch( System.Exception ex) {
                        FenviNia.AppHelper.WriteLog( ex.Message);
                    }
                }
            }
            if( PaStatus == null) {
                return "";
            }
            // Numeric counters become text by string concatenation. Commands not listed here, such
            // as Model, fall through to an empty string.
            if( type == PrinterCommand.CreditNoteNumber) { return "" + PaStatus.LastCreditNoteNumber; }
            if (type == PrinterCommand.DebitNoteNumber) { return "" + PaStatus.LastDebitNoteNumber; }
            if( type == PrinterCommand.InvoiceNumber) { return "" + PaStatus.LastInvoiceNumber; }
            if( type == PrinterCommand.MachineNumber) { return PaStatus.RegisteredMachineNumber; }
            if( type == PrinterCommand.TaxId) { return PaStatus.RUC; }
            if( type == PrinterCommand.DailyClosureCounter) { return "" + PaStatus.DailyClosureCounter; }
            return "";
        }
        #endregion
        #region SendCommandWithMode
        /// <summary>
        /// Ignores all three arguments and only sets the base class's prefixes and payment-method
        /// codes for this printer family.
        /// </summary>
        internal override void SendCommandWithMode( string command, PrinterOption option, bool flag) {
            PrefixCommand = "jR";
            PrefixText = "jS";
            PrefixAlt = "j";
            PrefixCode = "jF";

            UseLongPrice = true;
            PaymentCodeDefault = 1;
            PaymentCodeCash = 5;
            PaymentCodeCard = 9;
            PaymentCodeCheck = 16;
            PaymentCodeTransfer = 12;
            PaymentCodeCredit = 3;
            PaymentCodeVoucher = 4;
        }
        #endregion
    }
}
