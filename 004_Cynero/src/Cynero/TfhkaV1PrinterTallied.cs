/*
 * Specialises TfhkaV1Printer for electronic receipts by rewrapping BodyLines to a configured width
 * before the base class saves the receipt.
 */
using Norletia;

namespace Cynero {
    using TfhkaNet.IF;


    class TfhkaV1PrinterTallied : TfhkaV1Printer {
        internal TfhkaV1PrinterTallied() {
            IsElectronic = true;
        }
        internal override bool SaveReceipt(   string documentType,  string customerName, string customerId, string customerAddress, System.DateTime date, 
                                              string reference,     string cashier,      string serial,     bool reprint,           bool credit,    PrinterStatus status,
                                              decimal amount) {
            // An empty setting means 39. A non-numeric setting makes int.Parse throw before
            // anything is saved.
            string setting = Norletia.ConfigForm.GetSetting( "tallyLen");
            if( setting == "" ) { setting = "39"; }
            DescriptionWidth = int.Parse( setting);
            setting = Norletia.ConfigForm.GetSetting( "tallyLenHeader");
            if( setting == "" ) { setting = "39"; }
            // With extraTallyHeader set, the split width becomes 64 whatever tallyLenHeader says.
            if( Norletia.ConfigForm.IsFlagSet( "extraTallyHeader") ) {
                setting = "64";
            }
            SplitWidth = int.Parse( setting);
            int target = 0;
            // A line wider than SplitWidth is replaced by a head, which NormalizeDateText computes
            // for SplitWidth and then trimmed. ReplaceAllOccurrences with head and an empty string
            // gives the tail, which goes in the next slot. The list grows by one, later lines
            // shift down one slot, and the next iteration examines the tail, so it is split again
            // if still too wide. For example, lines A (50 chars) and B at width 39 become head,
            // tail, B.
            for( int index = 0 ; index < BodyLines.Count ; ++index) {
              target = index;
              if( BodyLines[index].Length <= SplitWidth) {
                BodyLines[target] = BodyLines[index];
                target++;
              }
              else {
                string head = Iris.InvoicePrintService.NormalizeDateText( BodyLines[target], SplitWidth).Trim();
                string tail =  FenviNia.AppHelper.ReplaceAllOccurrences(  BodyLines[index], head, "");
                BodyLines.Add( "");
                BodyLines[target] = head;
                target++;
                if( target >= BodyLines.Count) {
                  break;
                }
                // Shift one position
                for( int shift = BodyLines.Count - 1 ; shift >= target ; --shift) {
                  BodyLines[shift] = BodyLines[ shift - 1];
                }
                BodyLines[target] = tail;
                target++;
              }
              if( target >= BodyLines.Count) {
                break;
              }
            }
            // Cleared just before base.SaveReceipt prints the rewrapped BodyLines.
            ExtendedDescription = false;
            return base.SaveReceipt( documentType, customerName, customerId, customerAddress, date, reference, cashier, serial, reprint, credit, status, amount);
        }
    }
}
