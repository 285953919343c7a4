/*
 * Plain data holder for one invoice line. Every value, including quantity, rates and amounts, is
 * kept as a string, so any parsing or number formatting happens in the code that fills or reads
 * it.
 */
namespace DorriNix
{
    public class TFHKAItem
    {
        public string Quantity { get; set; }
        public string USEJSON_code { get; set; }
        public string segment { get; set; }
        public string family { get; set; }
        /// <summary>
        /// LineNote and LineReference use explicit backing fields but behave like the
        /// auto-properties around them.
        /// </summary>
        private string lineNote;
        public string LineNote { get { return lineNote; } set { lineNote = value; } }
        public string baseAmount { get; set; }
        private string lineReference;
        public string LineReference { get { return lineReference; } set { lineReference = value; } }
        public string amountDiscount { get; set; }
        public string rateISC { get; set; }
        public string rateITBMS { get; set; }
        public string USEJSON_unit { get; set; }
        public string unitCBPS { get; set; }
        public string amountISC { get; set; }
        public string amountITBMS { get; set; }
        public string USEJSON_total { get; set; }
    }
}
