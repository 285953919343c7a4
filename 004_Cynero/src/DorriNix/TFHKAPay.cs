/*
 * Holds one payment entry: a code and its amount, both strings.
 */
namespace DorriNix
{
    public class TFHKAPay
    {
        public string USEJSON_code { get; set; }
        public string amount { get; set; }
    }
}
