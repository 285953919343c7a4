/*
 * Adapts the TfhkaNet.IF.VE driver to the TfhkaPrinter base in the same shape as the PA version.
 * GetPrinterHandle creates the handle, GetPendingTotal and GetField read from it, and
 * SendCommandWithMode sets prefixes and payment codes. Status and counters are cached in VeStatus
 * and VeCounters until ResetState clears both. Unlike the PA version, a status read that keeps
 * failing throws InvalidOperationException rather than returning an empty string.
 */
namespace Cynero {
    using TfhkaNet.IF;


    class TfhkaV2Printer : TfhkaPrinter {
        internal TfhkaNet.IF.VE.Tfhka VePrinter;
        internal TfhkaNet.IF.VE.S1PrinterData VeStatus;
        internal TfhkaNet.IF.VE.S2PrinterData VeCounters;
        internal bool HardCopyMode;
        #region GetPrinterHandle
        internal override TfhkaCommon GetPrinterHandle() {
            // Also sets RescueMode, turns off the shared KeepConnection and raises the
            // print-request flag on Iris.InvoicePrintService. Because that flag is set true just
            // before, the next line always creates a new driver rather than reusing
            // TfhkaPrinter.Printer.
            RescueMode = true;
            TfhkaPrinter.KeepConnection = false;
            Iris.InvoicePrintService.IsBanescoPrintRequest = true;
            VePrinter = Iris.InvoicePrintService.IsBanescoPrintRequest ? new TfhkaNet.IF.VE.Tfhka() : (TfhkaNet.IF.VE.Tfhka)TfhkaPrinter.Printer;
            return VePrinter;
        }
        #endregion
        #region ResetState
        internal override void ResetState() {
            VeStatus = null;
            VeCounters = null;
        }
        #endregion
        #region GetPendingTotal
        internal override decimal GetPendingTotal() {
            // Reads AmountPayable from the S21 data set, not the S2 set that GetField caches as
            // counters.
            TfhkaNet.IF.VE.S2PrinterData data = VePrinter.GetS21PrinterData();
            return (decimal)data.AmountPayable;
        }
        #endregion
        #region GetField
        internal override string GetField(PrinterCommand type) {
            FenviNia.AppHelper.WriteLog( "Status for " + (int)type);
            System.Exception lastError = null;
            if ( VeStatus == null || VeCounters == null) {
                // Up to four tries. Each try fetches only the part still null, and the last
                // exception is kept.
                for( int attempt = 0 ; attempt < 4 ; ++attempt) {
                    try {
                        if( VeStatus == null) { VeStatus = VePrinter.GetS1PrinterData(); }
                        if( VeCounters == null) { VeCounters = VePrinter.GetS2PrinterData(); }
                        if( VeCounters != null && VeStatus != null) {
                            break;
                        }
                    }
                    catch( System.Exception ex) {
                        lastError = ex;
                    }
                }
            }
            // Status is needed for every command, so its absence throws, with the last caught
            // exception attached as the inner exception.
            if( VeStatus == null) { throw new System.InvalidOperationException( "The printer status could not be read.", lastError); }
            if( type == PrinterCommand.CreditNoteNumber) { return "" + VeStatus.LastCreditNoteNumber; }
            if (type == PrinterCommand.DebitNoteNumber) { return "" + VeStatus.LastDebitNoteNumber; }
            if( type == PrinterCommand.InvoiceNumber) { return "" + VeStatus.LastInvoiceNumber; }
            if( type == PrinterCommand.DailyClosureCounter) { return "" + VeStatus.DailyClosureCounter; }
            if( type == PrinterCommand.MachineNumber) { return VeStatus.RegisteredMachineNumber; }
            if( type == PrinterCommand.TaxId) { return VeStatus.RIF; }
            // Model is read from the driver on every call and is not cached.
            if( type == PrinterCommand.Model) {
                TfhkaNet.IF.VE.SVCommandPrinter info = VePrinter.GetSVPrinterData();
                return "" + info.Model;
            }
            // Missing counters only matter for these two commands; all other commands still
            // succeed with status alone.
            if( VeCounters == null && ( type == PrinterCommand.PaymentsMade || type == PrinterCommand.ArticleCount)) { throw new System.InvalidOperationException( "The printer counters could not be read.", lastError); }
            if( type == PrinterCommand.PaymentsMade) { return "" + VeCounters.NumberPaymentsMade; }
            if( type == PrinterCommand.ArticleCount) { return "" + VeCounters.QuantityArticles; }
            return "";
        }
        #endregion
        #region SendCommandWithMode
        internal override void SendCommandWithMode( string command, PrinterOption option, bool flag) {
            HardCopyMode = true;
            // HardCopyMode is set true just above, so each of these three prefixes ends in '*'
            // whatever option is passed.
            PrefixCommand = "iR" + ( HardCopyMode || option == PrinterOption.Duplicate ? "*" : "0");
            PrefixText = "iS" + ( HardCopyMode || option == PrinterOption.Duplicate ? "*" : "0");
            PrefixAlt = "i0";
            PrefixCode = "iF" + ( HardCopyMode || option == PrinterOption.Duplicate ? "*" : "0");
            EncodeText = true;
            UseLongPrice = true;
            // These settings apply on every call; the command and flag arguments are never read.
            FooterCommand = "199";
            #region ConfigurableScaleFactor
            PaymentCodeDefault = 1;
            PaymentCodeCash = 7;
            PaymentCodeVoucher = 9;
            PaymentCodeMobile = 20;
            PaymentCodeCard = 13;
            PaymentCodeCheck = 16;
            PaymentCodeCredit = 8;
            #endregion
        }
        #endregion
    }
}
