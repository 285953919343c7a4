// Stand-in for the COM interop assembly of shell32.dll (Shell32, ProgID "Shell.Application"):
// only what AppHelper.CopyShellFolder calls. CopyHere of a zip folder's items extracts the zip.
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;

namespace Shell32
{
    [ProgId("Shell.Application")]
    public class ShellClass
    {
        /// <summary>
        /// Shell32's NameSpace returns null for a path it cannot open, but this stub always returns
        /// a Folder.
        /// </summary>
        public Folder NameSpace(object path) { return new Folder(path.ToString()); }
    }

    public class Folder
    {
        private readonly string path;

        public Folder(string path) { this.path = path; }

        public FolderItems Items() { return new FolderItems(path); }

        /// <summary>Copies the items here, overwriting; the items of a .zip file are its entries.</summary>
        public void CopyHere(object items, object options)
        {
            // The options argument is ignored and existing files are always overwritten, while in
            // Shell32 its flags decide prompts, progress display and overwriting.
            string source = ((FolderItems)items).Path;
            if (File.Exists(source))
            {
                using (ZipArchive zip = ZipFile.OpenRead(source))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        string target = System.IO.Path.Combine(path, entry.FullName.Replace('\\', '/'));
                        if (entry.Name == "")
                        {
                            Directory.CreateDirectory(target);
                            continue;
                        }
                        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
                        entry.ExtractToFile(target, true);
                    }
                }
                return;
            }
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = System.IO.Path.Combine(path, file.Substring(source.Length).TrimStart('/', '\\'));
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }
    }

    public class FolderItems
    {
        public FolderItems(string path) { Path = path; }
        public string Path { get; private set; }
    }
}
