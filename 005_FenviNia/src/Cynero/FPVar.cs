/*
 * PrinterModels holds the display names of the supported printer and invoicing models and groups
 * them into two selectable lists, one general and one for Venezuela; ProductLine carries one
 * product's description, amount and code. The same literal names are matched again when a device
 * driver is opened, so renaming a constant here without changing that matching breaks the link
 * between the list entry and its driver.
 */
using System.Collections.Generic;
using Cynero;
using Iris;
using FenviNia;

namespace Cynero
{
    static class PrinterModels
    {

        public const string NoFiscal = "No Fiscal";
        public const string TfhkaElectronica = "TFHKA Electrónica";
        public const string EbiElectronica = "EBI Electrónica";
        public const string ColombiaElectronicInvoice = "Fc. Elec. Colombia";
        public const string FelColombia = "FELCOLOMBIA";
        public const string LorrinixOwn = "LORRINIX PROPIA";
        public const string LorrinixIntegrated = "LORRINIX INTEGRADO";
        public const string WebposInvoice = "Fc. Elec. WEBPOS";
        public const string FacturaFacil = "Factura Facil";
        public const string DigiFacPanama = "DigiFac Panama";
        public const string DigiFacDominicana = "DigiFac Dominicana";
        public const string Satcom = "SATCOM";
        public const string ALaNubePanama = "A La Nube Panama";
        public const string TfhkaDominicanaElectronic = "TFHKA Elec Dominicana";
        public const string TfhkaDigitalVe = "TFHKA Digital (VE)";
        public const string SewooVsPa = "Sewoo VS (PA)";
        public const string SewooPa = "Sewoo (PA)";
        public const string TremolPa = "Tremol (PA)";
        public const string Bematech = "Bematech";
        public const string VmaxPa = "Vmax (PA)";
        public const string VmaxDo = "Vmax (DO)";
        public const string Tfhka1Pa = "TFHKA (PA) 1.0";
        public const string Tfhka2Pa = "TFHKA (PA) 2.0";
        public const string TfhkaTallyPa = "TFHKA TALLY (PA)";
        public const string TfhkaStarPa = "TFHKA STAR (PA)";
        public const string TfhkaDo = "TFHKA (DO)";
        public const string Hasar = "Hasar";
        public const string Hasar330 = "Hasar 330";
        public const string Hasar1120 = "Hasar 1120";
        public const string Epson = "Epson";
        public const string EpsonDom = "EpsonDOM";
        public const string TfhkaVe = "TFHKA (VE)";
        public const string Hka80Ve = "HKA80 (VE)";
        public const string Pp9PlusVe = "PP9 PLUS (VE)";
        public const string BematechVe = "Bematech (VE)";
        public const string HasarVe = "Hasar (VE)";
        public const string VmaxVe = "Vmax (VE)";
        public const string PnpVe = "PNP (VE)";
        public const string AegVe = "AEG (VE)";

        /// <summary>
        /// Returns a new list filled from StandardModels, so callers can add or remove entries
        /// without changing the shared static array.
        /// </summary>
        public static List<string> GetStandardModels()
        {
            List<string> models = new List<string>();
            models.AddRange(StandardModels);
            return models;
        }

        /// <summary>
        /// Chosen once at type initialization: if the app file "compiler.venz" reads as non-empty
        /// text the free-format name "FORMA LIBRE" is used, otherwise "STANDARD". It must stay
        /// declared above StandardModels and VenezuelaModels, because static fields initialize in
        /// textual order; placed below them it would still be null when the arrays copy its value.
        /// </summary>
        public static string FormatMode = AppHelper.ReadAppFile("compiler.venz") != "" ? "FORMA LIBRE" : "STANDARD";

        /// <summary>
        /// Both arrays end with FormatMode, so the generic driver is offered in either list
        /// whatever value FormatMode took.
        /// </summary>
        public static string[] StandardModels = new string[] { SewooPa, SewooVsPa, Hasar, Hasar330, Hasar1120, TremolPa, Bematech, Epson, EpsonDom, VmaxPa, VmaxDo, Tfhka2Pa, TfhkaTallyPa, TfhkaStarPa, TfhkaDo, TfhkaElectronica, EbiElectronica, DigiFacPanama, ColombiaElectronicInvoice, FelColombia, LorrinixOwn, FormatMode };
        public static string[] VenezuelaModels = new string[] { TfhkaVe, Hka80Ve, Pp9PlusVe, BematechVe, VmaxVe, PnpVe, AegVe, HasarVe, TfhkaDigitalVe, FormatMode };
    }

    class ProductLine
    {
        internal string Description;
        internal decimal Amount;
        internal string Code;
    }
}
