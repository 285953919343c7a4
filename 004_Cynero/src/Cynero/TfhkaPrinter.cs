/*
 * Implements the fiscal printer transport on a single static TfhkaCommon connection that all
 * instances share. In rescue mode, each command sent successfully through SendRecord is appended
 * to cache.cmds.txt in the application directory, under a key of the form
 * "document:::section:::index:::command". When a document is resumed, LoadDocumentCache loads
 * those keys into memory and deletes the file, and IsAlreadyExecuted then skips matching commands.
 * Caching works only after HasCachedCommands or LoadDocumentCache has set the cache path.
 * ConnectFiscalPrinter clears that path on every connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using KApplications;
using Iris;
using TfhkaNet.IF;
using FenviNia;
namespace Cynero {
    abstract class TfhkaPrinter : FiscalPrinterBase {
        internal static TfhkaNet.IF.TfhkaCommon Printer;
        protected TfhkaPrinter() {
        }
        internal static bool KeepConnection = false;
        /// <summary>
        /// Supplies the connection object that ConnectFiscalPrinter adopts when it needs a new one.
        /// </summary>
        internal abstract TfhkaCommon GetPrinterHandle();
        internal override void CutPaper() {
        }
        internal override string ToPrintableText(string text) {
            return "";
        }
        /// <summary>
        /// Does nothing here, so the copy branch in SaveReceipt prints no header.
        /// </summary>
        internal override void PrintHeader() {
        }
        /// <summary>
        /// Connects on the given port. In rescue mode it also rejects a printer whose terminal id
        /// differs from a non-empty DateFormat.
        /// </summary>
        internal override bool SendCommand(string port) {
            IsVisible = false;
            bool connected = ConnectFiscalPrinter(port, GetPrinterHandle());
            if ((!connected)) { return false; }
            if ((RescueMode)) {
                string terminalId = GetField(PrinterCommand.TerminalId);
                if (DateFormat != "" && DateFormat != terminalId) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// The static Printer is replaced only when it is null or a Banesco print request is
        /// active, and in the Banesco case the old connection is closed first. The port is opened
        /// only when the check fails. The result is a fresh check after that.
        /// </summary>
        internal static bool ConnectFiscalPrinter(string port, TfhkaNet.IF.TfhkaCommon printer) {
            cacheFilePath = "";
            if (Printer == null || Iris.InvoicePrintService.IsBanescoPrintRequest) {
                if ((Iris.InvoicePrintService.IsBanescoPrintRequest && Printer != null)) {
                    Printer.CloseFpCtrl();
                }
                Printer = printer;
            }
            if (!Printer.CheckFPrinter()) {
                AppHelper.WriteLog("Antes de Conectar");
                Printer.OpenFpCtrl(port);
                AppHelper.WriteLog("Luego de Conectar");
            }
            return Printer.CheckFPrinter();
        }
        internal override string ReadInput() {
            if ((PrinterUnregistered)) { return "Impresora no registrada"; }
            return Printer.GetPrinterStatus().PrinterErrorDescription;
        }
        internal override void OpenCashDrawer() {
            SendLine("0");
            Printer.CheckDrawer();
        }
        /// <summary>
        /// An empty command counts as success without being sent. In rescue mode, a command whose
        /// key is already executed is skipped and reported as sent, and newly accepted commands are
        /// appended to the cache. Exceptions are logged and give false.
        /// </summary>
        internal override bool SendRecord(string section, int index, string command) {
            if (command == "")
                return true;
            string key = BuildRecordKey(section, index, command);
            if (RescueMode && cacheFilePath != "" && section != "" && IsAlreadyExecuted(key)) {
                return true;
            }
            bool sent = false;
            try {
                sent = Printer.SendCmd(command);
                if (RescueMode) {
                    if (sent && cacheFilePath != "" && section != "") {
                        AppendCacheEntry(key);
                    }
                }
            } catch (Exception ex) {
                AppHelper.WriteLog("ERRONEO: " + ex.Message);
                sent = false;
            }
            AppHelper.WriteLog(command + "\r\nRess: " + sent + "\r\n");
            return sent;
        }
        internal override bool IsPrinterReady2() {
            // Ready means one of two specific status codes. The status is queried up to twice.
            return Printer.GetPrinterStatus().PrinterStatusCode == 3 || Printer.GetPrinterStatus().PrinterStatusCode == 5;
        }
        /// <summary>
        /// Every SendLine command uses section "OTHERS" and index 0, so the key depends only on the
        /// text. In a resumed document, the same text sent twice is skipped once the first copy is
        /// cached.
        /// </summary>
        internal override bool SendLine(string command) {
            return SendRecord("OTHERS", 0, command);
        }
        /// <summary>
        /// Sets the cache path as a side effect, even when the file turns out to be empty.
        /// </summary>
        internal static bool HasCachedCommands() {
            cacheFilePath = System.IO.Path.Combine(AppHelper.AppDirectory, "cache.cmds.txt");
            if (AppHelper.ReadLinesOrEmpty(cacheFilePath).Length == 0) { return false; }
            return true;
        }
        /// <summary>
        /// Returns false when any cached line contains "document:::", meaning this document already
        /// ran. The file is deleted after loading. LoadedDocument is assigned before the keys are
        /// built, because BuildLoadKey reads it.
        /// </summary>
        internal static bool LoadDocumentCache(string document, int itemIndex, int paymentIndex) {
            bool notExecuted = true;
            cacheFilePath = System.IO.Path.Combine(AppHelper.AppDirectory, "cache.cmds.txt");
            LoadedCommands = new List<string>(AppHelper.ReadLinesOrEmpty(cacheFilePath));
            foreach (string line in LoadedCommands) {
                if (line.Contains(document + ":::")) {
                    AppHelper.WriteLog(document + " YA SE EXECUTED!");
                    notExecuted = false;
                }
            }
            TfhkaPrinter.ClearCommandCache();
            AppHelper.WriteLog("LINEAS LOADED: " + LoadedCommands.Count);
            LoadedDocument = document;
            ItemLoadKey = BuildLoadKey("ITEMS", itemIndex);
            PaymentLoadKey = BuildLoadKey("PAGOS", paymentIndex);
            AppHelper.WriteLog("LOADED   : " + LoadedDocument);
            AppHelper.WriteLog("LOADED IT: " + ItemLoadKey);
            AppHelper.WriteLog("LOADED PM: " + PaymentLoadKey);
            return notExecuted;
        }
        internal static List<string> LoadedCommands = null;
        internal static string PaymentLoadKey = "";
        internal static string ItemLoadKey = "";
        internal static string LoadedDocument = "";
        /// <summary>
        /// For example, LoadedDocument "F1", section "ITEMS" and index 3 give "F1:::ITEMS:::3:::".
        /// </summary>
        internal static string BuildLoadKey(string section, int index) {
            return LoadedDocument + ":::" + section + ":::" + index + ":::";
        }
        internal string BuildRecordKey(string section, int index, string command) {
            return BuildLoadKey(section, index) + command;
        }
        static string cacheFilePath = "";
        /// <summary>
        /// A key counts as executed when it contains the item or payment key built from the
        /// printer's counts, or exactly matches a loaded cache line. The trailing ":::" keeps index
        /// 1 from matching index 11.
        /// </summary>
        internal static bool IsAlreadyExecuted(string key) {
            if ((key.Contains(ItemLoadKey))) {
                AppHelper.WriteLog("EXTENDIO 1: " + ItemLoadKey);
                AppHelper.WriteLog("EXTENDIO 2: " + key);
                return true;
            }
            if ((key.Contains(PaymentLoadKey))) {
                AppHelper.WriteLog("EXTENDIO 1: " + PaymentLoadKey);
                AppHelper.WriteLog("EXTENDIO 2: " + key);
                return true;
            }
            if ((LoadedCommands.Contains(key))) {
                AppHelper.WriteLog("FOUND IN LIST SO NOT RUN: " + key);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Does nothing until a cache path is set. Otherwise it rewrites the whole file with the
        /// new entry added at the end.
        /// </summary>
        internal static void AppendCacheEntry(string entry) {
            if ((cacheFilePath == "")) { return; }
            AppHelper.WriteLog("ADDED PROPERLY EXECUTED REG: " + entry);
            List<string> entries = new List<string>(AppHelper.ReadLinesOrEmpty(cacheFilePath));
            entries.Add(entry);
            File.WriteAllLines(cacheFilePath, entries.ToArray());
        }
        internal static void ClearCommandCache() {
            AppHelper.WriteLog("REG DELETER");
            if ((cacheFilePath != "")) {
                AppHelper.TryDeleteFile(cacheFilePath);
            }
        }
        /// <summary>
        /// While the printer reports an error, it polls up to 20 times at 250 ms intervals, about 5
        /// seconds, and stops at the first zero error code. The connection is then closed unless
        /// KeepConnection is set, and any exception is logged and swallowed.
        /// </summary>
        internal override void Release() {
            try {
                int errorCode = Printer.GetPrinterStatus().PrinterErrorCode;
                if ((errorCode != 0)) {
                    for (int attempt = 0; attempt < 20; attempt++) {
                        int currentError = Printer.GetPrinterStatus().PrinterErrorCode;
                        if ((currentError == 0)) {
                            System.Threading.Thread.Sleep(250);
                            break;
                        } else {
                            System.Threading.Thread.Sleep(250);
                        }
                    }
                }
                if ((!KeepConnection)) {
                    Printer.CloseFpCtrl();
                }
            } catch (Exception ex) {
                AppHelper.WriteLog(ex.Message);
            }
        }
    }
}
