/*
 * Wraps one invoice header DataRow (MoneyFormat) and one line DataRow (InvoiceLineReader) behind
 * typed getters, most of which turn DBNull into "", 0 or DateTime.MinValue instead of handing it
 * on. MoneyFormat also carries two values not read from its row: ExchangeRate, copied from
 * Norletia.ConfigForm.tasaCambioMain when the object is built and writable afterwards, and the
 * outstanding amount that SetOutstanding stores and GetCashAdjustment returns. InvoiceLineReader
 * keeps a reference to a MoneyFormat next to its own row. The static Round and ConvertAmount need
 * no row at all. Every getter reads its column by name, so a row lacking that column makes the
 * DataRow indexer throw ArgumentException.
 */
using System;
using System.Data;

namespace Iris
{
    /// <summary>
    /// Reads the invoice header row that ProcessInputFolder fills (TaxDataTables.CreateInvoiceTable).
    /// </summary>
    class MoneyFormat
    {
        private readonly DataRow row;
        private readonly bool legacy;
        /// <summary>
        /// Zero until SetOutstanding is called.
        /// </summary>
        private decimal outstanding;
        internal decimal ExchangeRate;

        internal MoneyFormat(DataRow dr, bool legacy)
        {
            row = dr;
            this.legacy = legacy;
            ExchangeRate = Norletia.ConfigForm.tasaCambioMain;
        }

        private string Text(string column)
        {
            return row[column] == DBNull.Value ? "" : row[column].ToString();
        }

        private decimal Amount(string column)
        {
            // Convert.ToDecimal accepts any numeric column type, but a string value must parse as
            // a number in the current culture or it throws FormatException.
            return row[column] == DBNull.Value ? 0m : Convert.ToDecimal(row[column]);
        }

        private DateTime Date(string column)
        {
            // Unboxes directly, so the column must hold a DateTime; since DBNull becomes
            // DateTime.MinValue, HasAuthorizationDate is how callers tell a missing FechaT from a
            // real one.
            return row[column] == DBNull.Value ? DateTime.MinValue : (DateTime)row[column];
        }

        internal static decimal Round(decimal amount, int decimals, bool legacy)
        {
            // Legacy mode ignores decimals and always asks for 2 places: Round(1.23456m, 4, true)
            // rounds to 2 places, Round(1.23456m, 4, false) to 4.
            return FenviNia.AppHelper.RoundAwayFromZeroTo(amount, legacy ? 2 : decimals);
        }

        /// <summary>
        /// Amount in the currency of the rate: 100 at 36.5 gives 3650.00.
        /// </summary>
        internal static decimal ConvertAmount(decimal amount, decimal rate, bool legacy)
        {
            // A rate of 0 counts as 1, so 100 at rate 0 comes back as 100 rounded to two places;
            // decimals is fixed at 2 here, so legacy does not change the result.
            return Round(amount * (rate == 0 ? 1 : rate), 2, legacy);
        }

        internal string GetDocumentNumber() { return Text("Descrip"); }
        internal string GetInternalNumber() { return Text("ID3"); }
        internal string GetReference() { return Text("refFactura"); }
        internal string GetExtraNumber() { return Text("refNumeroD"); }

        /// <summary>
        /// An empty control number (correlativo) takes the one of the row, when it has one.
        /// </summary>
        internal void ResolveControlNumber(ref string controlNumber)
        {
            // Only an empty string is replaced: a non-empty number is kept, null stays null
            // because null == "" is false, and an empty NumeroD leaves it "".
            if (controlNumber == "" && Text("NumeroD") != "")
                controlNumber = Text("NumeroD");
        }

        internal string GetAddress1() { return Text("Direc1"); }
        internal string GetAddress2() { return Text("Direc2"); }
        internal string GetPhone() { return Text("Telef"); }
        internal string GetPurchaseOrder() { return Text("OrdenC"); }
        internal string GetRecordCard() { return Text("TaliaFicha"); }
        internal string GetSeller() { return Text("CodVend"); }
        /// <summary>
        /// n is the column suffix: 1 reads Notas1, 3 reads Notas3.
        /// </summary>
        internal string GetFooterLine(int n) { return Text("Notas" + n); }

        internal bool HasAuthorizationDate() { return row["FechaT"] != DBNull.Value; }
        internal DateTime GetAuthorizationDate() { return Date("FechaT"); }
        internal DateTime GetIssueDate() { return Date("FechaE"); }
        internal DateTime GetDueDate() { return Date("FechaV"); }

        internal int GetCreditDays()
        {
            int days;
            // Parses the column's text, so DBNull, "" or text that is not a whole number, such as
            // "30.5", gives 0.
            return int.TryParse(Text("FechaCred"), out days) ? days : 0;
        }

        internal decimal GetTaxAmount() { return Amount("MtoTax"); }
        internal decimal GetGrossTotal() { return Amount("Monto"); }
        internal decimal GetDiscount() { return Amount("Descto1"); }
        internal decimal GetTotal() { return Amount("MtoTotal"); }
        internal decimal GetFixedTax() { return Amount("MONTOIMPFIJO"); }
        internal decimal GetSurcharge() { return Amount("MONTORECARGO"); }
        internal decimal GetTip() { return Amount("CancelTips"); }
        internal decimal GetChange() { return Amount("Cambio"); }
        internal decimal GetCashPayment() { return Amount("CancelE"); }
        internal decimal GetCheckPayment() { return Amount("CancelC"); }
        internal decimal GetCardPayment() { return Amount("CancelT"); }
        internal decimal GetTransferPayment() { return Amount("CancelN"); }
        internal decimal GetOtherPayment() { return Amount("CancelR"); }
        internal decimal GetDebitPayment() { return Amount("CancelD"); }
        internal decimal GetDepositPayment() { return Amount("CancelA"); }
        internal decimal GetForeignPayment() { return Amount("IGTFPago"); }
        internal decimal GetCurrencyPayment() { return Amount("CoronaPago"); }
        internal decimal GetIgtfBase() { return Amount("IGTFBase"); }
        internal decimal GetIgtfAmount() { return Amount("igtfPercent"); }
        internal decimal GetCashAdjustment() { return outstanding; }
        /// <summary>The document's withholding (its RETENCIONES amount), which every driver's SaveReceipt takes.</summary>
        internal decimal GetCurrencyRate() { return Amount("MONTORETIMP"); }
        /// <summary>
        /// True for any non-zero tip, a negative one included.
        /// </summary>
        internal bool ShowsTip() { return GetTip() != 0; }

        internal void SetOutstanding(decimal amount)
        {
            outstanding = amount;
        }
    }

    /// <summary>
    /// Reads one line row that ProcessInputFolder fills (TaxDataTables.CreateLineTable).
    /// </summary>
    class InvoiceLineReader
    {
        private readonly MoneyFormat invoice;
        private readonly DataRow row;

        internal InvoiceLineReader(MoneyFormat invoice, DataRow row)
        {
            this.invoice = invoice;
            this.row = row;
        }

        private decimal Amount(string column)
        {
            return row[column] == DBNull.Value ? 0m : Convert.ToDecimal(row[column]);
        }

        private string Text(string column)
        {
            return row[column] == DBNull.Value ? "" : row[column].ToString();
        }

        internal string GetCode() { return Text("CodItem"); }
        /// <summary>
        /// Raw value, which may be DBNull; IsExempt reads the same column as text.
        /// </summary>
        internal object GetExemptFlag() { return row["EsExento"]; }
        internal decimal GetTaxRate() { return Amount("Tax"); }
        internal decimal GetAmount() { return Amount("TotalItem"); }
        internal decimal GetQuantity() { return Amount("Cantidad"); }
        /// <summary>
        /// Per-unit discount times quantity: Descto 1.50 and Cantidad 4 give 6.00; DBNull in either
        /// column makes it 0.
        /// </summary>
        internal decimal GetDiscount() { return Amount("Descto") * Amount("Cantidad"); }
        internal string GetDescription(int n) { return Text("Descrip" + n); }
        internal decimal GetWeight() { return Amount("CantMayor"); }
        /// <summary>
        /// Unboxes to short, so DEsComp must hold a boxed Int16; any other numeric type throws
        /// InvalidCastException, while DBNull gives 0.
        /// </summary>
        internal short GetDescriptionMode() { return row["DEsComp"] == DBNull.Value ? (short)0 : (short)row["DEsComp"]; }
        internal string GetPrefix() { return Text("Refere"); }
        internal string GetAltPrefix() { return Text("CodMeca"); }
        internal decimal GetUnitCost() { return Amount("Costo"); }
        internal decimal GetDiscountRate() { return Amount("PriceO"); }
        /// <summary>
        /// Only column text exactly "1" counts as true, here and in IsExempt; DBNull, "0" or any
        /// other text gives false.
        /// </summary>
        internal bool IsService() { return Text("EsServ") == "1"; }
        internal bool IsExempt() { return Text("EsExento") == "1"; }
        internal decimal GetFixedTax() { return Amount("MONTOIMPFIJO"); }
        internal decimal GetFixedTaxPercent() { return Amount("PORCENTAJEFIJO"); }
    }

    /// <summary>
    /// Serial number printed under the item at position Count.
    /// </summary>
    class AssetRecord
    {
        internal int Count;
        /// <summary>
        /// Starts as "" rather than null, so a record without a serial still reads as an empty
        /// string.
        /// </summary>
        internal string Serial = "";
    }
}
