// Stand-in for the Windows Script Host object model (COM: IWshRuntimeLibrary.WshShell), which does
// not exist off Windows. It offers only what ShortcutsInstaller calls: SpecialFolders.Item and
// CreateShortcut, whose Save() writes the shortcut as a small text file (target and description).
using System;
using System.IO;

namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        public WshSpecialFolders SpecialFolders { get; } = new WshSpecialFolders();

        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    public class WshSpecialFolders
    {
        /// <summary>
        /// Only "AllUsersDesktop", the one name the installer asks for, is known here. Mono has no
        /// all-users desktop on Linux: the user's desktop stands in for it.
        /// </summary>
        public object Item(ref object Index)
        {
            if (Convert.ToString(Index) != "AllUsersDesktop")
                throw new ArgumentException("Unknown special folder " + Index);
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
            return folder != "" ? folder : Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        }
    }

    public class WshShortcut : IWshShortcut
    {
        public WshShortcut(string fullName)
        {
            FullName = fullName;
        }

        public string Description { get; set; }
        public string TargetPath { get; set; }
        public string FullName { get; }

        public void Save()
        {
            string folder = Path.GetDirectoryName(FullName);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.WriteAllText(FullName, "[Shortcut]\nTargetPath=" + TargetPath + "\nDescription=" + Description + "\n");
        }
    }
}
