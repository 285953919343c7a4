/*
 * Builds electronic withholding-receipt objects (TKVenRoot) from rows of the IVA and ISLR
 * withholding views. The string overload opens a connection, queries both views by the same
 * Control value, and passes each row set separately to the array overload, so it returns zero, one
 * or two roots, one per tax. The array overload takes header data from the first row and numbers
 * detail lines consecutively. It sums base and withheld amounts into header totals and fills the
 * fixed header fields. The private readers turn missing columns, nulls and unconvertible values
 * into an empty string, zero or DateTime.MinValue, so absent data never throws while a receipt is
 * being built.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace DorriNix
{
    /// <summary>
    /// Construye el TKVenRoot de una retención IVA/ISLR a partir de los registros
    /// de las tablas Vw_Innova_Adm_Ret_IVA / Vw_Innova_Adm_Ret_ISLR (Control EVBEVIO).
    /// </summary>
    public static class RetencionBuilder
    {
        /// <summary>
        /// Arma el TKVenRoot de una retención facturadora.
        /// </summary>
        /// <param name="controlOrNumeroRet">Control de la retención.</param>
        /// <param name="isCredito">True si la retención es de un crédito (nota de crédito).</param>
        public static List<TKVenRoot> buildRetenObject(string controlOrNumeroRet, bool isCredito)
        {
            DbConnection cn = null;

            try
            {
                // A null connection returns null, not an empty list, so callers must treat null as
                // "could not read" and an empty list as "Control found in neither view".
                cn = FenviNia.AppHelper.OpenConnection(Iris.InvoicePrintService.BuildDefaultConnectionString());
                if (cn == null) return null;

                // Detectar origen leyendo el Control: si aparece en Ret_IVA -> IVA; si en Ret_ISLR -> ISLR.
                DataTable dtIva = null;
                dtIva = FenviNia.AppHelper.GetTableInTransaction(cn, null, "SELECT * FROM Vw_Innova_Adm_Ret_IVA WHERE Control = " + FenviNia.AppHelper.ToSqlLiteral(controlOrNumeroRet));

                DataTable dtIslr = null;
                // Both views are always queried; a Control present in both yields two receipts
                // rather than one.
                dtIslr = FenviNia.AppHelper.GetTableInTransaction(cn, null, "SELECT * FROM Vw_Innova_Adm_Ret_ISLR WHERE Control = " + FenviNia.AppHelper.ToSqlLiteral(controlOrNumeroRet));

                // Select() with no filter returns every row; a null table is replaced by an empty
                // array, which the array overload treats as "no rows".
                DataRow[] ivaRows = dtIva != null ? dtIva.Select() : new DataRow[0];
                DataRow[] islrRows = dtIslr != null ? dtIslr.Select() : new DataRow[0];

                List<TKVenRoot> ret = new List<TKVenRoot>();

                // Each call receives only one tax's rows, so each root is a single-tax receipt;
                // when both exist the list holds the IVA receipt first, then the ISLR one.
                TKVenRoot r1 = buildRetenObject(ivaRows, null, isCredito);
                TKVenRoot r2 = buildRetenObject(null, islrRows, isCredito);

                // The array overload returns null for an empty row set, so a tax with no rows adds
                // nothing.
                if (r1 != null) ret.Add(r1);
                if (r2 != null) ret.Add(r2);

                cn.Close();

                return ret;
            }
            catch (Exception ex)
            {
                // Any failure in opening, querying or building is logged with its stack trace and
                // reported to the caller as null, the same result as a failed connection.
                FenviNia.AppHelper.WriteLog("INNER ERROR: " + ex.Message + "; " + ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Arma el TKVenRoot desde filas IVA (detalles) y/o ISLR (detalles).
        /// </summary>
        /// <param name="ivaRows">Renglones de Ret_IVA (puede venir vacío).</param>
        /// <param name="islrRows">Renglones de Ret_ISLR (puede venir vacío).</param>
        /// <param name="isCreder">True si la retención es de crédito.</param>
        public static TKVenRoot buildRetenObject(DataRow[] ivaRows, DataRow[] islrRows, bool isCreder)
        {
            // Null and empty arrays are treated alike; with neither tax present there is nothing
            // to build and the caller gets null.
            bool existsIva = (ivaRows != null) && ivaRows.Length > 0;
            bool existsIslr = (islrRows != null) && islrRows.Length > 0;

            if (!existsIva && !existsIslr) return null;

            // Encabezado tomado de la primera fila disponible (todos los detalles de una retención comparten cabecera)
            DataRow hdr = existsIva ? ivaRows[0] : islrRows[0];

            // Header values come from the first row only; differing values in later rows are
            // ignored.
            string numeroRet = getStr(hdr, "NumeroRet");
            string documentoAfectado = getStr(hdr, "DocumentoAfectado");
            DateTime fechaRet = getDate(hdr, "FechaRet");
            DateTime fechaFacAfect = getDate(hdr, "FechaFacAfectada");

            // normalizeRif trims and strips hyphens and spaces, e.g. " J-1234-5 " becomes
            // "J12345", and guessTipoIdentificacion then takes its first letter, "J".
            string rif = normalizeRif(getStr(hdr, "Rif"));
            string tipoIdentif = guessTipoIdentificacion(rif);
            string razonSocial = getStr(hdr, "Descripcion");
            string direccion = getStr(hdr, "Direccion");
            string correo = getStr(hdr, "Correo");

            // Acumuladores
            decimal totalBaseImponibleIva = 0;
            decimal totalIvaIva = 0;
            decimal totalRetenidoIva = 0;

            decimal totalBaseImponibleIslr = 0;
            decimal totalRetenidoIslr = 0;

            // Lista de detalles
            List<TKVenDetallesRetencion> detalles = new List<TKVenDetallesRetencion>();

            int numLin = 1;

            // ---- Detalles IVA ----
            if (existsIva)
            {
                for (int r = 0; r < ivaRows.Length; r++)
                {
                    DataRow row = ivaRows[r];

                    // Missing or unconvertible amounts read as 0 and still produce a detail line
                    // with zero values.
                    decimal baseImp = getDec(row, "BaseImponible");
                    decimal montoIva = getDec(row, "MontoIVA");
                    decimal montoRet = getDec(row, "MontoRetencido");
                    decimal alicuota = getDec(row, "AlicuotaIVA");            // p.ej. 16.00
                    decimal porcentajeRet = getDec(row, "Porcentaje");        // p.ej. 75.00

                    // Convertir 75.00 -> 0.75
                    porcentajeRet = porcentajeRet / 100;

                    // These sums feed totalesRetencion; each IVA row contributes its base, tax and
                    // withheld amount.
                    totalBaseImponibleIva += baseImp;
                    totalIvaIva += montoIva;
                    totalRetenidoIva += montoRet;

                    TKVenDetallesRetencion tkDetRet = new TKVenDetallesRetencion();

                    // Invariant culture keeps the line number free of culture-specific digit
                    // formatting.
                    tkDetRet.numeroLinea = numLin.ToString(CultureInfo.InvariantCulture);
                    tkDetRet.fechaDocumento = formatDate(getDate(row, "FechaCom"));
                    tkDetRet.serieDocumento = string.Empty;
                    // The line's document type depends only on the isCreder flag, not on the row's
                    // own TipoDocumento column.
                    tkDetRet.tipoDocumento = mapTipoDocumentoIva(isCreder);

                    // The row's TipoDocumento decides which number column is used; see
                    // pickNumeroDocumento.
                    tkDetRet.numeroDocumento = FenviNia.AppHelper.KeepNumeric(pickNumeroDocumento(row));
                    tkDetRet.numeroControl = getStr(row, "NroControl");

                    tkDetRet.tipoTransaccion = null;
                    tkDetRet.montoTotal = toMoneyStr(getDec(row, "TotalVentaConIVA"));
                    tkDetRet.montoExento = toMoneyStr(getDec(row, "MontoExento"));
                    tkDetRet.baseImponible = toMoneyStr(baseImp);
                    // AlicuotaIVA is a percentage, so 16.00 becomes 0.16 and prints as "0.16"; a
                    // rate such as 12.5 becomes 0.125 and keeps only two decimals.
                    tkDetRet.porcentaje = toRateStr(alicuota / 100);
                    tkDetRet.montoIVA = toMoneyStr(montoIva);
                    tkDetRet.retenido = toMoneyStr(montoRet);
                    tkDetRet.percibido = null;
                    tkDetRet.moneda = "VES";
                    tkDetRet.infoAdicionalItem = null;
                    // The withholding percentage divided above, e.g. 75.00 to 0.75, prints as
                    // "0.75".
                    tkDetRet.porcentajeRetencion = toRateStr(porcentajeRet);
                    tkDetRet.sustraendo = null;
                    tkDetRet.codigoConcepto = null;

                    detalles.Add(tkDetRet);

                    numLin++;
                }
            }

            // ---- Detalles ISLR ----
            if (existsIslr)
            {
                for (int r = 0; r < islrRows.Length; r++)
                {
                    DataRow row = islrRows[r];

                    // ISLR rows have no IVA amount or exempt amount, so those fields stay null
                    // below and the base comes from BaseCalculo.
                    decimal baseCalc = getDec(row, "BaseCalculo");
                    decimal montoRet = getDec(row, "MontoRetencido");
                    decimal porcRet = getDec(row, "Porcentaje");              // p.ej. 1.00
                    decimal sustraendo = getDec(row, "Sustraendo");
                    string codReten = getStr(row, "CodReten");                // p.ej. 001298

                    // Porcentaje 1.00 becomes 0.01; the same fraction fills both porcentaje and
                    // porcentajeRetencion on ISLR lines.
                    porcRet = porcRet / 100;

                    totalBaseImponibleIslr += baseCalc;
                    totalRetenidoIslr += montoRet;

                    TKVenDetallesRetencion tkDetRet = new TKVenDetallesRetencion();

                    tkDetRet.numeroLinea = numLin.ToString(CultureInfo.InvariantCulture);
                    tkDetRet.fechaDocumento = formatDate(getDate(row, "FechaCom"));
                    tkDetRet.serieDocumento = string.Empty;
                    tkDetRet.tipoDocumento = mapTipoDocumentoIslr(isCreder);

                    // ISLR lines always take NumeroFac, with no choice by document type as on IVA
                    // lines.
                    tkDetRet.numeroDocumento = FenviNia.AppHelper.KeepNumeric(getStr(row, "NumeroFac"));
                    tkDetRet.numeroControl = getStr(row, "NroControl");

                    tkDetRet.tipoTransaccion = null;
                    tkDetRet.montoTotal = null;
                    tkDetRet.montoExento = null;
                    tkDetRet.baseImponible = toMoneyStr(baseCalc);
                    tkDetRet.porcentaje = toRateStr(porcRet);
                    tkDetRet.montoIVA = null;
                    tkDetRet.retenido = toMoneyStr(montoRet);
                    tkDetRet.percibido = null;
                    tkDetRet.moneda = "VES";
                    tkDetRet.infoAdicionalItem = null;
                    tkDetRet.porcentajeRetencion = toRateStr(porcRet);
                    // Only ISLR lines carry sustraendo and codigoConcepto; IVA lines leave them
                    // null.
                    tkDetRet.sustraendo = toMoneyStr(sustraendo);
                    tkDetRet.codigoConcepto = codReten;

                    detalles.Add(tkDetRet);

                    numLin++;
                }
            }

            // ---- Construir TKVenRoot ----
            TKVenRoot ret = new TKVenRoot();

            ret.documentoElectronico = new TKVenDocumentoElectronico();
            ret.documentoElectronico.encabezado = new TKVenEncabezado();

            // If both row sets were present the IVA code would win, since the type is chosen from
            // existsIva first.
            ret.documentoElectronico.encabezado.identificacionDocumento = new TKVenIdentificacionDocumento();
            // Comprobante de retención de IVA = 05 ; Comprobante de retención de ISLR = 06
            ret.documentoElectronico.encabezado.identificacionDocumento.tipoDocumento = existsIva ? "05" : "06";
            ret.documentoElectronico.encabezado.identificacionDocumento.numeroDocumento = emptyIfNull(numeroRet);
            ret.documentoElectronico.encabezado.identificacionDocumento.fechaEmision = formatDate(fechaRet);
            // The time uses the current culture's 12-hour format and AM/PM designator; removing ".
            // ", non-breaking spaces and dots then lowercasing turns "02:30:00 p. m." into
            // "02:30:00 pm".
            ret.documentoElectronico.encabezado.identificacionDocumento.horaEmision = fechaRet.ToString("hh:mm:ss tt").Replace(". ", ".").Replace("\u00A0", "").Replace(".", "").ToLower();
            ret.documentoElectronico.encabezado.identificacionDocumento.anulado = false;
            ret.documentoElectronico.encabezado.identificacionDocumento.tipoDePago = "Inmediato";
            ret.documentoElectronico.encabezado.identificacionDocumento.serie = string.Empty;
            ret.documentoElectronico.encabezado.identificacionDocumento.sucursal = null;
            ret.documentoElectronico.encabezado.identificacionDocumento.tipoDeVenta = "interna";
            ret.documentoElectronico.encabezado.identificacionDocumento.USEJSON_moneda = "VES";
            // The transaction id reuses the withholding number, so both fields always match.
            ret.documentoElectronico.encabezado.identificacionDocumento.transaccionId = emptyIfNull(numeroRet);

            ret.documentoElectronico.encabezado.sujetoRetenido = new TKVenSujetoRetenido();
            ret.documentoElectronico.encabezado.sujetoRetenido.tipoIdentificacion = tipoIdentif;
            // The identification number is derived from the already normalized RIF, whose first
            // letter also set tipoIdentificacion above.
            ret.documentoElectronico.encabezado.sujetoRetenido.numeroIdentificacion = FenviNia.AppHelper.KeepNumeric(rif);
            ret.documentoElectronico.encabezado.sujetoRetenido.razonSocial = razonSocial;
            ret.documentoElectronico.encabezado.sujetoRetenido.direccion = direccion;
            ret.documentoElectronico.encabezado.sujetoRetenido.ubigeo = null;
            ret.documentoElectronico.encabezado.sujetoRetenido.pais = "VE";
            ret.documentoElectronico.encabezado.sujetoRetenido.notificar = "Si";
            ret.documentoElectronico.encabezado.sujetoRetenido.telefono = null;

            // The e-mail list is assigned only when the row has a non-empty address; otherwise
            // correo is left unassigned.
            if ((correo != "") && (correo != null))
            {
                ret.documentoElectronico.encabezado.sujetoRetenido.correo = new List<string> { FenviNia.AppHelper.RemoveControlCharacters(correo) };
            }

            ret.documentoElectronico.encabezado.sujetoRetenido.otrosEnvios = null;

            ret.documentoElectronico.encabezado.totalesRetencion = new TKVenTotalesRetencion();
            // The base total adds both taxes; IVA totals are filled only when IVA rows exist, and
            // totalISRL holds the ISLR withheld amount, not its base.
            ret.documentoElectronico.encabezado.totalesRetencion.totalBaseImponible = toMoneyStr(totalBaseImponibleIva + totalBaseImponibleIslr);
            ret.documentoElectronico.encabezado.totalesRetencion.numeroCompRetencion = emptyIfNull(numeroRet);
            ret.documentoElectronico.encabezado.totalesRetencion.fechaEmisionCR = formatDate(fechaRet);
            ret.documentoElectronico.encabezado.totalesRetencion.totalIVA = existsIva ? toMoneyStr(totalIvaIva) : null;
            ret.documentoElectronico.encabezado.totalesRetencion.totalRetenido = existsIva ? toMoneyStr(totalRetenidoIva) : null;
            ret.documentoElectronico.encabezado.totalesRetencion.totalISRL = existsIslr ? toMoneyStr(totalRetenidoIslr) : null;
            ret.documentoElectronico.encabezado.totalesRetencion.totalIGTF = null;

            // tipoComprobante: solo aplica en ISLR ("1" para facturas)
            if (existsIslr)
            {
                ret.documentoElectronico.encabezado.totalesRetencion.tipoComprobante = "1";
            }

            ret.documentoElectronico.detallesItems = null;
            // Withholding receipts carry their lines in detallesRetencion; item details stay null.
            ret.documentoElectronico.detallesRetencion = detalles;
            ret.documentoElectronico.viajes = null;
            ret.documentoElectronico.infoAdicional = null;
            ret.documentoElectronico.guiaDespacho = null;
            ret.documentoElectronico.transporte = null;
            ret.documentoElectronico.esLote = false;
            ret.documentoElectronico.esMinimo = false;

            return ret;
        }

        // ===================================================================
        // Helpers privados
        // ===================================================================

        private static string pickNumeroDocumento(DataRow r)
        {
            // The comparisons below ignore case, so "fac" and "FAC" both pick NumeroFac.
            string tipoDoc = getStr(r, "TipoDocumento");

            if (string.Equals(tipoDoc, "FAC", StringComparison.OrdinalIgnoreCase))
            {
                return getStr(r, "NumeroFac");
            }

            if (string.Equals(tipoDoc, "DEVxFAC", StringComparison.OrdinalIgnoreCase))
            {
                // En devolución usamos la factura afectada
                return getStr(r, "DocumentoAfectado");
            }

            // ND o NC: usar el número respectivo
            string nd = getStr(r, "NumeroND");
            // Order matters: a row with both NumeroND and NumeroFac returns the ND number, and a
            // row with none of the three returns an empty string.
            if (!string.IsNullOrEmpty(nd)) return nd;

            string nf = getStr(r, "NumeroFac");
            if (!string.IsNullOrEmpty(nf)) return nf;

            string nc = getStr(r, "NumeroNC");
            if (!string.IsNullOrEmpty(nc)) return nc;

            return string.Empty;
        }

        /// <summary>
        /// Maps only the credit flag to "02" or "01"; both map methods give the same result for the
        /// same flag.
        /// </summary>
        private static string mapTipoDocumentoIva(bool isCreder)
        {
            // 01 = Factura, 02 = Nota de Crédito
            if (isCreder)
            {
                return "02";
            }

            return "01";
        }

        /// <summary>
        /// Same mapping as for IVA, kept separate for ISLR lines.
        /// </summary>
        private static string mapTipoDocumentoIslr(bool isCreder)
        {
            // 01 = Factura, 02 = Nota de Crédito
            if (isCreder)
            {
                return "02";
            }

            return "01";
        }

        /// <summary>
        /// An empty RIF or one starting with a digit gives "J"; a leading letter is returned
        /// upper-cased, so "v123" gives "V".
        /// </summary>
        private static string guessTipoIdentificacion(string rif)
        {
            if (string.IsNullOrEmpty(rif)) return "J";

            char c = rif[0];

            if (Char.IsLetter(c)) return c.ToString().ToUpperInvariant();

            return "J"; // por defecto se asume J
        }

        /// <summary>
        /// Null gives an empty string, which then leads guessTipoIdentificacion to "J".
        /// </summary>
        private static string normalizeRif(string rifRaw)
        {
            if (rifRaw == null) return string.Empty;

            string s = rifRaw.Trim();

            s = s.Replace("-", "").Replace(" ", "");

            return s;
        }
        /// <summary>
        /// DateTime.MinValue is the sentinel getDate returns for missing or invalid dates; it
        /// becomes an empty string instead of "01/01/0001".
        /// </summary>
        private static string formatDate(DateTime dt)
        {
            if (dt == DateTime.MinValue) return string.Empty;

            return dt.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Invariant culture always uses '.' and no thousands separator, e.g. 1234.5 gives
        /// "1234.50".
        /// </summary>
        private static string toMoneyStr(decimal v)
        {
            return v.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Rates are already fractions here, so 0.16 prints as "0.16".
        /// </summary>
        private static string toRateStr(decimal v)
        {
            return v.ToString("0.00", CultureInfo.InvariantCulture);
        }

        private static string emptyIfNull(string s)
        {
            return s ?? string.Empty;
        }

        /// <summary>
        /// A missing column yields an empty string instead of an exception, which lets one reader
        /// serve both views, whose column sets differ.
        /// </summary>
        private static string getStr(DataRow r, string col)
        {
            if (r == null || r.Table == null || !r.Table.Columns.Contains(col)) return string.Empty;

            object o = r[col];

            if ((o == null) || (o == DBNull.Value)) return string.Empty;

            return Convert.ToString(o, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Conversion failures are swallowed and return 0, so a malformed amount silently lowers
        /// the totals.
        /// </summary>
        private static decimal getDec(DataRow r, string col)
        {
            if (r == null || r.Table == null || !r.Table.Columns.Contains(col)) return 0;

            object o = r[col];

            if ((o == null) || (o == DBNull.Value)) return 0;

            try { return Convert.ToDecimal(o, CultureInfo.InvariantCulture); }
            catch { return 0; }
        }

        /// <summary>
        /// Returns DateTime.MinValue on any missing or unconvertible value; formatDate relies on
        /// that sentinel.
        /// </summary>
        private static DateTime getDate(DataRow r, string col)
        {
            if (r == null || r.Table == null || !r.Table.Columns.Contains(col)) return DateTime.MinValue;

            object o = r[col];

            if ((o == null) || (o == DBNull.Value)) return DateTime.MinValue;

            try { return Convert.ToDateTime(o, CultureInfo.InvariantCulture); }
            catch { return DateTime.MinValue; }
        }
    }
}
