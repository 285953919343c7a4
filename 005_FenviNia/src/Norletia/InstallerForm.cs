/*
 * Runs a Windows Forms installer that either installs the application into a new folder or updates
 * the binaries of an existing one. Main stores the package name, executable name, an encoded day
 * count and a display name in static fields, then shows the form. The form collects database
 * settings, a printer model and port, a platform login that fills the channel fields, and the
 * target folder. InstallCore validates the input, prepares the database, derives
 * FenviNia.AppHelper.CompanyCode, requests a license key, extracts the package zip, writes
 * configuration, runs a SQL script and launches the executable. Which of the two paths runs is
 * held in isUpdateMode, set both by the clicked button and by UpdateInstallMode whenever the
 * folder text changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DorriNix;
using DorriNix.Welmevex;
using System.Linq;
using Iris;

namespace Norletia
{
    /// <summary>
    /// The form is the whole installer: it owns the controls, the install and update procedures,
    /// and the static helpers that talk to the license web service.
    /// </summary>
    internal class InstallerForm : Form{
      internal const bool EnableLogging = true;
      /// <summary>
      /// Its decimal text ("1507") becomes AppHelper.ServiceCode in InstallCore, which reaches
      /// BuildKeyHash through RequestLicenseKey.
      /// </summary>
      internal const int LicenseCode = 1507;
      internal const int ProductCode = 1507;
      /// <summary>
      /// Native entry point: both arguments are marshalled as BSTRs and the returned ANSI string is
      /// copied into a managed string; RequestLicenseKey sends its result to GetKey as the hash.
      /// </summary>
      [DllImport("CFXSU.dll", EntryPoint = "lf", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string BuildKeyHash([MarshalAs(UnmanagedType.BStr)] string deviceCode, [MarshalAs(UnmanagedType.BStr)] string serviceCode);
        /// <summary>
        /// Declared with the same marshalling as BuildKeyHash but takes no arguments.
        /// </summary>
        [DllImport("CFXSU.dll", EntryPoint = "lg", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string GetDeviceId();
        [DllImport("CFXSU.dll", EntryPoint = "lh", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string GetLicenseInfo();
        [DllImport("CFXSU.dll", EntryPoint = "li", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string GetActivationCode();
    private IContainer components;
    private Label lblStation;
    private Button btnInstall;
    private GroupBox boxCanal;
    private TextBox txtLicUser;
    private Label lblUser;
    private TextBox txtLicRUC;
    private TextBox txtLicPhone;
    private Label lblRuc;
    private TextBox txtLicBuyer;
    private Label lblPhone;
    private Label lblBuyer;
    private TextBox txtLicCompany;
    private Label lblCompany;
    private Button btnAccessUser;
    private GroupBox boxPlatform;
    private TextBox txtLicEMail2;
    private TextBox txtLicEMail;
    private Label lblEmail;
    private GroupBox frameConfig;
    private Label lblPrinter;
    private ComboBox boxClass;
    private Label lblSeries;
    private TextBox txtPrinter;
    private Label lblPort;
    private Button btnUpdateFiscal;
    private ComboBox boxPort;
    private Label lblPassword;
    private TextBox txtFinalUser;
    private GroupBox boxConnect;
    private Button btnFolder;
    private Label lblFolder;
    private TextBox txtFolder;
    private FolderBrowserDialog folderBrowserDialog;
    private Button btnUpdate;
    private Label lblFinalUser;
    private TextBox txtLicPassword;
    private GroupBox boxServer;
    private Label lblConnectPassword;
    private Label lblConnectUser;
    private Label lblConnectDataBase;
    private TextBox txtConnectPassword;
    private Label lblConnectServ;
    private TextBox txtConnectUser;
    private TextBox txtConnectDataBase;
    private TextBox txtConnectServ;
    private CheckBox chkIsEstacionCliente;
    /// <summary>
    /// Last serial port the user had selected, so RefreshPorts can select it again after rebuilding
    /// the list; it stays empty until a port has been selected once.
    /// </summary>
    private string lastPort = "";

    /// <summary>
    /// True for the update path; OnInstallClick sets it from the clicked button and
    /// UpdateInstallMode sets it from IsInstalled.
    /// </summary>
    internal bool isUpdateMode;

        /// <summary>
        /// Set by Main before the form is built; InstallCore looks for this name plus ".zip" in the
        /// running program's base directory.
        /// </summary>
        private static string packageName = "";
        /// <summary>
        /// Name, without ".exe", of the program InstallCore starts with the license arguments.
        /// </summary>
        private static string executableName = "";
        /// <summary>
        /// Main parses it from the third argument; DecodeValue turns it into the day count sent
        /// with the key request.
        /// </summary>
        private static int encodedValue = 0;
        private static string displayNameArg = "";
        /// <summary>
        /// Read by the constructor to extend the caption and default folder, so Main must assign it
        /// before creating the form.
        /// </summary>
        private static string displayName = "";
        /// <summary>
        /// Main sets this when reading "compiler.venz" returns non-empty text.
        /// </summary>
        internal static bool UseCompilerFlag = false;
        /// <summary>
        /// First token of the command line InstallCore builds for the launched executable.
        /// </summary>
        internal static string InsertLicenseArg = "insertLicense";
        internal static bool ReservedFlag = false;
        /// <summary>
        /// RequestLicenseKey stores here whether the last translated error asked the user to
        /// contact the administrator.
        /// </summary>
        internal static bool NeedsVerification = false;
            internal const string UploadArchiveName = "upload.zip";
        internal const string UpdateMarker = "UPDATE";
        internal const string UpdaterExecutable = "update.exe";
    /// <summary>
    /// Assigns the result of ConnectAndCreateSchema(true) to the ref argument even on failure, so a
    /// failed call leaves it as "" and returns false.
    /// </summary>
    bool TryCreateDatabase(ref string connectionString) {
        return (connectionString = ConnectAndCreateSchema(true)) != "";
    }
    /// <summary>
    /// Opens either the connection derived from the install folder or the given string. It returns
    /// false only when useInstalled is true and the open fails. Any failed open clears CompanyCode,
    /// and a successful connection is closed at once.
    /// </summary>
    bool CheckConnection(bool useInstalled, string connectionString) {
        bool result = true;
        IDbConnection connection = FenviNia.AppHelper.OpenDatabaseConnection(useInstalled ? Iris.DeviceConnector.BuildConnectionString(txtFolder.Text) : connectionString);
        if (connection == null) {
            if (useInstalled) {
                FenviNia.AppHelper.ReportMessage("", true);
                result = false;
            }
            FenviNia.AppHelper.CompanyCode = "";
        } else {
            connection.Close();
        }
        return result;
    }
    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    /// <summary>
    /// Builds a fixed dialog with five group boxes (folder, printer, connection, platform access,
    /// channel data) and two buttons. Install and Update both go to OnInstallClick, which tells
    /// them apart by sender. The folder box is read-only and starts at "C:\"; it changes only
    /// through code or the browse button, and each change raises OnFolderChanged. The port list
    /// gets two entries here, but the constructor's RefreshPorts replaces them with serial port
    /// names.
    /// </summary>
    void InitializeComponent() {
      lblStation = new Label();
      btnInstall = new Button();
      boxCanal = new GroupBox();
      txtLicEMail2 = new TextBox();
      txtLicEMail = new TextBox();
      lblEmail = new Label();
      txtLicRUC = new TextBox();
      txtLicPhone = new TextBox();
      lblRuc = new Label();
      txtLicBuyer = new TextBox();
      lblPhone = new Label();
      lblBuyer = new Label();
      txtLicCompany = new TextBox();
      lblCompany = new Label();
      btnAccessUser = new Button();
      txtLicUser = new TextBox();
      lblUser = new Label();
      boxPlatform = new GroupBox();
      chkIsEstacionCliente = new CheckBox();
      lblFinalUser = new Label();
      txtLicPassword = new TextBox();
      lblPassword = new Label();
      txtFinalUser = new TextBox();
      frameConfig = new GroupBox();
      lblPrinter = new Label();
      boxClass = new ComboBox();
      lblSeries = new Label();
      txtPrinter = new TextBox();
      lblPort = new Label();
      btnUpdateFiscal = new Button();
      boxPort = new ComboBox();
      boxConnect = new GroupBox();
      btnFolder = new Button();
      lblFolder = new Label();
      txtFolder = new TextBox();
      folderBrowserDialog = new FolderBrowserDialog();
      btnUpdate = new Button();
      boxServer = new GroupBox();
      lblConnectPassword = new Label();
      lblConnectUser = new Label();
      lblConnectDataBase = new Label();
      txtConnectPassword = new TextBox();
      lblConnectServ = new Label();
      txtConnectUser = new TextBox();
      txtConnectDataBase = new TextBox();
      txtConnectServ = new TextBox();
      boxCanal.SuspendLayout();
      boxPlatform.SuspendLayout();
      frameConfig.SuspendLayout();
      boxConnect.SuspendLayout();
      boxServer.SuspendLayout();
      SuspendLayout();
      // 
      // lblStation
      // 
      lblStation.AutoSize = true;
      lblStation.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      lblStation.ForeColor = Color.White;
      lblStation.Location = new Point(-178, 130);
      lblStation.Name = "label4";
      lblStation.Size = new Size(51, 13);
      lblStation.TabIndex = 77;
      lblStation.Text = "Estación:";
      // 
      // btnInstall
      // 
      btnInstall.BackColor = Color.FromArgb(45, 166, 234);
      btnInstall.FlatStyle = FlatStyle.Flat;
      btnInstall.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
      btnInstall.ForeColor = Color.White;
      btnInstall.Location = new Point(188, 514);
      btnInstall.Name = "btnInstall";
      btnInstall.Size = new Size(94, 39);
      btnInstall.TabIndex = 84;
      btnInstall.Text = "Instalar";
      btnInstall.UseVisualStyleBackColor = false;
      btnInstall.Click += new EventHandler(this.OnInstallClick);
      // 
      // boxCanal
      // 
      boxCanal.Controls.Add(txtLicEMail2);
      boxCanal.Controls.Add(txtLicEMail);
      boxCanal.Controls.Add(lblEmail);
      boxCanal.Controls.Add(txtLicRUC);
      boxCanal.Controls.Add(txtLicPhone);
      boxCanal.Controls.Add(lblRuc);
      boxCanal.Controls.Add(txtLicBuyer);
      boxCanal.Controls.Add(lblPhone);
      boxCanal.Controls.Add(lblBuyer);
      boxCanal.Controls.Add(txtLicCompany);
      boxCanal.Controls.Add(lblCompany);
      boxCanal.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold);
      boxCanal.ForeColor = Color.Black;
      boxCanal.Location = new Point(4, 363);
      boxCanal.Name = "boxCanal";
      boxCanal.Size = new Size(378, 145);
      boxCanal.TabIndex = 2;
      boxCanal.TabStop = false;
      boxCanal.Text = "Información de Canal";
      // 
      // txtLicEMail2
      // 
      txtLicEMail2.Location = new Point(242, 117);
      txtLicEMail2.MaxLength = 32;
      txtLicEMail2.Name = "txtLicEMail2";
      txtLicEMail2.Size = new Size(122, 20);
      txtLicEMail2.TabIndex = 101;
      txtLicEMail2.Tag = "";
      // 
      // txtLicEMail
      // 
      txtLicEMail.Location = new Point(107, 117);
      txtLicEMail.MaxLength = 32;
      txtLicEMail.Name = "txtLicEMail";
      txtLicEMail.Size = new Size(110, 20);
      txtLicEMail.TabIndex = 100;
      // 
      // label8
      // 
      lblEmail.AutoSize = true;
      lblEmail.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      lblEmail.ForeColor = Color.Black;
      lblEmail.Location = new Point(13, 120);
      lblEmail.Name = "label8";
      lblEmail.Size = new Size(223, 13);
      lblEmail.TabIndex = 102;
      lblEmail.Text = "E-mail:                                                          @";
      // 
      // txtLicRUC
      // 
      txtLicRUC.Location = new Point(106, 68);
      txtLicRUC.MaxLength = 32;
      txtLicRUC.Name = "txtLicRUC";
      txtLicRUC.Size = new Size(258, 20);
      txtLicRUC.TabIndex = 92;
      // 
      // txtLicPhone
      // 
      txtLicPhone.Location = new Point(106, 93);
      txtLicPhone.MaxLength = 32;
      txtLicPhone.Name = "txtLicPhone";
      txtLicPhone.Size = new Size(258, 20);
      txtLicPhone.TabIndex = 93;
      // 
      // label15
      // 
      lblRuc.AutoSize = true;
      lblRuc.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      lblRuc.ForeColor = Color.Black;
      lblRuc.Location = new Point(12, 71);
      lblRuc.Name = "label15";
      lblRuc.Size = new Size(33, 13);
      lblRuc.TabIndex = 98;
      lblRuc.Text = "RUC:";
      // 
      // txtLicBuyer
      // 
      txtLicBuyer.Location = new Point(106, 44);
      txtLicBuyer.MaxLength = 64;
      txtLicBuyer.Name = "txtLicBuyer";
      txtLicBuyer.Size = new Size(258, 20);
      txtLicBuyer.TabIndex = 91;
      // 
      // label6
      // 
      lblPhone.AutoSize = true;
      lblPhone.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      lblPhone.ForeColor = Color.Black;
      lblPhone.Location = new Point(12, 96);
      lblPhone.Name = "label6";
      lblPhone.Size = new Size(52, 13);
      lblPhone.TabIndex = 99;
      lblPhone.Text = "Teléfono:";
      // 
      // label5
      // 
      lblBuyer.AutoSize = true;
      lblBuyer.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      lblBuyer.ForeColor = Color.Black;
      lblBuyer.Location = new Point(12, 47);
      lblBuyer.Name = "label5";
      lblBuyer.Size = new Size(80, 13);
      lblBuyer.TabIndex = 96;
      lblBuyer.Text = "Representante:";
      // 
      // txtLicCompany
      // 
      txtLicCompany.Location = new Point(106, 19);
      txtLicCompany.MaxLength = 64;
      txtLicCompany.Name = "txtLicCompany";
      txtLicCompany.Size = new Size(258, 20);
      txtLicCompany.TabIndex = 90;
      // 
      // label11
      // 
      lblCompany.AutoSize = true;
      lblCompany.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      lblCompany.ForeColor = Color.Black;
      lblCompany.Location = new Point(12, 22);
      lblCompany.Name = "label11";
      lblCompany.Size = new Size(59, 13);
      lblCompany.TabIndex = 97;
      lblCompany.Text = "Companía:";
      // 
      // btnAccessUser
      // 
      btnAccessUser.BackColor = Color.FromArgb(45, 166, 234);
      btnAccessUser.FlatStyle = FlatStyle.Flat;
      btnAccessUser.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
      btnAccessUser.ForeColor = Color.White;
      btnAccessUser.Location = new Point(272, 19);
      btnAccessUser.Name = "btnAccessUser";
      btnAccessUser.Size = new Size(94, 27);
      btnAccessUser.TabIndex = 101;
      btnAccessUser.Text = "LOGIN";
      btnAccessUser.UseVisualStyleBackColor = false;
      btnAccessUser.Click += new EventHandler(OnLoginClick);
      // 
      // txtLicUser
      // 
      txtLicUser.Location = new Point(82, 19);
      txtLicUser.MaxLength = 64;
      txtLicUser.Name = "txtLicUser";
      txtLicUser.Size = new Size(184, 20);
      txtLicUser.TabIndex = 5;
      // 
      // label3
      // 
      lblUser.AutoSize = true;
      lblUser.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      lblUser.ForeColor = Color.Black;
      lblUser.Location = new Point(12, 22);
      lblUser.Name = "label3";
      lblUser.Size = new Size(46, 13);
      lblUser.TabIndex = 62;
      lblUser.Text = "Usuario:";
      // 
      // boxPlatform
      // 
      boxPlatform.Controls.Add(chkIsEstacionCliente);
      boxPlatform.Controls.Add(lblFinalUser);
      boxPlatform.Controls.Add(txtLicPassword);
      boxPlatform.Controls.Add(lblPassword);
      boxPlatform.Controls.Add(txtFinalUser);
      boxPlatform.Controls.Add(btnAccessUser);
      boxPlatform.Controls.Add(lblUser);
      boxPlatform.Controls.Add(txtLicUser);
      boxPlatform.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold,GraphicsUnit.Point,0);
      boxPlatform.ForeColor = Color.Black;
      boxPlatform.Location = new Point(2, 254);
      boxPlatform.Name = "boxPlatform";
      boxPlatform.Size = new Size(379, 105);
      boxPlatform.TabIndex = 87;
      boxPlatform.TabStop = false;
      boxPlatform.Text = "Acceso a la Plataforma";
      // 
      // chkIsEstacionCliente
      // 
      chkIsEstacionCliente.AutoSize = true;
      chkIsEstacionCliente.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      chkIsEstacionCliente.ForeColor = Color.Black;
      chkIsEstacionCliente.Location = new Point(272, 75);
      chkIsEstacionCliente.Name = "chkIsEstacionCliente";
      chkIsEstacionCliente.Size = new Size(102, 17);
      chkIsEstacionCliente.TabIndex = 108;
      chkIsEstacionCliente.TabStop = false;
      chkIsEstacionCliente.Text = "Estación Cliente";
      chkIsEstacionCliente.UseVisualStyleBackColor = true;
      chkIsEstacionCliente.CheckedChanged += new EventHandler(OnClientStationChanged);
      // 
      // label9
      // 
      lblFinalUser.AutoSize = true;
      lblFinalUser.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      lblFinalUser.ForeColor = Color.Black;
      lblFinalUser.Location = new Point(12, 75);
      lblFinalUser.Name = "label9";
      lblFinalUser.Size = new Size(45, 13);
      lblFinalUser.TabIndex = 105;
      lblFinalUser.Text = "Cliente: ";
      // 
      // txtLicPassword
      // 
      txtLicPassword.Location = new Point(82, 45);
      txtLicPassword.MaxLength = 64;
      txtLicPassword.Name = "txtLicPassword";
      txtLicPassword.PasswordChar = '*';
      txtLicPassword.Size = new Size(184, 20);
      txtLicPassword.TabIndex = 104;
      // 
      // label2
      // 
      lblPassword.AutoSize = true;
      lblPassword.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      lblPassword.ForeColor = Color.Black;
      lblPassword.Location = new Point(12, 48);
      lblPassword.Name = "label2";
      lblPassword.Size = new Size(67, 13);
      lblPassword.TabIndex = 103;
      lblPassword.Text = "Contraseña: ";
      // 
      // txtFinalUser
      // 
      txtFinalUser.Location = new Point(82, 72);
      txtFinalUser.MaxLength = 64;
      txtFinalUser.Name = "txtFinalUser";
      txtFinalUser.Size = new Size(184, 20);
      txtFinalUser.TabIndex = 102;
      // 
      // frameConfig
      // 
      frameConfig.Controls.Add(lblPrinter);
      frameConfig.Controls.Add(boxClass);
      frameConfig.Controls.Add(lblSeries);
      frameConfig.Controls.Add(txtPrinter);
      frameConfig.Controls.Add(lblPort);
      frameConfig.Controls.Add(btnUpdateFiscal);
      frameConfig.Controls.Add(boxPort);
      frameConfig.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold,GraphicsUnit.Point,0);
      frameConfig.ForeColor = Color.Black;
      frameConfig.Location = new Point(3, 69);
      frameConfig.Name = "frameConfig";
      frameConfig.Size = new Size(378, 76);
      frameConfig.TabIndex = 88;
      frameConfig.TabStop = false;
      frameConfig.Text = "Impresora";
      // 
      // lblPrinter
      // 
      lblPrinter.AutoSize = true;
      lblPrinter.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      lblPrinter.ForeColor = Color.Black;
      lblPrinter.Location = new Point(7, 22);
      lblPrinter.Name = "lblPrinter";
      lblPrinter.Size = new Size(56, 13);
      lblPrinter.TabIndex = 90;
      lblPrinter.Text = "Impresora:";
      // 
      // boxClass
      // 
      boxClass.AccessibleRole = AccessibleRole.None;
      boxClass.DropDownStyle = ComboBoxStyle.DropDownList;
      boxClass.FormattingEnabled = true;
      boxClass.Location = new Point(73, 19);
      boxClass.Name = "boxClass";
      boxClass.Size = new Size(121, 21);
      boxClass.TabIndex = 89;
      boxClass.TabStop = false;
      boxClass.SelectedIndexChanged += new EventHandler(OnPrinterSelectionChanged);
      // 
      // label1
      // 
      lblSeries.AutoSize = true;
      lblSeries.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      lblSeries.ForeColor = Color.Black;
      lblSeries.Location = new Point(7, 51);
      lblSeries.Name = "label1";
      lblSeries.Size = new Size(39, 13);
      lblSeries.TabIndex = 88;
      lblSeries.Text = "Series:";
      // 
      // txtPrinter
      // 
      txtPrinter.BackColor = Color.White;
      txtPrinter.Enabled = false;
      txtPrinter.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      txtPrinter.Location = new Point(72, 48);
      txtPrinter.MaxLength = 512;
      txtPrinter.Name = "txtPrinter";
      txtPrinter.Size = new Size(206, 20);
      txtPrinter.TabIndex = 87;
      txtPrinter.TabStop = false;
      // 
      // lblPort
      // 
      lblPort.AutoSize = true;
      lblPort.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      lblPort.ForeColor = Color.Black;
      lblPort.Location = new Point(204, 22);
      lblPort.Name = "lblPort";
      lblPort.Size = new Size(41, 13);
      lblPort.TabIndex = 85;
      lblPort.Text = "Puerto:";
      // 
      // btnUpdateFiscal
      // 
      btnUpdateFiscal.BackColor = Color.FromArgb(0, 28, 164);
      btnUpdateFiscal.FlatStyle = FlatStyle.Flat;
      btnUpdateFiscal.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold);
      btnUpdateFiscal.ForeColor = Color.White;
      btnUpdateFiscal.Location = new Point(294, 48);
      btnUpdateFiscal.Name = "btnUpdateFiscal";
      btnUpdateFiscal.Size = new Size(78, 23);
      btnUpdateFiscal.TabIndex = 13;
      btnUpdateFiscal.TabStop = false;
      btnUpdateFiscal.Text = "Detectar";
      btnUpdateFiscal.UseVisualStyleBackColor = false;
      btnUpdateFiscal.Click += new EventHandler(OnDetectPrinterClick);
      // 
      // boxPort
      // 
      boxPort.DropDownStyle = ComboBoxStyle.DropDownList;
      boxPort.FormattingEnabled = true;
      boxPort.Items.AddRange(new object[] {
            "Normal",
            "Restaurante"});
      boxPort.Location = new Point(251, 19);
      boxPort.Name = "boxPort";
      boxPort.Size = new Size(121, 21);
      boxPort.TabIndex = 12;
      boxPort.TabStop = false;
      boxPort.SelectedIndexChanged += new EventHandler(OnPrinterSelectionChanged);
      // 
      // boxConnect
      // 
      boxConnect.Controls.Add(btnFolder);
      boxConnect.Controls.Add(lblFolder);
      boxConnect.Controls.Add(txtFolder);
      boxConnect.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
      boxConnect.ForeColor = Color.Black;
      boxConnect.Location = new Point(3, 9);
      boxConnect.Name = "boxConnect";
      boxConnect.Size = new Size(378, 54);
      boxConnect.TabIndex = 89;
      boxConnect.TabStop = false;
      boxConnect.Text = "Instalación";
      // 
      // btnFolder
      // 
      btnFolder.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
      btnFolder.ForeColor = Color.Black;
      btnFolder.Location = new Point(341, 20);
      btnFolder.Name = "btnFolder";
      btnFolder.Size = new Size(31, 24);
      btnFolder.TabIndex = 84;
      btnFolder.Text = "...";
      btnFolder.UseVisualStyleBackColor = true;
      btnFolder.Click += new EventHandler(OnBrowseFolderClick);
      // 
      // label7
      // 
      lblFolder.AutoSize = true;
      lblFolder.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      lblFolder.Location = new Point(12, 23);
      lblFolder.Name = "label7";
      lblFolder.Size = new Size(55, 13);
      lblFolder.TabIndex = 62;
      lblFolder.Text = "Directorio:";
      // 
      // txtFolder
      // 
      txtFolder.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      txtFolder.Location = new Point(73, 20);
      txtFolder.MaxLength = 512;
      txtFolder.Name = "txtFolder";
      txtFolder.ReadOnly = true;
      txtFolder.Size = new Size(262, 20);
      txtFolder.TabIndex = 61;
      txtFolder.Text = "C:\\";
      txtFolder.TextChanged += new EventHandler(OnFolderChanged);
      // 
      // folderBrowserDialog
      // 
      folderBrowserDialog.Description = "Escoja un folder para iniciar la instalación";
      folderBrowserDialog.RootFolder = Environment.SpecialFolder.MyComputer;
      folderBrowserDialog.SelectedPath = "C:\\SAINTPOS";
      // 
      // btnUpdate
      // 
      btnUpdate.BackColor = Color.FromArgb(45, 166, 234);
      btnUpdate.FlatStyle = FlatStyle.Flat;
      btnUpdate.Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Bold);
      btnUpdate.ForeColor = Color.White;
      btnUpdate.Location = new Point(288, 514);
      btnUpdate.Name = "btnUpdate";
      btnUpdate.Size = new Size(94, 39);
      btnUpdate.TabIndex = 90;
      btnUpdate.Text = "Actualizar Binarios";
      btnUpdate.UseVisualStyleBackColor = false;
      btnUpdate.Click += new EventHandler(this.OnInstallClick);
      // 
      // boxServer
      // 
      boxServer.Controls.Add(lblConnectPassword);
      boxServer.Controls.Add(lblConnectUser);
      boxServer.Controls.Add(lblConnectDataBase);
      boxServer.Controls.Add(txtConnectPassword);
      boxServer.Controls.Add(lblConnectServ);
      boxServer.Controls.Add(txtConnectUser);
      boxServer.Controls.Add(txtConnectDataBase);
      boxServer.Controls.Add(txtConnectServ);
      boxServer.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
      boxServer.ForeColor = Color.Black;
      boxServer.Location = new Point(3, 147);
      boxServer.Name = "boxServer";
      boxServer.Size = new Size(379, 104);
      boxServer.TabIndex = 91;
      boxServer.TabStop = false;
      boxServer.Text = "Conección";
      // 
      // label12
      // 
      lblConnectPassword.AutoSize = true;
      lblConnectPassword.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      lblConnectPassword.Location = new Point(195, 74);
      lblConnectPassword.Name = "label12";
      lblConnectPassword.Size = new Size(64, 13);
      lblConnectPassword.TabIndex = 87;
      lblConnectPassword.Text = "Contraseña:";
      // 
      // label13
      // 
      lblConnectUser.AutoSize = true;
      lblConnectUser.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      lblConnectUser.Location = new Point(13, 74);
      lblConnectUser.Name = "label13";
      lblConnectUser.Size = new Size(46, 13);
      lblConnectUser.TabIndex = 87;
      lblConnectUser.Text = "Usuario:";
      // 
      // label14
      // 
      lblConnectDataBase.AutoSize = true;
      lblConnectDataBase.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      lblConnectDataBase.Location = new Point(13, 48);
      lblConnectDataBase.Name = "label14";
      lblConnectDataBase.Size = new Size(80, 13);
      lblConnectDataBase.TabIndex = 87;
      lblConnectDataBase.Text = "Base de Datos:";
      // 
      // txtConnectPassword
      // 
      txtConnectPassword.Location = new Point(283, 71);
      txtConnectPassword.MaxLength = 32;
      txtConnectPassword.Name = "txtConnectPassword";
      txtConnectPassword.PasswordChar = '*';
      txtConnectPassword.Size = new Size(82, 20);
      txtConnectPassword.TabIndex = 4;
      // 
      // label16
      // 
      lblConnectServ.AutoSize = true;
      lblConnectServ.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      lblConnectServ.Location = new Point(13, 22);
      lblConnectServ.Name = "label16";
      lblConnectServ.Size = new Size(49, 13);
      lblConnectServ.TabIndex = 87;
      lblConnectServ.Text = "Servidor:";
      // 
      // txtConnectUser
      // 
      txtConnectUser.Location = new Point(107, 71);
      txtConnectUser.MaxLength = 32;
      txtConnectUser.Name = "txtConnectUser";
      txtConnectUser.Size = new Size(82, 20);
      txtConnectUser.TabIndex = 3;
      // 
      // txtConnectDataBase
      // 
      txtConnectDataBase.Location = new Point(107, 45);
      txtConnectDataBase.MaxLength = 32;
      txtConnectDataBase.Name = "txtConnectDataBase";
      txtConnectDataBase.Size = new Size(258, 20);
      txtConnectDataBase.TabIndex = 2;
      txtConnectDataBase.Text = "LansatoAdministrativoMSSQL";
      // 
      // txtConnectServ
      // 
      txtConnectServ.Location = new Point(107, 19);
      txtConnectServ.MaxLength = 96;
      txtConnectServ.Name = "txtConnectServ";
      txtConnectServ.Size = new Size(258, 20);
      txtConnectServ.TabIndex = 1;
      // 
      // Config
      // 
      BackColor = Color.White;
      ClientSize = new Size(385, 556);
      Controls.Add(boxServer);
      Controls.Add(boxConnect);
      Controls.Add(frameConfig);
      Controls.Add(boxPlatform);
      Controls.Add(boxCanal);
      Controls.Add(lblStation);
      Controls.Add(btnUpdate);
      Controls.Add(btnInstall);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      Icon = ResourcesEvbevio.admicon;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "Config";
      Text = "Instalar Aplicación NMS";
      boxCanal.ResumeLayout(false);
      boxCanal.PerformLayout();
      boxPlatform.ResumeLayout(false);
      boxPlatform.PerformLayout();
      frameConfig.ResumeLayout(false);
      frameConfig.PerformLayout();
      boxConnect.ResumeLayout(false);
      boxConnect.PerformLayout();
      boxServer.ResumeLayout(false);
      boxServer.PerformLayout();
      ResumeLayout(false);
      PerformLayout();
    }
    /// <summary>
    /// Returns true for every model except the nine exact, case-sensitive names compared here, so
    /// any new or renamed model counts as serial.
    /// </summary>
    internal static bool IsSerialFiscalModel(string model) {
        return (model != "Bematech") && (model != "No Fiscal") && (model != Cynero.PrinterModels.FormatMode) && (model != "DigiFac Panama") && (model != "TFHKA Electrónica") && (model != "EBI Electrónica")
        && (model != "Fc. Elec. Colombia") && (model != "LORRINIX PROPIA") && (model != "FELCOLOMBIA");
    }

    /// <summary>
    /// Models outside the portless list need a port. When none is selected, the method only
    /// refreshes the port list so the user can choose one. Otherwise it opens the device, with a
    /// null port for portless models, and shows its version text in txtPrinter. InstallCore
    /// requires that text and may build the company code from it. The port list is refreshed again
    /// at the end; RefreshPorts keeps txtPrinter unchanged.
    /// </summary>
    void OnDetectPrinterClick(object sender, EventArgs e) {
        if (boxClass.SelectedItem == null) {
            return;
        }
        if ((boxPort.SelectedItem == null) && (boxClass.SelectedItem.ToString() != Cynero.PrinterModels.FormatMode) && (boxClass.SelectedItem.ToString() != "EBI Electrónica") && (boxClass.SelectedItem.ToString() != "Bematech")
            && (boxClass.SelectedItem.ToString() != "Bematech (VE)") && (boxClass.SelectedItem.ToString() != "Fc. Elec. Colombia") && (boxClass.SelectedItem.ToString() != "FELCOLOMBIA") && (boxClass.SelectedItem.ToString() != "LORRINIX PROPIA")
            && (boxClass.SelectedItem.ToString() != "TFHKA Electrónica") && (boxClass.SelectedItem.ToString() != "TFHKA Digital (VE)")) {
            RefreshPorts();
            return;
        }
        Cynero.DeviceDriverBase printer = Iris.DeviceConnector.OpenDevice((string)boxClass.SelectedItem, (string)boxPort.SelectedItem);
        if (printer != null) {
            string text = printer.GetVersion();
            if (text != "") {
                txtPrinter.Text = text;
            };
            FenviNia.AppHelper.ReportMessage("", false);
            printer.IsReady();
        } else {
            RefreshPorts();
        }
        RefreshPorts();
    }
    /// <summary>
    /// Clearing the items changes the port selection, which raises OnPrinterSelectionChanged and
    /// empties txtPrinter, so the text is saved first and written back afterwards. If COM3 was
    /// selected and is still present it is selected again; if it is gone, no port is selected.
    /// </summary>
    void RefreshPorts() {
        string text = txtPrinter.Text;
        if (boxPort.SelectedItem != null) {
            lastPort = (string)boxPort.SelectedItem;
        }
        boxPort.Items.Clear();
        foreach (string current in SerialPort.GetPortNames()) {
            boxPort.Items.Add(current);
            if (current == lastPort) {
                boxPort.SelectedItem = current;
            }
        }
        txtPrinter.Text = text;
    }
    /// <summary>
    /// A version detected for one model or port must not stay visible after the user picks another,
    /// so the text is cleared before the client-station state is updated.
    /// </summary>
    void OnPrinterSelectionChanged(object sender, EventArgs e) {
        txtPrinter.Text = "";
        UpdateFinalUserState();
    }
    /// <summary>
    /// Expects boxClass to have a selection; the constructor's FillComboBox provides one whenever
    /// the model list is not empty. For the six models compared here, the client-station box is
    /// shown, and checking it clears and disables the final-user field. For all other models the
    /// field stays editable and the box is hidden.
    /// </summary>
    void UpdateFinalUserState() {
        if ((boxClass.SelectedItem.ToString() != Cynero.PrinterModels.FormatMode) && (boxClass.SelectedItem.ToString() != "EBI Electrónica") && (boxClass.SelectedItem.ToString() != "Fc. Elec. Colombia") && (boxClass.SelectedItem.ToString() != "FELCOLOMBIA") && (boxClass.SelectedItem.ToString() != "LORRINIX PROPIA") && (boxClass.SelectedItem.ToString() != "TFHKA Electrónica")) {
            txtFinalUser.Enabled = true;
            chkIsEstacionCliente.Visible = false;
            return;
        }
        chkIsEstacionCliente.Visible = true;
        if (chkIsEstacionCliente.Checked) {
            txtFinalUser.Enabled = false;
            txtFinalUser.Text = "";
            return;
        }
        txtFinalUser.Enabled = true;
    }
    /// <summary>
    /// Fonts and OCX controls are registered before the controls are created. Channel fields are
    /// disabled because OnLoginClick fills them, and Install starts disabled. Appending displayName
    /// to the folder (for example "C:\" plus "App" gives "C:\App") raises OnFolderChanged, which
    /// can switch the form into update mode at once.
    /// </summary>
    internal InstallerForm() {
        FenviNia.AppHelper.RegisterFonts(true);
        FenviNia.AppHelper.RegisterOcxControls(FenviNia.AppHelper.GetAppDirectory());
        this.InitializeComponent();
        
        FillComboBox(Cynero.PrinterModels.StandardModels, boxClass, "");
        RefreshPorts();
        DisableChannelFields();
        btnInstall.Enabled = false;
        Text += " " + displayName;
        txtFolder.Text += displayName;
    }
    /// <summary>
    /// Any exception from InstallCore ends as a message box. The install mode is re-evaluated only
    /// when InstallCore returns normally, and that also restores the buttons InstallCore disabled
    /// at its start.
    /// </summary>
    void Install() {
        try {
            InstallCore();
            OnFolderChanged(null, null);
        }
        catch (Exception ex) {
            FenviNia.AppHelper.ReportMessage("Este error ha ocurrido: " + ex.Message, true);
        }
    }
    void InstallCore() {
        // Trimming comes first so that fields holding only spaces count as empty in the checks
        // below.
        this.TrimChannelFields();
        // Running processes with this name are ended before any files in the folder are replaced.
        FenviNia.AppHelper.KillProcessesByName("LansatoReporte");
        string connectionString = "";
        string licenseKey = "";
        string userTag = "";
        // CompanyCode is cleared so that after the open below it is non-empty only if
        // OpenDatabaseConnection assigned it; isExistingInstall depends on that.
        FenviNia.AppHelper.CompanyCode = "";
        btnInstall.Enabled = false;
        btnUpdate.Enabled = false;
        FenviNia.AppHelper.ServiceCode = InstallerForm.LicenseCode.ToString();
        if (!isUpdateMode) {
            // A fresh install needs every channel field, a detected printer text, and a final user
            // unless the client-station box is checked.
            if (txtPrinter.Text == "" || txtLicBuyer.Text == "" || txtLicCompany.Text == "" || txtLicEMail.Text == "" || txtLicEMail2.Text == "" || txtLicPhone.Text == "" || txtLicRUC.Text == "" || (txtFinalUser.Text == "" && !chkIsEstacionCliente.Checked)) {
                FenviNia.AppHelper.ReportMessage("", true);
                return;
            }
            if ((connectionString = ConnectAndCreateSchema(true)) == "") {
                FenviNia.AppHelper.ReportMessage("", true);
                return;
            }
            // The mail domain must contain a dot: "example.com" passes, "localhost" is rejected.
            if (txtLicEMail2.Text.IndexOf('.') < 0) {
                FenviNia.AppHelper.ReportMessage("", true);
                return;
            }
        } else {
            // An older spooler .sx file is renamed to the manager name first, so folders still
            // carrying the old name are accepted by the existence check below.
            if (System.IO.File.Exists(System.IO.Path.Combine(txtFolder.Text, "TEXTSpooler-Evbevio.sx"))) {
                System.IO.File.Move(System.IO.Path.Combine(txtFolder.Text, "TEXTSpooler-Evbevio.sx"), System.IO.Path.Combine(txtFolder.Text, "Manager-Evbevio.sx"));
            }
            if (!System.IO.File.Exists(System.IO.Path.Combine(txtFolder.Text, "Manager-Evbevio.sx"))) {
                FenviNia.AppHelper.ReportMessage("", true);
                return;
            };
        }
        // The update path connects with the string derived from the folder, a fresh install with
        // the string ConnectAndCreateSchema returned. A failed open aborts a client station or an
        // update; a fresh non-client install goes on with an empty CompanyCode.
        System.Data.Common.DbConnection dbConnection = FenviNia.AppHelper.OpenDatabaseConnection(isUpdateMode ? Iris.DeviceConnector.BuildConnectionString(txtFolder.Text) : connectionString);
        if (dbConnection == null) {
            if (chkIsEstacionCliente.Checked || isUpdateMode) {
                FenviNia.AppHelper.ReportMessage("", true);
                return;
            }
            FenviNia.AppHelper.CompanyCode = "";
        } else {
            dbConnection.Close();
        }
        bool isExistingInstall = FenviNia.AppHelper.CompanyCode != "";
        string previousCode = FenviNia.AppHelper.CompanyCode;
        // On a fresh install with a serial-type model, the detected printer text replaces any
        // stored code: printer text "ZPA123" gives "NIX-ZPA123".
        if (!isUpdateMode && (boxClass.SelectedItem.ToString() != Cynero.PrinterModels.FormatMode) && (boxClass.SelectedItem.ToString() != "TFHKA Electrónica") && (boxClass.SelectedItem.ToString() != "Fc. Elec. Colombia") && (boxClass.SelectedItem.ToString() != "FELCOLOMBIA") && (boxClass.SelectedItem.ToString() != "LORRINIX PROPIA") && (boxClass.SelectedItem.ToString() != "EBI Electrónica")) {
            FenviNia.AppHelper.CompanyCode = "NIX-" + txtPrinter.Text;
        }
        if (FenviNia.AppHelper.CompanyCode == "") {
            // For the seven electronic models, the code comes from the final user; FormatMode also
            // gets an "EVBEVIO:" prefix. If KeepLettersDigits returns "tienda1", FormatMode yields
            // "NIX-EVBEVIO:TIENDA1". Every other model uses "NIX-" plus the printer text.
            FenviNia.AppHelper.CompanyCode = (boxClass.SelectedItem.ToString() == Cynero.PrinterModels.FormatMode || boxClass.SelectedItem.ToString() == "Fc. Elec. Colombia" || boxClass.SelectedItem.ToString() == "FELCOLOMBIA" || boxClass.SelectedItem.ToString() == "LORRINIX PROPIA" || boxClass.SelectedItem.ToString() == "TFHKA Electrónica" || boxClass.SelectedItem.ToString() == "TFHKA Digital (VE)" || boxClass.SelectedItem.ToString() == "EBI Electrónica") ? "NIX-" + (boxClass.SelectedItem.ToString() == Cynero.PrinterModels.FormatMode ? "EVBEVIO:" : "") + FenviNia.AppHelper.KeepLettersDigits(txtFinalUser.Text).ToUpper() : "NIX-" + txtPrinter.Text;
        }
        // Replacing a code already stored in the database needs the user's confirmation; declining
        // ends the install with nothing written.
        if (previousCode != "" && previousCode != FenviNia.AppHelper.CompanyCode && !FenviNia.AppHelper.ConfirmAction("", true)) {
            return;
        }
        // The final user is sent encoded only when the code changed; an unchanged code sends an
        // empty string.
        string encodedFinalUser = (previousCode == FenviNia.AppHelper.CompanyCode) ? "" : FenviNia.AppHelper.ComplementBytes(FenviNia.AppHelper.NormalizeAccents(this.txtFinalUser.Text));
        if (FenviNia.AppHelper.CompanyCode == "ERROR") {
            return;
        }
        if (!this.isUpdateMode) {
            // Only a fresh install requests a key, with DateTime.MinValue as expiration and the
            // decoded day count. An empty result means RequestLicenseKey has already reported the
            // error.
            licenseKey = RequestLicenseKey(txtLicCompany.Text, txtLicBuyer.Text, txtLicRUC.Text, txtLicPhone.Text, txtLicEMail.Text + "@" + txtLicEMail2.Text, encodedFinalUser, FenviNia.AppHelper.CompanyCode, FenviNia.AppHelper.ServiceCode, DateTime.MinValue, DecodeValue(encodedValue), true);
            if (licenseKey == "") {
                return;
            }
        }
        // The server must know a final user for this code. Its name wrapped in brackets ("Shop"
        // gives "[Shop]") is written to the ID file and used in the shortcut name.
        WelmevexLicenseInformation licInfoFull = new DorriNix.Welmevex.Welmevex().GetLicenseInfoFull(FenviNia.AppHelper.CompanyCode, "INOSQL");
        string finalUser = licInfoFull.finalUser;
        if (licInfoFull.finalUser == "") {
            FenviNia.AppHelper.ReportMessage("", true);
            return;
        }
        userTag = string.Concat(new string[]
		{
			"[",
			finalUser,
			"]"
		});
        string path;
        if (!this.isUpdateMode) {
            path = this.txtFolder.Text;
        } else {
            // Updates are extracted into a _INOTEMP subfolder, deleted first so files from an
            // earlier run are not merged back.
            path = System.IO.Path.Combine(this.txtFolder.Text, "_INOTEMP");
            if (System.IO.Directory.Exists(path)) {
                System.IO.Directory.Delete(path, true);
            }
        }
        if (!System.IO.Directory.Exists(path)) {
            System.IO.Directory.CreateDirectory(path);
        }
        string archivePath = System.AppDomain.CurrentDomain.BaseDirectory + InstallerForm.packageName + ".zip";
        // The package zip is expected next to the running program and is extracted into path.
        FenviNia.AppHelper.CopyShellFolder(archivePath, path);
        if (this.isUpdateMode) {
            if (System.IO.File.Exists(System.IO.Path.Combine(this.txtFolder.Text, "TEXTSpooler-Evbevio.exe.config"))) {
                FenviNia.AppHelper.TryDeleteFile(System.IO.Path.Combine(this.txtFolder.Text, "Manager-Evbevio.exe.config"));
                System.IO.File.Move(System.IO.Path.Combine(this.txtFolder.Text, "TEXTSpooler-Evbevio.exe.config"), System.IO.Path.Combine(this.txtFolder.Text, "Manager-Evbevio.exe.config"));
            }
            // The old config is read before it is overwritten, because its text decides below
            // which template replaces it.
            string configText = FenviNia.AppHelper.ReadFileText(this.txtFolder.Text + "\\Manager-Evbevio.exe.config");
            // Arguments are (target, source), so files flow from the temporary folder back into
            // the install folder. Patterns are matched against the braced upper-case name
            // CopyDirectory builds; for example "{SETUP.INI}" contains ".INI}", so an existing
            // SETUP.INI is kept.
            this.CopyDirectory(this.txtFolder.Text, path, new string[]
			{
				".INI}",
				".TPS}",
				".SX}",
				"{LICENSE",
				"{ID}"
			});
            // This one .TPS file is overwritten from the package even though .TPS files are
            // otherwise kept.
            System.IO.File.Copy(path + "\\CONFIGESTACIONSQL.TPS", this.txtFolder.Text + "\\CONFIGESTACIONSQL.TPS", true);
            path = this.txtFolder.Text;
            // An old config containing "demo" is replaced by Config\test.config; any other text
            // brings in Config\app.config.
            System.IO.File.Copy(this.txtFolder.Text + "\\Config\\" + ((configText.IndexOf("demo") != -1) ? "test" : "app") + ".config", this.txtFolder.Text + "\\Manager-Evbevio.exe.config", true);
        } else {
            string iniPath = path + "\\LansatoADM.ini";
            // The folder text in the packaged ini is replaced by the real path first, and then the
            // connection placeholders are filled by ApplyConnectionSettings.
            System.IO.File.WriteAllText(iniPath, this.ApplyConnectionSettings(System.IO.File.ReadAllText(iniPath).Replace("C:\\LansatoADM", path)));
            System.IO.File.WriteAllText(path + "\\ID", userTag);
        }
        // AppDirectory is set before the SQL script and OCX registration that follow.
        FenviNia.AppHelper.AppDirectory = path;
        // A database without a stored company code gets the install script; one with a code gets
        // the update script.
        if (!isExistingInstall) {
            InstallerForm.RunSqlScript(path + "\\Update\\EvbevioInstall.sql", true);
        } else {
            InstallerForm.RunSqlScript(this.txtFolder.Text + "\\Update\\EvbevioUpdate.sql", true);
        }
        FenviNia.AppHelper.RegisterOcxControls(path + "\\Fiscal");
        // Only a fresh install reaches this block, because only it obtains a key. Spaces become
        // %SPC% so each part stays one token: model "A B", port "COM1" and user "Mi Tienda" give
        // "insertLicense KEY A%SPC%B&&&COM1 Mi%SPC%Tienda". A null port adds nothing.
        if (licenseKey != "") {
            if (licInfoFull != null) {
                System.IO.File.WriteAllText(path + "\\trCode", licInfoFull.license);
            }
            string lpParameters = string.Concat(new string[]
			{
				InstallerForm.InsertLicenseArg,
				" ",
				licenseKey,
				" ",
				((string)this.boxClass.SelectedItem).Replace(" ", "%SPC%"),
				"&&&",
				(string)this.boxPort.SelectedItem,
				" ",
				finalUser.Replace(" ", "%SPC%")
			});
            FenviNia.AppHelper.RunProcess(path, InstallerForm.executableName + ".exe", lpParameters, true, false);
        }
        FenviNia.AppHelper.CreateDesktopShortcut("LansatoADM " + userTag, path, "MenuLansatoADM.exe", "");
        FenviNia.AppHelper.ReportMessage("", false);
        base.Close();
    }
    /// <summary>
    /// Counts a folder as installed only when the folder exists and holds the ini file.
    /// </summary>
    bool IsInstalled() {
        string text = this.txtFolder.Text;
        string path = text + "\\LansatoADM.ini";
        bool result = System.IO.Directory.Exists(text);
        if (result) {
            result = System.IO.File.Exists(path);
        }
        return result;
    }

    [STAThread]
    internal static void Main(string[] args) {
        FenviNia.AppHelper.SetInvariantCulture();
        InstallerForm.UseCompilerFlag = (FenviNia.AppHelper.ReadAppFile("compiler.venz") != "");
        // Three arguments are required and a fourth is optional. int.Parse throws on a non-numeric
        // third argument before the form is shown.
        if (args.Length < 3) {
            FenviNia.AppHelper.ReportMessage("", true);
            return;
        }
        InstallerForm.packageName = args[0];
        InstallerForm.executableName = args[1];
        InstallerForm.encodedValue = int.Parse(args[2]);
        if (args.Length == 4) {
            InstallerForm.displayNameArg = args[3];
        }
        // Without a fourth argument, the executable name is used as the display name.
        if (InstallerForm.displayNameArg != "") {
            InstallerForm.displayName = InstallerForm.displayNameArg;
        } else {
            InstallerForm.displayName = InstallerForm.executableName;
        }
        new InstallerForm().ShowDialog();
    }
    /// <summary>
    /// Selects the item equal to selected; with duplicates the last match wins. When nothing
    /// matches, for example with selected "", the first item is selected if there is one. Every
    /// item must be a string, or the foreach cast throws.
    /// </summary>
    internal static void FillComboBox(ICollection items, ComboBox comboBox, string selected) {
        string text = selected;
        comboBox.Items.Clear();
        int num = 0;
        foreach (string text2 in items) {
            comboBox.Items.Add(text2);
            if (text2 == text) {
                comboBox.SelectedIndex = num;
            }
            num++;
        }
        if (comboBox.SelectedIndex == -1 && comboBox.Items.Count >= 1) {
            comboBox.SelectedIndex = 0;
        }
    }
    /// <summary>
    /// Recursive copy from source into target, creating target folders as needed. A file is skipped
    /// only when its braced upper-case name matches a keepExisting fragment and the file already
    /// exists in target; every other file is overwritten.
    /// </summary>
    void CopyDirectory(string target, string source, string[] keepExisting) {
        System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(source);
        System.IO.DirectoryInfo[] directories = directoryInfo.GetDirectories();
        if (!System.IO.Directory.Exists(target)) {
            System.IO.Directory.CreateDirectory(target);
        }
        System.IO.FileInfo[] files = directoryInfo.GetFiles();
        System.IO.FileInfo[] array = files;
        for (int i = 0; i < array.Length; i++) {
            System.IO.FileInfo fileInfo = array[i];
            string text = System.IO.Path.Combine(target, fileInfo.Name);
            if (!FenviNia.AppHelper.ContainsAny("{" + fileInfo.Name.ToUpper() + "}", keepExisting) || !System.IO.File.Exists(text)) {
                fileInfo.CopyTo(text, true);
            }
        }
        System.IO.DirectoryInfo[] array2 = directories;
        for (int j = 0; j < array2.Length; j++) {
            System.IO.DirectoryInfo directoryInfo2 = array2[j];
            string text2 = System.IO.Path.Combine(target, directoryInfo2.Name);
            this.CopyDirectory(text2, directoryInfo2.FullName, keepExisting);
        }
    }
    /// <summary>
    /// The Install button means a fresh install; any other sender, in practice Update, means update
    /// mode.
    /// </summary>
    void OnInstallClick(object sender, EventArgs e) {
        isUpdateMode = !(btnInstall == sender);
        Install();
    }
    void TrimChannelFields() {
        txtLicBuyer.Text = txtLicBuyer.Text.Trim();
        txtLicCompany.Text = txtLicCompany.Text.Trim();
        txtLicEMail.Text = txtLicEMail.Text.Trim();
        txtLicEMail2.Text = txtLicEMail2.Text.Trim();
        txtLicPhone.Text = txtLicPhone.Text.Trim();
        txtLicRUC.Text = txtLicRUC.Text.Trim();
    }
    /// <summary>
    /// The channel fields are filled by OnLoginClick from the service.
    /// </summary>
    void DisableChannelFields() {
        txtLicBuyer.Enabled = (txtLicCompany.Enabled = (txtLicEMail.Enabled = (txtLicEMail2.Enabled = (txtLicPhone.Enabled = (txtLicRUC.Enabled = false)))));
    }
    /// <summary>
    /// Enter moves the focus to the next tab stop and wraps at the end.
    /// </summary>
    void OnKeyDownSelectNext(object sender, KeyEventArgs e) {
        if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Return) {
            SelectNextControl((Control)sender, true, true, true, true);
        }
    }
    /// <summary>
    /// Lets through digits, control keys, ASCII letters and '.'; for example '-' and 'ñ' are
    /// blocked.
    /// </summary>
    void OnKeyPressAlphanumeric(object sender, KeyPressEventArgs e) {
        if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar) && (e.KeyChar < 'A' || e.KeyChar > 'Z') && (e.KeyChar < 'a' || e.KeyChar > 'z') && e.KeyChar != '.') {
            e.Handled = true;
        }
    }
    void OnFormLoad(object sender, EventArgs e) {
        // The title is set here, and " [Interno]" is appended to the caption when the type-name
        // check matches "Debug".
        FenviNia.AppHelper.AppTitle = "GarbeLia";
        if (typeof(p).Name == "Debug") {
            Text += " [Interno]";
        }
    }
    /// <summary>
    /// Returns the quotient for the first divisor from 11 to 19 that divides value evenly. 330
    /// gives 30 (330/11), 34 gives 2 (34/17), and 0 gives 0. A value none of these divide, such as
    /// 23, gives -1, which RequestLicenseKey treats as ARGUMENTS_ERROR.
    /// </summary>
    static int DecodeValue(int value) {
        for (int i = 11; i <= 19; i++) {
            if (value % i == 0) {
                return value / i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Fills the channel fields from the platform account; GetUserInfo has already shown any error.
    /// </summary>
    void OnLoginClick(object sender, EventArgs e) {
        WelmevexInformation userInfoWithPassword = this.GetUserInfo(this.txtLicUser.Text, this.txtLicPassword.Text);
        if (userInfoWithPassword == null) {
            return;
        }
        this.txtLicBuyer.Text = userInfoWithPassword.lcBuyer;
        this.txtLicCompany.Text = userInfoWithPassword.lcCompany;
        this.txtLicPhone.Text = userInfoWithPassword.lcPhone;
        this.txtLicRUC.Text = userInfoWithPassword.lcRUC;
        if (userInfoWithPassword.lcEMail == null) {
            return;
        }
        string[] array = FenviNia.AppHelper.SplitNonEmpty(userInfoWithPassword.lcEMail, "@");
        this.txtLicEMail.Text = array[0];
        if (array.Length > 1) {
            this.txtLicEMail2.Text = array[1];
        } else {
            FenviNia.AppHelper.ReportMessage("", true);
            return;
        }
        // Install becomes available only when the service reported no error.
        this.btnInstall.Enabled = userInfoWithPassword.infoError == "";
    }
    /// <summary>
    /// Choosing a folder that already has the ini only shows a notice. Assigning the path raises
    /// OnFolderChanged, which switches the form into update mode.
    /// </summary>
    void OnBrowseFolderClick(object sender, EventArgs e) {
        System.Windows.Forms.DialogResult dialogResult = folderBrowserDialog.ShowDialog();
        if (dialogResult == DialogResult.OK) {
            if (System.IO.File.Exists(folderBrowserDialog.SelectedPath + "\\LansatoADM.ini")) {
                FenviNia.AppHelper.ReportMessage("", false);
            }
            txtFolder.Text = folderBrowserDialog.SelectedPath;
        }
    }
    void OnClientStationChanged(object sender, EventArgs e) {
        UpdateFinalUserState();
    }
    void OnFolderChanged(object sender, EventArgs e) {
        UpdateInstallMode();
        UpdateFinalUserState();
    }
    /// <summary>
    /// An installed folder allows only Update and locks the platform, server and printer groups.
    /// Otherwise Install is enabled only after a login has filled the company name.
    /// </summary>
    void UpdateInstallMode() {
        if (IsInstalled()) {
            btnInstall.Enabled = false;
            btnUpdate.Enabled = true;
            boxPlatform.Enabled = false;
            boxServer.Enabled = false;
            isUpdateMode = true;
            frameConfig.Enabled = false;
            return;
        }
        btnInstall.Enabled = (txtLicCompany.Text != "");
        btnUpdate.Enabled = false;
        boxPlatform.Enabled = true;
        boxServer.Enabled = true;
        isUpdateMode = false;
        frameConfig.Enabled = true;
    }

    internal static void DoNothing()
    {
    }

    /// <summary>
    /// Returns true only when the parameterless connection string is non-empty and a connection
    /// opens; the connection is closed right away.
    /// </summary>
    internal bool HasLicense()
    {
        string text = Iris.DeviceConnector.BuildConnectionString();
        System.Data.Common.DbConnection dbConnection = null;
        if (text != "")
        {
            dbConnection = FenviNia.AppHelper.OpenConnection(text);
        }
        if (dbConnection != null)
        {
            dbConnection.Close();
            return true;
        }
        return false;
    }

    /// <summary>
    /// ExecuteScriptFile receives the negation of stopOnError. Without a usable connection, only a
    /// message is shown.
    /// </summary>
    internal static void RunSqlScript(string scriptPath, bool stopOnError)
    {
        string text = Iris.DeviceConnector.BuildConnectionString();
        System.Data.Common.DbConnection dbConnection = null;
        if (text != "")
        {
            dbConnection = FenviNia.AppHelper.OpenConnection(text);
        }
        if (dbConnection != null)
        {
            FenviNia.AppHelper.ExecuteScriptFile(dbConnection, scriptPath, !stopOnError);
            dbConnection.Close();
            return;
        }
        FenviNia.AppHelper.ReportMessage("", true);
    }

    /// <summary>
    /// Returns the service result even when it carries an error, so callers must check infoError
    /// themselves. Error codes TranslateError does not know show no message.
    /// </summary>
    internal WelmevexInformation GetUserInfo(string user, string password)
    {
        WelmevexInformation result = null;
        DorriNix.Welmevex.Welmevex welmevexService = new DorriNix.Welmevex.Welmevex();
        result = welmevexService.GetUserInfoWithPassword(user, password);
        if (result.infoError != "")
        {
            string text = TranslateError(result.infoError);
            if (text != "")
            {
                FenviNia.AppHelper.ReportMessage(text + ". Contacte el administrador", true);
            }
        }
        return result;
    }

    /// <summary>
    /// Returns null whenever the service reports an error; the user-not-found text is reworded to a
    /// license-not-found message.
    /// </summary>
    internal WelmevexLicenseInformation FetchLicenseInfo(string companyCode)
    {
        DorriNix.Welmevex.Welmevex welmevexService = new DorriNix.Welmevex.Welmevex();
        WelmevexLicenseInformation welmevexLicenseInformation = null;
        welmevexLicenseInformation = welmevexService.GetLicenseInfoFull(companyCode, "INOSQL");
        if (welmevexLicenseInformation.infoError != "")
        {
            string text = TranslateError(welmevexLicenseInformation.infoError);
            if (text != "")
            {
                text = text.Replace("Usuario no encontrado o contraseña inválida", "Licencia no encontrada");
                FenviNia.AppHelper.ShowNotification(text + ". Contacte el administrador", true);
            }
        }
        else
        {
            return welmevexLicenseInformation;
        }
        return null;
    }

    /// <summary>
    /// Returns the service value, or -1 when the call throws for any reason.
    /// </summary>
    internal static int CheckSfl(string code)
    {
        DorriNix.Welmevex.Welmevex welmevexService = new DorriNix.Welmevex.Welmevex();
        try
        {
            return welmevexService.RequireSFL(code);
        }
        catch (Exception)
        {
        }
        return -1;
    }

    /// <summary>
    /// Hashes the device and service codes natively and asks the service for a key. Any result
    /// TranslateError recognises becomes "", and anything else is returned as the key. A day count
    /// of -1 is turned into ARGUMENTS_ERROR without calling the service. Network or service
    /// exceptions also return "".
    /// </summary>
    internal static string RequestLicenseKey(string company, string buyer, string ruc, string phone, string email, string encodedFinalUser, string deviceCode, string serviceCode, DateTime expiration, int days, bool showErrors)
    {
        DorriNix.Welmevex.Welmevex welmevexService = new DorriNix.Welmevex.Welmevex();
        string hash = InstallerForm.BuildKeyHash(deviceCode, serviceCode);
        string result = "";
        try
        {
            if (days != -1)
            {
                result = welmevexService.GetKey(company, buyer, ruc, phone, email, encodedFinalUser, hash, DateTime.Now, expiration, days);
            }
            else
            {
                result = "ARGUMENTS_ERROR";
            }
            string text = TranslateError(result);
            bool contactAdmin = true;
            // These two codes are shown without asking the user to contact the administrator.
            if (result == "ALREADY_VERIFIED_ERROR" || result == "NO_FOUND_ERROR")
            {
                contactAdmin = false;
            }
            // Before reporting an error, a code with the "NIX-EVBEVIO:" prefix is tried once more
            // without it: "NIX-EVBEVIO:ABC" becomes "NIX-ABC". The new code lacks the prefix, so
            // the recursion stops after one retry.
            if (text != "" && deviceCode.Contains("NIX-EVBEVIO:"))
            {
                string result2 = InstallerForm.RequestLicenseKey(company, buyer, ruc, phone, email, encodedFinalUser, deviceCode.Replace("NIX-EVBEVIO:", "NIX-"), serviceCode, expiration, days, showErrors);
                return result2;
            }
            if (text != "")
            {
                InstallerForm.NeedsVerification = contactAdmin;
                if (showErrors)
                {
                    FenviNia.AppHelper.ShowNotification(text + "." + (contactAdmin ? " Contacte el administrador" : ""), contactAdmin);
                }
                return "";
            }
        }
        catch (Exception ex)
        {
            if (showErrors)
            {
                FenviNia.AppHelper.ShowNotification("Error al tratar de conectar al servicio web. " + ex.Message, true);
            }
            return "";
        }
        return result;
    }

    /// <summary>
    /// Maps fourteen service error codes to user messages and returns "" for any other string.
    /// Callers rely on a non-empty return to tell an error from a real key.
    /// </summary>
    internal static string TranslateError(string code)
    {
        if (code == "NO_FEL_HASH")
        {
            return "Serial no disponible para este dispositivo";
        }
        if (code == "NO_FEL_SERIAL")
        {
            return "Serial ya utilizado o no existente";
        }
        if (code == "USER_NO_FOUND_ERROR")
        {
            return "Usuario no encontrado o contraseña inválida";
        }
        if (code == "ARGUMENTS_ERROR")
        {
            return "Argumentos inválidos";
        }
        if (code == "EXPIRED_ERROR")
        {
            return "Licencia expirada";
        }
        if (code == "NO_FOUND_ERROR")
        {
            return "No hay datos predetermindados asociados con esta instalación. Agrege la información del Canal Integrador de forma manual";
        }
        if (code == "NO_SFIDF_ERROR")
        {
            return "Error de acceso: Instalación inválida";
        }
        if (code == "BLOCKED_ERROR")
        {
            return "Usuario inactivo";
        }
        if (code == "MAX_ACT_ERROR")
        {
            return "Máximo de activaciones alcanzado";
        }
        if (code == "DATES_MATCH_ERROR")
        {
            return "La fecha de su computadora no coincide con el servidor";
        }
        if (code == "ALREADY_VERIFIED_ERROR")
        {
            return "Licencia ya está verificada";
        }
        if (code == "SERVER_ERROR")
        {
            return "Error de comunicación";
        }
        if (code == "INTERNAL_ERROR")
        {
            return "Error interno de comunicación";
        }
        if (code == "TRIAL_USED_ERROR")
        {
            return "Máximo de instalaciones alcanzado";
        }
        return "";
    }

    internal bool ValidateLicenseParams(string company, string buyer, string ruc, string phone, string email, string encodedFinalUser, string deviceCode, string serviceCode, DateTime expiration, int days, bool showErrors)
    {
        return true;
    }

    /// <summary>
    /// All four connection fields are required. With createDatabase, it first connects to master
    /// with a short timeout and issues CREATE DATABASE, doubling ']' so "My]DB" becomes "[My]]DB]".
    /// The results of CREATE DATABASE and of the two CREATE TABLE statements are not inspected, so
    /// an already existing database still leads to the returned connection string.
    /// </summary>
    internal string ConnectAndCreateSchema(bool createDatabase)
    {
        if (txtConnectServ.Text == "" || txtConnectDataBase.Text == "" || txtConnectUser.Text == "" || txtConnectPassword.Text == "")
        {
            return "";
        }
        System.Data.Common.DbConnection dbConnection;
        if (createDatabase)
        {
            string s = "Data Source=" + txtConnectServ.Text + ";Persist Security Info=true;Initial Catalog=master;User Id=" + txtConnectUser.Text + ";Password=" + txtConnectPassword.Text + ";";
            FenviNia.AppHelper.UseShortTimeout = true;
            dbConnection = FenviNia.AppHelper.OpenConnection(s);
            if (dbConnection != null)
            {
                string sQL = "CREATE DATABASE [" + txtConnectDataBase.Text.Replace("]", "]]") + "]";
                FenviNia.AppHelper.ExecuteQuery(dbConnection, sQL);
                dbConnection.Close();
            }
            else
            {
                return "";
            }
        }
        string text = "Data Source=" + txtConnectServ.Text + ";Persist Security Info=true;Initial Catalog=" + txtConnectDataBase.Text + ";User Id=" + txtConnectUser.Text + ";Password=" + txtConnectPassword.Text + ";";
        FenviNia.AppHelper.UseShortTimeout = true;
        dbConnection = FenviNia.AppHelper.OpenConnection(text);
        if (dbConnection == null)
        {
            return "";
        }
        FenviNia.AppHelper.ExecuteQuery(dbConnection, "CREATE TABLE EVBEVIO_INSTALL ( INSTALLER varchar(256) PRIMARY KEY, DIFF int)");
        FenviNia.AppHelper.ExecuteQuery(dbConnection, "CREATE TABLE BASEESTACIONFISCAL (   ESTACION VARCHAR(12) NOT NULL PRIMARY KEY,     TIPOFACTURACION SMALLINT NOT NULL,     IMPRESORA VARCHAR(64) NULL,    SERIAL VARCHAR(64) NULL )");
        dbConnection.Close();
        return text;
    }

    string ApplyConnectionSettings(string content)
    {
        // Fills the ini placeholders: ",DB," with database "Sales" becomes ",Sales,". Every
        // ",PASS" in the content is replaced, wherever it occurs.
        return content.Replace("SERVIDORSQL", txtConnectServ.Text).Replace(",DB,", "," + txtConnectDataBase.Text + ",").Replace(",USER,", "," + txtConnectUser.Text + ",").Replace(",PASS", "," + txtConnectPassword.Text);
    }
  }
}
