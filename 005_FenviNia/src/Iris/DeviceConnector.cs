/*
 * Reads SQL Server connection parts from LansatoADM.ini and builds a connection string from them,
 * and maps a printer model name to a DeviceDriverBase subclass that it then opens on a port.
 * DeviceDriverBase derives from this class, so these static helpers can also be reached through
 * any driver type.
 */
using Iris;
using Cynero;
using System.Data.SqlClient;
using FenviNia;
using Norletia;

namespace Iris
{
    class DeviceConnector
    {

        internal static string BuildConnectionString(string strSrv)
        {
            // A null result means the ini text was empty; in that case an empty string is
            // returned, not an exception.
            string[] strResult = ReadConnectionParts(strSrv);
            if (strResult == null)
                return "";

            // The parts are taken in the order server, catalog, user, password. For example,
            // "MSSQL=SRV,DB,USR,PWD" gives "Data Source=SRV;Persist Security Info=true;Initial
            // Catalog=DB;User Id=USR;Password=PWD". If the line has fewer than four parts, the
            // indexing throws IndexOutOfRangeException.
            return "Data Source=" + strResult[0] + ";Persist Security Info=true;Initial Catalog=" + strResult[1]
                + ";User Id=" + strResult[2] + ";Password=" + strResult[3];
        }

        internal static string BuildConnectionString()
        {
            return BuildConnectionString(AppHelper.AppDirectory);
        }

        internal static string[] ReadConnectionParts()
        {
            return ReadConnectionParts(AppHelper.AppDirectory);
        }

        internal static string[] ReadConnectionParts(string strSrv)
        {
            // The ini file is looked up directly inside the given directory, with a backslash
            // separator.
            string filePath = strSrv + "\\LansatoADM.ini";
            string fileText = AppHelper.ReadFileText(filePath);
            if (fileText == "")
                return null;
            // Only the text between "MSSQL=" and the next CRLF is used, so that line must end with
            // "\r\n" for it to be found.
            string parameter = AppHelper.ExtractBetween(fileText, "MSSQL=", "\r\n");
            string[] strResult = AppHelper.SplitNonEmpty(parameter, ",");
            return strResult;
        }

        internal static DeviceDriverBase OpenDevice(string _compilerName, string _puertoFiscal)
        {
            // Serial models need a port, so an empty port is rejected here with a notification
            // before any driver is created.
            if (_puertoFiscal == "" && InstallerForm.IsSerialFiscalModel(_compilerName))
            {
                AppHelper.ShowNotification("No hay puerto seleccionado", true);
                return null;
            }

            string puerto = _puertoFiscal;
            string compilador = _compilerName;
            DeviceDriverBase fp = null;
            // Each name is compared on its own; the names are all different, so at most one branch
            // matches. Some names share a driver: EBI and TFHKA Electrónica use TfhkaDriver, the
            // three Colombia and Lorrinix names use ColombiaDriver, and HKA80, PP9 PLUS and TFHKA
            // (VE) use TfhkaVenezuelaDriver.
            if (compilador == PrinterModels.FormatMode)
                fp = new StandardDriver();
            if (compilador == "TFHKA Electrónica")
                fp = new TfhkaDriver();
            if (compilador == "DigiFac Panama")
                fp = new DigiFacDriver();
            if (compilador == "EBI Electrónica")
                fp = new TfhkaDriver();
            if (compilador == "Fc. Elec. Colombia")
                fp = new ColombiaDriver();
            if (compilador == "FELCOLOMBIA")
                fp = new ColombiaDriver();
            if (compilador == "LORRINIX PROPIA")
                fp = new ColombiaDriver();
            if (compilador == "Sewoo (PA)")
                fp = new SewooDriver();
            if (compilador == "Sewoo VS (PA)")
                fp = new SewooVsDriver();
            if (compilador == "Epson")
                fp = new EpsonDriver();
            // The two flags choose the Hasar variant: (false,false) plain Hasar, (false,true)
            // Hasar 330, (true,false) Hasar 1120, which Hasar (VE) also uses.
            if (compilador == "Hasar")
                fp = new HasarDriver(false, false);
            if (compilador == "Hasar 330")
                fp = new HasarDriver(false, true);
            if (compilador == "Hasar 1120")
                fp = new HasarDriver(true, false);
            if (compilador == "Tremol (PA)")
                fp = new TremolDriver();
            if (compilador == "Bematech")
                fp = new BematechDriver();
            if (compilador == "Vmax (PA)")
                fp = new VmaxDriver();
            if (compilador == "TFHKA (PA) 1.0")
                fp = new Tfhka1Driver();
            if (compilador == "TFHKA STAR (PA)")
                fp = new TfhkaStarDriver();
            if (compilador == "TFHKA TALLY (PA)")
                fp = new TfhkaTallyDriver();
            if (compilador == "TFHKA (PA) 2.0")
                fp = new Tfhka2Driver();
            if (compilador == "Vmax (DO)")
                fp = new VmaxDominicanaDriver();
            if (compilador == "TFHKA (DO)")
                fp = new TfhkaDominicanaDriver();
            if (compilador == "EpsonDOM")
                fp = new EpsonDominicanaDriver();
            if (compilador == "Hasar (VE)")
                fp = new HasarDriver(true, false);
            if (compilador == "Bematech (VE)")
                fp = new BematechDriver();
            if (compilador == "Vmax (VE)")
                fp = new VmaxDriver();
            if (compilador == "TFHKA (VE)")
                fp = new TfhkaVenezuelaDriver();
            if (compilador == "PNP (VE)")
                fp = new PnpVenezuelaDriver();
            if (compilador == "AEG (VE)")
                fp = new AegVenezuelaDriver();
            if (compilador == "HKA80 (VE)")
                fp = new TfhkaVenezuelaDriver();
            if (compilador == "PP9 PLUS (VE)")
                fp = new TfhkaVenezuelaDriver();

            // An unknown model name returns null with no notification, unlike the port and open
            // failures.
            if (fp == null)
                return null;
            if (fp.Open(puerto))
                return fp;
            else
                { 
                string _value = "";
                if (!InstallerForm.IsSerialFiscalModel(_compilerName))
                    _value = "";
                else
                    _value = ": " + puerto;
                // The port number is added to the message only for serial models, e.g. ": COM3";
                // other models show the bare message.
                AppHelper.ShowNotification("No se puede abrir puerto" + _value, true);
                }
            return null;
        }

        internal static string LastError = "";
    }
}
