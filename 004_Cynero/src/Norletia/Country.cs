using System.Collections.Generic;
using FenviNia;

namespace Norletia
{
    /// <summary>
    /// Country the program runs for, chosen by the setting ConfigForm.CONFIG_COUNTRY (its tag:
    /// PA, VE, DO, CO, EC, GT, HN, CL, NI); Panama when the setting is empty.
    /// </summary>
    class Country : TypedRegistryEntry<Country>
    {
        internal static readonly Country Panama = Create("PA");
        internal static readonly Country Venezuela = Create("VE");
        internal static readonly Country DominicanRepublic = Create("DO");
        internal static readonly Country Colombia = Create("CO");
        internal static readonly Country Ecuador = Create("EC");
        internal static readonly Country Guatemala = Create("GT");
        internal static readonly Country Honduras = Create("HN");
        internal static readonly Country Chile = Create("CL");
        internal static readonly Country Nicaragua = Create("NI");

        public Country()
        {
        }

        internal static Country GetCurrentCountry()
        {
            string tag = ConfigForm.GetSetting(ConfigForm.CONFIG_COUNTRY);
            return tag == "" ? Panama : Get(tag);
        }
    }

    /// <summary>
    /// Per-country names of the tax id and of the sales tax.
    /// </summary>
    static class CountryTaxLabels
    {
        internal class Labels
        {
            private readonly Dictionary<Country, string> names = new Dictionary<Country, string>();

            internal Labels(params string[] tagAndName)
            {
                for (int i = 0; i < tagAndName.Length; i += 2)
                    names.Add(Country.Get(tagAndName[i]), tagAndName[i + 1]);
            }

            internal string GetForCurrentCountry()
            {
                return names[Country.GetCurrentCountry()];
            }
        }

        internal static readonly Labels TaxIdNames = new Labels("PA", "RUC", "VE", "RIF", "DO", "RNC", "CO", "NIT", "EC", "RUC", "GT", "NIT", "HN", "RTN", "CL", "RUT", "NI", "RUC");
        internal static readonly Labels TaxNames = new Labels("PA", "ITBMS", "VE", "IVA", "DO", "ITBIS", "CO", "IVA", "EC", "IVA", "GT", "IVA", "HN", "ISV", "CL", "IVA", "NI", "IVA");
    }
}
