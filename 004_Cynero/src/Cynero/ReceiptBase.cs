/*
 * Provides an abstract base for receipt printing: each instance holds one receipt's state in
 * fields, and subclasses supply the device operations as abstract members. Text reaches the device
 * in two ways. AddFooterLine queues lines in BodyLines or FooterLines, and FlushBody and
 * FlushFooter later print and clear them through PrintLine. The layout helpers (PrintPair,
 * PrintCentered, PrintAmountLine, PrintItemWithDiscount) fit text to
 * Norletia.ConfigForm.GetLineWidth() and print at once. Static fields are shared by every
 * instance.
 */
using System;
using System.Collections.Generic;

namespace Cynero
{
    abstract class ReceiptBase : Iris.InvoicePrintService
    {
        /// <summary>
        /// Static, so a value set here applies to every receipt instance, not just the current one.
        /// </summary>
        internal static string CurrencySymbol = "";
        internal static string DateFormat = "";
        internal static string LanguageCode = "";
        internal bool IsPrintingEnabled = false;
        internal string Title = "";
        internal string Sequence = "0";
        internal string Serial = "";
        internal string Code = "";
        internal string Reference = "";
        internal string Description = "";
        internal DateTime CreatedAt = DateTime.Now;
        internal string Memo = "";
        internal bool HasPendingLines = false;
        internal bool IsDuplicate = false;
        internal bool IsReprint = false;
        internal bool IsTaxIncluded = false;
        internal bool IsActive2 = true;
        internal bool IsVisible = true;
        internal bool IsCancelled = false;
        internal bool IsCredit = false;
        internal bool IsPaid = false;
        internal bool HasDiscount = false;
        internal bool IsRefund = false;
        internal bool IsElectronic = false;
        internal bool IsPrinted = false;
        internal bool IsVoid = false;
        /// <summary>
        /// Stays null until assigned elsewhere; code reading it must handle the null case.
        /// </summary>
        internal static Dictionary<string, FenviNia.PriceItem> TaxCache = null;
        internal DateTime IssueDate;
        internal PrinterOption Customer;
        internal bool IsSimplified = false;
        internal bool IsTipIncluded = false;
        internal decimal Subtotal = 0;
        internal decimal Total = 0;
        internal bool IsRounded = false;
        internal bool IsLocked = false;
        internal string Cashier = "";
        internal string Terminal = "";
        internal string Station = "";
        internal string Operator = "";
        internal string Branch = "";
        internal bool IsPreview = false;
        internal bool IsCopy = false;
        internal bool IsOffline = false;
        internal bool IsTaxExempt = false;
        internal decimal TaxAmount = 0;
        internal decimal TipAmount = 0;
        internal decimal DiscountAmount = 0;
        internal decimal ChangeAmount = 0;
        internal decimal AmountPaid = 0;
        internal decimal ItemTotal = 0;
        internal decimal ServiceCharge = 0;
        internal decimal BaseAmount = 0;
        internal decimal TaxRate = 0;
        internal bool IsDirty = false;
        internal bool IsLoaded = false;
        internal bool HasBodyLines = false;
        internal string Header = "";
        internal bool IsHeaderPrinted = false;
        internal string Footer = "";
        internal bool IsSaved = false;
        /// <summary>
        /// Lines queued by AddFooterLine, held until FlushBody prints and clears them.
        /// </summary>
        internal List<string> BodyLines = new List<string>();
        /// <summary>
        /// Once set by a "&lt;footer/&gt;" marker it stays true; FlushFooter does not reset it.
        /// </summary>
        internal bool HasFooterLine = false;
        internal bool PricesIncludeTax = false;
        // QR (consultation) text of an electronic document, as the service handed it back.
        internal string AuthorizationCode = "";
        internal List<string> FooterLines = new List<string>();
        internal string ClientName = "";
        internal string ClientId = "";
        internal string ClientTaxId = "";
        internal TaxAccumulator Settings;
        /// <summary>
        /// Returns false only when all four hold: the receipt is not simplified, the current
        /// country is Venezuela, the enableVenValues flag is off, and IsLegacyMode is on.
        /// PrintAmountLine prints the label without its amount when this is false.
        /// </summary>
        internal bool ShouldShowValues()
        {
            if (IsSimplified || Norletia.Country.GetCurrentCountry() != Norletia.Country.Venezuela || Norletia.ConfigForm.IsFlagSet("enableVenValues") || !Iris.InvoicePrintService.IsLegacyMode)
                return true;
            return false;
        }

        internal bool IsInvoiceTipEnabled()
        {
            // Both conditions must hold: the country must be Nicaragua and the
            // configPropinaFactura flag must be set.
            return Norletia.Country.GetCurrentCountry() == Norletia.Country.Nicaragua && Norletia.ConfigForm.IsFlagSet("configPropinaFactura");
        }

        /// <summary>
        /// Members with no explicit value take the previous value plus one, and aliases reuse their
        /// kind's value. Header through Payment are 0 to 8 and Cash is 9; Check is 10 because the
        /// alias just before it equals Cash. The sequence runs on to NoPayment at 21. Since aliases
        /// share a value, parsing any alias name gives the primary kind. ToString on such a value
        /// is not guaranteed to return the primary name.
        /// </summary>
        internal enum LineKind
        {
            Header,
            Body,
            Footer,
            Total,
            Tax,
            Discount,
            Tip,
            Change,
            Payment,
            // Payment kinds; drivers name the same kind differently (each alias placed by the code or
            // label the driver gives it).
            Cash, Efectivo = Cash, i_Cash = Cash, cash = Cash, Efe = Cash, EF = Cash, Din = Cash, CA = Cash, cp_TarCre = Cash,
            Check, Cheques = Check, Cheque = Check, cheque = Check, i_Card = Check, cp_Transf = Check, Che = Check, CH = Check, CD = Check,
            Card, CreditCard = Card, TarjetaCredito = Card, cp_TarDeb = Card, i_Check = Card, card = Card, TC = Card, CR = Card, Credito = Card,
            Debit, DebitCard = Debit, TarjetaDebito = Debit, cp_Credito = Debit, TD = Debit, Debito = Debit, debit = Debit,
            Transfer, Transferencia = Transfer, i_Transfer = Transfer, cp_Cheque = Transfer, Divisas = Transfer, ED = Transfer,
            Deposit, Abonos = Deposit, cp_Abono = Deposit, Account_deposit = Deposit, AP = Deposit, AddPago = Deposit,
            Foreign, ForeignCurrency = Foreign, i_FirstMP = Foreign,
            Credit, OnAccount = Credit, cp_PosDebito = Credit, PagoMovil = Credit, CxC = Credit, credit = Credit, Cue = Credit, Cre = Credit,
            Other, Oth = Other, OT = Other, i_Ticket = Other, cp_PosCredito = Other, PagosElectronicos = Other, ValesDigitales = Other, GiftCard = Other, Puntos = Other, Food_bonus = Other, WeChat = Other, AlipayI = Other, Rap = Other, lease = Other, Documento_de_Donacion = Other,
            Credit_note, Nota_de_Credito = Credit_note, NCr = Credit_note,
            // Kinds some providers tell apart from the ones above.
            Voucher, P2P, NoPayment
        }
        /// <summary>
        /// Turns a rate into an index with FindRateIndex, then hands it to the subclass's
        /// GetRateLabel.
        /// </summary>
        internal string FormatRate(decimal rate)
        {
            return GetRateLabel(FindRateIndex(rate));
        }

        /// <summary>
        /// The index is the rate's position in TaxRates. A rate of 0 always yields 0 without a
        /// notice, even when 0 is not in the list. Any other rate that is missing shows a notice
        /// and also yields 0, so GetRateLabel(0) gets both cases.
        /// </summary>
        internal int FindRateIndex(decimal rate)
        {
            int index = Inventory.TaxDataTables.TaxRates.IndexOf(rate);
            if (rate == 0)
            {
                return 0;
            }
            if (index < 0)
            {
                FenviNia.AppHelper.ShowNotification("Tasa inválida: " + rate, true);
                return 0;
            }
            return index;
        }
        internal void FlushBody()
        {
            foreach (string line in BodyLines)
            {
                if (line != "") PrintLine(line);
            }
            BodyLines.Clear();
            HasBodyLines = false;
        }
        internal void FlushFooter()
        {
            FenviNia.AppHelper.WriteLog("Entrada a footer, " + FooterLines.Count);
            foreach (string line in FooterLines)
            {
                if (line != "") PrintLine(line);
            }
            FooterLines.Clear();
        }
        internal void AddFooterLine(string label, string value, bool toFooter)
        {
            if (value == "N/A")
            {
                value = "";
            }
            if (!Norletia.ConfigForm.IsFlagSet("addLabels"))
            {
                label = "";
            }
            if (value != "" && label != "")
            {
                value = label + ": " + value;
            }
            string original = value;
            // The "<footer/>" marker may appear anywhere in the value. It is stripped, and its
            // presence forces footer routing and sets HasFooterLine.
            value = value.Replace("<footer/>", "");
            if (value != original)
            {
                toFooter = true;
                HasFooterLine = true;
            }
            string[] parts = FenviNia.AppHelper.SplitNonEmpty(value, "");
            // toFooter alone is not enough: lines go to FooterLines only once HasFooterLine is
            // true, otherwise they go to BodyLines.
            if (toFooter && HasFooterLine)
            {
                foreach (string part in parts)
                {
                    FooterLines.Add(part);
                }
            }
            else
                foreach (string part in parts)
                {
                    BodyLines.Add(part);
                }
            // Set even when the parts went to the footer or the value was empty.
            HasBodyLines = true;
        }
        internal void PrintPair(string left, string right)
        {
            int width = Norletia.ConfigForm.GetLineWidth();
            // Example: with width 32, "TOTAL" and "12.50" give a gap of 22. If the two texts
            // together reach or pass the width, they are joined with no space, and the line may
            // exceed the width.
            int gap = width - (left.Length + right.Length);
            string padding = gap < 1 ? "" : new string(' ', gap);
            PrintRawLine(left + padding + right);
        }
        internal void PrintCentered(string text)
        {
            // Each chunk is at most one line width long. The left offset is half the free space,
            // rounded down: width 40 with a 25-character chunk leaves 15, so the offset is 7. A
            // chunk that fills the line prints unpadded. Output goes through PrintRawLine, not
            // PrintLine.
            List<string> chunks = FenviNia.AppHelper.ChunkString(text, Norletia.ConfigForm.GetLineWidth());
            int space, offset;
            foreach (string chunk in chunks)
            {
                space = Norletia.ConfigForm.GetLineWidth() - chunk.Length;
                if (space < 1)
                {
                    PrintRawLine(chunk);
                    continue;
                }
                offset = (int)(space / 2);
                PrintRawLine(new string(' ', offset) + chunk);
            }
        }
        internal void PrintAmountLine(string label, string symbol, decimal amount)
        {
            // A null symbol defaults to "B/."; an empty symbol selects the layout without a symbol
            // column.
            if (symbol == null)
            {
                symbol = "B/.";
            }
            string amountText = "";
            if (symbol == "%")
            {
                // A percentage is rounded away from zero to a whole number and followed by " % ".
                // The symbol is then cleared, so the line uses the layout without a symbol.
                amountText = ((int)FenviNia.AppHelper.RoundAwayFromZeroTo(amount, 0)).ToString() + " % ";
                symbol = "";
            } 
            else
                amountText = !Norletia.ConfigForm.IsFlagSet("useCommaThousand") ? Iris.InvoicePrintService.FormatCursor(amount) : amount.ToString("N2", new System.Globalization.CultureInfo("en-US"));
            int labelWidth;
            if (symbol != "")
            {
                // The 14 columns are a 4-wide symbol plus an amount cut to 10 characters. With
                // width 40, the label is padded to 26. PadRight never shortens a longer label, so
                // such a line overruns.
                labelWidth = Norletia.ConfigForm.GetLineWidth() - 14;
                if (labelWidth < 1)
                {
                    labelWidth = 1;
                }
                PrintLine(label.PadRight(labelWidth, ' ') + (ShouldShowValues() ? symbol.PadLeft(4, ' ') + Iris.InvoicePrintService.TruncateText(amountText, 10) : ""));
                return;
            }
            // Without a symbol, only the 10-character amount column is reserved after the label.
            int plainWidth = Norletia.ConfigForm.GetLineWidth() - 10;
            if (plainWidth < 1)
            {
                plainWidth = 1;
            }
            PrintLine(label.PadRight(plainWidth, ' ') + (ShouldShowValues() ? Iris.InvoicePrintService.TruncateText(amountText, 10) : ""));
        }
        /// <summary>
        /// Formats the amount, then cuts it to the given column width.
        /// </summary>
        private string FormatAmount(decimal amount, int width)
        {
            return Iris.InvoicePrintService.TruncateText(Iris.InvoicePrintService.FormatCursor(amount), width);
        }
        /// <summary>
        /// Builds two blank lines of full width. The description fills columns 0 to width-9 and
        /// wraps once onto the second line; any text past that is dropped. The price fills the last
        /// 8 columns of the first line. With width 40, the price sits at columns 32 to 39.
        /// </summary>
        internal void PrintItemWithDiscount(string description, decimal price, decimal discount)
        {
            int width = Norletia.ConfigForm.GetLineWidth();
            List<string> lines = new List<string>();
            // Every "(E)" is removed from the description before layout.
            string cleaned = description.Replace("(E)", "");
            int i;
            for (i = 1; i <= 2; i++)
            {
                lines.Add(new string(' ', width));
            }
            int amountWidth = 8;
            int amountColumn = width - amountWidth;
            int margin = 0;
            if (cleaned != description)
            {
                description = cleaned;
            }
            FillColumn(lines, 0, description, amountColumn - margin);
            lines[0] = OverlayText(lines[0], amountColumn, FormatAmount(price, amountWidth), amountWidth);
            if (discount > 0)
            {
                string discountLabel = " DESCUENTO:";
                // The 11-character label ends just before the amount column, at columns 21 to 31
                // when the width is 40. It overwrites any wrapped description there. The discount
                // is then printed as a negative amount.
                lines[1] = OverlayText(lines[1], amountColumn - discountLabel.Length, discountLabel, discountLabel.Length);
                lines[1] = OverlayText(lines[1], amountColumn, FormatAmount(-discount, amountWidth), amountWidth);
            }
            PrintLines(lines);
        }
        internal void PrintLines(List<string> lines)
        {
            foreach (string line in lines)
            {
                if (line.Trim() != "")
                {
                    PrintLine(line);
                }
            }
        }
        internal void FillColumn(List<string> lines, int column, string text, int length)
        {
            string rest;
            lines[0] = OverlayText(lines[0], column, text, length, out rest);
            if (rest != "")
            {
                lines[1] = OverlayText(lines[1], column, rest, length);
            }
        }
        internal string OverlayText(string line, int start, string text, int length)
        {
            string rest;
            return OverlayText(line, start, text, length, out rest);
        }
        internal string OverlayText(string line, int start, string text, int length, out string rest)
        {
            string result = "";
            rest = text ?? "";
            if (length > text.Length)
            {
                length = text.Length;
            }
            for (int i = 0; i < line.Length; i++)
            {
                if (i >= start && i < start + length)
                {
                    result += text[i - start];
                    rest = rest.Remove(0, 1);
                    continue;
                }
                result += line[i];
            }
            return result;
        }
        /// <summary>
        /// Device-specific operations supplied by each subclass. The helpers above rely on
        /// PrintLine, PrintRawLine and GetRateLabel.
        /// </summary>
        internal abstract bool IsValidCode(string code);
        internal abstract string ReadInput();
        internal abstract void PrintHeader();
        internal abstract string GetRateLabel(int index);
        internal abstract void OpenCashDrawer();
        internal abstract bool SaveReceipt(string p0, string p1, string p2, string p3, DateTime p4, string p5, string p6, string p7, bool p8, bool p9, PrinterStatus p10, decimal p11);
        /// <summary>
        /// Used by the flush methods, PrintAmountLine and PrintLines, so queued and laid-out text
        /// all reach the device through it.
        /// </summary>
        internal abstract void PrintLine(string text);
        internal abstract bool PrintTicket(string p0, string[] p1, List<string> p2, decimal p3, decimal p4, decimal p5, string p6, decimal p7, decimal p8, decimal p9, bool p10, bool p11, decimal p12, decimal p13, string p14);
        internal abstract bool TryAddField(LineKind kind, string text, decimal amount);
        internal abstract bool IsValidRate(decimal rate);
        internal abstract bool HasPaper();
        internal abstract string ToPrintableText(string text);
        internal abstract void CutPaper();
        /// <summary>
        /// Used by PrintPair and PrintCentered, which do their own padding before calling it.
        /// </summary>
        internal abstract void PrintRawLine(string text);
        internal abstract void OpenDrawer();
        internal abstract bool IsPrinterReady();
        internal abstract bool IsOnline();
        internal abstract bool PrintZReport();
        internal abstract bool CanPrintTip();
        internal abstract decimal ComputeTotal(decimal p0, decimal p1, decimal p2, decimal p3, decimal p4, decimal p5, decimal p6, bool p7, decimal p8, bool p9, bool p10, decimal p11, decimal p12, decimal p13, decimal p14);
        internal abstract bool PrintCopy(PrinterOption option, string value);
        internal abstract bool HasTaxId();
        internal abstract string GetReceiptNumber();
        internal abstract string GetCashierName();
        internal abstract string GetTerminalId();
        internal abstract int CountItems(PrinterOption option);
        protected ReceiptBase()
        {
        }
    }
}
