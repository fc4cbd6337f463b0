using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace IxneTra.Tests
{
    /// <summary>
    /// The installer's custom actions with the parameters that the setup passes.
    /// </summary>
    public class InstallerTests
    {
        private const string ShellFolder = @"Software\Classes\CLSID\{4cd32313-9e7e-4fb9-b1f6-fc63a71731e8}";
        /// <summary>
        /// Every installer call gets the path of ShortcutsInstaller's own assembly, as the setup
        /// passes it.
        /// </summary>
        private static readonly string AssemblyPath = typeof(ShortcutsInstaller).Assembly.Location;

        private static ShortcutsInstaller Installer(params string[] parameters)
        {
            Assert.NotNull(TestEnv.WorkingDirectory);
            InstallContext context = new InstallContext();
            context.Parameters["AssemblyPath"] = AssemblyPath;
            // The parameters come as name/value pairs, so an odd count would index past the end.
            for (int i = 0; i < parameters.Length; i += 2)
                context.Parameters[parameters[i]] = parameters[i + 1];
            return new ShortcutsInstaller { Context = context };
        }

        private static string[] Shortcuts => new[]
        {
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "Norvinix Sync.lnk"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft", "Internet Explorer", "Quick Launch", "Norvinix Sync.lnk"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft", "Windows", "Start Menu", "Programs", "Norvinix Sync.lnk")
        };

        [Fact]
        public void InstallAndCommitPlaceShortcutsFoldersAndRegistryAndUninstallRemovesThem()
        {
            // STARTUP is present but empty. That passes, while leaving it out fails at Commit.
            ShortcutsInstaller installer = Installer("ALLUSERS", "1", "DESKTOP_SHORTCUT", "1", "QUICKLAUNCH_SHORTCUT", "1", "STARTUP", "");
            Hashtable state = new Hashtable();
            installer.Install(state);
            // Commit gets the same state that Install filled.
            installer.Commit(state);

            // Only the start of each shortcut file is checked, including its "\n" line breaks.
            foreach (string shortcut in Shortcuts)
                Assert.StartsWith("[Shortcut]\nTargetPath=" + AssemblyPath + "\nDescription=Norvinix Sync keeps", File.ReadAllText(shortcut));
            string folder = Path.GetDirectoryName(AssemblyPath);
            Assert.True(Directory.Exists(Path.Combine(folder, "Norvinix")));
            Assert.True(Directory.Exists(Path.Combine(folder, "NorvinixLog", "ErrorLog")));
            Assert.True(Directory.Exists(Path.Combine(folder, "NorvinixLog", "InfoLog")));
            // With ALLUSERS set to 1, the shell folder entry is read from LocalMachine and its
            // default value names the folder.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ShellFolder))
                Assert.Equal("Norvinix", key.GetValue(null));

            // Uninstall ends its process once the registry entries are gone, so it runs in the
            // setup's host (the stand-in stubs/installutil), as /u.
            Process uninstall = Process.Start(new ProcessStartInfo(Path.Combine(TestEnv.Repository, "stubs", "installutil"), "/u \"" + AssemblyPath + "\"") { UseShellExecute = false });
            // A two-minute cap makes a hung uninstall fail the test instead of blocking it.
            Assert.True(uninstall.WaitForExit(120000));
            foreach (string shortcut in Shortcuts)
                Assert.False(File.Exists(shortcut));
            Assert.False(Directory.Exists(Path.Combine(folder, "NorvinixLog")));
            Assert.Null(Registry.LocalMachine.OpenSubKey(ShellFolder));
        }

        [Fact]
        public void MissingParameterStopsTheInstallWithItsMessage()
        {
            // DESKTOP_SHORTCUT is required at Install, but STARTUP is only checked at Commit, so
            // the second installer gets through Install.
            Exception install = Assert.Throws<Exception>(() => Installer("ALLUSERS", "", "QUICKLAUNCH_SHORTCUT", "").Install(new Hashtable()));
            Assert.Equal("The DESKTOP_SHORTCUT parameter has not been provided for the IxneTra.ShortcutsInstaller class.", install.Message);

            ShortcutsInstaller installer = Installer("ALLUSERS", "", "DESKTOP_SHORTCUT", "", "QUICKLAUNCH_SHORTCUT", "");
            Hashtable state = new Hashtable();
            installer.Install(state);
            Exception commit = Assert.Throws<Exception>(() => installer.Commit(state));
            Assert.Equal("The STARTUP parameter has not been provided for the IxneTra.ShortcutsInstaller class.", commit.Message);
            // Rollback with the same state undoes what Install placed after the failed Commit.
            installer.Rollback(state);
        }
    }
}
