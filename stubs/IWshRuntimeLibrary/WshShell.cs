// Stand-in for the Windows Script Host COM library (IWshRuntimeLibrary) that the installer uses to
// put its shortcut on the desktop: only the members the installer calls. The shortcut file is a
// desktop entry that names its target.
using System;
using System.IO;

namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        public WshSpecialFolders SpecialFolders
        {
            get { return new WshSpecialFolders(); }
        }

        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut { FullName = pathLink };
        }
    }

    public class WshSpecialFolders
    {
        /// <summary>Gives the path of a special folder by its name, such as "Desktop"; a desktop always exists on Windows, so it is created when missing.</summary>
        public object Item(ref object index)
        {
            Environment.SpecialFolder folder = (Environment.SpecialFolder)Enum.Parse(typeof(Environment.SpecialFolder), (string)index);
            string path = Environment.GetFolderPath(folder);
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public interface IWshShortcut
    {
        string Description { get; set; }
        string TargetPath { get; set; }
        void Save();
    }

    public class WshShortcut : IWshShortcut
    {
        internal string FullName;

        public string Description { get; set; }

        public string TargetPath { get; set; }

        public void Save()
        {
            File.WriteAllText(this.FullName, "[Desktop Entry]\nType=Application\nName=" + Path.GetFileNameWithoutExtension(this.FullName) + "\nComment=" + this.Description + "\nExec=mono \"" + this.TargetPath + "\"\n");
        }
    }
}
