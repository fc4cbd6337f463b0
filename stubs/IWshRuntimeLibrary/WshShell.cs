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
        /// Names as Windows Script Host spells them ("AllUsersDesktop", "Desktop", ...); an unknown
        /// name throws, as the COM object does.
        /// </summary>
        public object Item(ref object Index)
        {
            switch (Convert.ToString(Index))
            {
                case "AllUsersDesktop":
                    return Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
                case "Desktop":
                    return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                case "Programs":
                    return Environment.GetFolderPath(Environment.SpecialFolder.Programs);
                case "Startup":
                    return Environment.GetFolderPath(Environment.SpecialFolder.Startup);
                default:
                    throw new ArgumentException("Unknown special folder " + Index);
            }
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
