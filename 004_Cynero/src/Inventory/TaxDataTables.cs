/*
 * Builds the empty DataTable shapes for invoice lines, invoice headers and tax codes, loads tax
 * rates from BASEIMPUESTOS, and picks the number of decimal digits for rounding. LoadIncludedTaxes
 * refills the static IncludedTaxes list from LoadTaxTable, keeping the rates whose description
 * contains INC. The Create methods only add typed columns through AddColumns, with the Talia
 * string columns added last. The rounding methods check configuration flags and TaxAccumulator
 * settings in a fixed order of priority.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using Cynero;
using Norletia;
using FenviNia;

namespace Inventory
{
    // tablas de impuestos y de documentos
    internal class TaxDataTables
    {
        internal static DataTable LoadTaxTable(DbConnection f)
        {
            // NOLOCK reads without waiting on locks, and ISNULL turns a missing description into
            // '' so the string cast in LoadIncludedTaxes never meets DBNull.
            DataTable q = AppHelper.GetTable(f, "SELECT s.VALORIMP as Tax, ISNULL(s.DESCRIPIMP,'') as Descrp FROM BASEIMPUESTOS s WITH (NOLOCK)");
            return q;
        }

        internal static void LoadIncludedTaxes(DbConnection f)
        {
            // Cleared first, so repeated loads do not pile up rates; if the query then fails, the
            // list stays empty.
            IncludedTaxes.Clear();
            DataTable q = LoadTaxTable(f);
            foreach (DataRow r in q.Rows)
            {
                // Matches INC anywhere in the upper-cased description; for example, 'Imp inc 8%'
                // keeps its rate. Tax must come back as a decimal for the unboxing cast to
                // succeed.
                if (((string)r["Descrp"]).ToUpper().IndexOf("INC") != -1)
                    IncludedTaxes.Add((decimal)r["Tax"]);
            }
        }

        internal static DataTable CreateLineTable()
        {
            DataTable f = new DataTable();
            // Columns are added by type group: strings, decimals, shorts, ints, dates, then the
            // Talia columns.
            AddColumns(f, typeof(string), "CodVend", "CodMeca", "Refere", "TipoFac", "ONumero", "OTipo", "CodUbic", "NumeroD", "NroLote", "CodSucu", "CodItem", "Descrip1", "Descrip2", "Descrip3", "Descrip4", "Descrip5", "Descrip6", "Descrip7", "Descrip8", "Descrip9");
            AddColumns(f, typeof(decimal), "MtoTax", "PriceO", "Precio", "Costo", "CantMayor", "ExistAnt", "ExistAntU", "Cantidad", "Descto", "TotalItem", "Tax", "MONTOIMPFIJO", "PORCENTAJEFIJO", "PERCENIMPFIJO2", "PERCENIMPFIJO1");
            AddColumns(f, typeof(short), "Signo", "UsaServ", "EsExento", "EsServ", "DEsComp", "DEsLote", "DEsSeri", "EsUnid", "IsGratis", "IsSpecialTax");
            AddColumns(f, typeof(int), "NroLinea", "NroLineaC", "NroUnicoL");
            AddColumns(f, typeof(DateTime), "FechaV", "FechaL", "FechaE");
            AddTaliaLineColumns(f);
            return f;
        }

        internal static DataTable CreateTaxCodeTable()
        {
            DataTable f = new DataTable();
            AddColumns(f, typeof(string), "Code");
            AddColumns(f, typeof(decimal), "Tax");
            return f;
        }

        internal static DataTable CreateInvoiceTable()
        {
            DataTable f = new DataTable();
            AddColumns(f, typeof(string), "CodUbic", "CodClie", "CodEsta", "NumeroR", "ComoID", "CoronaID", "NumeroD", "CodUsua", "CodSucu", "PymntGroup", "refDataPrinter", "refFactura", "refNumeroD", "Descrip", "ID3", "TipoFac", "Direc1", "Direc2", "Telef", "OrdenC", "FechaCred", "CodVend", "Notas1", "Notas2", "Notas3", "Notas4");
            AddColumns(f, typeof(decimal), "TGravable", "TExento", "CostoPrd", "CoronaPago", "CostoSrv", "MtoTotal", "Contado", "Credito", "TotalPrd", "TotalSrv", "DesctoP", "Descto1", "Monto", "MtoTax", "MONTORETIMP", "CancelTips", "CancelE", "Cambio", "CancelT", "CancelC", "CancelA", "CancelD", "CancelN", "CancelR", "Cortesia", "IGTFPago", "igtfPercent", "IGTFBase", "MONTOIMPFIJO", "MONTORECARGO");
            AddColumns(f, typeof(DateTime), "FechaV", "FechaE", "FechaT", "FechaI", "refDate");
            AddColumns(f, typeof(short), "Signo", "Factor", "EsCorrel");
            AddTaliaInvoiceColumns(f);
            return f;
        }

        /// <summary>
        /// Each name becomes a column of the single given type. A name already in the table makes
        /// Columns.Add throw DuplicateNameException.
        /// </summary>
        private static void AddColumns(DataTable f, Type columnType, params string[] names)
        {
            foreach (string name in names)
                f.Columns.Add(name, columnType);
        }

        private static void AddTaliaLineColumns(DataTable f)
        {
            AddColumns(f, typeof(string), "TaliaDocID", "TaliaMesa", "TaliaComment", "TaliaItemLealtad", "TaliaItemSpecialPrice", "TaliaSeat", "TaliaCPrinter", "TaliaUUID", "TaliaObjectID", "TaliaItemState", "TaliaInnerCL", "TaliaItemCState", "TaliaCodGobierno", "TaliaCodUnit");
        }

        private static void AddTaliaInvoiceColumns(DataTable f)
        {
            AddColumns(f, typeof(string), "TaliaDocID", "TaliaUsaCarnet", "TaliaDocName", "TaliaFicha", "TaliaLealtad", "TaliaAbono");
        }

        /// <summary>
        /// The first match wins: 12 for either always-round flag or TaxAccumulator.UseRounding, 4
        /// for configDeactPrice4, 6 for fixed rounding, 2 when getPriceRounding is off, and 4
        /// otherwise.
        /// </summary>
        internal static int GetRoundingDigits()
        {
            if (ConfigForm.IsFlagSet("alwaysRoundTotals") || ConfigForm.IsFlagSet("force12Decimals"))
                return 12;
            if (TaxAccumulator.UseRounding)
                return 12;
            if (ConfigForm.IsFlagSet("configDeactPrice4"))
                return 4;
            if (TaxAccumulator.UseFixedRounding)
                return 6;
            if (!ConfigForm.IsFlagSet("getPriceRounding"))
                return 2;
            return 4;
        }

        internal static int ResolveRoundingDigits()
        {
            // Only Honduras uses the configured digits; every other country gets 2.
            if (Country.GetCurrentCountry() != Country.Honduras)
                return 2;
            return GetRoundingDigits();
        }

        internal static List<decimal> TaxRates = new List<decimal>();
        /// <summary>
        /// Holds the rates whose description contains INC, as refilled by LoadIncludedTaxes.
        /// </summary>
        internal static List<decimal> IncludedTaxes = new List<decimal>();
    }
}
