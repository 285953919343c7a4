// Stand-in for the COM interop assembly of wshom.ocx (IWshRuntimeLibrary): only what
// AppHelper.CreateDesktopShortcut and CreateFolderShortcut call. Save writes the shortcut as a
// text file of key=value lines at the .lnk path.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        int WindowStyle { get; set; }
        string Arguments { get; set; }
        string IconLocation { get; set; }
        string Description { get; set; }
        string WorkingDirectory { get; set; }
        void Save();
    }

    public class WshShellClass
    {
        public object CreateShortcut(string pathLink) { return new WshShortcut(pathLink); }
    }

    class WshShortcut : IWshShortcut
    {
        private readonly string pathLink;

        internal WshShortcut(string pathLink) { this.pathLink = pathLink; }

        public string TargetPath { get; set; }
        public int WindowStyle { get; set; }
        public string Arguments { get; set; }
        public string IconLocation { get; set; }
        public string Description { get; set; }
        public string WorkingDirectory { get; set; }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(pathLink));
            File.WriteAllText(pathLink, "TargetPath=" + TargetPath + "\r\nArguments=" + Arguments + "\r\nWorkingDirectory=" + WorkingDirectory
                + "\r\nIconLocation=" + IconLocation + "\r\nWindowStyle=" + WindowStyle + "\r\nDescription=" + Description + "\r\n");
        }
    }
}
