/*
 * Static helpers for starting processes and capturing their output, installing files and fonts,
 * showing or queuing messages, cleaning and formatting text, writing amounts in Spanish words,
 * running SQL through DbConnection, and calling REST services. Static fields hold state that later
 * calls see: SilentMode, SuppressUi, TrayIcon and MessagesReady decide whether a message becomes a
 * balloon tip, a message box, a queued message or only a line written by WriteLog. The database
 * helpers share one-shot flags (SuppressQueryErrors, SuppressFillErrors) that a caller sets just
 * before a call and that the call then clears, plus UseShortTimeout for the first connection
 * attempt. SQL text built with ToSqlLiteral carries a -SLASHPROCESS- token, which ExecuteCommand
 * and ExecuteQueryRaw turn back into one or two backslashes just before running the command.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace FenviNia {
	internal static class AppHelper {
		internal const bool Enabled = true;
		internal const string NullMarker = "**NULL**";
		internal const string DontGenerateMarker = "DONTGENERATE";
		internal const string ItemSeparator = ";ç*;ç*";
		internal const string NewLine = "\r\n";
		internal const string JsLogHeader = "-**JSLOG**-\r\n";
		/// <summary>
		/// ToSqlLiteral removes this marker from every value, so it can never reach SQL through a
		/// literal.
		/// </summary>
		internal const string ParamMarker = "**PARAM**";
		/// <summary>
		/// Custom DateTime format: a sortable local timestamp with no fractional seconds and no
		/// time zone.
		/// </summary>
		internal const string TimestampFormat = "yyyy-MM-ddTHH:mm:ss";
		/// <summary>
		/// Read by RunProcess: when set, started processes get a maximized window.
		/// </summary>
		internal static bool MaximizeWindow = false;
		/// <summary>
		/// Read by RunAndCapture: when set, the child process is started with CreateNoWindow.
		/// </summary>
		internal static bool HideConsoleWindow = false;

		/// <summary>
		/// Static initializers run in textual order, so this must stay above AppDirectory and
		/// ExecutableName, which are derived from it; LaunchSelf uses both to start the app again.
		/// </summary>
		internal static string ExecutablePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
		internal static string AppDirectory = Path.GetDirectoryName(ExecutablePath);
		internal static string ExecutableName = Path.GetFileName(ExecutablePath);
		/// <summary>
		/// Set by RunAndCapture to the child's standard output, or to its standard error when the
		/// output was empty.
		/// </summary>
		internal static string LastCommandOutput = "";

		internal static bool HasPendingMessage = false;

		/// <summary>
		/// Latest message stored by ReportMessage while MessagesReady is set; each new message
		/// overwrites it, together with QueuedFlag and QueuedMessageIsError.
		/// </summary>
		internal static string QueuedMessage = "";

		/// <summary>
		/// When set, ShowNotification shows balloon tips on this icon instead of logging and
		/// reporting the message.
		/// </summary>
		internal static NotifyIcon TrayIcon = null;

		/// <summary>
		/// When set, ShowMessage writes the message to the log instead of showing a message box.
		/// </summary>
		internal static bool SilentMode = false;

		internal static bool QueuedFlag = false;

		internal static bool QueuedMessageIsError = false;
		/// <summary>
		/// Owner window for the message boxes that ReportMessage shows; it may stay null.
		/// </summary>
		internal static Form MainForm = null;
		/// <summary>
		/// False: ReportMessage shows each message at once. True: the message is only stored in
		/// QueuedMessage.
		/// </summary>
		internal static bool MessagesReady = false;
		internal static string InsertLicenseMethod = "insertLicense";

		internal static string GetLicenseDaysMethod = "getLicenseDays";
		internal static Iris.DeviceConnector LicenseService = null;

		/// <summary>
		/// Win32 AddFontResourceW loads a font file for the session and returns the number of fonts
		/// added, or 0 on failure; RegisterFonts calls it after copying each file.
		/// </summary>
		[DllImport("gdi32.dll", EntryPoint = "AddFontResourceW", SetLastError = true)]
		internal static extern int AddFontResource([MarshalAs(UnmanagedType.LPWStr), In] string fileName);
		internal static string ReservedText;
		/// <summary>
		/// Starts empty. OpenDatabaseConnection fills it from the database or from the MAC address,
		/// and the value ERROR makes every later call to that method close the connection and
		/// return null.
		/// </summary>
		internal static string CompanyCode = "";
		/// <summary>
		/// Filled by OpenDatabaseConnection from the first column of the first activation-code row.
		/// </summary>
		internal static string ServiceCode = "";
		internal static string FinishUploadMethod = "finishUpload";
		/// <summary>
		/// Cursor saved by BeginWait and put back by EndWait.
		/// </summary>
		internal static Cursor SavedCursor;
		/// <summary>
		/// When set, BeginWait and EndWait leave the cursor alone, and ShowNotification only logs
		/// messages instead of reporting them.
		/// </summary>
		internal static bool SuppressUi = false;

		/// <summary>
		/// Shared generator for RandomChars; it is created once, and each call keeps drawing from
		/// the same sequence.
		/// </summary>
		internal static Random RandomSource = new Random();
		/// <summary>
		/// Only the first TryOpenConnection attempt uses the 10 second timeout. The flag is cleared
		/// before Open, so every later attempt, failed or not, uses the long timeout.
		/// </summary>
		internal static bool UseShortTimeout = true;
		/// <summary>
		/// One-shot flag: set it just before ExecuteQuery to have a failure logged together with
		/// its SQL. ExecuteQueryWithParams clears it after every call.
		/// </summary>
		internal static bool SuppressQueryErrors = false;
		/// <summary>
		/// One-shot flag: set it before a GetTable or GetFirstRow call to keep FillTable from
		/// showing its error and to skip the single retry in GetTableInTransaction. FillTable
		/// clears it on every fill.
		/// </summary>
		internal static bool SuppressFillErrors = false;
		/// <summary>
		/// Message of the last failed TryOpenConnection; a successful open empties it.
		/// </summary>
		internal static string LastConnectionError = "";
		/// <summary>
		/// Decides what -SLASHPROCESS- becomes when a command runs: two backslashes when set, one
		/// backslash otherwise.
		/// </summary>
		public static bool UseDoubleBackslash = false;
		/// <summary>
		/// Error text of the last ExecuteCommand; empty when the command succeeded.
		/// </summary>
		internal static string LastError;
		/// <summary>
		/// When set, GetTableInTransaction adds a second notification with the error and the SQL
		/// whenever it throws.
		/// </summary>
		internal static bool ShowDetailedErrors = false;
		/// <summary>
		/// Caption of the message boxes shown here and base name of the log file that WriteLog
		/// writes.
		/// </summary>
		internal static string AppTitle = "";

		/// <summary>
		/// Makes sure the directory exists. With recreate, an existing directory is first deleted
		/// with all its contents, so it ends up empty.
		/// </summary>
		internal static void EnsureDirectory(string path, bool recreate) {
			bool exists = System.IO.Directory.Exists(path);
			if (exists) {
				if (recreate) {
					System.IO.Directory.Delete(path, true);
					exists = false;
				}
			}
			if (!exists) {
				System.IO.Directory.CreateDirectory(path);
			}
		}

		/// <summary>
		/// Appends each folder, taken as relative to the app directory, to this process's PATH in
		/// the given order and returns the new value. The change reaches only this process and the
		/// children it starts afterwards, not the user or machine settings.
		/// </summary>
		internal static string AppendToPath(params string[] folders) {
			string original = System.Environment.GetEnvironmentVariable("PATH");
			string path = original;
			foreach (string folder in folders) {
				string current = path;
				string[] parts = new string[] { current, ";", GetAppDirectory(), "\\", folder };
				path = string.Concat(parts);
			}
			System.Environment.SetEnvironmentVariable("PATH", path, System.EnvironmentVariableTarget.Process);
			return path;
		}

		/// <summary>
		/// Lists top-level files only, in the order GetFiles returns them; bare names unless
		/// fullPath is set.
		/// </summary>
		internal static System.Collections.Generic.List<string> ListFiles(string directory, bool fullPath) {
			System.Collections.Generic.List<string> files = new System.Collections.Generic.List<string>();
			System.IO.DirectoryInfo info = new System.IO.DirectoryInfo(directory);
			foreach (System.IO.FileInfo file in info.GetFiles()) {
				if (fullPath) {
					files.Add(file.FullName);
				} else {
					files.Add(file.Name);
				}
			}
			return files;
		}

		/// <summary>
		/// AppDirectory with a trailing backslash, so callers can append a file name directly.
		/// </summary>
		internal static string GetAppDirectory() {
			return AppDirectory + "\\";
		}

		internal static string ReadTextOrEmpty(string path) {
			if (System.IO.File.Exists(path)) {
				return System.IO.File.ReadAllText(path);
			}
			return "";
		}

		/// <summary>
		/// Starts the file from its own directory with no arguments and does not wait, so the
		/// result is 0 when it starts and -999 when starting throws.
		/// </summary>
		internal static int RunFile(string path, bool elevated) {
			return RunProcess(System.IO.Path.GetDirectoryName(path), System.IO.Path.GetFileName(path), "", elevated, false);
		}

		/// <summary>
		/// Starts directory\fileName with that directory as the working directory. The exit code
		/// comes back only when wait is set. Otherwise the result is 0, even when the file does not
		/// exist, and -999 means that Start or the wait threw.
		/// </summary>
		internal static int RunProcess(string directory, string fileName, string arguments, bool elevated, bool wait) {
			Process process = new Process();
			// An empty directory means the app's base directory.
			if (directory == "") {
				directory = AppDomain.CurrentDomain.BaseDirectory;
			}
			process.StartInfo.FileName = System.IO.Path.Combine(directory, fileName);
			process.StartInfo.Arguments = arguments;
			process.StartInfo.WorkingDirectory = directory;
			if (MaximizeWindow) {
				process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Maximized;
			}
			// Elevation needs the shell: the runas verb works only with UseShellExecute, and
			// Windows then asks the user through the UAC prompt.
			if (!elevated) {
				process.StartInfo.UseShellExecute = false;
			} else {
				process.StartInfo.UseShellExecute = true;
				process.StartInfo.Verb = "runas";
			}
			// A missing file is not reported as an error: nothing is started and 0 comes back.
			if (System.IO.File.Exists(process.StartInfo.FileName)) {
				try {
					process.Start();
					if (wait) {
						process.WaitForExit();
						return process.ExitCode;
					}
				} catch (Exception) {
					return -999;
				}
			}
			return 0;
		}

		/// <summary>
		/// Runs a program with both output streams redirected, waits for it and returns its exit
		/// code; the captured text is left in LastCommandOutput. An exception thrown by Start is
		/// not caught here.
		/// </summary>
		internal static int RunAndCapture(string directory, string fileName, string arguments) {
			Process process = new Process();
			process.StartInfo.Arguments = arguments;
			// The name java is left bare so that Windows finds it through PATH; any other name is
			// combined with the directory.
			process.StartInfo.FileName = fileName == "java" ? fileName : System.IO.Path.Combine(directory, fileName);
			process.StartInfo.RedirectStandardOutput = true;
			process.StartInfo.RedirectStandardError = true;
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
			process.StartInfo.WorkingDirectory = directory;
			if (HideConsoleWindow) {
				process.StartInfo.CreateNoWindow = true;
			}
			process.Start();
			System.IO.StreamReader output = process.StandardOutput;
			System.IO.StreamReader error = process.StandardError;
			// Standard error is drained in the background while standard output is read to its
			// end. Reading the two streams synchronously one after the other can block once the
			// child fills the pipe that is not being read.
			System.Threading.Tasks.Task<string> errorText = error.ReadToEndAsync();
			LastCommandOutput = output.ReadToEnd();
			// Standard error is used only when standard output was empty; otherwise the error text
			// is dropped.
			if (LastCommandOutput == "") {
				LastCommandOutput = errorText.Result;
			}
			process.WaitForExit();
			return process.ExitCode;
		}

		internal static bool ExtractResource(string directory, string resourceName) {
			return ExtractResourceAs(directory, resourceName, resourceName);
		}

		/// <summary>
		/// Copies the embedded resource (its name prefixed as the code shows) to directory\fileName
		/// and overwrites any existing file. Returns false, and creates no file, when the assembly
		/// has no such resource.
		/// </summary>
		internal static bool ExtractResourceAs(string directory, string resourceName, string fileName) {
			System.IO.Stream resource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("MELVOTRA." + resourceName);
			if (resource == null) {
				return false;
			}
			System.IO.FileStream output = new System.IO.FileStream(directory + "\\" + fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
			resource.CopyTo(output);
			output.Close();
			resource.Close();
			return true;
		}

		/// <summary>
		/// Creates the Shell.Application COM object through late binding and asks its NameSpace
		/// method for the shell folder of the path.
		/// </summary>
		private static Shell32.Folder GetShellFolder(string path) {
			Type shellType = System.Type.GetTypeFromProgID("Shell.Application");
			object shell = System.Activator.CreateInstance(shellType);
			return (Shell32.Folder)shellType.InvokeMember("NameSpace", System.Reflection.BindingFlags.InvokeMethod, null, shell, new object[] {
				path
			});
		}

		/// <summary>
		/// Creates the destination if needed, then asks the shell to copy every item of the source
		/// folder into it. The flag value 20 is passed through to CopyHere unchanged.
		/// </summary>
		internal static void CopyShellFolder(string source, string destination) {
			if (!System.IO.Directory.Exists(destination)) {
				System.IO.Directory.CreateDirectory(destination);
			}
			Shell32.Folder sourceFolder = GetShellFolder(source);
			Shell32.Folder destinationFolder = GetShellFolder(destination);
			Shell32.FolderItems items = sourceFolder.Items();
			destinationFolder.CopyHere(items, 20);
		}

		/// <summary>
		/// Installs each .TTF file (or .OTF file when openType is set) from the Fonts folder under
		/// the current directory: copies it into %WINDIR%\Fonts, loads it with AddFontResource and
		/// records it under the HKLM fonts key. Fonts already in the target folder are skipped. Any
		/// exception, for example missing write rights to HKLM or the Windows folder, ends the
		/// whole loop silently, so the remaining fonts are not installed.
		/// </summary>
		internal static void RegisterFonts(bool openType) {
			try {
				string[] fonts = System.IO.Directory.GetFiles("Fonts", openType ? "*.OTF" : "*.TTF");
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Fonts");
				foreach (string font in fonts) {
					string fileName = System.IO.Path.GetFileName(font);
					string target = System.Environment.GetEnvironmentVariable("WINDIR") + "\\Fonts\\" + fileName;
					if (!System.IO.File.Exists(target)) {
						System.IO.File.Copy(font, target);
						AddFontResource(target);
						// The registry value name is the upper-cased file name without its
						// extension, and the data is the file name: myfont.ttf gives the name
						// MYFONT.
						key.SetValue(fileName.ToUpper().Replace(openType ? ".OTF" : ".TTF", ""), fileName);
					}
				}
				key.Close();
			} catch {
			}
		}

		/// <summary>
		/// Runs directory + fileName hidden from the app directory and waits for it. The two
		/// strings are joined as they are, so directory must end with a separator. The call and the
		/// caller's stack trace are logged first, and the output is read only so the pipes do not
		/// fill; it is then dropped.
		/// </summary>
		internal static int RunProcessLogged(string directory, string fileName, string arguments) {
			Process process = new Process();
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.RedirectStandardOutput = true;
			process.StartInfo.RedirectStandardError = true;
			process.StartInfo.RedirectStandardInput = true;
			process.StartInfo.CreateNoWindow = true;
			process.StartInfo.ErrorDialog = false;
			process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
			process.StartInfo.Arguments = arguments;
			process.StartInfo.FileName = directory + fileName;
			LogMessage("Llamando: " + process.StartInfo.FileName);
			process.StartInfo.WorkingDirectory = AppDirectory;
			StackTrace trace = new StackTrace();
			LogMessage(trace.ToString());
			process.Start();
			// No input is ever sent. Closing stdin lets a child that reads it see end of input
			// instead of waiting.
			process.StandardInput.Close();
			process.StandardError.ReadToEndAsync();
			System.IO.StreamReader output = process.StandardOutput;
			output.ReadToEnd();
			process.WaitForExit();
			return process.ExitCode;
		}

		/// <summary>
		/// "a_b-c" gives "A_BC". The SPACER token shields the underscores from KeepLettersDigits,
		/// which would otherwise drop them.
		/// </summary>
		internal static string NormalizeUnderscores(string text) {
			return KeepLettersDigits(text.ToUpper().Replace("_", "SPACER")).Replace("SPACER", "_");
		}

		/// <summary>
		/// Returns false for an empty array; otherwise returns true as soon as one value is found
		/// as a substring.
		/// </summary>
		internal static bool ContainsAny(string text, string[] values) {
			foreach (string value in values) {
				if (text.Contains(value)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// With a tray icon, the message becomes a 5 second balloon tip. Without one, it is logged
		/// and, unless SuppressUi is set, passed on to ReportMessage.
		/// </summary>
		internal static void ShowNotification(string message, bool IsError) {
			if (TrayIcon != null) {
				Application.DoEvents();
				TrayIcon.BalloonTipText = message;
				TrayIcon.BalloonTipIcon = IsError ? ToolTipIcon.Error : ToolTipIcon.Info;
				TrayIcon.ShowBalloonTip(5000);
			} else {
				if (!SuppressUi) {
					LogMessage(message);
					ReportMessage(message, IsError);
				} else {
					LogMessage(message);
				}
			}
		}

		/// <summary>
		/// Shows the wait cursor and remembers the previous one. Each BeginWait needs a matching
		/// EndWait, and a second BeginWait before EndWait replaces the cursor saved by the first.
		/// </summary>
		internal static void BeginWait() {
			if (SuppressUi) {
				return;
			}
			SavedCursor = System.Windows.Forms.Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
		}

		internal static void EndWait() {
			if (SuppressUi) {
				return;
			}
			System.Windows.Forms.Cursor.Current = SavedCursor;
		}

		/// <summary>
		/// In SilentMode nothing is shown: the message goes to the log, with an ERROR: prefix for
		/// errors.
		/// </summary>
		internal static void ShowMessage(Form owner, string message, bool isError) {
			if (SilentMode) {
				LogMessage((isError ? "ERROR: " : "") + message);
				return;
			}
			MessageBoxIcon icon = MessageBoxIcon.Information;
			if (isError) {
				icon = MessageBoxIcon.Error;
			}
			MessageBox.Show(owner, message, AppTitle, MessageBoxButtons.OK, icon);
		}

		/// <summary>
		/// With literal false, the question is wrapped in a fixed Spanish sentence, so "borrar el
		/// registro" becomes "Está seguro que desea borrar el registro?". Returns true only for
		/// Yes.
		/// </summary>
		internal static bool ConfirmAction(string question, bool literal) {
			return MessageBox.Show(literal ? question : ("Está seguro que desea " + question + "?"), AppTitle, System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes;
		}

		/// <summary>
		/// Returns true only when the user picks Retry.
		/// </summary>
		internal static bool AskRetry(string message) {
			return MessageBox.Show(message, AppTitle, MessageBoxButtons.RetryCancel) == System.Windows.Forms.DialogResult.Retry;
		}

		internal static bool ConfirmDefault(string question) {
			return ConfirmAction(question, false);
		}

		/// <summary>
		/// While MessagesReady is false, the message is shown at once over MainForm. Once it is
		/// true, only the latest message is kept in QueuedMessage, with QueuedFlag set.
		/// </summary>
		internal static void ReportMessage(string message, bool isError) {
			if (!MessagesReady) {
				ShowMessage(MainForm, message, isError);
			} else {
				QueuedFlag = true;
				QueuedMessage = message;
				QueuedMessageIsError = isError;
			}
		}

		/// <summary>
		/// Replaces the clipboard text and then reports that text. Clipboard calls need an STA
		/// thread.
		/// </summary>
		internal static void CopyToClipboard(string text) {
			Clipboard.Clear();
			Clipboard.SetText(text);
			ReportMessage(text, true);
		}

		internal static void RestrictToDigits(KeyPressEventArgs e) {
			FilterKeyPress(e, false);
		}

		internal static void RestrictToDecimal(KeyPressEventArgs e) {
			FilterKeyPress(e, true);
		}

		/// <summary>
		/// Marks any key other than a digit or a control key (backspace included) as handled, which
		/// keeps it out of the text box. A dot gets through only with allowDot, and it can be typed
		/// any number of times.
		/// </summary>
		internal static void FilterKeyPress(KeyPressEventArgs e, bool allowDot) {
			if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar) && (e.KeyChar != '.' || !allowDot)) {
				e.Handled = true;
			}
		}

		/// <summary>
		/// Selects the first item equal to value and leaves the selection as it was when nothing
		/// matches. Each item is cast to string, so a combo box holding other item types throws.
		/// </summary>
		internal static void SelectComboItem(ComboBox combo, string value) {
			int index = 0;
			foreach (string item in combo.Items) {
				if (item == value) {
					combo.SelectedIndex = index;
					break;
				}
				index++;
			}
		}

		/// <summary>
		/// Reports the failed action as an error, then closes the connection if there is one.
		/// </summary>
		internal static void ReportConnectionError(DbConnection connection, string action) {
			ReportMessage("Error de conexión al tratar de " + action + ". Operación cancelada", true);
			if (connection != null) {
				connection.Close();
			}
		}

		/// <summary>
		/// Starts this executable again, elevated and with the given arguments, without waiting for
		/// it. Returns false when starting threw inside RunProcess.
		/// </summary>
		public static bool LaunchSelf(string arguments) {
			try {
				if (RunProcess(AppDirectory, ExecutableName, arguments, true, false) == -999) {
					return false;
				}
				return true;
			} catch (Exception) {
				ShowNotification("", true);
				return false;
			}
		}

		/// <summary>
		/// Checks the current process token. Under UAC, a non-elevated process run by an
		/// administrator gets false.
		/// </summary>
		internal static bool IsAdministrator() {
			return new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent()).IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
		}

		/// <summary>
		/// Counts whole days since the fixed base date, because Days drops any remaining part of a
		/// day. Dates before the base date give negative numbers.
		/// </summary>
		internal static int DaysSince1800(System.DateTime date) {
			return date.Subtract(new System.DateTime(1800, 12, 28, 0, 0, 0)).Days;
		}

		/// <summary>
		/// Hundredths of a second since midnight plus one, so the result runs from 1 to 8,640,000.
		/// For 01:02:03.450: 360000 + 12000 + 300 + 45 + 1 = 372346.
		/// </summary>
		internal static int CurrentTimeTicks() {
			System.DateTime now = System.DateTime.Now;
			int ticks = now.Hour * 360000;
			ticks += now.Minute * 6000;
			ticks += now.Second * 100;
			ticks += now.Millisecond / 10;
			return ticks + 1;
		}

		/// <summary>
		/// Creates name.lnk on the desktop, pointing to directory\fileName, with the target's first
		/// icon and with directory as the working folder.
		/// </summary>
		internal static void CreateDesktopShortcut(string name, string directory, string fileName, string arguments) {
			fileName = directory + "\\" + fileName;
			IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)new IWshRuntimeLibrary.WshShellClass().CreateShortcut(System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\" + name + ".lnk");
			shortcut.TargetPath = fileName;
			shortcut.WindowStyle = 1;
			shortcut.Arguments = arguments;
			shortcut.IconLocation = fileName + ",0";
			shortcut.Description = "Aplicación NMS";
			shortcut.WorkingDirectory = directory;
			shortcut.Save();
		}

		/// <summary>
		/// Builds the same shortcut as CreateDesktopShortcut, but saves it inside the directory
		/// itself.
		/// </summary>
		internal static void CreateFolderShortcut(string name, string directory, string fileName, string arguments) {
			fileName = directory + "\\" + fileName;
			IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)new IWshRuntimeLibrary.WshShellClass().CreateShortcut(directory + "\\" + name + ".lnk");
			shortcut.TargetPath = fileName;
			shortcut.WindowStyle = 1;
			shortcut.Arguments = arguments;
			shortcut.IconLocation = fileName + ",0";
			shortcut.Description = "Aplicación NMS";
			shortcut.WorkingDirectory = directory;
			shortcut.Save();
		}

		/// <summary>
		/// Registers the control silently with regsvr32; success means exit code 0, and any output
		/// lands in LastCommandOutput.
		/// </summary>
		internal static bool RegisterOcx(string path) {
			return RunAndCapture("", "regsvr32.exe", "/s \"" + path + "\"") == 0;
		}

		/// <summary>
		/// Registers each fixed control in turn. Results are ignored, so one failure does not stop
		/// the others.
		/// </summary>
		internal static void RegisterOcxControls(string directory) {
			RegisterOcx(directory + "\\mscomm32.ocx");
			RegisterOcx(directory + "\\vmax.ocx");
			RegisterOcx(directory + "\\FiscalPA110901.Ocx");
			RegisterOcx(directory + "\\comEpsonFiscalDriver.ocx");
			RegisterOcx(directory + "\\EpsonFPHostControlX.Ocx");
		}

		/// <summary>
		/// Takes the process name without its extension, as GetProcessesByName expects; a process
		/// that cannot be killed is skipped.
		/// </summary>
		internal static void KillProcessesByName(string name) {
			Process[] processes = Process.GetProcessesByName(name);
			foreach (Process process in processes) {
				try {
					process.Kill();
				} catch {
				}
			}
		}

		/// <summary>
		/// Opens a connection (the default one for an empty string) and, on the first calls, uses
		/// it to look up CompanyCode and ServiceCode. Once both codes are set, every call just
		/// returns the connection. Once CompanyCode is ERROR, every call closes the connection and
		/// returns null. It also returns null when opening failed.
		/// </summary>
		internal static DbConnection OpenDatabaseConnection(string connectionString) {
			DbConnection connection;
			if (connectionString == "") {
				connection = GetDefaultConnection();
			} else {
				connection = OpenConnection(connectionString);
			}
			if (connection != null) {
				if (CompanyCode == "ERROR") {
					connection.Close();
					return null;
				}
				if (CompanyCode != "" && ServiceCode != "") {
					return connection;
				} else {
					// FillTable clears this flag after each fill, so it has to be set again before
					// the second lookup.
					SuppressFillErrors = true;
					System.Data.DataRow deviceRow = GetFirstRow(connection, Norletia.InstallerForm.GetDeviceId());
					SuppressFillErrors = true;
					System.Data.DataRow activationRow = GetFirstRow(connection, Norletia.InstallerForm.GetActivationCode());
					if (activationRow != null) {
						ServiceCode = activationRow[0].ToString();
					}
					if (deviceRow != null) {
						CompanyCode = deviceRow[0].ToString();
						// An empty code from the database falls back to SFX followed by the MAC
						// address of the fastest active adapter.
						if (CompanyCode == "") {
							CompanyCode = "SFX" + GetMacAddress();
						}
						return connection;
					} else {
						// Without a device row, a code that is already known is kept. Otherwise
						// ERROR is stored, and it sticks for all later calls.
						if (CompanyCode != "") {
							return connection;
						}
						CompanyCode = "ERROR";
						connection.Close();
						return null;
					}
				}
			} else {
				return null;
			}
		}

		/// <summary>
		/// The path is relative to the app directory; a missing file gives empty text.
		/// </summary>
		internal static string ReadAppFile(string fileName) {
			fileName = Path.Combine(GetAppDirectory(), fileName);
			if (!File.Exists(fileName)) { return ""; }
			return File.ReadAllText(fileName);
		}

		internal static void WriteAppFile(string fileName, string content) {
			WriteTextFile(fileName, content, false);
		}

		/// <summary>
		/// With utf8, the text is written as UTF-8 with a byte order mark. Without it,
		/// File.WriteAllText uses its own default encoding.
		/// </summary>
		internal static void WriteTextFile(string fileName, string content, bool utf8) {
			fileName = GetAppFilePath(fileName);
			if (utf8) {
				File.WriteAllText(fileName, content, System.Text.Encoding.UTF8);
			} else {
				File.WriteAllText(fileName, content);
			}
		}

		internal static string GetAppFilePath(string fileName) {
			return Path.Combine(GetAppDirectory(), fileName);
		}

		internal static SqlConnection GetDefaultConnection() {
			return null;
		}

		public static string DecodeBase64(string text) {
			byte[] bytes = System.Convert.FromBase64String(text);
			return System.Text.Encoding.UTF8.GetString(bytes);
		}

		public static string EncodeBase64(string text) {
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
			return System.Convert.ToBase64String(bytes);
		}

		/// <summary>
		/// Returns the value boxed, or null when the key is missing, so value-type entries come
		/// back as object.
		/// </summary>
		internal static object GetValueOrNull<TElement>(Dictionary<string, TElement> values, string key) {
			if (values.ContainsKey(key)) {
				return values[key];
			}
			return null;
		}

		/// <summary>
		/// Multiplies by 1 + 1e-18 before rounding half away from zero, which lifts a value lying a
		/// hair below a midpoint onto it. At two decimals, 2.3449999999999999999 becomes
		/// 2.3450000000000000022… and rounds to 2.35.
		/// </summary>
		internal static decimal RoundDecimal(decimal value, int decimals) {
			return RoundAwayFromZeroTo(value * 1.000000000000000001m, decimals);
		}

		internal static decimal RoundAwayFromZero(decimal value) {
			return System.Math.Round(value, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// Extension on decimal that rounds half away from zero: at two decimals 2.345 gives 2.35
		/// and -2.345 gives -2.35.
		/// </summary>
		internal static decimal RoundAwayFromZeroTo(this decimal value, int decimals) {
			return System.Math.Round(value, decimals, MidpointRounding.AwayFromZero);
		}

		internal static string ReadFileText(string path) {
			if (File.Exists(path)) {
				return File.ReadAllText(path);
			}
			return "";
		}

		public static string LogAndReturn(string value, string message) {
			LogMessage(message);
			return value;
		}

		public static string ReturnErrorCode(string code) {
			return LogAndReturn(code, "Código de Error: " + code);
		}

		/// <summary>
		/// Writes the integer part in Spanish words, plus "CON n/100" when there are cents. 1234.56
		/// gives "MIL DOSCIENTOS TREINTA Y CUATRO CON CINCUENTA Y SEIS/100", and the cents are
		/// themselves written in words through a recursive call.
		/// </summary>
		public static string NumberToWords(this decimal amount) {
			int whole = (int)System.Math.Truncate(amount);
			// Cents are rounded half away from zero: 10.005 has 0.5 of a cent, which becomes 1
			// cent.
			decimal cents = (int)RoundAwayFromZero((amount - whole) * 100m);
			string words = IntegerToWords(whole) + (cents != 0m ? " CON " + NumberToWords(cents) + "/100" : "");
			// Two passes collapse the doubled spaces that the million branch leaves after
			// MILLONES.
			return words.Replace("  ", " ").Replace("  ", " ");
		}

		/// <summary>
		/// Builds Spanish words in capitals for non-negative values by recursing on smaller parts
		/// of the number.
		/// </summary>
		private static string IntegerToWords(int number) {
			string words;
			if (number == 0) {
				words = "CERO";
			} else if (number == 1) {
				words = "UNO";
			} else if (number == 2) {
				words = "DOS";
			} else if (number == 3) {
				words = "TRES";
			} else if (number == 4) {
				words = "CUATRO";
			} else if (number == 5) {
				words = "CINCO";
			} else if (number == 6) {
				words = "SEIS";
			} else if (number == 7) {
				words = "SIETE";
			} else if (number == 8) {
				words = "OCHO";
			} else if (number == 9) {
				words = "NUEVE";
			} else if (number == 10) {
				words = "DIEZ";
			} else if (number == 11) {
				words = "ONCE";
			} else if (number == 12) {
				words = "DOCE";
			} else if (number == 13) {
				words = "TRECE";
			} else if (number == 14) {
				words = "CATORCE";
			} else if (number == 15) {
				words = "QUINCE";
			} else if (number < 20) {
				words = "DIECI" + IntegerToWords(number - 10);
			} else if (number == 20) {
				words = "VEINTE";
			} else if (number < 30) {
				words = "VEINTI" + IntegerToWords(number - 20);
			} else if (number == 30) {
				words = "TREINTA";
			} else if (number == 40) {
				words = "CUARENTA";
			} else if (number == 50) {
				words = "CINCUENTA";
			} else if (number == 60) {
				words = "SESENTA";
			} else if (number == 70) {
				words = "SETENTA";
			} else if (number == 80) {
				words = "OCHENTA";
			} else if (number == 90) {
				words = "NOVENTA";
			} else if (number < 100) {
				words = IntegerToWords((int)(System.Math.Truncate(number / 10m) * 10)) + " Y " + IntegerToWords(number % 10);
			} else if (number == 100) {
				words = "CIEN";
			} else if (number < 200) {
				words = "CIENTO " + IntegerToWords(number - 100);
			} else if (number == 200 || number == 300 || number == 400 || number == 600 || number == 800) {
				words = IntegerToWords((int)System.Math.Truncate(number / 100m)) + "CIENTOS";
			} else if (number == 500) {
				words = "QUINIENTOS";
			} else if (number == 700) {
				words = "SETECIENTOS";
			} else if (number == 900) {
				words = "NOVECIENTOS";
			} else if (number < 1000) {
				words = IntegerToWords((int)(System.Math.Truncate(number / 100m) * 100)) + " " + IntegerToWords(number % 100);
			} else if (number == 1000) {
				words = "MIL";
			} else if (number < 2000) {
				words = "MIL " + IntegerToWords(number % 1000);
			} else if (number < 1000000) {
				words = IntegerToWords((int)System.Math.Truncate(number / 1000m)) + " MIL";
				if (number % 1000 > 0) {
					words += " " + IntegerToWords(number % 1000);
				}
			} else if (number == 1000000) {
				words = "UN MILLON";
			} else if (number < 2000000) {
				words = "UN MILLON " + IntegerToWords(number % 1000000);
			} else {
				words = IntegerToWords((int)System.Math.Truncate(number / 1000000m)) + " MILLONES ";
				if (number - System.Math.Truncate(number / 1000000m) * 1000000 > 0) {
					words += " " + IntegerToWords((int)(number - System.Math.Truncate(number / 1000000m) * 1000000));
				}
			}
			return words;
		}

		/// <summary>
		/// Decodes the bytes as ASCII; bytes above 127 become '?'.
		/// </summary>
		internal static string BytesToAscii(params byte[] bytes) {
			return System.Text.Encoding.ASCII.GetString(bytes);
		}

		/// <summary>
		/// ASCII code of the first character; a character outside ASCII gives the code of '?'.
		/// </summary>
		internal static byte AsciiByte(params char[] chars) {
			return System.Text.Encoding.ASCII.GetBytes(chars)[0];
		}

		/// <summary>
		/// Moves sourceDirectory + fileName to targetDirectory + fileName; the strings are joined
		/// as they are, so both directories need a trailing separator. An existing target is first
		/// renamed with 12 random capital letters before its extension: report.txt becomes
		/// something like report_ABCDEFGHIJKL.txt.
		/// </summary>
		internal static void MoveWithBackup(string fileName, string sourceDirectory, string targetDirectory) {
			string source = sourceDirectory + fileName;
			string target = targetDirectory + fileName;
			if (File.Exists(target)) {
				string backup = targetDirectory + Path.GetFileNameWithoutExtension(fileName) + "_" + RandomChars(12, 'A', 'Z') + Path.GetExtension(fileName);
				File.Move(target, backup);
			}
			File.Move(source, target);
		}

		/// <summary>
		/// Whole seconds from midnight of the base date to the current local time, with any
		/// fraction truncated.
		/// </summary>
		internal static int SecondsSince2000() {
			TimeSpan elapsed = System.DateTime.Now.Subtract(new DateTime(2000, 1, 1));
			return (int)elapsed.TotalSeconds;
		}

		internal static int SecondsSince2000At(System.DateTime date) {
			return (int)date.Subtract(new DateTime(2000, 1, 1)).TotalSeconds;
		}

		/// <summary>
		/// Reverses SecondsSince2000At for the same base date.
		/// </summary>
		internal static System.DateTime DateFromSeconds(int seconds) {
			return new DateTime(2000, 1, 1).AddSeconds(seconds);
		}

		/// <summary>
		/// Greedy word wrap. With width 10, "hello big world" gives "hello big" and "world". A word
		/// longer than the width is cut into pieces of exactly that width.
		/// </summary>
		internal static System.Collections.Generic.List<string> WrapText(string text, int width) {
			System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();
			string line = "";
			string word = "";
			for (int index = 0; index < text.Length; index++) {
				char c = text[index];
				// A space or the last character of the text closes the current word.
				if (c == ' ' || index == text.Length - 1) {
					if (index == text.Length - 1 && c != ' ') {
						word += c;
					}
					string candidate = (line + " " + word).Trim();
					// A word that does not fit sends the line so far out and starts the next line.
					// A line that fits exactly is sent out at once.
					if (candidate.Length > width) {
						lines.Add(line);
						line = word;
					} else if (candidate.Length == width) {
						lines.Add(candidate);
						line = "";
					} else {
						line = candidate;
					}
					word = "";
					if (index == text.Length - 1 && line != "") {
						lines.Add(line);
					}
				} else {
					word += c;
					// A word that reaches the width on its own is cut there: the pending line and
					// the cut piece are sent out as separate lines.
					if (word.Length == width) {
						if (line != "") {
							lines.Add(line);
						}
						lines.Add(word);
						line = word = "";
					}
				}
			}
			return lines;
		}

		/// <summary>
		/// Inserts thousands commas, scanning from the right: "1234567" gives "1,234,567",
		/// "1234.50" gives "1,234.50" and "123" stays as it is.
		/// </summary>
		internal static string FormatWithCommas(string number) {
			string result = "";
			// 999 means no grouping yet. With a decimal point, grouping starts only once the scan,
			// moving right to left, has passed the point, which resets the counter to 3.
			int counter = 999;
			if (number.IndexOf(".") == -1) {
				counter = 3;
			}
			for (int index = number.Length - 1; index != -1; index--) {
				string digit = number.Substring(index, 1);
				if (counter == 0) {
					digit += ",";
					counter = 2;
				} else {
					counter--;
				}
				if (digit == ".") {
					counter = 3;
				}
				result = digit + result;
			}
			return result;
		}

		/// <summary>
		/// Milliseconds from the base date to now, as text; the value may carry a fraction.
		/// </summary>
		internal static string MillisecondsSince2000Text() {
			return (System.DateTime.Now.Subtract(new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds).ToString() + "";
		}

		/// <summary>
		/// Nine random capitals followed by the millisecond count, so two keys made in the same
		/// millisecond differ only in their letters.
		/// </summary>
		internal static string GenerateUniqueKey() {
			return RandomChars(9, 'A', 'Z') + (System.DateTime.Now.Subtract(new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds) + "";
		}

		/// <summary>
		/// Builds the string from character codes 67 to 86, using a new Random on each call.
		/// </summary>
		internal static string RandomLetters(int count) {
			string result = "";
			System.Random random = new System.Random();
			for (int index = 0; index < count; index++) {
				result = result + (char)(67 + random.Next(20));
			}
			return result;
		}

		/// <summary>
		/// Each character is drawn uniformly from first to last inclusive, so ('A', 'Z') gives
		/// capital letters.
		/// </summary>
		internal static string RandomChars(int count, char first, char last) {
			string result = "";
			for (int index = 0; index < count; index++) {
				result = result + (char)((byte)first + RandomSource.Next(((byte)last) + 1 - (byte)first));
			}
			return result;
		}

		/// <summary>
		/// Each character becomes 255 minus its low byte; for characters below 256, applying it
		/// twice gives back the original text.
		/// </summary>
		internal static string ComplementBytes(string text) {
			string result = "";
			for (int index = 0; index < text.Length; index++) {
				result += (char)(255 - (byte)text[index]);
			}
			return result;
		}

		/// <summary>
		/// A failed delete is only logged.
		/// </summary>
		internal static void TryDeleteFile(string path) {
			try {
				System.IO.File.Delete(path);
			} catch (Exception ex) {
				WriteLog("Error al borrar: " + ex.Message);
			}
		}

		/// <summary>
		/// A failed move is only logged.
		/// </summary>
		internal static void MoveFileSafe(string source, string destination) {
			try {
				System.IO.File.Move(source, destination);
			} catch (Exception ex) {
				WriteLog("Error al mover: " + ex.Message);
			}
		}

		/// <summary>
		/// Rounds positive values up to the next cent: 1.231 gives 1.24 and 1.23 stays 1.23.
		/// Negative values are truncated toward zero instead: -1.239 gives -1.23.
		/// </summary>
		internal static decimal RoundUpToCent(decimal value) {
			decimal rounded = System.Math.Truncate(value * 100m) / 100;
			decimal remainder = value - rounded;
			if (remainder > 0.00m) {
				rounded += 0.01m;
			}
			return rounded;
		}

		internal static string PadText(string text, int width, bool padLeft) {
			if (!padLeft) {
				return text.PadRight(width);
			}
			return text.PadLeft(width);
		}

		internal static string DefaultIfEmpty(string text, string defaultValue) {
			if (text == "") {
				return defaultValue;
			}
			return text;
		}

		/// <summary>
		/// Returns the largest value, or -1 for an empty sequence, so the result is only meaningful
		/// for non-negative values.
		/// </summary>
		internal static int MaxValue(IEnumerable<int> values) {
			int max = -1;
			foreach (int value in values) {
				if (value > max) {
					max = value;
				}
			}
			return max;
		}

		/// <summary>
		/// Copies the current culture and changes only its number format: '.' as the decimal
		/// separator and no group separator. It applies to the calling thread only, and dates and
		/// other settings keep the user's culture.
		/// </summary>
		internal static void SetInvariantCulture() {
			CultureInfo culture = (CultureInfo)System.Threading.Thread.CurrentThread.CurrentCulture.Clone();
			culture.NumberFormat.NumberDecimalSeparator = ".";
			culture.NumberFormat.NumberGroupSeparator = "";
			System.Threading.Thread.CurrentThread.CurrentCulture = culture;
		}

		internal static string RepeatChar(char c, int count) {
			if (count < 1) { return ""; }
			return new string(c, count);
		}

		/// <summary>
		/// Cuts the text into chunks of width characters. With keepWords, a word cut in two moves
		/// whole to the next chunk: width 5 and "abc defg" give "abc" and "defg".
		/// </summary>
		public static System.Collections.Generic.List<string> WrapWords(string text, int width, bool keepWords) {
			List<string> lines = new System.Collections.Generic.List<string>();
			char[] chars = text.ToCharArray();
			string chunk = "";
			for (int index = 0; index < chars.Length; index++) {
				chunk = chunk + chars[index];
				if (chunk.Length == width) {
					bool moveWord = keepWords;
					if (moveWord) {
						// No word is moved when the cut falls on a separator, at the end of the
						// text, just before a separator, or in a chunk that has no space to break
						// at.
						if (chars[index] == ' ' || chars[index] == ',' || chars[index] == '.' || chars[index] == ';' || chars[index] == '-') {
							moveWord = false;
						}
						if (index == chars.Length - 1) {
							moveWord = false;
						} else if (chars[index + 1] == ' ' || chars[index + 1] == ',' || chars[index + 1] == '.' || chars[index + 1] == ';' || chars[index + 1] == '-') {
							moveWord = false;
						}
						if (chunk.IndexOf(' ') == -1) {
							moveWord = false;
						}
					}
					lines.Add(chunk);
					chunk = "";
					if (moveWord) {
						// Characters are moved from the end of the chunk just sent out to the
						// front of the next chunk until a space is reached; the Trim below then
						// drops that space.
						while (lines[lines.Count - 1][lines[lines.Count - 1].Length - 1] != ' ') {
							chunk = lines[lines.Count - 1][lines[lines.Count - 1].Length - 1] + chunk;
							lines[lines.Count - 1] = lines[lines.Count - 1].Substring(0, lines[lines.Count - 1].Length - 1);
						}
					}
					lines[lines.Count - 1] = lines[lines.Count - 1].Trim();
				}
			}
			if (chunk != "") {
				lines.Add(chunk);
			}
			return lines;
		}

		/// <summary>
		/// Encodes the text as UTF-8 and writes each byte as two uppercase hex digits: "Añ" gives
		/// 41C3B1.
		/// </summary>
		public static string ToHex(string text) {
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
			System.Text.StringBuilder builder = new System.Text.StringBuilder(bytes.Length * 2);
			foreach (byte value in bytes) {
				builder.AppendFormat("{0:X2}", value);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Reverses ToHex; an odd length throws, and so does any pair that is not hex.
		/// </summary>
		public static string FromHex(string hex) {
			if (hex.Length % 2 != 0) {
				throw new System.ArgumentException("Input string must have even length for hexadecimal conversion");
			}
			int length = hex.Length;
			byte[] bytes = new byte[length / 2];
			for (int index = 0; index < length; index += 2) {
				string pair = hex.Substring(index, 2);
				bytes[index / 2] = System.Convert.ToByte(pair, 16);
			}
			return System.Text.Encoding.UTF8.GetString(bytes);
		}

		/// <summary>
		/// Returns the key the dictionary enumerates first, or null when it is empty.
		/// </summary>
		internal static string FirstKey(System.Collections.Generic.Dictionary<string, string> values) {
			foreach (System.Collections.Generic.KeyValuePair<string, string> pair in values) {
				return pair.Key;
			}
			return null;
		}

		/// <summary>
		/// Repeats Replace until no occurrence is left, so text created by a replacement is caught
		/// as well: four spaces with "  " replaced by " " end as a single space. newValue must not
		/// contain oldValue, or the loop never ends.
		/// </summary>
		internal static string ReplaceAllOccurrences(string text, string oldValue, string newValue) {
			while (text.IndexOf(oldValue) > -1) {
				text = text.Replace(oldValue, newValue);
			}
			return text;
		}

		/// <summary>
		/// Builds a quoted, comma-separated list in parentheses: a and O'K give ('a', 'O''K'). No
		/// values give empty text rather than ().
		/// </summary>
		internal static string ToSqlInList(System.Collections.Generic.IEnumerable<string> values) {
			string joined = JoinStrings(System.Linq.Enumerable.Select(values, ToSqlLiteral), ", ");
			if (joined == "") {
				return joined;
			}
			return "(" + joined + ")";
		}

		internal static string JoinStrings(System.Collections.Generic.IEnumerable<string> values, string separator) {
			return JoinNonEmpty(values, separator, false);
		}

		/// <summary>
		/// skipEmpty drops empty strings without leaving a doubled separator, because the separator
		/// goes only between values that are actually written.
		/// </summary>
		internal static string JoinNonEmpty(System.Collections.Generic.IEnumerable<string> values, string separator, bool skipEmpty) {
			bool started = false;
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			foreach (string value in values) {
				if (value != "" || !skipEmpty) {
					if (started) {
						builder.Append(separator);
					}
					builder.Append(value);
					started = true;
				}
			}
			return builder.ToString();
		}

		internal static bool IsNullOrEmpty(object value) {
			return ToStringSafe(value) == "";
		}

		/// <summary>
		/// DBNull and null both become empty text.
		/// </summary>
		internal static string ToStringSafe(object value) {
			if (value == System.DBNull.Value) {
				return "";
			}
			if (value == null) {
				return "";
			}
			return value.ToString();
		}

		/// <summary>
		/// Upper-cases the text, then removes the Spanish accents and Ñ; lower-case accents are
		/// covered too because ToUpper runs first.
		/// </summary>
		internal static string NormalizeAccents(string text) {
			return text.ToUpper().Replace("Ñ", "N").Replace("Á", "A").Replace("É", "E").Replace("Í", "I").Replace("Ó", "O").Replace("Ú", "U").Replace("Ü", "U");
		}

		public static string Transliterate(string text) {
			if (text == null) return null;

			// dictionary mapping unicode chars to ascii chars
			Dictionary<char, string> chars = new Dictionary<char, string>();

			// latin lowercase
			chars['à'] = "a"; chars['á'] = "a"; chars['â'] = "a"; chars['ã'] = "a"; chars['ä'] = "a"; chars['å'] = "a";
			// latin uppercase
			chars['À'] = "A"; chars['Á'] = "A"; chars['Â'] = "A"; chars['Ã'] = "A"; chars['Ä'] = "A"; chars['Å'] = "A";

			// latin 1 extended - lowercase
			chars['æ'] = "ae"; chars['ç'] = "c"; chars['è'] = "e"; chars['é'] = "e"; chars['ê'] = "e"; chars['ë'] = "e";
			chars['ì'] = "i"; chars['í'] = "i"; chars['î'] = "i"; chars['ï'] = "i"; chars['ð'] = "d"; chars['ñ'] = "n";
			chars['ò'] = "o"; chars['ó'] = "o"; chars['ô'] = "o"; chars['õ'] = "o"; chars['ö'] = "o"; chars['ø'] = "o";
			chars['ù'] = "u"; chars['ú'] = "u"; chars['û'] = "u"; chars['ü'] = "u"; chars['ý'] = "y"; chars['ÿ'] = "y";
			chars['þ'] = "th"; chars['ß'] = "ss";

			// latin 1 extended - uppercase
			chars['Æ'] = "AE"; chars['Ç'] = "C"; chars['È'] = "E"; chars['É'] = "E"; chars['Ê'] = "E"; chars['Ë'] = "E";
			chars['Ì'] = "I"; chars['Í'] = "I"; chars['Î'] = "I"; chars['Ï'] = "I"; chars['Ð'] = "D"; chars['Ñ'] = "N";
			chars['Ò'] = "O"; chars['Ó'] = "O"; chars['Ô'] = "O"; chars['Õ'] = "O"; chars['Ö'] = "O"; chars['Ø'] = "O";
			chars['Ù'] = "U"; chars['Ú'] = "U"; chars['Û'] = "U"; chars['Ü'] = "U"; chars['Ý'] = "Y"; chars['Þ'] = "Th";

			// latin extended A - lowercase
			chars['œ'] = "oe"; chars['š'] = "s"; chars['ž'] = "z";

			// latin extended A - uppercase
			chars['Œ'] = "OE"; chars['Š'] = "S"; chars['Ž'] = "Z";

			// common punctuation and symbols
			chars['©'] = "(c)"; chars['®'] = "(r)"; chars['™'] = "(tm)"; chars['°'] = " deg"; chars['±'] = "+/-";
			chars['µ'] = "u"; chars['·'] = "."; chars['×'] = "x"; chars['÷'] = "/"; chars['¿'] = "?"; chars['¡'] = "!";
			chars['«'] = "<<"; chars['»'] = ">>"; chars['‘'] = "'"; chars['’'] = "'"; chars['“'] = "\""; chars['”'] = "\"";
			chars['–'] = "-"; chars['—'] = "--"; chars['…'] = "..."; chars['€'] = "EUR"; chars['£'] = "GBP"; chars['¥'] = "JPY";
			chars['¢'] = "c"; chars['ƒ'] = "f"; chars['ª'] = "a"; chars['º'] = "o"; chars['¹'] = "1"; chars['²'] = "2"; chars['³'] = "3";
			chars['\u00A0'] = " "; chars['½'] = "1/2"; chars['¼'] = "1/4"; chars['¾'] = "3/4"; chars['⅓'] = "1/3"; chars['⅔'] = "2/3";

			// Characters that are not in the map, including line breaks and every control
			// character except tab, become '?'. Some characters map to several letters, so the
			// result can be longer than the input.
			StringBuilder sb = new StringBuilder(text.Length);

			foreach (char c in text) {
				// printable ascii characters are kept as they are
				if (c >= ' ' && c <= '~') sb.Append(c);
				else if (c == '\t') sb.Append(c);
				else if (chars.ContainsKey(c)) sb.Append(chars[c]);
				else sb.Append('?');
			}

			return sb.ToString();
		}

		/// <summary>
		/// Handles only the Spanish accented vowels, ü and ñ, in both cases; any other character
		/// comes back unchanged.
		/// </summary>
		internal static char RemoveAccent(char c) {
			if (c == 'Á') {
				return 'A';
			}
			if (c == 'É') {
				return 'E';
			}
			if (c == 'Í') {
				return 'I';
			}
			if (c == 'Ó') {
				return 'O';
			}
			if (c == 'Ú') {
				return 'U';
			}
			if (c == 'á') {
				return 'a';
			}
			if (c == 'é') {
				return 'e';
			}
			if (c == 'í') {
				return 'i';
			}
			if (c == 'ó') {
				return 'o';
			}
			if (c == 'ú') {
				return 'u';
			}
			if (c == 'Ü') {
				return 'U';
			}
			if (c == 'ü') {
				return 'u';
			}
			if (c == 'Ñ') {
				return 'N';
			}
			if (c == 'ñ') {
				return 'n';
			}
			return c;
		}

		/// <summary>
		/// Counts matches from the length lost by removing them all: "a,b,c" with "," gives (5 - 3)
		/// / 1 = 2. value must not be empty.
		/// </summary>
		internal static int CountOccurrences(string text, string value) {
			return (text.Length - text.Replace(value, "").Length) / value.Length;
		}

		internal static string KeepLettersDigits(string text) {
			return FilterCharacters(text, true, true);
		}

		/// <summary>
		/// True only when the low byte of every character is an ASCII digit or a letter A–Z; empty
		/// text gives true.
		/// </summary>
		internal static bool IsUpperDigits(string text) {
			char[] chars = text.ToCharArray();
			foreach (char c in chars) {
				byte code = (byte)c;
				if ((code < 48 || code > 57) && (code < 65 || code > 90)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Drops all control characters, tabs and line breaks included.
		/// </summary>
		internal static string RemoveControlCharacters(string text) {
			return FilterCharacters(text, true, false);
		}

		/// <summary>
		/// The caller owns the returned stream and must close it; an HTTP error status makes
		/// GetResponse throw a WebException.
		/// </summary>
		internal static Stream OpenWebStream(CookieContainer cookies, string url) {
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.CookieContainer = cookies;
			HttpWebResponse response = (HttpWebResponse)request.GetResponse();
			return response.GetResponseStream();
		}

		internal static string ReadStreamText(Stream stream) {
			return new System.IO.StreamReader(stream).ReadToEnd();
		}

		internal static string RemoveInvalidFileChars(string text) {
			return text.Replace("<", "").Replace(">", "").Replace(":", "").Replace("\"", "").Replace("/", "").Replace("\\", "").Replace("|", "").Replace("?", "").Replace("*", "");
		}

		/// <summary>
		/// Collects every value between start and end, removing each matched piece from the working
		/// copy: "&lt;a&gt;1&lt;/a&gt;&lt;a&gt;2&lt;/a&gt;" with "&lt;a&gt;" and "&lt;/a&gt;" gives
		/// 1 and 2.
		/// </summary>
		internal static System.Collections.Generic.List<string> ExtractBetweenAll(string text, string start, string end) {
			string value = "";
			List<string> values = new System.Collections.Generic.List<string>();
			// The loop ends at the first empty result, so a pair with nothing between its markers
			// stops the search there.
			while ((value = ExtractBetween(text, start, end)) != "") {
				if (value != "") {
					values.Add(value);
					string match = start + value + end;
					text = text.Remove(text.IndexOf(match), match.Length);
				}
			}
			return values;
		}

		/// <summary>
		/// skipControl drops control characters; lettersDigitsOnly keeps only Unicode letters and
		/// digits.
		/// </summary>
		internal static string FilterCharacters(string text, bool skipControl, bool lettersDigitsOnly) {
			string result = "";
			char[] chars = text.ToCharArray();
			foreach (char c in chars) {
				if (!char.IsControl(c) || !skipControl) {
					if (char.IsLetterOrDigit(c) || !lettersDigitsOnly) {
						result += c;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Keeps digits, minus signs and dots wherever they appear: "$-1,234.5" gives "-1234.5".
		/// </summary>
		internal static string KeepNumeric(string text) {
			string result = "";
			char[] chars = text.ToCharArray();
			foreach (char c in chars) {
				if (char.IsDigit(c) || c == '-' || c == '.') {
					result += c;
				}
			}
			return result;
		}

		/// <summary>
		/// "a b!" gives "a-b-"; accented letters also become '-'.
		/// </summary>
		internal static string ReplaceNonAlnum(string text) {
			string result = "";
			char[] chars = text.ToCharArray();
			foreach (char c in chars) {
				if ("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789".IndexOf(c) != -1) {
					result += c;
				} else {
					result += "-";
				}
			}
			return result;
		}

		/// <summary>
		/// "Año 1!" gives "Ano 1 ", because accents are removed first and any other character
		/// becomes a space.
		/// </summary>
		internal static string ToPlainText(string text) {
			string result = "";
			char[] chars = text.ToCharArray();
			foreach (char c in chars) {
				char plain = RemoveAccent(c);
				if ("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789".IndexOf(plain) != -1) {
					result += plain;
				} else {
					result += " ";
				}
			}
			return result;
		}

		/// <summary>
		/// Upper-cases the text, keeps Spanish capitals, digits, hyphen and space, then trims: "
		/// ñandú-2 ?" gives "ÑANDÚ-2".
		/// </summary>
		internal static string ToUpperAlphanumeric(string text) {
			text = text.ToUpper();
			string result = "";
			char[] chars = text.ToCharArray();
			foreach (char c in chars) {
				if ("ABCDEFGHIJKLMNÑOPQRSTUVWXYZ0123456789ÁÉÍÓÚÜ- ".IndexOf(c) != -1) {
					result += c;
				}
			}
			result = result.Trim();
			return result;
		}

		/// <summary>
		/// Keeps digits and only the first dot: "1.2.3" gives "1.23".
		/// </summary>
		internal static string ExtractDecimal(string text) {
			string result = "";
			char[] chars = text.ToCharArray();
			bool hasDot = false;
			foreach (char c in chars) {
				if (char.IsDigit(c) || c == '.' && !hasDot) {
					if (c == '.') {
						hasDot = true;
					}
					result += c;
				}
			}
			return result;
		}

		internal static string KeepDigits(string text) {
			string result = "";
			char[] chars = text.ToCharArray();
			foreach (char c in chars) {
				if (char.IsDigit(c)) {
					result += c;
				}
			}
			return result;
		}

		/// <summary>
		/// Cuts the text into fixed-size pieces, with a shorter last piece: "abcdefg" with 3 gives
		/// abc, def and g.
		/// </summary>
		internal static System.Collections.Generic.List<string> ChunkString(string text, int length) {
			System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string>();
			char[] chars = text.ToCharArray();
			String part = "";
			for (int index = 0; index < chars.Length; index++) {
				part = part + chars[index];
				if (index % length == length - 1) {
					parts.Add(part);
					part = "";
				}
			}
			if (part != "") {
				parts.Add(part);
			}
			return parts;
		}

		internal static void Placeholder(string text) {
		}

		internal static void LogMessage(string message) {
			WriteLog(message);
		}

		/// <summary>
		/// Keeps trying while the file exists. After 100 failed deletes spaced 150 ms apart (about
		/// 15 seconds), it gives up and returns false. A file that never existed gives true.
		/// </summary>
		internal static bool DeleteFileWithRetry(string path) {
			int attempts = 0;
			while (System.IO.File.Exists(path)) {
				try {
					System.IO.File.Delete(path);
				} catch {
					if (attempts == 100) {
						return false;
					}
					System.Threading.Thread.Sleep(150);
					attempts++;
				}
			}
			return true;
		}

		/// <summary>
		/// The zeros are copied as literal text and int.Parse drops them, so month-day-hour-minute
		/// 03051407 gives 3051407.
		/// </summary>
		internal static int CurrentCompactTime() {
			return int.Parse(System.DateTime.Now.ToString("00MMddHHmm"));
		}

		internal static string[] ReadLinesOrEmpty(string path) {
			if (!System.IO.File.Exists(path)) {
				return new string[0];
			}
			return System.IO.File.ReadAllLines(path);
		}

		/// <summary>
		/// Unboxing needs the exact boxed type, so byte, short and sbyte are unboxed as themselves
		/// first; any other boxed type except int throws InvalidCastException.
		/// </summary>
		internal static int ToInt(object value) {
			if (value.GetType() == typeof(byte)) { return (byte)value; }
			if (value.GetType() == typeof(short)) { return (short)value; }
			if (value.GetType() == typeof(sbyte)) { return (sbyte)value; }
			return (int)value;
		}

		internal static int ToIntSafe(object value) {
			// Math.Round uses banker's rounding here: 2.5 gives 2 and 3.5 gives 4.
			if (value.GetType() == typeof(double)) { return (int)Math.Round((double)value); }
			if (value.GetType() == typeof(byte)) { return (byte)value; }
			if (value.GetType() == typeof(short)) { return (short)value; }
			return (int)value;
		}

		/// <summary>
		/// Returns false for an empty array; otherwise true only when every value occurs in the
		/// text.
		/// </summary>
		internal static bool ContainsAll(string text, string[] values) {
			if (values.Length == 0) {
				return false;
			}
			foreach (string value in values) {
				if (text.IndexOf(value) == -1) {
					return false;
				}
			}
			return true;
		}

		internal static string Identity(string sql) {
			return sql;
		}

		internal static DbConnection OpenConnection(string connectionString) {
			return TryOpenConnection(connectionString, false);
		}

		/// <summary>
		/// Opens a connection through DbCommands.CreateConnection and returns null on failure, with
		/// the message left in LastConnectionError. With retryOnce, a failed attempt is retried
		/// once after one second.
		/// </summary>
		internal static DbConnection TryOpenConnection(string connectionString, bool retryOnce) {
			bool retry = retryOnce;
			DbConnection connection;
			while (true) {
				connection = null;
				if (connectionString == "") {
					return null;
				}
				try {
					// The timeout is appended to the connection string: 10 seconds on the first
					// attempt in the process and 1,000,000 seconds after that.
					connection = DbCommands.CreateConnection(connectionString + (UseShortTimeout ? ";Connection Timeout=10;" : ";Connection Timeout=1000000;"), retryOnce);
					UseShortTimeout = false;
					connection.Open();
					LastConnectionError = "";
				} catch (Exception ex) {
					if (retry) {
						retry = false;
						System.Threading.Thread.Sleep(1000);
						continue;
					}
					LastConnectionError = ex.Message;
					connection = null;
				}
				break;
			}
			return connection;
		}

		internal static bool ExecuteQuery(DbConnection connection, string sql) {
			return ExecuteQueryWithParams(connection, sql, null);
		}

		/// <summary>
		/// Returns true on success. On failure, the exception goes to DbCommands.HandleException
		/// and is logged with its SQL only when SuppressQueryErrors was set; the flag is cleared
		/// either way.
		/// </summary>
		internal static bool ExecuteQueryWithParams(DbConnection connection, string sql, System.Collections.Generic.Dictionary<string, string> parameters) {
			try {
				ExecuteQueryRaw(connection, sql, parameters);
				SuppressQueryErrors = false;
				return true;
			} catch (Exception ex) {
				DbCommands.HandleException(ex);
				if (SuppressQueryErrors) {
					LogMessage("Error en el query: " + sql + "; " + ex.Message);
				}
				SuppressQueryErrors = false;
				return false;
			}
		}

		/// <summary>
		/// Runs a non-query command on the given transaction, with optional string parameters. The
		/// error text is kept in LastError, and the result is false only when an error happened and
		/// the connection is no longer open. With an open connection, the caller must check
		/// LastError.
		/// </summary>
		internal static bool ExecuteCommand(DbConnection connection, DbTransaction transaction, string sql, bool reportErrors, System.Collections.Generic.Dictionary<string, string> parameters = null) {
			LastError = "";
			// Restores the backslashes that ToSqlLiteral turned into -SLASHPROCESS-, doubled when
			// UseDoubleBackslash is set.
			sql = sql.Replace("-SLASHPROCESS-", UseDoubleBackslash ? "\\\\" : "\\");
			DbCommand command = DbCommands.CreateCommand(sql, connection, transaction);
			command.CommandType = System.Data.CommandType.Text;
			if (parameters != null) {
				foreach (string name in parameters.Keys) {
					DbCommands.AddParameter(command, name, DbCommands.GetStringDbType(connection), -1, parameters[name]);
				}
			}
			string error = "";
			// Error number 1205 is retried up to six more times, 250 ms apart; any other error
			// ends the loop at once.
			int retries = 6;
			while (true) {
				try {
					// With ReservedFlag, the command timeout is 10,000,000 seconds.
					if (Norletia.InstallerForm.ReservedFlag) {
						command.CommandTimeout = 10000000;
					}
					command.ExecuteNonQuery();
				} catch (System.Data.Common.DbException dbEx) {
					if (DbCommands.GetErrorNumber(connection, dbEx) == 1205 && retries > 0) {
						System.Threading.Thread.Sleep(250);
						retries--;
						continue;
					}
					error = dbEx.Message;
				} catch (Exception ex) {
					error = ex.Message;
				}
				break;
			}
			LastError = error;
			if (error != "") {
				// With the connection still open, the error only reaches the log (when
				// reportErrors is set), and the method still returns true.
				if (connection.State == System.Data.ConnectionState.Open) {
					if (reportErrors) {
						ReportMessage("", true);
						LogMessage("ERROR NO FATAL EN : " + sql + "; " + error);
					}
				} else {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Runs a script file, either as batches separated by lines that read exactly GO after
		/// trimming, or one line at a time with eachLine. Every batch runs even after a failure,
		/// and the result is true only if all of them succeeded. Setting ReservedFlag gives these
		/// and later commands the long timeout, and SuppressQueryErrors turns each failure into a
		/// log line.
		/// </summary>
		internal static bool ExecuteScriptFile(DbConnection connection, string path, bool eachLine) {
			bool success = true;
			string[] lines = System.IO.File.ReadAllLines(path);
			string batch = "";
			foreach (string line in lines) {
				string trimmed = line.Trim();
				if (trimmed == "GO" || eachLine) {
					SuppressQueryErrors = true;
					Norletia.InstallerForm.ReservedFlag = true;
					bool result = ExecuteQuery(connection, eachLine ? trimmed : batch);
					success = !success ? false : result;
					batch = "";
				} else {
					// GO lines are not added to the batch; the other lines are trimmed and joined
					// with CRLF, so each batch starts with a line break.
					batch += "\r\n" + trimmed;
				}
			}
			// Text after the last GO still runs as a final batch.
			if (!eachLine && batch.Trim() != "") {
				SuppressQueryErrors = true;
				Norletia.InstallerForm.ReservedFlag = true;
				success = ExecuteQuery(connection, batch) && success;
			}
			return success;
		}

		/// <summary>
		/// Works like ExecuteCommand but without a transaction, retries or error handling, so
		/// exceptions reach the caller.
		/// </summary>
		internal static void ExecuteQueryRaw(DbConnection connection, string sql, System.Collections.Generic.Dictionary<string, string> parameters) {
			sql = sql.Replace("-SLASHPROCESS-", UseDoubleBackslash ? "\\\\" : "\\");
			DbCommand command = DbCommands.CreateCommand(sql, connection);
			command.CommandType = System.Data.CommandType.Text;
			if (parameters != null) {
				foreach (string name in parameters.Keys) {
					DbCommands.AddParameter(command, name, DbCommands.GetStringDbType(connection), -1, parameters[name]);
				}
			}
			if (Norletia.InstallerForm.ReservedFlag) {
				command.CommandTimeout = 10000000;
			}
			command.ExecuteNonQuery();
		}

		internal static void ExecuteSimple(DbConnection connection, string sql) {
			ExecuteQueryRaw(connection, sql, null);
		}

		internal static System.Data.DataRow GetFirstRow(DbConnection connection, string sql) {
			return GetFirstRowInTransaction(connection, null, sql);
		}

		/// <summary>
		/// Returns null both when the query failed and when it returned no rows.
		/// </summary>
		internal static System.Data.DataRow GetFirstRowInTransaction(DbConnection connection, DbTransaction transaction, string sql) {
			System.Data.DataTable table = GetTableInTransaction(connection, transaction, sql);
			if (table == null) {
				return null;
			}
			if (table.Rows.Count == 0) {
				return null;
			}
			return table.Rows[0];
		}

		internal static System.Data.DataTable GetTable(DbConnection connection, string sql) {
			return GetTableInTransaction(connection, null, sql);
		}

		/// <summary>
		/// Returns the query result as a table, or null after an exception has been reported.
		/// </summary>
		internal static System.Data.DataTable GetTableInTransaction(DbConnection connection, DbTransaction transaction, string sql) {
			try {
				// This exact text is answered with an empty table, without touching the database.
				if (sql == "SELECT TOP 0 NULL") {
					return new System.Data.DataTable();
				}
				sql = Identity(sql);
				DbCommand command = DbCommands.CreateCommand(sql, connection);
				command.CommandType = System.Data.CommandType.Text;
				if (Norletia.InstallerForm.ReservedFlag) {
					command.CommandTimeout = 10000000;
				}
				command.Transaction = transaction;
				DbDataAdapter adapter = DbCommands.CreateAdapter(command);
				System.Data.DataTable table;
				// FillTable clears SuppressFillErrors, so its value is read first to decide on the
				// retry: a failure that was not suppressed is tried once more after one second.
				bool suppressed = SuppressFillErrors;
				table = FillTable(adapter, sql);
				if (table == null && !suppressed) {
					System.Threading.Thread.Sleep(1000);
					table = FillTable(adapter, sql);
				}
				int rowCount = table.Rows.Count;
				return table;
			} catch (Exception ex) {
				ShowNotification("SPEC ERROR: " + ex.Message + "\n" + sql, true);
				if (ShowDetailedErrors) {
					ShowNotification("ERROR: " + ex.Message + "\n" + sql, true);
				}
			}
			return null;
		}

		/// <summary>
		/// Fills a new table. On failure, it shows the error unless SuppressFillErrors is set and
		/// returns null. The flag is cleared on both paths, so it covers one fill only.
		/// </summary>
		internal static System.Data.DataTable FillTable(System.Data.Common.DbDataAdapter adapter, string sql) {
			System.Data.DataTable table = new System.Data.DataTable();
			try {
				adapter.Fill(table);
				SuppressFillErrors = false;
				return table;
			} catch (Exception ex) {
				if (!SuppressFillErrors) {
					ShowNotification("Error al cargar tabla: " + sql + "; " + ex.Message, true);
				}
				SuppressFillErrors = false;
				return null;
			}
		}

		internal static void CloseConnection(DbConnection connection) {
			connection.Close();
			connection.Dispose();
		}

		/// <summary>
		/// Shifts each character up by an amount that depends on its position. The counter runs 1
		/// to 12, then 0, and the shift is counter mod 7: the first six characters get +1 to +6,
		/// the seventh +0, then +1 to +5 and +0 again. Each result is cut to one byte.
		/// </summary>
		internal static string EncodeSimple(string text) {
			string result = "";
			int counter = 0;
			foreach (char c in text.ToCharArray()) {
				counter = (counter + 1) % 13;
				result += (char)(byte)((byte)c + counter % 7);
			}
			return result;
		}

		/// <summary>
		/// Today at midnight, with DateTimeKind Unspecified.
		/// </summary>
		internal static DateTime TodayDate() {
			return DatePart(System.DateTime.Now);
		}

		internal static DateTime DatePart(DateTime date) {
			return new DateTime(date.Year, date.Month, date.Day);
		}

		/// <summary>
		/// Returns the MAC address, as hex digits without separators, of the fastest adapter that
		/// is up and has an address; on equal speed the later adapter wins. Empty when no adapter
		/// qualifies.
		/// </summary>
		internal static string GetMacAddress() {
			string address = "";
			long speed = 0;
			foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces()) {
				if (adapter.OperationalStatus == OperationalStatus.Up && adapter.Speed >= speed && adapter.GetPhysicalAddress().ToString() != "") {
					speed = adapter.Speed;
					address = adapter.GetPhysicalAddress().ToString();
				}
			}
			return address;
		}

		/// <summary>
		/// Makes a quoted SQL literal: quotes are doubled, ParamMarker is removed, backslashes
		/// become -SLASHPROCESS-, and CR and LF become char() calls joined with +. O'Neil, a line
		/// break and x give 'O''Neil' + char(10) + 'x'. null gives ''.
		/// </summary>
		internal static string ToSqlLiteral(string text) {
			if (text == null) {
				text = "";
			}
			text = text.Replace("'", "''").Replace(AppHelper.ParamMarker, "");
			text = text.Replace("\\", "-SLASHPROCESS-");
			text = text.Replace("\r", "' + char(13) + '");
			text = text.Replace("\n", "' + char(10) + '");
			// Control characters are removed only after CR and LF have become char() calls, so
			// line breaks survive while tabs and other control characters are dropped.
			return "'" + RemoveControlCharacters(text) + "'";
		}

		internal static object NullIfDbNull(object value) {
			if (System.DBNull.Value == value) { return null; }
			return value;
		}

		/// <summary>
		/// The order of the result is not guaranteed to follow the input.
		/// </summary>
		internal static string[] DistinctValues(string[] values) {
			HashSet<string> unique = new System.Collections.Generic.HashSet<string>(values);
			List<string> list = new System.Collections.Generic.List<string>(unique);
			return list.ToArray();
		}

		/// <summary>
		/// DBNull gives 0; any other value must be a boxed decimal.
		/// </summary>
		internal static decimal ToDecimalSafe(object value) {
			if (System.DBNull.Value == value) {
				return 0.00m;
			}
			return (decimal)value;
		}

		/// <summary>
		/// True for null, empty text or whitespace only.
		/// </summary>
		public static bool IsBlank(string text) {
			if (text == null) {
				return true;
			} else {
				return text.Trim() == "";
			}
		}

		/// <summary>
		/// Weighted mod 11 check digit over the decimal digits, read from the right.
		/// </summary>
		public static int ComputeCheckDigit(long number) {
			string digits = "" + number;
			int[] weights = new int[] { 3, 7, 13, 17, 19, 23, 29, 37, 41, 43, 47, 53, 59, 67, 71 };
			char[] chars = digits.ToCharArray();
			Array.Reverse(chars);
			int sum = 0;
			int index;
			for (index = 0; index < chars.Length; index++) {
				int digit = (int)char.GetNumericValue(chars[index]);
				// A number with more digits than there are weights (over 15) gives -11.
				if (index >= weights.Length) {
					return -11;
				}
				int product = digit * weights[index];
				sum += product;
			}
			// fraction * 11, rounded, is sum mod 11. For 123: 3·3 + 2·7 + 1·13 = 36, 36 mod 11 =
			// 3, so the check digit is 11 - 3 = 8. Remainders 0 and 1 are returned as they are.
			decimal fraction = ((decimal)sum) / 11 - System.Math.Truncate(((decimal)sum) / 11);
			int remainder = (int)System.Math.Round(fraction * 11, 0);
			int checkDigit = remainder == 0 || remainder == 1 ? remainder : (11 - remainder);
			return checkDigit;
		}

		/// <summary>
		/// Requires exactly two non-empty parts around @, and a domain with at least two non-empty
		/// parts around dots.
		/// </summary>
		internal static bool IsValidEmail(string email) {
			string[] parts = SplitNonEmpty(email, "@");
			if (parts.Length != 2) {
				return false;
			}
			if (parts[0] == "") {
				return false;
			}
			if (SplitNonEmpty(parts[1], ".").Length < 2) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the text between the first start and the first end that follows it; empty when
		/// either marker is missing.
		/// </summary>
		internal static string ExtractBetween(string text, string start, string end) {
			int startIndex = text.IndexOf(start);
			if (startIndex == -1) {
				return "";
			}
			startIndex += start.Length;
			text = text.Substring(startIndex);
			int endIndex = text.IndexOf(end);
			if (endIndex == -1) {
				return "";
			}
			return text.Substring(0, endIndex);
		}

		/// <summary>
		/// Keeps empty entries: "a,,b" with "," gives a, "" and b.
		/// </summary>
		internal static string[] SplitByString(string text, string separator) {
			string[] separators;
			string[] list = new string[1];
			list[0] = separator;
			separators = list;
			return text.Split(separators, System.StringSplitOptions.None);
		}

		/// <summary>
		/// Drops empty entries: "a,,b" with "," gives a and b.
		/// </summary>
		internal static string[] SplitNonEmpty(string text, string separator) {
			string[] separators;
			string[] list = new string[1];
			list[0] = separator;
			separators = list;
			return text.Split(separators, System.StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// Splits at index and trims both parts; index must lie within the text.
		/// </summary>
		public static string[] SplitAt(string text, int index) {
			string first = text.Substring(0, index).Trim();
			string second = text.Substring(index).Trim();
			return new string[] { first, second };
		}

		/// <summary>
		/// Appends a line with the time, user name, identity and message to AppTitle.timeline in
		/// the base directory. After writing, a file over 20,000,000 bytes is deleted, so the next
		/// write starts a new one. Every exception is swallowed, so logging never throws.
		/// </summary>
		internal static void WriteLog(string message) {
			try {
				string path = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, AppTitle + ".timeline");
				string userName = System.Environment.UserName;
				string identity = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
				System.IO.TextWriter writer = new System.IO.StreamWriter(path, true);
				writer.WriteLine(System.DateTime.Now.ToString() + " " + userName + identity + " " + message);
				writer.Close();
				if (new System.IO.FileInfo(path).Length > 20000000) {
					DeleteFileIfExists(path);
				}
			} catch (Exception) {
			}
		}

		internal static void DeleteFileIfExists(string path) {
			if (System.IO.File.Exists(path)) {
				System.IO.File.Delete(path);
			}
		}

		/// <summary>
		/// Set by the service's entry point; messages are then logged and queued, not shown.
		/// </summary>
		internal static bool IsServiceMode = false;

		/// <summary>
		/// Body of the last SendRequest answer, kept for error statuses too; emptied at the start
		/// of each call.
		/// </summary>
		internal static string LastResponse = "";

		/// <summary>
		/// Only applies the number-format culture to the calling thread.
		/// </summary>
		internal static void InitializeSession() {
			SetInvariantCulture();
		}

		/// <summary>
		/// Runs a statement that may fail (an ALTER TABLE already applied); the error is only logged.
		/// </summary>
		internal static bool ExecuteQuerySafe(DbConnection connection, string sql) {
			SuppressQueryErrors = true;
			return ExecuteQuery(connection, sql);
		}

		internal static string ToTitleCase(string text) {
			return CultureInfo.InvariantCulture.TextInfo.ToTitleCase((text ?? "").ToLower());
		}

		/// <summary>
		/// OR adds TLS 1.2 while keeping the protocols already enabled.
		/// </summary>
		internal static void EnableTls12() {
			ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
		}

		/// <summary>
		/// Member names that JavaScriptSerializer could not use as they are carry the USEJSON_
		/// prefix; the JSON sent goes without it.
		/// </summary>
		internal static string CleanJson(string json) {
			return json.Replace("\"USEJSON_", "\"");
		}

		/// <summary>
		/// GZIP of the UTF-8 text, in Base64.
		/// </summary>
		internal static string CompressXml(string xml) {
			// The GZip stream is disposed before ToArray, which writes its last block and footer;
			// reading the memory stream inside the inner using would give an incomplete archive.
			using (MemoryStream output = new MemoryStream()) {
				using (System.IO.Compression.GZipStream gzip = new System.IO.Compression.GZipStream(output, System.IO.Compression.CompressionMode.Compress)) {
					byte[] data = Encoding.UTF8.GetBytes(xml);
					gzip.Write(data, 0, data.Length);
				}
				return Convert.ToBase64String(output.ToArray());
			}
		}

		/// <summary>
		/// Gives back the USEJSON_ prefix to each key whose member the target type declares with
		/// it, down through nested objects and lists.
		/// </summary>
		private static object RestorePrefixes(object node, Type type) {
			Dictionary<string, object> values = node as Dictionary<string, object>;
			if (values != null) {
				Dictionary<string, object> renamed = new Dictionary<string, object>();
				foreach (KeyValuePair<string, object> pair in values) {
					// A key that matches a member as it is keeps its name; the USEJSON_ form is
					// tried only when there is no plain member.
					System.Reflection.MemberInfo[] members = type.GetMember(pair.Key);
					if (members.Length == 0 && type.GetMember("USEJSON_" + pair.Key).Length != 0) {
						members = type.GetMember("USEJSON_" + pair.Key);
					}
					// For list values, a USEJSON_ARR member wins over both.
					if (pair.Value is System.Collections.IList && type.GetMember("USEJSON_ARR" + pair.Key).Length != 0) {
						members = type.GetMember("USEJSON_ARR" + pair.Key);
					}
					// The declared type of the member guides the recursion. Unknown keys, and
					// members that are neither a property nor a field, recurse with
					// typeof(object).
					Type memberType = members.Length == 0 ? typeof(object) : members[0] is System.Reflection.PropertyInfo ? ((System.Reflection.PropertyInfo)members[0]).PropertyType : members[0] is System.Reflection.FieldInfo ? ((System.Reflection.FieldInfo)members[0]).FieldType : typeof(object);
					renamed[members.Length == 0 ? pair.Key : members[0].Name] = RestorePrefixes(pair.Value, memberType);
				}
				return renamed;
			}
			System.Collections.IList list = node as System.Collections.IList;
			if (list != null) {
				// The element type comes from the array type or from the first generic argument;
				// list entries are replaced in place.
				Type element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
				for (int i = 0; i < list.Count; i++) {
					list[i] = RestorePrefixes(list[i], element);
				}
			}
			return node;
		}

		/// <summary>
		/// The address of a remote service: with the setting serviceBaseUrl, scheme and host give way
		/// to it and become the first segment of the path (https://host/api/x goes to
		/// {serviceBaseUrl}/host/api/x), so that all services can be pointed at one local server.
		/// </summary>
		internal static string ServiceUrl(string url) {
			string baseUrl = Norletia.ConfigForm.GetSetting("serviceBaseUrl");
			return baseUrl == "" ? url : baseUrl.TrimEnd('/') + "/" + url.Substring(url.IndexOf("://") + 3);
		}

		/// <summary>
		/// Calls a REST service and reads its JSON answer into T (null on failure, with the answer
		/// or the exception text in error). A url that starts with get:// is read with GET over
		/// https; otherwise the body is POSTed (also with no body when isPost is set): a string as it
		/// is, any other object as JSON. auth goes into the Authorization header; the address goes
		/// through ServiceUrl.
		/// </summary>
		internal static T SendRequest<T>(string url, object body, string auth, bool IsPost, out string error) where T : class {
			error = "";
			LastResponse = "";
			bool isGet = url.StartsWith("get://");
			if (isGet) {
				url = "https://" + url.Substring(6);
			}
			url = ServiceUrl(url);
			try {
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				if (auth != null && auth != "") {
					request.Headers[HttpRequestHeader.Authorization] = auth;
				}
				if (!isGet && (body != null || IsPost)) {
					request.Method = "POST";
					// Strings are sent unchanged with an XML content type; other bodies are
					// serialized to JSON and have their USEJSON_ prefixes stripped.
					string text = body == null ? "" : body is string ? (string)body : CleanJson(new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(body));
					request.ContentType = body is string ? "application/xml; charset=utf-8" : "application/json; charset=utf-8";
					byte[] data = Encoding.UTF8.GetBytes(text);
					request.ContentLength = data.Length;
					using (Stream stream = request.GetRequestStream()) {
						stream.Write(data, 0, data.Length);
					}
				} else {
					request.Method = "GET";
				}
				HttpWebResponse response;
				try {
					response = (HttpWebResponse)request.GetResponse();
				} catch (WebException ex) {
					// An HTTP error status still carries a response, whose body is read below and
					// handed back through error. Only failures without any response, such as a
					// failed connection, go to the outer catch.
					if (ex.Response == null) {
						throw;
					}
					response = (HttpWebResponse)ex.Response;
				}
				using (response) {
					LastResponse = ReadStreamText(response.GetResponseStream());
					// Any status of 300 or more counts as a failure, with the body in error.
					if ((int)response.StatusCode >= 300) {
						error = LastResponse;
						return null;
					}
				}
				if (typeof(T) == typeof(string)) {
					return (T)(object)LastResponse;
				}
				System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
				// The answer is parsed into dictionaries and lists, the keys get their USEJSON_
				// prefixes back from T's members, and the tree is serialized again so that
				// Deserialize<T> can bind those keys to T.
				return serializer.Deserialize<T>(serializer.Serialize(RestorePrefixes(serializer.DeserializeObject(LastResponse), typeof(T))));
			} catch (Exception ex) {
				// LastResponse keeps whatever body was read before the exception.
				error = ex.Message;
				WriteLog("SendRequest " + url + ": " + ex.Message);
				return null;
			}
		}
	}
}
