/*
 * Holds an invoice's summary figures as strings, with a global discount and a list of payment
 * entries. It only stores values and computes none of them from the items.
 */
using System.Collections.Generic;

namespace DorriNix
{
    public class TFHKATotals
    {
        public TFHKAGlobalDiscount globalDiscount { get; set; }
        public List<TFHKAPay> Payments { get; set; }
        public string totalDiscount { get; set; }
        public string totalInvoice { get; set; }
        public string totalISC { get; set; }
        public string totalITBMS { get; set; }
        public string totalAmountGrabbed { get; set; }
        public string amountNet { get; set; }
        public string USEJSON_totalItems { get; set; }
        public string totalReceived { get; set; }
        public string change { get; set; }
    }
}
