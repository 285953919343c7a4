/*
 * Drives InstallerForm through its private fields and click handlers by reflection and checks what
 * it leaves in its controls, in AppHelper and in the log file. Each test builds the form through
 * Form(), which puts the stubs/Regsvr32 folder first on PATH and sets AppHelper's folder and
 * silent mode before the constructor runs. Local servers stand in for the licence service (port
 * 8090) and SQL Server (port 1433) and live only for the test that opens them.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using FenviNia;
using Norletia;
using Xunit;

public class InstallerFormTests
{
    /// <summary>
    /// GetField gives null for an unknown name, so a misspelt field fails here with a
    /// NullReferenceException rather than an assertion.
    /// </summary>
    static T Get<T>(InstallerForm form, string field) { return (T)typeof(InstallerForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form); }

    /// <summary>
    /// Calls the handler with a null sender, as a click would; an exception it throws arrives
    /// wrapped in a TargetInvocationException.
    /// </summary>
    static void Click(InstallerForm form, string handler) { typeof(InstallerForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty }); }

    /// <summary>The form as the installer's start makes it (its OCX registration through the regsvr32 stand-in); messages go to the log.</summary>
    static InstallerForm Form()
    {
        // The colon joins PATH entries the Unix way, so this folder is searched first only on a
        // Unix-style PATH.
        string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/Regsvr32"));
        Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
        // BaseDirectory ends with a slash; trimming it keeps later path joins from doubling it.
        AppHelper.AppDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
        AppHelper.SilentMode = true;
        return new InstallerForm();
    }

    [Fact]
    public void LoginIsRefusedByTheLicenceServiceAndInstallStaysDisabled()
    {
        // The using blocks dispose the form first and the licence server after it.
        using (new LicenceServer(8090))
        using (InstallerForm form = Form())
        {
            Get<TextBox>(form, "txtLicUser").Text = "usuario";
            Get<TextBox>(form, "txtLicPassword").Text = "clave";
            Click(form, "OnLoginClick");

            Assert.False(Get<Button>(form, "btnInstall").Enabled);
            Assert.Contains("ERROR: Usuario no encontrado o contraseña inválida. Contacte el administrador", File.ReadAllText(ProgramFolder.LogFile));
            // After the refusal, a key request gives an empty string and a check of the same code
            // gives -1.
            Assert.Equal("", InstallerForm.RequestLicenseKey("EMPRESA", "COMPRADOR", "155555555-2-2020", "6666", "a@b.test", "", "NIX-1", "1507", DateTime.MinValue, 365, true));
            Assert.Equal(-1, InstallerForm.CheckSfl("NIX-1"));
        }
    }

    [Fact]
    public void UpdateOpensTheDatabaseOfItsFolderAndStopsAtTheLicenceLibrary()
    {
        string folder = Path.Combine(Path.GetTempPath(), "update-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        // The ini names the SQL Server address, database and login that the update connects with.
        File.WriteAllText(Path.Combine(folder, "LansatoADM.ini"), "MSSQL=127.0.0.1,EVBEVIO,sa,clave\r\n");
        File.WriteAllText(Path.Combine(folder, "Manager-Evbevio.sx"), "");
        using (new TdsServer(1433, Path.Combine(folder, "evbevio.db")))
        using (InstallerForm form = Form())
        {
            Get<TextBox>(form, "txtFolder").Text = folder;
            Click(form, "OnInstallClick");

            // The connection opened; CFXSU gives no device query, so the licence is refused.
            Assert.Equal("ERROR", AppHelper.CompanyCode);
            // Pooled connections stay open after the form closes; clearing them lets the server
            // stop and the folder be deleted.
            System.Data.SqlClient.SqlConnection.ClearAllPools();
        }
        Directory.Delete(folder, true);
    }

    [Fact]
    public void DetectReadsTheVersionOfTheStandInPrinter()
    {
        using (InstallerForm form = Form())
        {
            // The selected class decides which printer model the detect handler probes.
            Get<ComboBox>(form, "boxClass").SelectedItem = "Bematech";
            Click(form, "OnDetectPrinterClick");

            Assert.NotEqual("", Get<TextBox>(form, "txtPrinter").Text);
        }
    }

    [Fact]
    public void EncodedNumberGivesTheDaysOfItsFirstDivisorFrom11To19()
    {
        MethodInfo decode = typeof(InstallerForm).GetMethod("DecodeValue", BindingFlags.NonPublic | BindingFlags.Static);

        // 4015 is 11 × 365, giving 365; 190 has no divisor from 11 to 18 and is 19 × 10, giving
        // 10; 23 has none from 11 to 19, giving -1.
        Assert.Equal(365, decode.Invoke(null, new object[] { 4015 }));
        Assert.Equal(10, decode.Invoke(null, new object[] { 190 }));
        Assert.Equal(-1, decode.Invoke(null, new object[] { 23 }));
    }

    [Fact]
    public void ServiceInstallerAddsItsInstallersOnItsFirstRun()
    {
        Assert.Equal(2, new Taumas.ManagerInstaller().Installers.Count);
    }
}
