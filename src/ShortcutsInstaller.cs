/*
 * Acts as a setup-time installer class whose Install, Commit, Uninstall and Rollback overrides the
 * setup host runs, as the RunInstaller attribute allows. Install checks three required context
 * parameters, creates desktop, Quick Launch and Start Menu shortcuts to this assembly, and passes
 * a shell-folder id and paths to Common. Commit creates the Norvinix and log folders beside the
 * AssemblyPath parameter and may start IxneTra.exe. Uninstall and Rollback delete the shortcuts,
 * those folders and the saved settings, and Uninstall also deletes registry entries named after
 * the id Install used. Shortcut target, name and description are computed on first use and cached
 * in three fields.
 */
using IWshRuntimeLibrary;
using System;
using System.Collections;
using System.Configuration.Install;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace IxneTra
{
    [RunInstaller(true)]
    public class ShortcutsInstaller : Installer
    {
        /// <summary>
        /// These three caches are filled by the ShortcutTarget, ShortcutName and
        /// ShortcutDescription getters. Null means not yet computed, so each value is worked out at
        /// most once per installer instance.
        /// </summary>
        private string _location = null;
        private string _name = null;
        private string _description = null;

        private string QuickLaunchFolder
        {
            get
            {
                // Built by string concatenation under the current user's roaming application data.
                // The Quick Launch shortcut is therefore per-user even when ALLUSERS is set.
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Microsoft\Internet Explorer\Quick Launch";
            }
        }
        private string WindowsLaunchFolder
        {
            get
            {
                // This is the current user's Start Menu Programs folder, so the Start Menu
                // shortcut is never placed for all users.
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Microsoft\Windows\Start Menu\Programs";
            }
        }
        private string ShortcutTarget
        {
            get
            {
                if (_location == null)
                    _location = Assembly.GetExecutingAssembly().Location;

                return _location;
            }
        }
        private string ShortcutName
        {
            get
            {
                if (_name == null)
                {
                    Assembly thisAssembly = Assembly.GetExecutingAssembly();

                    try // to get the first AssemblyTitleAttribute found
                    {
                        // When the assembly has no title attribute, indexing [0] throws; the empty
                        // catch swallows that and leaves _name null for the fallback below.
                        object nameAttribute = thisAssembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false)[0];
                        _name = ((AssemblyTitleAttribute)nameAttribute).Title;
                    }
                    catch { }

                    // A missing, empty or whitespace-only title falls back to the assembly's
                    // simple name. For example, a title of "  " gives the name from
                    // GetName().Name.
                    if ((_name == null) || (_name.Trim() == string.Empty))
                        _name = thisAssembly.GetName().Name;
                }
                return _name;
            }
        }
        private string ShortcutDescription
        {
            get
            {
                if (_description == null)
                {
                    Assembly thisAssembly = Assembly.GetExecutingAssembly();

                    try // to get the first AssemblyDescriptionAttribute found
                    {
                        // This uses the same pattern as ShortcutName: with no description
                        // attribute, [0] throws and the catch leaves _description null.
                        object descriptionAttribute = thisAssembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false)[0];
                        _description = ((AssemblyDescriptionAttribute)descriptionAttribute).Description;
                    }
                    catch { }

                    // With no usable description, the text becomes "Launch " plus the shortcut
                    // name, for example "Launch IxneTra".
                    if ((_description == null) || (_description.Trim() == string.Empty))
                        _description = "Launch " + ShortcutName;
                }
                return _description;
            }
        }

        public override void Install(IDictionary savedState)
        {
            base.Install(savedState);
            // Settings are reset before the parameters are checked, so they are cleared even if a
            // missing parameter aborts the install below.
            RemoveResources();
            // Each parameter must be present, even if empty. A missing key throws and fails the
            // install before any shortcut is made.
            if (!Context.Parameters.ContainsKey("ALLUSERS"))
            {
                throw new Exception(string.Format("The {0} parameter has not been provided for the {1} class.", "ALLUSERS", this.GetType()));
            }
            if (!Context.Parameters.ContainsKey("DESKTOP_SHORTCUT"))
            {
                throw new Exception(string.Format("The {0} parameter has not been provided for the {1} class.", "DESKTOP_SHORTCUT", this.GetType()));
            }
            if (!Context.Parameters.ContainsKey("QUICKLAUNCH_SHORTCUT"))
            {
                throw new Exception(string.Format("The {0} parameter has not been provided for the {1} class.", "QUICKLAUNCH_SHORTCUT", this.GetType()));
            }

            // A flag counts as on for any non-empty value, so a value of "0" is on and only an
            // empty string turns it off.
            bool allUsers = Context.Parameters["ALLUSERS"] != string.Empty;
            bool isDesktopShortcut = Context.Parameters["DESKTOP_SHORTCUT"] != string.Empty;
            bool isQuickLaunchShortcut = Context.Parameters["QUICKLAUNCH_SHORTCUT"] != string.Empty;

            if (isDesktopShortcut)
            {
                string targetFolder = null;
                if (allUsers)
                {
                    try // to find the desktop, assuming there's a current user with admin privs
                    {
                        object pathKey = "AllUsersDesktop";
                        WshShell shell = new WshShell();
                        // This uses the WSH SpecialFolders lookup for the all-users desktop. Any
                        // failure is swallowed and leaves targetFolder null.
                        targetFolder = shell.SpecialFolders.Item(ref pathKey).ToString();
                    }
                    catch { }
                }
                if (targetFolder == null) // if not all users, or admin privs test failed, just create for the current user
                    targetFolder = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

                CreateShortcut(targetFolder, ShortcutName, ShortcutTarget, ShortcutDescription);
            }
            if (isQuickLaunchShortcut)
            {
                CreateShortcut(QuickLaunchFolder, ShortcutName, ShortcutTarget, ShortcutDescription);

            }
            // The Start Menu shortcut is created on every install, whatever the flags say.
            CreateShortcut(WindowsLaunchFolder, ShortcutName, ShortcutTarget, ShortcutDescription);

            // Passes to Common the same id string that Uninstall removes from the registry, a
            // "Norvinix" path under Common's working directory, and the IxneTra.exe path next to
            // this assembly with ",0" appended.
            Common.fnCreateShellFolder("4cd32313-9e7e-4fb9-b1f6-fc63a71731e8", "Norvinix", Path.Combine(Common.GetWorkingDirectory(), "Norvinix"),
                Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                 "IxneTra.exe") + ",0");

        }

        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
            // The folders are created before STARTUP is checked, so they exist even when the
            // missing parameter makes Commit throw.
            CreateDirectories();
            try
            {
                if (!Context.Parameters.ContainsKey("STARTUP"))
                {
                    throw new Exception(string.Format("The {0} parameter has not been provided for the {1} class.", "STARTUP", this.GetType()));
                }

                if (Context.Parameters["STARTUP"] != string.Empty)
                {
                    // The executable path comes from the AssemblyPath context parameter, not from
                    // Assembly.Location. The program is started with the single argument "123".
                    System.Diagnostics.Process.Start(Path.Combine(Path.GetDirectoryName(Context.Parameters["AssemblyPath"]), "IxneTra.exe"), "123");
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the missing-parameter throw, is rethrown as a plain
                // Exception that carries only the message and loses the original type and stack.
                throw new Exception(string.Format("{0}", ex.Message));
            }
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            // Local cleanup runs before the registry block, so shortcuts, folders and settings are
            // removed even if the registry steps fail.
            DeleteShortcuts();
            DeleteDirectories();
            RemoveResources();

            try
            {
                string strGUID = "4cd32313-9e7e-4fb9-b1f6-fc63a71731e8";
                Microsoft.Win32.RegistryKey regKey;

                // Opening HKLM with the view matching the operating system lets a 32-bit installer
                // process reach the native 64-bit keys rather than the redirected ones.
                if (Environment.Is64BitOperatingSystem)
                {
                    // Get the 64Bit View of Registry on a 64Bit OS
                    regKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
                }
                else
                {
                    // Get the 32Bit Normal View of Registry on a 32Bit OS
                    regKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
                }

                // Because of the false argument, a key that is already absent is skipped instead
                // of throwing.
                regKey.DeleteSubKeyTree("Software\\Classes\\CLSID\\{" + strGUID + "}", false);
                regKey.DeleteSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Desktop\\NameSpace\\{" + strGUID + "}", false);

                // OpenSubKey returns null when this key is missing. The DeleteValue call then
                // throws, and the catch below logs it.
                var hideDesktopIconsKey = regKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\HideDesktopIcons\NewStartPanel", true);
                hideDesktopIconsKey.DeleteValue("{" + strGUID + "}", false);
                Application.Exit();
                Environment.Exit(0);
            }
            catch (Exception exc)
            {
                // Any registry failure is logged through SaveError instead of failing the
                // uninstall.
                SaveError(Common.GetExceptionDetails(exc));
            }
        }

        public override void Rollback(IDictionary savedState)
        {
            // Rollback does the same file and settings cleanup as Uninstall but leaves the
            // registry alone.
            base.Rollback(savedState);
            DeleteShortcuts();
            DeleteDirectories();
            RemoveResources();
        }

        private void CreateShortcut(string folder, string name, string target, string description)
        {
            // The shortcut file is the given name plus ".lnk" inside the target folder, for
            // example "<desktop>\IxneTra.lnk".
            string pathname = Path.Combine(folder, name + ".lnk");
            try // to create the shortcut
            {
                WshShell shell = new WshShell();
                IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(pathname);
                shortcut.TargetPath = target;
                shortcut.Description = description;
                shortcut.Save();
            }
            catch (Exception ex)
            {
                // A failure shows a message box instead of throwing, so the install goes on to
                // create the remaining shortcuts.
                MessageBox.Show(string.Format("The shortcut \"{0}\" could not be created.\n\n{1}", pathname, ex.ToString()), 
                    "Create Shortcut", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void DeleteShortcuts()
        {
            // The Start Menu shortcut is deleted even when the all-users desktop lookup throws.
            try // to find the desktop, assuming there's a current user with admin privs
            {
                object pathKey = "AllUsersDesktop";
                string folder = new WshShell().SpecialFolders.Item(ref pathKey).ToString();
                DeleteShortcut(folder, ShortcutName);
            }
            catch { }

            // All three remaining locations are tried whether or not Install created a shortcut
            // there. DeleteShortcut skips files that do not exist.
            DeleteShortcut(WindowsLaunchFolder, ShortcutName);

            DeleteShortcut(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), ShortcutName);
            

            DeleteShortcut(QuickLaunchFolder, ShortcutName);
            
        }

        private void DeleteShortcut(string folder, string name)
        {
            string path = Path.Combine(folder, name + ".lnk");
            FileInfo file = new FileInfo(path);
            // The existence check keeps a missing shortcut silent. Only a failed delete of an
            // existing file shows a message.
            if (file.Exists)
            {
                try // to delete the shortcut
                {
                    file.Delete();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format("The shortcut \"{0}\" could not be deleted.\n\n{1}", path, ex.ToString()), 
                        "Delete Shortcut", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }


        /// <summary>
        /// Creates Norvinix, NorvinixLog, NorvinixLog\ErrorLog and NorvinixLog\InfoLog beside the
        /// AssemblyPath parameter, parents before children, and calls Common.GrantAccess on each.
        /// For example, C:\App\IxneTra.exe leads to C:\App\NorvinixLog\ErrorLog. The first failure
        /// stops the remaining steps and is logged.
        /// </summary>
        private void CreateDirectories()
        {
            try
            {
                string strExtractLocation = Path.GetDirectoryName(Context.Parameters["AssemblyPath"]);

                //Norvinix
                string NorvinixExtractLocation = Path.Combine(strExtractLocation, "Norvinix");

                if (!Directory.Exists(NorvinixExtractLocation))
                {
                    Directory.CreateDirectory(NorvinixExtractLocation);
                }
                Common.GrantAccess(NorvinixExtractLocation);

                //NorvinixLog
                string NorvinixLog = Path.Combine(strExtractLocation, "NorvinixLog");
                if (!Directory.Exists(NorvinixLog))
                {
                    Directory.CreateDirectory(NorvinixLog);
                }
                Common.GrantAccess(NorvinixLog);

                //ErrorLog
                string ErrorLog = Path.Combine(strExtractLocation + "\\NorvinixLog", "ErrorLog");
                if (!Directory.Exists(ErrorLog))
                {
                    Directory.CreateDirectory(ErrorLog);
                }
                Common.GrantAccess(ErrorLog);

                //InfoLog
                string InfoLog = Path.Combine(strExtractLocation + "\\NorvinixLog", "InfoLog");
                if (!Directory.Exists(InfoLog))
                {
                    Directory.CreateDirectory(InfoLog);
                }
                Common.GrantAccess(InfoLog);
            }
            catch (Exception exc)
            {
                SaveError(Common.GetExceptionDetails(exc));
            }
        }

        private void DeleteDirectories()
        {
            try
            {
                string strExtractLocation = Path.GetDirectoryName(Context.Parameters["AssemblyPath"]);

                //NorvinixLog
                string NorvinixLog = Path.Combine(strExtractLocation, "NorvinixLog");
                if (Directory.Exists(NorvinixLog))
                {
                    // NorvinixLog is deleted recursively first, so the ErrorLog and InfoLog checks
                    // below then find nothing to delete. The Norvinix folder itself is not removed
                    // here.
                    Directory.Delete(NorvinixLog, true);
                }

                //ErrorLog
                string ErrorLog = Path.Combine(strExtractLocation + "\\NorvinixLog", "ErrorLog");
                if (Directory.Exists(ErrorLog))
                {
                    Directory.Delete(ErrorLog, true);
                }

                //InfoLog
                string InfoLog = Path.Combine(strExtractLocation + "\\NorvinixLog", "InfoLog");
                if (Directory.Exists(InfoLog))
                {
                    Directory.Delete(InfoLog, true);
                }

                //delete ico for sync
                string sicofile = Path.Combine(strExtractLocation, "Synced.ico");
                if (File.Exists(sicofile))
                {
                    File.Delete(sicofile);
                }

                //delete ico files for not sync
                string nicofile = Path.Combine(strExtractLocation, "user.ico");
                if (File.Exists(nicofile))
                {
                    File.Delete(nicofile);
                }
            }
            catch (Exception exc)
            {
                SaveError(Common.GetExceptionDetails(exc));
            }
        }

        private void RemoveResources()
        {
            try
            {
                // Reset restores the default values and Save writes them, which clears stored
                // values such as authkey.
                IxneTra.Properties.Settings.Default.Reset();
                IxneTra.Properties.Settings.Default.Save();
                GC.Collect();
            }
            catch (Exception exc)
            {
                SaveError(Common.GetExceptionDetails(exc));
            }
        }

        private void SaveError(string error)
        {
            try
            {
                // Appends a separator line with the current date and time, followed by the error
                // text. Any write failure is swallowed so that logging never throws.
                File.AppendAllText("E:\\UninstallLog\\log.txt", "\n" + "--------------------------------" + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString()
                + "-------------" + "\n" + error);
            }
            catch (Exception) { }
        }
    }
}
