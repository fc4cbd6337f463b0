using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IxneTra.DataAccess;
using Xunit;

namespace IxneTra.Tests
{
    /// <summary>
    /// The tray popup's menu: pause and resume, and logout, after a sign-in from the window.
    /// </summary>
    public class SettingsTests
    {
        private static string Local(string path) => FirstSync.Local(path);

        /// <summary>
        /// Signs in from the window, waits for the first sync and opens the popup as the tray icon does.
        /// </summary>
        private static Settings OpenPopup()
        {
            // The popup reads the entry assembly's version, which a test host does not have: a
            // program with an empty Main run in this domain stands in for it.
            if (Assembly.GetEntryAssembly() == null)
            {
                string program = Path.Combine(TestEnv.WorkingDirectory, "entry.exe");
                new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(new System.CodeDom.Compiler.CompilerParameters { GenerateExecutable = true, OutputAssembly = program }, "class Program { static void Main() { } }");
                System.AppDomain.CurrentDomain.ExecuteAssembly(program);
            }
            // The offline check's upload pass, which pausing does not stop, is over before the popup opens.
            Global.IsOfflineCheckDone = false;
            StandIn.SignIn();
            Assert.True(StandIn.WaitFor(() => Global.IsOfflineCheckDone && File.Exists(Local("Acme/Projects/Alpha/Drafts/draft1.txt"))
                && !string.IsNullOrEmpty(new DataBase().GetIDFile(Local("Acme/Projects/Alpha/Drafts"), "draft1.txt").FileId), 60));
            Settings popup = new Settings();
            popup.Show();
            return popup;
        }

        private static void Click(Settings popup, string item)
        {
            ((ToolStripMenuItem)typeof(Settings).GetField(item, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(popup)).PerformClick();
        }

        /// <summary>
        /// Reads a setting back from user.config under the lock the program's saves take: Mono
        /// writes the file in place, so a read during a save finds it half written.
        /// </summary>
        private static object Saved(string name)
        {
            lock (typeof(Properties.Settings).GetField("saveLock", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
            {
                Properties.Settings.Default.Reload();
                return Properties.Settings.Default[name];
            }
        }

        private static bool InCloud(string name) => APIHelper.GetNorvinixList("File", Common.GetInfo(Local("Acme/Projects") + Common.folderinfo)).Any(f => f.Name == name);

        [Fact]
        public void PauseStopsSyncingAndResumeUploadsWhatWasMadeMeanwhile()
        {
            using (new StandIn())
            {
                Settings popup = OpenPopup();

                Click(popup, "pushSyncingToolStripMenuItem");
                Assert.False((bool)Saved("autometicSync"));
                Assert.False(Global.isSyncingEnabled);

                File.WriteAllText(Local("Acme/Projects/while-paused.txt"), "made while paused");
                StandIn.WaitFor(() => false, 11);
                Assert.False(InCloud("while-paused.txt"));
                Assert.DoesNotContain(Global.ChangesCollections.ToList(), c => c.Name == "while-paused.txt");

                Click(popup, "pushSyncingToolStripMenuItem");
                Assert.True((bool)Saved("autometicSync"));
                Assert.True(StandIn.WaitFor(() => InCloud("while-paused.txt")));
                popup.Close();
            }
        }

        [Fact]
        public void LogoutClearsTheTokensAndAsksForASignIn()
        {
            using (new StandIn())
            {
                Settings popup = OpenPopup();

                Click(popup, "LogoutToolStripMenuItem");
                Assert.True(string.IsNullOrEmpty((string)Saved("authkey")));
                Assert.True(string.IsNullOrEmpty((string)Saved("refreshToken")));
                Assert.False(popup.Visible);

                Login login = Application.OpenForms.OfType<Login>().Single(f => f.Visible);
                StandIn.WaitFor(() => false, 2);
                Assert.False(Global.isUserLogin);
                Assert.True(login.btnLogin.Enabled);

                login.btnLogin.PerformClick();
                Assert.True(StandIn.WaitFor(() => Global.isUserLogin));
                Assert.False(login.Visible);
            }
        }
    }
}
