/*
 * Splits one alert string and parses its first two pieces as integer minimum and maximum limits.
 */
namespace Norletia
{
    internal class AlertLimits
    {
        internal int Minimum;
        internal int Maximum;
        internal AlertLimits(string strAlert)
        {
            System.Collections.Generic.List<string> f=FenviNia.AppHelper.ChunkString(strAlert, 2);
            // Fewer than two pieces throws ArgumentOutOfRangeException; non-numeric text makes
            // int.Parse throw FormatException.
            Minimum = int.Parse(f[0]);
            Maximum = int.Parse(f[1]);
        }
    }
}
