/*
 * Holds only the Cufe string of the invoice being referred to.
 */
namespace DorriNix
{
    public class TFHKAReferenceInvoice
    {
        public string Cufe { get; set; }
    }
}
