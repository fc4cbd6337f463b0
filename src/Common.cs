/*
 * Provides static helpers for a Windows sync client: marker files that tie local folders to remote
 * ids, folder icons, path and name utilities, remote folder and file listing, and Explorer
 * navigation-pane registration. Marker files written by SaveInfo carry a "FOLDER_ID|" or
 * "ACCOUNT_ID|" tag; FolderExist finds them by content and GetInfo reads the id back from them.
 * Most paths hang off GetWorkingDirectory, which supplies the Norvinix sync root, the extracted
 * icon files and the executable path used in the registry. The registry helpers write or delete a
 * matching set of CLSID, NameSpace and NewStartPanel entries under one GUID. Failures are mostly
 * logged and turned into return values rather than rethrown.
 */
using IxneTra.DataAccess;
using log4net;
using log4net.Appender;
using Microsoft.CSharp;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;

namespace IxneTra
{
    /// <summary>
    /// Static helpers shared across the client. Most methods catch exceptions, log them through
    /// VeldefenSyncingLog and return a sentinel ("NA", "0", "" or "1"), so callers must check
    /// return values rather than expect exceptions.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// Marker file name with a leading backslash, so it is appended straight onto a folder path
        /// without Path.Combine, as in path + folderinfo.
        /// </summary>
        public static string folderinfo = "\\$norvinixInfo.ini";
        public static string desktopini = "\\desktop.ini";
        public static string NewFolder = "new folder";
        /// <summary>
        /// Settings.Reset restores every user-scoped setting to its default, and Save then writes
        /// that state to disk; without Save the reset would be lost when the process ends.
        /// </summary>
        public static void ResetResources()
        {
            try
            {                
                Properties.Settings.Default.Reset();
                Properties.Settings.Default.Save();
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(GetExceptionDetails(ex));
            }
        }
        /// <summary>
        /// Scans every .ini under &lt;working directory&gt;\Norvinix for a file whose whole content
        /// is the tag for this id. Returns the folder that holds the matching file, or "NA" if none
        /// matches or the scan itself fails.
        /// </summary>
        public static string FolderExist(string content, bool isAccountFolder = false)
        {
            try
            {
                // Searches the whole tree recursively. Hidden and system files are still
                // enumerated, so markers that SaveInfo has hidden are found. Every .ini is read,
                // including desktop.ini files, whose content never equals a tag.
                var files = Directory.EnumerateFiles(Path.Combine(GetWorkingDirectory(), "Norvinix"), "*.ini", SearchOption.AllDirectories);

                // The tag is built the same way as in SaveInfo, so an id saved as an account
                // folder is found only when isAccountFolder is true. For example, id 42 with the
                // default gives "FOLDER_ID|42".
                if (isAccountFolder)
                {
                    content = "ACCOUNT_ID|" + content;
                }
                else
                {
                    content = "FOLDER_ID|" + content;
                }

                foreach (string item in files)
                {
                    try
                    {
                        // Opened with ReadWrite sharing so a marker held open elsewhere can still
                        // be read. The StreamReader disposes fs1 when its using block ends.
                        FileStream fs1 = File.Open(item, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        string filecontent = "";
                        using (StreamReader read = new StreamReader(fs1, System.Text.Encoding.UTF8))
                        {
                            filecontent = read.ReadToEnd();
                        }
                        // Both sides are trimmed, so a trailing newline in the file does not block
                        // a match. The first matching file in enumeration order wins if two
                        // folders carry the same tag.
                        if (filecontent?.Trim() == content?.Trim())
                        {
                            // item is the marker file itself, so this yields its folder. For
                            // example, C:\X\Docs\$norvinixInfo.ini gives C:\X\Docs.
                            return RemoveLastFolder(item);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A single unreadable file is logged and skipped, so the scan goes on with
                        // the next file.
                        VeldefenSyncingLog.ErrorLog(GetExceptionDetails(ex));
                    }
                }
                return "NA";
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(GetExceptionDetails(ex));
                return "NA";
            }
        }
        /// <summary>
        /// Writes a marker only when info is non-empty and no marker exists yet, so an existing
        /// marker is never overwritten with a new id.
        /// </summary>
        public static void SaveInfo(string info, string path, bool isAccountFolder = false)
        {
            try
            {
                if (!String.IsNullOrEmpty(info) && !File.Exists(path + folderinfo))
                {
                    if (isAccountFolder)
                    {
                        info = "ACCOUNT_ID|" + info;
                    }
                    else
                    {
                        info = "FOLDER_ID|" + info;
                    }
                    // FileMode.Create is used only after the existence check above, so it always
                    // makes a new file here.
                    using (FileStream fs = new FileStream(path + folderinfo, FileMode.Create))
                    {
                        // Written as ASCII; FolderExist decodes with UTF-8, which reads ASCII
                        // bytes unchanged, so the tag compares equal.
                        using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.ASCII))
                        {
                            sw.Write(info);
                            // The icon is applied only when a new marker is written.
                            // ApplyFolderIcon throws rather than logging, and its errors land in
                            // the catch below.
                            ApplyFolderIcon(path);
                        }
                    }
                }
                // Runs on every call, even when the marker already existed. If info was empty and
                // no marker exists, GetAttributes throws FileNotFoundException, which is caught
                // and logged.
                File.SetAttributes(path + folderinfo, File.GetAttributes(path + folderinfo) | FileAttributes.Hidden | FileAttributes.System);
            }
            catch (Exception e)
            {
                VeldefenSyncingLog.ErrorLog(GetExceptionDetails(e));
            }
        }
        /// <summary>
        /// An empty syncType selects the synced icon; any other value selects the user icon. This
        /// method has no try/catch, so file or attribute errors propagate to the caller.
        /// </summary>
        public static void ApplyFolderIcon(string targetFolderPath, string syncType = "")
        {
            var iconPath = GetWorkingDirectory() + "\\Synced.ico";
            var userIconPath = GetWorkingDirectory() + "\\user.ico";
            // Each icon is extracted from the embedded resources only once. Later calls reuse the
            // .ico files already in the working directory.
            if (!File.Exists(GetWorkingDirectory() + "\\Synced.ico"))
            {
                System.Drawing.Icon myIcon = Properties.Resources.synced;
                using (System.IO.Stream myStream = System.IO.File.OpenWrite(iconPath))
                    myIcon.Save(myStream);
            }

            if (!File.Exists(GetWorkingDirectory() + "\\user.ico"))
            {
                System.Drawing.Icon myIcon = Properties.Resources.user;
                using (System.IO.Stream myStream = System.IO.File.OpenWrite(userIconPath))
                    myIcon.Save(myStream);
            }

            var desktopIni = System.IO.Path.Combine(targetFolderPath, "desktop.ini");

            if (File.Exists(desktopIni))
            {
                // Clears Hidden and System first, because File.WriteAllText opens with
                // FileMode.Create, which fails on an existing hidden file with
                // UnauthorizedAccessException.
                File.SetAttributes(desktopIni, File.GetAttributes(desktopIni) & ~FileAttributes.System & ~FileAttributes.Hidden);
            }

            var iconLocation = syncType == "" ? iconPath : userIconPath;

            // IconResource and IconFile both point at the same .ico, and icon index 0 is used for
            // each.
            string to_write = new StringBuilder().AppendLine("[.ShellClassInfo]").AppendLine("IconResource=" + iconLocation + ",0").AppendLine("IconFile=" + iconLocation).AppendLine("IconIndex=0").ToString();

            File.WriteAllText(desktopIni, to_write);
            // Restores Hidden and System so desktop.ini stays out of normal listings.
            File.SetAttributes(desktopIni, File.GetAttributes(desktopIni) | FileAttributes.System | FileAttributes.Hidden); 
            // Explorer reads a folder's desktop.ini only when the folder has the System or
            // ReadOnly attribute, so without this step the icon would not show.
            File.SetAttributes(targetFolderPath, File.GetAttributes(targetFolderPath) | System.IO.FileAttributes.System);
        }
        public static string GetInfo(string path)
        {
            try
            {
                string text = File.ReadAllText(path);
                // Returns the text after the last '|'. For example, "FOLDER_ID|42" gives "42".
                // With no '|', LastIndexOf is -1 and the whole text is returned. A missing or
                // unreadable file returns "0".
                return text.Substring(text.LastIndexOf('|') + 1, (text.Length - text.LastIndexOf('|') - 1));
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(GetExceptionDetails(ex));
                return "0";
            }
        }

        /// <summary>
        /// Never deletes a marker or desktop.ini, and skips any path that DataBase.IsFileExists
        /// reports. The name check uses Contains, so any path that includes those names anywhere is
        /// skipped.
        /// </summary>
        public static void Delete(string path)
        {
            try
            {
                // The database check creates a new DataBase for each call. A path is deleted only
                // when all three checks pass, and any failure, including a null path, is only
                // logged.
                if (!path.Contains("$norvinixInfo.ini") && !path.Contains("desktop.ini") && !new DataBase().IsFileExists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(GetExceptionDetails(ex));
            }
        }
        /// <summary>
        /// Returns "file" only for an existing non-directory path. Paths that do not exist and any
        /// error both report "directory".
        /// </summary>
        public static string DirectoryIdentify(string path)
        {
            try
            {
                if ((System.IO.Directory.Exists(path) || System.IO.File.Exists(path)))
                {
                    if ((System.IO.File.GetAttributes(path) & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory)
                    {
                        return "directory";
                    }
                    else
                    {
                        return "file";
                    }
                }
                else
                {
                    return "directory";
                }
            }
            catch (Exception)
            {
                return "directory";
            }
        }
        /// <summary>
        /// Appending "\" makes GetParent return the path itself, and .Parent then drops its last
        /// segment. For example, C:\X\Docs gives C:\X. A root such as C:\ has no parent, so .Parent
        /// is null and the call throws, because nothing here catches it.
        /// </summary>
        public static string RemoveLastFolder(string directorypath)
        {
            if (directorypath.EndsWith("\\"))
                return Directory.GetParent(directorypath).Parent.FullName;
            else
                return Directory.GetParent(directorypath + "\\").Parent.FullName;
        }
        /// <summary>
        /// Drops two trailing segments. For example, C:\X\Docs\Sub gives C:\X.
        /// </summary>
        public static string RemoveLastFolderx2(string directorypath)
        {
            return RemoveLastFolder(RemoveLastFolder(directorypath));
        }
        /// <summary>
        /// Works on '/'-separated strings rather than file-system paths. For example, "a/b/c"
        /// splits into three parts; the loop keeps the first two, adding '/' only between them, and
        /// gives "a/b". "a" gives "" and "a/b/" gives "a/b".
        /// </summary>
        public static string RemoveLastFolderFromString(string stringpath)
        {
            try
            {
                var list = stringpath.Split('/');
                string path = "";
                for (int i = 0; i < list.Length - 1; i++)
                {
                    if (i == (list.Length - 2))
                        path += list[i];
                    else
                        path = path + list[i] + '/';
                }
                return path;
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(GetExceptionDetails(ex));
                return "";
            }
        }
        /// <summary>
        /// DirectoryInfo.Name is the last path segment. For example, C:\X\Docs gives "Docs",
        /// whether or not that folder exists.
        /// </summary>
        public static string GetLastFolder(string directorypath)
        {
            DirectoryInfo info = new DirectoryInfo(directorypath);
            return info.Name;
        }
        /// <summary>
        /// Looks up the "Content Type" value under HKEY_CLASSES_ROOT\.ext. The extension is
        /// lowercased first, and "application/unknown" is returned when the key or the value is
        /// absent.
        /// </summary>
        public static string GetMimeType(string fileName)
        {
            string mimeType = "application/unknown";
            string ext = System.IO.Path.GetExtension(fileName).ToLower();
            RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(ext);
            if (regKey != null && regKey.GetValue("Content Type") != null)
                mimeType = regKey.GetValue("Content Type").ToString();
            return mimeType;
        }
        public static byte[] GetBinaryFile(string filename)
        {
            byte[] bytes;
            // Opened read-only with no sharing flag, so this fails if another process holds the
            // file open for writing.
            using (System.IO.FileStream stream =
                     new System.IO.FileStream(filename, FileMode.Open, System.IO.FileAccess.Read))
            {
                // The buffer is sized to the whole file, and the file is read with a single Read
                // call.
                bytes = new byte[stream.Length];
                stream.Read(bytes, 0, (int)stream.Length);
            }

            return bytes;
        }
        public static string GetExceptionDetails(this Exception exception)
        {
            // Reads every public property of the exception's runtime type through reflection, so
            // derived exceptions contribute their extra properties. Null values print as empty,
            // for example "InnerException = ".
            IEnumerable<string> messages =
                from property in exception.GetType().GetProperties()
                let value = new { property.Name, Value = property.GetValue(exception, null) }
                select string.Format("{0} = {1}", value.Name, value.Value != null ? value.Value.ToString() : string.Empty);
            return string.Join("\n", messages);
        }
        public static string GetWorkingDirectory()
        {
            var wmode = "Release";
            switch (wmode)
            {
                case "Demo":
                    return @"C:\Program Files (x86)\Norvinix\NorvinixSetup";
                case "Release":
                    string parentDirectory = Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)).FullName;
                    if(Environment.OSVersion.Version.Major >= 6)
                        parentDirectory = Directory.GetParent(parentDirectory).ToString();
                    try
                    {
                        // A Norvinix subfolder is created if missing, but the parent is what gets
                        // returned. A failure to create it is ignored silently.
                        var path = Path.Combine(parentDirectory, "Norvinix");
                        if (!Directory.Exists(path))
                            Directory.CreateDirectory(path);
                    }
                    catch (Exception)
                    {
                    }
                    // Callers build on this value: the sync root is <profile>\Norvinix, and the
                    // icon files and the executable path are resolved directly under the profile.
                    return parentDirectory;
                default:
                    return Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }
        }
        /// <summary>
        /// Treats the file as ready when it can be opened for reading while others keep ReadWrite
        /// access. A missing file also returns false, since FileNotFoundException is an
        /// IOException; UnauthorizedAccessException is not caught and propagates.
        /// </summary>
        public static bool IsFileReady(String path)
        {
            try
            {
                using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    return true;
                }
            }
            catch (IOException)
            {
                return false;
            }
        }
        /// <summary>
        /// With id "0", lists the top-level folders of section sectionId; otherwise lists the
        /// children of folder id. Recursive calls pass only the id, for the folders listed here
        /// (not for the ones their calls append).
        /// </summary>
        public static List<APIHelper.NorvinixInfo> GetFolderRecursive(string id = "0", string sectionId = "0")
        {
            List<APIHelper.NorvinixInfo> list = new List<APIHelper.NorvinixInfo>();
            if (id == "0")
            {
                list = APIHelper.GetNorvinixList("Folder", sectionId);
            }
            else
                list = APIHelper.GetNorvinixList("Folder", id);
            // The count is fixed before the loop, so folders appended by the recursion are not
            // iterated again here. Their own children are added by their own recursive calls. The
            // result is flattened depth-first after each level: direct children come first, then
            // descendants.
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                list.AddRange(GetFolderRecursive(list[i].id));
            }

            return list;
        }
        /// <summary>
        /// Fetches the files of every given folder, then the files directly under sectionId itself,
        /// all in one flat list. Each folder costs one API call.
        /// </summary>
        public static List<APIHelper.NorvinixInfo> GetFileRecursive(List<APIHelper.NorvinixInfo> folders, string sectionId = "0")
        {
            List<APIHelper.NorvinixInfo> list = new List<APIHelper.NorvinixInfo>();

            for (int i = 0; i < folders.Count; i++)
            {
                list.AddRange(APIHelper.GetNorvinixList("File", folders[i].id));
            }
            list.AddRange(APIHelper.GetNorvinixList("File", sectionId));
            return list;
        }
        /// <summary>
        /// Strips everything up to and including the last dot. For example, "a.b.txt" gives ext
        /// "a.b", and removing "a.b." leaves "txt". With no dot, ext stays empty and removing "."
        /// leaves the name unchanged.
        /// </summary>
        public static string GetExtension(string file)
        {
            string ext = string.Empty;
            int i = file.LastIndexOf(".");

            if (i >= 0)
            {
                ext = file.Substring(0, i);
            }
            return file.Replace(ext + ".", "");
        }
        public static string GetFileDate(string file, bool isFormatted)
        {
            // Uses the last access time, not the last write time, in UTC.
            FileInfo fi = new FileInfo(file);
            if (isFormatted)
            {
                return GetTimeFormat(fi.LastAccessTimeUtc);
            }
            else
                return fi.LastAccessTimeUtc.ToLongDateString() + " " + fi.LastAccessTimeUtc.ToLongTimeString();
        }
        /// <summary>
        /// Compares against UtcNow, so callers must pass a UTC time, as GetFileDate does. The
        /// thresholds are in seconds, and the text uses TimeSpan components. For example, 3000 s
        /// falls in the 2700 to 5400 band and gives "an hour ago"; 50 days gives floor(50/30) = 1
        /// and "one month ago".
        /// </summary>
        public static string GetTimeFormat(System.DateTime yourDate)
        {
            var ts = new System.TimeSpan(System.DateTime.UtcNow.Ticks - yourDate.Ticks);
            double delta = Math.Abs(ts.TotalSeconds);
            if (delta < 60)
            {
                return ts.Seconds == 1 ? "one second ago" : ts.Seconds + " seconds ago";
            }
            if (delta < 120)
            {
                return "a minute ago";
            }
            if (delta < 2700) // 45 * 60
            {
                return ts.Minutes + " minutes ago";
            }
            if (delta < 5400) // 90 * 60
            {
                return "an hour ago";
            }
            if (delta < 86400) // 24 * 60 * 60
            {
                return ts.Hours + " hours ago";
            }
            if (delta < 172800) // 48 * 60 * 60
            {
                return "yesterday";
            }
            if (delta < 2592000) // 30 * 24 * 60 * 60
            {
                return ts.Days + " days ago";
            }
            if (delta < 31104000) // 12 * 30 * 24 * 60 * 60
            {
                int months = Convert.ToInt32(Math.Floor((double)ts.Days / 30));
                return months <= 1 ? "one month ago" : months + " months ago";
            }
            // Beyond 360 days, years are counted in 365-day units. For example, 400 days gives
            // floor(400/365) = 1 and "one year ago".
            int years = Convert.ToInt32(Math.Floor((double)ts.Days / 365));
            return years <= 1 ? "one year ago" : years + " years ago";
        }
        public static void OpenFileinExplorer(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    // Starting a process with a document path opens it in the application
                    // associated with its type. It does not open Explorer at the file.
                    Process.Start(filePath);
                }
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(GetExceptionDetails(ex));
            }
        }
        public static void GrantAccess(string directoryPath)
        {
            try
            {
                var directory = new DirectoryInfo(directoryPath);
                var directorySecurity = directory.GetAccessControl();
                // Grants the current user FullControl. ContainerInherit and ObjectInherit extend
                // the rule to subfolders and files, while NoPropagateInherit limits that to direct
                // children only.
                directorySecurity.AddAccessRule(new FileSystemAccessRule(
                    WindowsIdentity.GetCurrent().User,
                    FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
                // The rule takes effect only when written back with SetAccessControl, and that
                // write needs permission to change the folder's ACL.
                directory.SetAccessControl(directorySecurity);
            }
            catch (Exception e)
            {
                VeldefenSyncingLog.ErrorLog(GetExceptionDetails(e));
            }
        }
        /// <summary>
        /// Pins a "Norvinix" entry into the Explorer navigation pane under HKCU. Nothing is written
        /// if the CLSID key already exists, so an existing registration is never updated here.
        /// </summary>
        public static void CreateQuickFolder()
        {
            try 
            {
                // The same GUID is used in RemoveQuickFolder, so both methods act on one
                // registration.
                string strGUID = "4cd32313-9e7e-4fb9-b1f6-fc63a71731e8";

                // Uses the 64-bit view of HKEY_CURRENT_USER, so a 32-bit process writes the same
                // keys a 64-bit Explorer reads.
                RegistryKey regKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                RegistryKey regKeyTmp = regKey?.OpenSubKey(@"SOFTWARE\Classes\CLSID", true);

                RegistryKey regKeyCheck = regKey?.OpenSubKey(@"SOFTWARE\Classes\CLSID\{" + strGUID + @"}", true);
                if (regKeyCheck == null)
                {
                    // Each write below uses ?., so if a parent key cannot be opened, its writes
                    // are skipped silently instead of throwing.
                    regKeyTmp = regKeyTmp?.CreateSubKey(@"{" + strGUID + @"}", RegistryKeyPermissionCheck.ReadWriteSubTree);
                    regKeyTmp?.SetValue("", "Norvinix", RegistryValueKind.String);
                    regKeyTmp?.SetValue("SortOrderIndex", 0x42, RegistryValueKind.DWord);
                    regKeyTmp?.SetValue("System.IsPinnedToNamespaceTree", 1, RegistryValueKind.DWord);
                    // The navigation-pane icon is read from the executable in the working
                    // directory, at resource index 0.
                    var fileitproPath = GetWorkingDirectory()+ "\\IxneTra.exe";
                    regKeyTmp?.CreateSubKey("DefaultIcon", RegistryKeyPermissionCheck.ReadWriteSubTree).SetValue("", fileitproPath + ",0");
                    regKeyTmp?.CreateSubKey("InProcServer32", RegistryKeyPermissionCheck.ReadWriteSubTree).SetValue("", @"%SYSTEMROOT%\system32\shell32.dll");
                    regKeyTmp?.CreateSubKey("Instance", RegistryKeyPermissionCheck.ReadWriteSubTree).SetValue("CLSID", "{0E5AAE11-A475-4c5b-AB00-C66DE400274E}");
                    regKeyTmp?.CreateSubKey("ShellFolder", RegistryKeyPermissionCheck.ReadWriteSubTree).SetValue("Attributes", unchecked((int)0xF080004D), RegistryValueKind.DWord);

                    // ShellFolder and Instance were created just above. They are reopened writable
                    // to add the remaining values.
                    regKeyTmp = regKey?.OpenSubKey(@"SOFTWARE\Classes\CLSID\{" + strGUID + @"}\ShellFolder", true);
                    regKeyTmp?.SetValue("FolderValueFlags", 0x28, RegistryValueKind.DWord);

                    regKeyTmp = regKey?.OpenSubKey(@"SOFTWARE\Classes\CLSID\{" + strGUID + @"}\Instance", true);
                    regKeyTmp?.CreateSubKey("InitPropertyBag", RegistryKeyPermissionCheck.ReadWriteSubTree).SetValue("Attributes", 0x11, RegistryValueKind.DWord);
                    regKeyTmp = regKey?.OpenSubKey(@"SOFTWARE\Classes\CLSID\{" + strGUID + @"}\Instance\InitPropertyBag", true);
                    // The pane entry points at <profile>\Norvinix, the folder GetWorkingDirectory
                    // creates.
                    regKeyTmp?.SetValue("TargetFolderPath", System.IO.Path.Combine(GetWorkingDirectory(), "Norvinix"), RegistryValueKind.String);

                    regKeyTmp = regKey?.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Desktop\NameSpace", true);
                    regKeyTmp = regKeyTmp?.CreateSubKey(@"{" + strGUID + @"}", RegistryKeyPermissionCheck.ReadWriteSubTree);
                    regKeyTmp?.SetValue("", "Norvinix", RegistryValueKind.String);

                    // This key is opened but not created, so if NewStartPanel does not exist, no
                    // value is written there.
                    regKeyTmp = regKey?.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\HideDesktopIcons\NewStartPanel", true);
                    regKeyTmp?.SetValue("{" + strGUID + @"}", 0x01, RegistryValueKind.DWord);
                }
            }
            catch (Exception e)
            {
                VeldefenSyncingLog.ErrorLog(GetExceptionDetails(e));
            }
        }
        public static void RemoveQuickFolder()
        {
            try
            {
                string strGUID = "4cd32313-9e7e-4fb9-b1f6-fc63a71731e8";

                RegistryKey regKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                RegistryKey regKeyTmp = regKey?.OpenSubKey(@"SOFTWARE\Classes\CLSID", true);
                // DeleteSubKeyTree without the throwOnMissing flag throws when the key is absent.
                // That jumps to the catch, so the later removals in this method do not run.
                regKeyTmp?.DeleteSubKeyTree("{" + strGUID + @"}");

                regKeyTmp = regKey?.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Desktop\NameSpace", true);
                regKeyTmp?.DeleteSubKeyTree("{" + strGUID + @"}");

                regKeyTmp = regKey?.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\HideDesktopIcons\NewStartPanel", true);
                // DeleteValue also throws when the value is absent, and that case is logged.
                regKeyTmp?.DeleteValue("{" + strGUID + @"}");
            }
            catch (Exception e)
            {
                VeldefenSyncingLog.ErrorLog(GetExceptionDetails(e));
            }
        }
        public static void fnCreateShellFolder(string strGUID, string strFolderTitle, string strTargetFolderPath, string strIconPath)
        {
            try
            {
                RegistryKey regKey;

                // Writes to HKEY_LOCAL_MACHINE, which needs administrator rights. Without them
                // CreateSubKey throws and the error is logged. The registry view follows the OS
                // bitness.
                if (Environment.Is64BitOperatingSystem)
                {
                    regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                }
                else
                {
                    regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                }
                // Registry key names are case-insensitive, so this "SOFTWARE" check finds the
                // "Software" key created below. An existing key means nothing is written.
                RegistryKey regKeyCheck = regKey?.OpenSubKey(@"SOFTWARE\Classes\CLSID\{" + strGUID + "}", true);
                if (regKeyCheck == null)
                {
                    RegistryKey regKeyTmp = regKey.CreateSubKey(@"Software\Classes\CLSID\{" + strGUID + @"}", RegistryKeyPermissionCheck.ReadWriteSubTree);

                    regKeyTmp.SetValue(null, strFolderTitle, RegistryValueKind.String);
                    regKeyTmp.SetValue("System.IsPinnedToNameSpaceTree", 0x01, RegistryValueKind.DWord);
                    regKeyTmp.SetValue("SortOrderIndex", 0x42, RegistryValueKind.DWord);

                    RegistryKey regKeyDefaultIcon = regKeyTmp.CreateSubKey("DefaultIcon", RegistryKeyPermissionCheck.ReadWriteSubTree);
                    // ExpandString values let Windows expand environment variables in the icon
                    // path and the target path when it reads them.
                    regKeyDefaultIcon.SetValue(null, strIconPath, RegistryValueKind.ExpandString);
                    regKeyDefaultIcon.Close();

                    RegistryKey regKeyInProcServer32 = regKeyTmp.CreateSubKey("InProcServer32", RegistryKeyPermissionCheck.ReadWriteSubTree);
                    regKeyInProcServer32.SetValue(null, @"%systemroot%\system32\shell32.dll", RegistryValueKind.ExpandString);
                    regKeyInProcServer32.Close();

                    RegistryKey regKeyInstance = regKeyTmp.CreateSubKey("Instance", RegistryKeyPermissionCheck.ReadWriteSubTree);
                    regKeyInstance.SetValue("CLSID", @"{0E5AAE11-A475-4c5b-AB00-C66DE400274E}", RegistryValueKind.String);
                    regKeyInstance.Close();

                    // A path containing '\' creates Instance\InitPropertyBag in one call.
                    RegistryKey regKeyInstanceInitPropertyBag = regKeyTmp.CreateSubKey(@"Instance\InitPropertyBag", RegistryKeyPermissionCheck.ReadWriteSubTree);
                    regKeyInstanceInitPropertyBag.SetValue("Attributes", 0x11, RegistryValueKind.DWord);
                    regKeyInstanceInitPropertyBag.SetValue("TargetFolderPath", strTargetFolderPath, RegistryValueKind.ExpandString);
                    regKeyInstanceInitPropertyBag.Close();

                    RegistryKey regKeyShellFolder = regKeyTmp.CreateSubKey("ShellFolder", RegistryKeyPermissionCheck.ReadWriteSubTree);
                    regKeyShellFolder.SetValue("FolderValueFlags", 0x28, RegistryValueKind.DWord);
                    regKeyShellFolder.SetValue("Attributes", unchecked((int)0xF080004D), RegistryValueKind.DWord);
                    regKeyShellFolder.Close();

                    regKeyTmp.Close();

                    RegistryKey regKeyNameSpace = regKey.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Desktop\NameSpace\{" + strGUID + @"}", RegistryKeyPermissionCheck.ReadWriteSubTree);

                    regKeyNameSpace.SetValue(null, strFolderTitle, RegistryValueKind.String);

                    regKeyNameSpace.Close();

                    RegistryKey regKeyHideDesktopIcons = regKey.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\HideDesktopIcons\NewStartPanel", RegistryKeyPermissionCheck.ReadWriteSubTree);
                    regKeyHideDesktopIcons.SetValue("{" + strGUID + @"}", 1, RegistryValueKind.DWord);
                    regKeyHideDesktopIcons.Close();
                }
                if (regKeyCheck != null)
                    regKeyCheck.Close();
            }
            catch (Exception e)
            {
                VeldefenSyncingLog.ErrorLog(GetExceptionDetails(e));
            }
        }
        /// <summary>
        /// Same layout as fnCreateShellFolder, but under HKEY_CURRENT_USER and with no existence
        /// check. CreateSubKey opens existing keys, so each run rewrites every value. 66 and 40 are
        /// the decimal forms of 0x42 and 0x28 used elsewhere.
        /// </summary>
        public static void fnCreateShellFolderOnStartup(string strGUID, string strFolderTitle, string strTargetFolderPath, string strIconPath)
        {
            try
            {
                RegistryKey regKey;

                if (Environment.Is64BitOperatingSystem)
                {
                    regKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                }
                else
                {
                    regKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
                }
                // regKeyCheck is only opened here so it can be closed at the end; it does not
                // control whether the writes happen.
                RegistryKey regKeyCheck = regKey?.OpenSubKey(@"SOFTWARE\Classes\CLSID\{" + strGUID + "}", true);
                    RegistryKey regKeyTmp = regKey.CreateSubKey(@"Software\Classes\CLSID\{" + strGUID + @"}");

                    regKeyTmp.SetValue(null, strFolderTitle, RegistryValueKind.String);
                    regKeyTmp.SetValue("System.IsPinnedToNameSpaceTree", 0x01, RegistryValueKind.DWord);
                    regKeyTmp.SetValue("SortOrderIndex", 66, RegistryValueKind.DWord);

                    RegistryKey regKeyDefaultIcon = regKeyTmp.CreateSubKey("DefaultIcon");
                    regKeyDefaultIcon.SetValue(null, strIconPath, RegistryValueKind.ExpandString);
                    regKeyDefaultIcon.Close();

                    RegistryKey regKeyInProcServer32 = regKeyTmp.CreateSubKey("InProcServer32");
                    regKeyInProcServer32.SetValue(null, @"%systemroot%\system32\shell32.dll", RegistryValueKind.ExpandString);
                    regKeyInProcServer32.Close();

                    RegistryKey regKeyInstance = regKeyTmp.CreateSubKey("Instance");
                    regKeyInstance.SetValue("CLSID", @"{0E5AAE11-A475-4c5b-AB00-C66DE400274E}", RegistryValueKind.String);
                    regKeyInstance.Close();

                    RegistryKey regKeyInstanceInitPropertyBag = regKeyTmp.CreateSubKey(@"Instance\InitPropertyBag");
                    regKeyInstanceInitPropertyBag.SetValue("Attributes", 0x11, RegistryValueKind.DWord);
                    regKeyInstanceInitPropertyBag.SetValue("TargetFolderPath", strTargetFolderPath, RegistryValueKind.ExpandString);
                    regKeyInstanceInitPropertyBag.Close();

                    RegistryKey regKeyShellFolder = regKeyTmp.CreateSubKey("ShellFolder");
                    regKeyShellFolder.SetValue("FolderValueFlags", 40, RegistryValueKind.DWord);
                    regKeyShellFolder.SetValue("Attributes", unchecked((int)0xF080004D), RegistryValueKind.DWord);
                    regKeyShellFolder.Close();

                    regKeyTmp.Close();

                    RegistryKey regKeyNameSpace = regKey.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Desktop\NameSpace\{" + strGUID + @"}");

                    regKeyNameSpace.SetValue(null, strFolderTitle, RegistryValueKind.String);

                    regKeyNameSpace.Close();

                    RegistryKey regKeyHideDesktopIcons = regKey.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\HideDesktopIcons\NewStartPanel");
                    regKeyHideDesktopIcons.SetValue("{" + strGUID + @"}", 1, RegistryValueKind.DWord);
                    regKeyHideDesktopIcons.Close();
                if (regKeyCheck != null)
                    regKeyCheck.Close();
            }
            catch (Exception e)
            {
                // Unlike the other helpers, a failure here is also shown to the user in a message
                // box before it is logged.
                MessageBox.Show(GetExceptionDetails(e));
                VeldefenSyncingLog.ErrorLog(GetExceptionDetails(e));
            }
        }
        public static void fnRemoveShellFolder(string strGUID)
        {
            try
            {
                RegistryKey regKey;

                if (Environment.Is64BitOperatingSystem)
                {
                    regKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);

                }
                else
                {
                    regKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
                }

                // With throwOnMissing false, missing keys are tolerated. If NewStartPanel itself
                // is absent, OpenSubKey returns null and the call throws, and that error is
                // swallowed without logging.
                regKey.DeleteSubKeyTree(@"Software\Classes\CLSID\{" + strGUID + @"}", false);
                regKey.DeleteSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Desktop\NameSpace\{" + strGUID + @"}", false);
                regKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\HideDesktopIcons\NewStartPanel", true).DeleteValue(@"{" + strGUID + @"}", false);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Applies to each appender whose name compares equal and that is a FileAppender. The new
        /// name is combined under the current File value, so "logs\app.log" with "x.log" becomes
        /// "logs\app.log\x.log".
        /// </summary>
        public static void ChangeFilePath(string appenderName, string newFilename)
        {
            foreach (log4net.Appender.IAppender appender in LogManager.GetRepository().GetAppenders())
            {
                if (appender.Name.CompareTo(appenderName) == 0 && appender is FileAppender)
                {
                    FileAppender fileAppender = (FileAppender)appender;
                    fileAppender.File = System.IO.Path.Combine(fileAppender.File, newFilename);
                    // log4net does not reopen the file when File changes; ActivateOptions is what
                    // makes the new path take effect.
                    fileAppender.ActivateOptions();
                }
            }
        }
        /// <summary>
        /// An ExpandoObject is checked through its key dictionary. Anything else is checked through
        /// the public properties of its runtime type via reflection.
        /// </summary>
        public static bool IsPropertyExist(dynamic settings, string name)
        {
            if (settings is System.Dynamic.ExpandoObject)
                return ((IDictionary<string, object>)settings).ContainsKey(name);

            return settings.GetType().GetProperty(name) != null;
        }
        public static string DeleteDirectory(string target_dir)
        {
            try
            {
                // Deletes depth-first: the files first, then each subfolder, then the folder
                // itself. Normal attributes are set so read-only files can be deleted.
                string[] files = Directory.GetFiles(target_dir);
                string[] dirs = Directory.GetDirectories(target_dir);

                foreach (string file in files)
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file);
                }

                foreach (string dir in dirs)
                {
                    // The result of the recursive call is ignored. If a subfolder is not fully
                    // removed, the Directory.Delete below throws because the folder is not empty,
                    // and "1" is returned with part of the tree already deleted.
                    DeleteDirectory(dir);
                }
                Directory.Delete(target_dir, false);

                return "0";
            }
            catch (Exception)
            {
                return "1";
            }
        }
        /// <summary>
        /// Returns false only for JsonReaderException. Other exception types from JToken.Parse are
        /// not caught and propagate to the caller.
        /// </summary>
        public static bool ValidateJSON(this string s)
        {
            try
            {
                JToken.Parse(s);
                return true;
            }
            catch (Newtonsoft.Json.JsonReaderException ex)
            {
                VeldefenSyncingLog.ErrorLog(GetExceptionDetails(ex));
                return false;
            }
        }
        public static string ReplaceChars(string name)
        {
            // Each of these nine characters becomes '_'. For example, "a:b?c" gives "a_b_c".
            string[] invalidChars = { @"\", "/", ":", "?", "*", "<", ">", "\"", "|" };
            foreach (string item in invalidChars)
            {
                name = name.Replace(item, "_");
            }
            return name;
        }
        /// <summary>
        /// Reserved Windows device names. A match must be exact, so "con" matches but "con.txt" and
        /// "con " do not.
        /// </summary>
        private static readonly HashSet<string> ProhibitedNames = new HashSet<string> {
            "aux",
            "con",
            "clock$",
            "nul",
            "prn",
            "com1",
            "com2",
            "com3",
            "com4",
            "com5",
            "com6",
            "com7",
            "com8",
            "com9",
            "lpt1",
            "lpt2",
            "lpt3",
            "lpt4",
            "lpt5",
            "lpt6",
            "lpt7",
            "lpt8",
            "lpt9"
        };
        public static bool IsProhibitedName(string fileName)
        {
            // Lowercasing with the invariant culture keeps the match independent of the user's
            // locale, so "CON" and "Lpt1" both match.
            return ProhibitedNames.Contains(fileName.ToLower(System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
