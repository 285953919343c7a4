/*
 * Drives one fiscal document from start to finish by building printer command strings and sending
 * them through the abstract SendLine, SendRecord and SendCommand primitives. SaveReceipt opens the
 * document with client data, and for credit and debit notes also the reference. PrintTicket sends
 * each item as an "ITEMS" record, with an optional "ITEMDESCS" discount and follow-up text lines.
 * ComputeTotal closes the item section and records a change adjustment. TryAddField then sends
 * "PAGOS" payment records, the first of which absorbs that adjustment, and IsValidRate completes
 * payment and reads back the document numbers. The per-document counters live in instance fields,
 * while rescue mode relies on static fields and the command cache in TfhkaPrinter.
 */
using System;
using System.IO;
using KApplications;
using TfhkaNet.IF;
using System.Collections.Generic;
using Iris;
using FenviNia;
namespace Cynero {
    abstract class FiscalPrinterBase : ReceiptBase {
        internal const bool EnableLogging = true;
        internal bool AutoCut = false;
        internal bool PrintHeader2 = false;
        internal bool UseExtendedFormat = false;
        internal bool WideFields = false;
        internal bool RescueMode = false;
        internal string PrefixCommand;
        internal string PrefixText;
        internal string PrefixAlt;
        internal string PrefixCode;
        internal bool RestoreResult = false;
        internal bool HasPendingPayment = false;
        internal bool EncodeText = false;
        internal bool HasItems = false;
        internal bool ScaleTenfold = false;
        internal bool PrinterUnregistered = false;
        /// <summary>
        /// Digit used by PrintLine for numbered lines. SaveReceipt sets it to 1, and PrintLine
        /// wraps it from 9 back to 0.
        /// </summary>
        int lineNumber = 0;
        internal bool UseLongPrice = false;
        internal bool ExtendedDescription = false;
        // PrintLine sends numbered lines (PrefixAlt + digit + text) instead of "@" comments.
        internal bool NumberedLines = false;
        internal int ItemCounter = 0;
        /// <summary>
        /// Difference between the caller's total and the printer's pending total, computed in
        /// ComputeTotal. TryAddField subtracts it from the next payment and then zeroes it, so only
        /// one payment absorbs it.
        /// </summary>
        decimal changeAdjustment = 0;
        internal bool ZeroChange = false;
        /// <summary>
        /// Printer payment codes keyed by payment kind. The kind-to-code mapping is done in
        /// TryAddField and does not follow these names one to one.
        /// </summary>
        internal short PaymentCodeDefault = 0, PaymentCodeMobile = 0, PaymentCodeCash = 0, PaymentCodeCard = 0, PaymentCodeCheck = 0, PaymentCodeTransfer = 0, PaymentCodeCredit = 0, PaymentCodeVoucher = 0;
        decimal paidTotal = 0;
        /// <summary>
        /// Record index for "PAGOS" entries, raised once per TryAddField call, so each payment gets
        /// its own rescue cache key.
        /// </summary>
        int paymentCounter = 0;
        /// <summary>
        /// The last payment's kind and label are kept so that IsValidRate can resend a 0.01 payment
        /// of the same kind.
        /// </summary>
        LineKind lastPaymentKind = 0;
        string lastPaymentLabel = "";
        /// <summary>
        /// Result returned by IsValidRate. TryAddField clears it when a payment fails before any
        /// payment has been counted as sent, unless that payment is the 0.01 pending one.
        /// </summary>
        bool paymentsAccepted = true;
        int paymentsSent = 0;
        /// <summary>
        /// ExtraPrefix and SuffixCommand wrap the opening lines in SaveReceipt. PendingCommand is
        /// sent once, before the next item. SavedResult holds the documentId, which replaces
        /// Sequence when RestoreResult is set. OriginalCorrelative is taken from a "+++" reference.
        /// </summary>
        internal string ExtraPrefix = "", SuffixCommand = "", PendingCommand = "", SavedResult = "", OriginalCorrelative = "";
        /// <summary>
        /// HeaderCommand and FooterCommand are sent at the end by IsValidRate. ModeCode is appended
        /// to the Z report, and the value "0" makes the credit and other item builders fall back to
        /// BuildItemCommand.
        /// </summary>
        internal string HeaderCommand = "", FooterCommand = "", ModeCode = "";
        /// <summary>
        /// DescriptionWidth is the width for item descriptions and "@" lines. SplitWidth is the
        /// chunk size for numbered lines.
        /// </summary>
        internal int DescriptionWidth = 38, SplitWidth = 39;
        internal short PaymentCodeGiftCard = 8;
        /// <summary>
        /// These static fields are shared by every printer instance. CurrentDocument is the rescue
        /// cache key. RescueDone marks a document found already executed. PaymentPending is set
        /// while the 0.01 pending payment is sent and cleared by SaveReceipt.
        /// </summary>
        internal static string CurrentDocument = "";
        internal static bool RescueDone = false;
        internal static bool PaymentPending = false;
        protected FiscalPrinterBase() {
        }
        /// <summary>
        /// These primitives are supplied by the concrete printer class, and every command built
        /// below leaves through one of them.
        /// </summary>
        internal abstract bool SendCommand(string p0);
        internal abstract void SendCommandWithMode(string p0, PrinterOption p1, bool p2);
        internal abstract string GetField(PrinterCommand p0);
        internal abstract void ResetState();
        internal abstract bool SendRecord(string p0, int p1, string p2);
        internal abstract bool SendLine(string p0);
        internal abstract void Release();
        internal abstract bool IsPrinterReady2();
        internal abstract decimal GetPendingTotal();
        /// <summary>
        /// One row from GetPaymentAltInfos: a rounded payment amount and the numeric alternate code
        /// of its instrument.
        /// </summary>
        internal struct PaymentAltInfo {
            public decimal moneys;
            public int altCode;
        }
        /// <summary>
        /// Maps an offset to the character with code 32 + offset, so 0 gives a space, 1 gives "!"
        /// and 2 gives '"'.
        /// </summary>
        internal override string GetRateLabel(int offset) {
            return ((char)(32 + offset)).ToString();
        }
        /// <summary>
        /// HasCachedCommands is called only for its side effect of setting the cache path, which
        /// ClearCommandCache needs before it can delete the file. The method then sends "7".
        /// SaveReceipt uses it before retrying a failed client line.
        /// </summary>
        internal override bool CanPrintTip() {
            TfhkaPrinter.HasCachedCommands();
            TfhkaPrinter.ClearCommandCache();
            return SendLine("7");
        }
        internal override bool HasPaper() {
            // BuildStartCommand("") produces "800".
            bool sent = SendLine(BuildStartCommand(""));
            return sent;
        }
        internal override void PrintRawLine(string text) {
            SendLine(BuildStartCommandStar(text));
            return;
        }
        /// <summary>
        /// BuildZeroCommand ignores its argument and always returns the same fixed command.
        /// </summary>
        internal override void OpenDrawer() {
            SendLine(BuildZeroCommand(""));
            return;
        }
        internal override bool IsValidCode(string port) {
            // The string is treated as a port: SendCommand connects to it, and in rescue mode also
            // checks the terminal id.
            return SendCommand(port);
        }
        internal override string GetTerminalId() {
            return GetField(PrinterCommand.TerminalId);
        }
        /// <summary>
        /// A space is inserted only when the argument is non-empty. With PrefixCommand "P", ("123",
        /// "Main St") gives "P123 Main St", and ("123", "") gives "P123".
        /// </summary>
        internal string BuildCommand(string command, string argument) {
            return PrefixCommand + command + ((argument == "") ? "" : " ") + argument;
        }
        internal string WrapCode(string text) {
            return PrefixCode + text;
        }
        /// <summary>
        /// Has the side effect of setting IsPrinted. When EncodeText is on, the text first passes
        /// through NormalizeDateText with a width of 39.
        /// </summary>
        internal string WrapText(string text) {
            IsPrinted = true;
            if (EncodeText) {
                text = Iris.InvoicePrintService.NormalizeDateText(text, 39);
            }
            return PrefixText + text;
        }
        internal string FormatField(string number, string text) {
            return PrefixAlt + number + text;
        }
        internal string BuildStartCommand(string text) {
            return "800" + text;
        }
        internal string BuildStartCommandStar(string text) {
            return "80*" + text;
        }
        internal string BuildZeroCommand(string text) {
            // The text argument is ignored.
            return "810,,,,,,,,,,";
        }
        /// <summary>
        /// Comment line in "@" form, limited to DescriptionWidth through NormalizeDateText.
        /// </summary>
        internal string WrapAlt(string text) {
            return "@" + Iris.InvoicePrintService.NormalizeDateText(text, DescriptionWidth);
        }
        internal string GetCloseCode() {
            return "3";
        }
        /// <summary>
        /// In extended format, price must be an integer string in hundredths and quantity an
        /// integer string in thousandths, or int.Parse throws. For example, price "12345", quantity
        /// "2500" and rate index 1 give "GF+1123,45||2,500||" followed by the untrimmed
        /// description. Otherwise the command is FormatRate(rate), then the price and quantity
        /// fitted to 10/8 or, with WideFields, 16/17, then an optional |code| of up to 12
        /// characters, then the description at DescriptionWidth or 170.
        /// </summary>
        internal string BuildItemCommand(decimal rate, string price, string quantity, string description, string code) {
            if (UseExtendedFormat) {
                int priceValue = int.Parse(price);
                int quantityValue = int.Parse(quantity);
                int rateIndex = FindRateIndex(rate);
                string rateText = rateIndex.ToString();
                return "GF+" + rateText + priceValue / 100 + "," + Iris.InvoicePrintService.FitText((priceValue % 100).ToString(), 2) + "||" + quantityValue / 1000 + "," + Iris.InvoicePrintService.FitText((quantityValue % 1000).ToString(), 3) + "||" + description;
            }
            // Trimming happens only on the non-extended path, because the extended branch has
            // already returned.
            description = description.Trim();
            string command = FormatRate(rate);
            command += Iris.InvoicePrintService.FitText(TrimDecimals(price), (WideFields) ? 16 : 10);
            command += Iris.InvoicePrintService.FitText(quantity, (WideFields) ? 17 : 8);
            if ((code != "")) {
                command += "|" + Iris.InvoicePrintService.NormalizeDateText(code, 12) + "|";
            }
            command += Iris.InvoicePrintService.NormalizeDateText(description, (ExtendedDescription) ? 170 : DescriptionWidth);
            return command;
        }
        /// <summary>
        /// Credit-note variant, chosen by PrintTicket when Customer is cp_Acr. The extended form
        /// uses "GC+" instead of "GF+".
        /// </summary>
        internal string BuildItemCommandC(decimal rate, string price, string quantity, string description, string code) {
            if (UseExtendedFormat) {
                int priceValue = int.Parse(price);
                int quantityValue = int.Parse(quantity);
                int rateIndex = FindRateIndex(rate);
                string rateText = rateIndex.ToString();
                return "GC+" + rateText + priceValue / 100 + "," + Iris.InvoicePrintService.FitText((priceValue % 100).ToString(), 2) + "||" + quantityValue / 1000 + "," + Iris.InvoicePrintService.FitText((quantityValue % 1000).ToString(), 3) + "||" + description;
            }
            description = description.Trim();
            // A ModeCode of "0" gives the invoice layout with FormatRate. Any other value gives
            // "d" followed by the numeric rate index.
            if (ModeCode == "0") {
                return BuildItemCommand(rate, price, quantity, description, code);
            }
            string command = FindRateIndex(rate).ToString();
            command = "d" + command;
            command += Iris.InvoicePrintService.FitText(TrimDecimals(price), (WideFields) ? 16 : 10);
            command += Iris.InvoicePrintService.FitText(quantity, (WideFields) ? 17 : 8);
            if ((code != "")) {
                command += "|" + Iris.InvoicePrintService.NormalizeDateText(code, 12) + "|";
            }
            command += Iris.InvoicePrintService.NormalizeDateText(description, (ExtendedDescription) ? 170 : DescriptionWidth);
            return command;
        }
        /// <summary>
        /// Used by PrintTicket for every document type other than invoices and credit notes. The
        /// extended branch emits the same "GC+" form as BuildItemCommandC. In the short form, the
        /// prefix is a backtick followed by the rate index.
        /// </summary>
        internal string BuildItemCommandBacktick(decimal rate, string price, string quantity, string description, string code) {
            if (UseExtendedFormat) {
                int priceValue = int.Parse(price);
                int quantityValue = int.Parse(quantity);
                int rateIndex = FindRateIndex(rate);
                string rateText = rateIndex.ToString();
                return "GC+" + rateText + priceValue / 100 + "," + Iris.InvoicePrintService.FitText((priceValue % 100).ToString(), 2) + "||" + quantityValue / 1000 + "," + Iris.InvoicePrintService.FitText((quantityValue % 1000).ToString(), 3) + "||" + description;
            }
            description = description.Trim();
            if (ModeCode == "0") {
                return BuildItemCommand(rate, price, quantity, description, code);
            }
            string command = FindRateIndex(rate).ToString();
            command = "`" + command;
            command += Iris.InvoicePrintService.FitText(TrimDecimals(price), (WideFields) ? 16 : 10);
            command += Iris.InvoicePrintService.FitText(quantity, (WideFields) ? 17 : 8);
            if ((code != "")) {
                command += "|" + Iris.InvoicePrintService.NormalizeDateText(code, 12) + "|";
            }
            command += Iris.InvoicePrintService.NormalizeDateText(description, (ExtendedDescription) ? 170 : DescriptionWidth);
            return command;
        }
        /// <summary>
        /// Builds a "q" adjustment line: "*" plus a trailing "0" when isPercent, otherwise "-". For
        /// example, ("500", false) gives "q-" plus "500" fitted to 9, or to 17 with WideFields.
        /// PrintTicket always passes false. ComputeTotal passes ScaleTenfold.
        /// </summary>
        internal string BuildQuantity(string amount, bool isPercent) {
            string command = "q" + ((isPercent) ? "*" : "-");
            command += Iris.InvoicePrintService.FitText(TrimDecimals(amount) + ((isPercent) ? "0" : ""), (WideFields) ? 17 : 9);
            return command;
        }
        /// <summary>
        /// Concatenates type, code and amount, with the amount fitted to 12, or to 17 when
        /// WideFields or UseExtendedFormat is on. TryAddField passes type "2" and a two-digit code.
        /// </summary>
        internal string BuildPaymentPartial(string type, string code, string amount) {
            AppHelper.WriteLog("valor_de_pago parcial turbo:  " + amount);
            amount = Iris.InvoicePrintService.FitText(TrimDecimals(amount), (WideFields || UseExtendedFormat) ? 17 : 12);
            string command = type + code + amount;
            AppHelper.WriteLog("valor_de_pago parcial mas tests:  " + command);
            return command;
        }
        /// <summary>
        /// When the configDeactDec12 flag is set, the value is passed through NormalizeDateText
        /// with its length minus 2. Otherwise it is returned unchanged.
        /// </summary>
        string TrimDecimals(string value) {
            if (Norletia.ConfigForm.IsFlagSet("configDeactDec12")) {
                return Iris.InvoicePrintService.NormalizeDateText(value, value.Length - 2);
            } else {
                return value;
            }
        }
        /// <summary>
        /// Opens a document. The return value is the result of the last opening line sent, or true
        /// when rescue mode finds the document already done or resumes it from the cache.
        /// </summary>
        internal override bool SaveReceipt(string clientName, string clientId, string clientAddress, string reference, DateTime invoiceDate, string printerSerial, string documentId, string extra, bool isCopy, bool keepOpen, PrinterStatus status, decimal amount) {
            // Clears the flag left by the previous document's pending payment, so that payment
            // failures in this document can again clear paymentsAccepted.
            PaymentPending = false;
            AppHelper.WriteLog("CODD: " + IsPrinterReady2());
            if ((RescueMode)) {
                // When no resumable cache exists, LoadDocumentCache returns false if
                // CurrentDocument already appears in the cache file. In that case the numbers are
                // read back and true is returned without opening a new document. Otherwise the
                // stale result file is deleted. Either way, LoadDocumentCache deletes the cache
                // file.
                if (!HasPendingRescue()) {
                    if (!TfhkaPrinter.LoadDocumentCache(CurrentDocument, int.Parse(GetField(PrinterCommand.ItemCount)), int.Parse(GetField(PrinterCommand.PaymentCount)))) {
                        ReadDocumentNumbers();
                        RescueDone = true;
                        return true;
                    } else {
                        AppHelper.DeleteFileIfExists(AppHelper.AppDirectory + "\\Txt\\NULLResult");
                    }
                }
                string terminalId = GetField(PrinterCommand.TerminalId);
                // A non-empty DateFormat that differs from the printer's terminal id aborts the
                // document. PrinterUnregistered then makes ReadInput report the printer as
                // unregistered.
                if ((DateFormat != "" && DateFormat != terminalId)) {
                    PrinterUnregistered = true;
                    return false;
                }
            }
            IsActive2 = !Norletia.ConfigForm.IsFlagSet("configDoZeroes");
            if ((isCopy)) {
                PrintHeader();
            }
            SavedResult = documentId;
            ResetState();
            SendCommandWithMode(documentId, Customer, keepOpen);
            bool sent;
            if ((ExtraPrefix != "")) {
                // This result is overwritten by the client line, so a failed ExtraPrefix does not
                // affect the return value.
                sent = SendLine(ExtraPrefix);
            }
            // An empty client id is sent as ".". Outside rescue mode, a failed send triggers
            // CanPrintTip, which clears the cache and sends "7", followed by one retry of the same
            // line.
            sent = SendLine(BuildCommand((clientId == "") ? "." : clientId, clientAddress));
            if (!RescueMode && !sent) {
                CanPrintTip();
                sent = SendLine(BuildCommand((clientId == "") ? "." : clientId, clientAddress));
            }
            sent = SendLine(WrapText((clientName == "") ? "." : clientName));
            // Credit and debit notes need a reference, which defaults to "00000". A reference such
            // as "123+++456" yields reference "123" and OriginalCorrelative "456". The split must
            // produce a second part, or parts[1] throws.
            if (Customer == PrinterOption.cp_Acr || Customer == PrinterOption.cp_Deb) {
                if ((reference == "")) {
                    reference = "00000";
                }
                if (reference.Contains("+++")) {
                    string[] parts = AppHelper.SplitNonEmpty(reference, "+++");
                    reference = parts[0];
                    OriginalCorrelative = parts[1];
                }
                sent = SendLine(WrapCode(reference));
                // When PrefixAlt starts with 'i', the invoice date (dd/MM/yyyy) and the printer
                // serial (defaulting to "00000") are sent as extra lines.
                if (PrefixAlt[0] == 'i') {
                    sent = SendLine("iD*" + invoiceDate.ToString("dd/MM/yyyy"));
                    if ((printerSerial == "")) {
                        printerSerial = "00000";
                    }
                    sent = SendLine("iI*" + printerSerial);
                }
            }
            if ((SuffixCommand != "")) {
                sent = SendLine(SuffixCommand);
            }
            // Numbered comment lines in this document start at digit 1.
            lineNumber = 1;
            if ((RescueMode)) {
                ReadDocumentNumbers();
            }
            if ((OriginalCorrelative != "")) {
                PrintLine("Correlativo Original: " + OriginalCorrelative);
            }
            AppHelper.WriteLog("CODq: " + IsPrinterReady2());
            // Resuming a cached document: the cache lines are loaded into memory, so that
            // SendRecord skips commands already executed, and true is returned whatever the sends
            // returned.
            if ((RescueMode && HasPendingRescue())) {
                AppHelper.WriteLog("DELTA: Se entró al modo de rescate");
                TfhkaPrinter.LoadDocumentCache(CurrentDocument, int.Parse(GetField(PrinterCommand.ItemCount)), int.Parse(GetField(PrinterCommand.PaymentCount)));
                return true;
            }
            return sent;
        }
        /// <summary>
        /// Reads the last invoice, debit note or credit note number into Sequence, depending on
        /// Customer. A null Serial or Code becomes "". When the result file is enabled,
        /// "Sequence;terminalId;Serial" is written to Txt\NULLResult.
        /// </summary>
        void ReadDocumentNumbers() {
            if ((Customer == PrinterOption.cp_Fac)) {
                Sequence = GetField(PrinterCommand.LastInvoice);
            }
            if ((Customer == PrinterOption.cp_Deb)) {
                Sequence = GetField(PrinterCommand.LastDebitNote);
            }
            if ((Customer == PrinterOption.cp_Acr)) {
                Sequence = GetField(PrinterCommand.LastCreditNote);
            }
            Serial = GetField(PrinterCommand.Serial) ?? "";
            string terminalId = GetField(PrinterCommand.TerminalId);
            if (Norletia.ConfigForm.IsResultFileEnabled()) {
                File.WriteAllText(AppHelper.AppDirectory + "\\Txt\\NULLResult", Sequence + ";" + terminalId + ";" + Serial);
            }
            Code = GetField(PrinterCommand.Code) ?? "";
        }
        /// <summary>
        /// Requires both the printer to report one of two status codes and the cache file to have
        /// lines. HasCachedCommands also sets the cache path as a side effect.
        /// </summary>
        bool HasPendingRescue() {
            AppHelper.WriteLog("MINE_COND: " + IsPrinterReady2());
            return IsPrinterReady2() && TfhkaPrinter.HasCachedCommands();
        }
        internal override void PrintLine(string text) {
            // The text is split into SplitWidth chunks, each sent with a single digit. Starting at
            // 9 with three chunks, the digits are 9, 0 and 1.
            if (NumberedLines) {
                List<string> lines = AppHelper.ChunkString(text, SplitWidth);
                foreach (string line in lines) {
                    if (lineNumber >= 10) {
                        lineNumber = 0;
                    }
                    SendLine(FormatField(lineNumber.ToString(), line.Trim()));
                    lineNumber++;
                }
            } else {
                SendLine(WrapAlt(text));
            }
        }
        /// <summary>
        /// Sends one item. lines must have at least 10 entries, because indexes 1 to 9 are read.
        /// ItemCounter is raised first and becomes the record index for both the item and its
        /// discount, which keys them in the rescue cache.
        /// </summary>
        internal override bool PrintTicket(string code, string[] lines, List<string> serials, decimal price, decimal discount, decimal quantity, string unit, decimal rate, decimal subtotal, decimal total, bool isExempt, bool isService, decimal extraAmount, decimal taxAmount, string note) {
            ItemCounter++;
            if ((PendingCommand != "")) {
                SendLine(PendingCommand);
                PendingCommand = "";
            }
            string itemCode = "";
            // Unless configSplitCode is set, the code is prefixed to the description. When it is
            // set, the code goes separately into the |code| field.
            if (!Norletia.ConfigForm.IsFlagSet("configSplitCode")) {
                lines[1] = code + ' ' + lines[1];
            } else {
                itemCode = code;
            }
            // Holds the description with the code before any truncation. It is sent whole when
            // ExtendedDescription is on.
            string fullDescription = lines[1];
            string wideText, narrowText;
            // The description is limited to DescriptionWidth for electronic documents and to 35
            // otherwise. The overflow is moved to the front of lines[2]. For example, with width
            // 38, a 45-character description keeps 38 characters and moves 7.
            if (IsElectronic) {
                if (lines[1].Length > DescriptionWidth) {
                    wideText = lines[1];
                    lines[1] = Iris.InvoicePrintService.NormalizeDateText(lines[1], DescriptionWidth);
                    lines[2] = wideText.Replace(lines[1], "") + lines[2];
                }
            } else {
                if (lines[1].Length > 35) {
                    narrowText = lines[1];
                    lines[1] = Iris.InvoicePrintService.NormalizeDateText(lines[1], 35);
                    lines[2] = narrowText.Replace(lines[1], "") + lines[2];
                }
            }
            string[] extraLines = new string[20];
            int extraCount = 0;
            for (int lineIndex = 2; lineIndex <= 9; lineIndex++) {
                if (AppHelper.ToStringSafe(lines[lineIndex]).Length > DescriptionWidth && extraCount <= 18) {
                    string remaining = lines[lineIndex];
                    do {
                        extraLines[extraCount] = remaining;
                        if (extraLines[extraCount].Length > DescriptionWidth) {
                            extraLines[extraCount] = extraLines[extraCount].Substring(0, DescriptionWidth);
                        }
                        extraCount++;
                        remaining = extraLines[extraCount] = remaining.Substring(extraLines[extraCount - 1].Length, remaining.Length - extraLines[extraCount - 1].Length);
                    } while (remaining.Length > DescriptionWidth && extraCount < 19);
                } else {
                    if (extraCount <= 19) {
                        extraLines[extraCount] = lines[lineIndex];
                    }
                }
                extraCount++;
            }
            // This flag turns UseLongPrice off permanently for this instance, not just for this
            // item.
            if (Norletia.ConfigForm.IsFlagSet("configDeactDec")) {
                UseLongPrice = false;
            }
            bool ok;
            string quantityText = UseLongPrice ? Iris.InvoicePrintService.FormatAmount(quantity) : Iris.InvoicePrintService.FormatCurrency(quantity);
            // A negative quantity gets a "-" added in front of the formatted text.
            if (quantity < 0) {
                quantityText = "-" + quantityText;
            }
            List<string> descriptionParts = null;
            // Splits the description into 40-character chunks and keeps the first in lines[1]. The
            // builder then receives fullDescription, and the follow-up lines below are printed
            // only when ExtendedDescription is off.
            if ((ExtendedDescription)) {
                AppHelper.WriteLog("es extended");
                descriptionParts = AppHelper.ChunkString(lines[1], 40);
                lines[1] = descriptionParts[0];
                descriptionParts[0] = "";
            }
            AppHelper.WriteLog("A este punto " + lines[1] + lines[1].Length);
            // The builder is chosen by document type. The price is rounded away from zero: to 4
            // decimals with configDeactPrice4, to 3 with configDeactPrice, otherwise to 2, so
            // 2.345 becomes 2.35.
            if ((Customer == PrinterOption.cp_Fac)) {
                ok = SendRecord("ITEMS", ItemCounter, BuildItemCommand(rate, Norletia.ConfigForm.IsFlagSet("configDeactPrice4") ? Iris.InvoicePrintService.FormatAmountPlain(AppHelper.RoundAwayFromZeroTo(price, 4)) : Norletia.ConfigForm.IsFlagSet("configDeactPrice") ? Iris.InvoicePrintService.FormatAmount(AppHelper.RoundAwayFromZeroTo(price, 3)) : Iris.InvoicePrintService.FormatCurrency(AppHelper.RoundAwayFromZeroTo(price, 2)), quantityText, (ExtendedDescription) ? fullDescription : lines[1], itemCode));
            } else {
                if ((Customer == PrinterOption.cp_Acr)) {
                    ok = SendRecord("ITEMS", ItemCounter, BuildItemCommandC(rate, Norletia.ConfigForm.IsFlagSet("configDeactPrice4") ? Iris.InvoicePrintService.FormatAmountPlain(AppHelper.RoundAwayFromZeroTo(price, 4)) : Norletia.ConfigForm.IsFlagSet("configDeactPrice") ? Iris.InvoicePrintService.FormatAmount(AppHelper.RoundAwayFromZeroTo(price, 3)) : Iris.InvoicePrintService.FormatCurrency(AppHelper.RoundAwayFromZeroTo(price, 2)), quantityText, (ExtendedDescription) ? fullDescription : lines[1], itemCode));
                } else {
                    ok = SendRecord("ITEMS", ItemCounter, BuildItemCommandBacktick(rate, Norletia.ConfigForm.IsFlagSet("configDeactPrice4") ? Iris.InvoicePrintService.FormatAmountPlain(AppHelper.RoundAwayFromZeroTo(price, 4)) : Norletia.ConfigForm.IsFlagSet("configDeactPrice") ? Iris.InvoicePrintService.FormatAmount(AppHelper.RoundAwayFromZeroTo(price, 3)) : Iris.InvoicePrintService.FormatCurrency(AppHelper.RoundAwayFromZeroTo(price, 2)), quantityText, (ExtendedDescription) ? fullDescription : lines[1], itemCode));
                }
            }
            // A line discount is sent as an "ITEMDESCS" record under the same ItemCounter,
            // multiplied by 10 when ScaleTenfold is on. Its result replaces ok.
            if ((discount != 0)) {
                ok = SendRecord("ITEMDESCS", ItemCounter, BuildQuantity(Norletia.ConfigForm.IsFlagSet("configDeactPrice4") ? Iris.InvoicePrintService.FormatAmountPlain(discount * ((ScaleTenfold) ? 10 : 1)) : Norletia.ConfigForm.IsFlagSet("configDeactPrice") ? Iris.InvoicePrintService.FormatAmount(discount * ((ScaleTenfold) ? 10 : 1)) : Iris.InvoicePrintService.FormatCurrency(discount * ((ScaleTenfold) ? 10 : 1)), false));
            }
            // Extra text, notes and serial numbers are printed only when the last record was
            // accepted.
            if ((ok)) {
                if ((!ExtendedDescription)) {
                    if (descriptionParts != null) {
                        foreach (string part in descriptionParts) {
                            if (part != "") {
                                PrintLine(part);
                            }
                        }
                    }
                    for (int i = 0; i < extraCount && i < 20; i++) {
                        if (extraLines[i] != "") {
                            PrintLine(extraLines[i]);
                        }
                    }
                }
                if ((note != "")) {
                    PrintLine(note);
                }
                if (serials.Count != 0) {
                    foreach (string serial in serials) {
                        PrintLine("SERIES: " + serial);
                    }
                }
            }
            if (!HasItems) {
                HasItems = true;
            }
            return ok;
        }
        /// <summary>
        /// Closes the item section with "3", then sends an optional global discount line and a "y"
        /// header line fitted to 17 characters. Always returns 0. Its real output is
        /// changeAdjustment. For example, a total of 100.00 against a printer pending total of
        /// 99.98 leaves 0.02, so the next 100.00 payment is sent as 99.98.
        /// </summary>
        internal override decimal ComputeTotal(decimal total, decimal subtotal, decimal discount, decimal tax, decimal exempt, decimal taxBase, decimal change, bool isCredit, decimal tip, bool printTip, bool isReturn, decimal serviceCharge, decimal rounding, decimal paid, decimal balance) {
            SendLine(GetCloseCode());
            if (discount != 0) {
                SendLine(BuildQuantity(Iris.InvoicePrintService.FormatCurrency(discount), ScaleTenfold));
            }
            if (!ExtendedDescription && Header != "") {
                Header = Iris.InvoicePrintService.NormalizeDateText(Iris.InvoicePrintService.FitText(Header, 17), 17);
                SendLine("y" + Header);
            }
            decimal printerTotal = GetPendingTotal();
            // The adjustment applies only outside Venezuela and without HasPendingPayment. A zero
            // total leaves the previous value untouched. ZeroChange overrides everything to 0.
            if (!HasPendingPayment && Norletia.Country.GetCurrentCountry() != Norletia.Country.Venezuela) {
                if (total != 0) {
                    changeAdjustment = total - printerTotal;
                }
            } else {
                changeAdjustment = 0;
            }
            if ((ZeroChange)) {
                changeAdjustment = 0;
            }
            return 0;
        }
        /// <summary>
        /// Loads the payments recorded for a control number, each with its instrument's alternate
        /// code, using a parameterized query. An empty connection string or a null connection gives
        /// an empty list. An alternate code with no digits counts as 1.
        /// </summary>
        internal static List<PaymentAltInfo> GetPaymentAltInfos(string control) {
            List<PaymentAltInfo> infos = new List<PaymentAltInfo>();
            string connectionString = Iris.InvoicePrintService.BuildDefaultConnectionString();
            if ((connectionString == "")) { return infos; }
            System.Data.Common.DbConnection connection = AppHelper.OpenConnection(connectionString);
            if (connection != null) {
                string query = "SELECT T.MONTOPAG as Money, B.CODIGOALTERNO as AltCode FROM TRANSACCPAGOS T WITH (NOLOCK) INNER JOIN BASEINSTRUMENTOS B WITH (NOLOCK) ON T.CODTAR = B.CODTAR WHERE T.CONTROL = @control";
                System.Data.Common.DbCommand command = connection.CreateCommand();
                command.CommandText = query;
                System.Data.Common.DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@control";
                parameter.Value = control ?? "";
                command.Parameters.Add(parameter);
                System.Data.DataTable table = new System.Data.DataTable();
                using (System.Data.Common.DbDataReader reader = command.ExecuteReader()) {
                    table.Load(reader);
                }
                foreach (System.Data.DataRow row in table.Rows) {
                    PaymentAltInfo info;
                    info.moneys = Iris.MoneyFormat.Round((decimal) row["Money"], 0, false);
                    string altCode = AppHelper.KeepDigits(row["AltCode"].ToString());
                    if ((altCode == "")) {
                        altCode = "1";
                    }
                    info.altCode = int.Parse(altCode);
                    infos.Add(info);
                }
                connection.Close();
            }
            return infos;
        }
        /// <summary>
        /// Sends one payment. The code comes from the kind, unless the label contains
        /// "COL_FORCER::&lt;n&gt;". For example, "Pago COL_FORCER::05 x" forces code 5, and a
        /// failed parse leaves 0, because TryParse writes 0 on failure.
        /// </summary>
        internal override bool TryAddField(LineKind kind, string label, decimal amount) {
            lastPaymentKind = kind;
            lastPaymentLabel = label;
            paymentCounter++;
            short paymentCode = 0;
            if ((kind == 0)) {
                paymentCode = PaymentCodeDefault;
            }
            if ((kind == LineKind.cp_TarCre)) {
                paymentCode = PaymentCodeCash;
            }
            if ((kind == LineKind.cp_TarDeb)) {
                paymentCode = PaymentCodeCard;
            }
            if ((kind == LineKind.cp_Transf)) {
                paymentCode = PaymentCodeCheck;
            }
            if ((kind == LineKind.cp_Cheque)) {
                paymentCode = PaymentCodeTransfer;
            }
            if ((kind == LineKind.cp_Abono)) {
                paymentCode = PaymentCodeGiftCard;
            }
            if ((kind == LineKind.cp_PosDebito)) {
                paymentCode = PaymentCodeCredit;
            }
            if ((kind == LineKind.cp_PosCredito)) {
                paymentCode = PaymentCodeVoucher;
            }
            if ((kind == LineKind.cp_Credito)) {
                paymentCode = PaymentCodeMobile;
            }
            if (label.Contains("COL_FORCER::")) {
                short.TryParse(AppHelper.ExtractBetween(label + " ", "COL_FORCER::", " "), out paymentCode);
            }
            if (changeAdjustment != 0) {
                amount -= changeAdjustment;
                changeAdjustment = 0;
            }
            AppHelper.WriteLog("valor_de_pago parcial 2:  " + Iris.InvoicePrintService.FormatCurrency(amount));
            paidTotal += amount;
            // The record is "2" plus the code padded to two digits plus the amount, keyed under
            // "PAGOS" with paymentCounter so that each payment has its own cache entry.
            bool sent = SendRecord("PAGOS", paymentCounter, BuildPaymentPartial("2", Iris.InvoicePrintService.FormatIntPadded(paymentCode, 2), Iris.InvoicePrintService.FormatCurrency(amount)));
            // Only a failure of the first counted payment clears paymentsAccepted, and never while
            // the 0.01 pending payment is being sent.
            if (!PaymentPending && !sent && paymentsSent == 0) {
                paymentsAccepted = false;
            }
            // paymentsSent is counted only when auto-completion is off. With it on, the count
            // stays 0, so any failed payment other than the pending one clears paymentsAccepted.
            if (!Norletia.ConfigForm.AutoCompletePayment()) {
                if ((sent)) {
                    paymentsSent++;
                }
            }
            return sent;
        }
        /// <summary>
        /// Finishes the document. An exception is logged and gives false; otherwise the result is
        /// paymentsAccepted.
        /// </summary>
        internal override bool IsValidRate(decimal rate) {
            try {
                // Auto-completion pays whatever the printer still reports as pending, as a
                // default-kind "Efectivo" payment.
                if (Norletia.ConfigForm.AutoCompletePayment()) {
                    decimal pending = GetPendingTotal();
                    AppHelper.WriteLog("myTotalPrint: " + pending);
                    if (pending != 0) {
                        TryAddField(0, "Efectivo", pending);
                    }
                }
                // PaymentPending is set first so that a failure of this 0.01 payment leaves
                // paymentsAccepted unchanged.
                if (HasPendingPayment) {
                    PaymentPending = true;
                    TryAddField(lastPaymentKind, lastPaymentLabel, 0.01m);
                }
                if (HeaderCommand != "") {
                    SendLine(HeaderCommand);
                }
                if (FooterCommand != "") {
                    SendLine(FooterCommand);
                }
                // In rescue mode, SaveReceipt has already read the numbers.
                if (!RescueMode) {
                    ReadDocumentNumbers();
                }
                if ((RestoreResult)) {
                    Sequence = SavedResult;
                }
                // Every successful finish blocks the caller for 2 seconds.
                System.Threading.Thread.Sleep(2000);
            } catch (Exception ex) {
                AppHelper.WriteLog(ex.Message);
                return false;
            }
            return paymentsAccepted;
        }
        internal override bool IsPrinterReady() {
            return true;
        }
        /// <summary>
        /// Waits 1 second, then sends a reprint command: "RF" for invoices, "RC" for credit notes,
        /// "RZ" for kind 0, and no prefix for other kinds. The number is fitted to 7 characters and
        /// used twice, as the start and end of the range.
        /// </summary>
        internal override bool PrintCopy(PrinterOption kind, string number) {
            System.Threading.Thread.Sleep(1000);
            string command = "";
            if ((kind == PrinterOption.cp_Fac)) {
                command = "RF";
            }
            if ((kind == PrinterOption.cp_Acr)) {
                command = "RC";
            }
            if ((kind == 0)) {
                command = "RZ";
            }
            command = command + Iris.InvoicePrintService.FitText(number, 7) + Iris.InvoicePrintService.FitText(number, 7);
            bool sent = SendLine(command);
            return sent;
        }
        /// <summary>
        /// The kind argument is ignored. Customer picks which last-number field is parsed, and
        /// int.Parse throws if that field is not numeric.
        /// </summary>
        internal override int CountItems(PrinterOption kind) {
            if ((Customer == PrinterOption.cp_Fac)) { return int.Parse(GetField(PrinterCommand.LastInvoice)); }
            if ((Customer == PrinterOption.cp_Deb)) { return int.Parse(GetField(PrinterCommand.LastDebitNote)); }
            return int.Parse(GetField(PrinterCommand.LastCreditNote));
        }
        internal override bool HasTaxId() {
            // Release waits for printer errors to clear and may close the connection. The result
            // is always true.
            Release();
            return true;
        }
        internal override bool IsOnline() {
            bool sent = SendLine("I0X");
            return sent;
        }
        internal override bool PrintZReport() {
            // ModeCode is appended to the Z report command as-is.
            string command = "I0Z" + ModeCode;
            bool sent = SendLine(command);
            return sent;
        }
        internal override string GetReceiptNumber() {
            return "";
        }
        internal override string GetCashierName() {
            return GetField(PrinterCommand.Cashier);
        }
    }
}
