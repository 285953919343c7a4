// Start of the installer screen: Installer.exe <package> <executable> <encoded number> [display name].
static class InstallerProgram
{
    [System.STAThread]
    static void Main(string[] args)
    {
        Norletia.InstallerForm.Main(args);
    }
}
