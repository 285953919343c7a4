/*
 * Plain data holder for one invoice: scalar strings and ints for dates, codes and flags, plus a
 * nested reference invoice, client, item list and totals. It has no behavior, so callers fill and
 * read the properties directly.
 */
using System.Collections.Generic;

namespace DorriNix
{
    public class TFHKAInvoice
    {
        public TFHKAReferenceInvoice referenceInvoice { get; set; }
        public string USEJSON_info { get; set; }
        public string USEJSON_docType { get; set; }
        public int senEmail { get; set; }
        public int USEJSON_print { get; set; }
        public string emissionType { get; set; }
        public string QrCode { get; set; }
        public string Cufe { get; set; }
        public string protocolAuth { get; set; }
        public string dateEmit { get; set; }
        public string dateAuth { get; set; }
        public TFHKAClient USEJSON_client { get; set; }
        public List<TFHKAItem> USEJSON_items { get; set; }
        public TFHKATotals totals { get; set; }

    }
}
