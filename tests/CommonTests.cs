using System;
using System.Data;
using System.IO;
using BRILEVIK.Helper;
using Microsoft.Win32;
using Xunit;

namespace IxneTra.Tests
{
    public class CommonTests
    {
        public CommonTests()
        {
            // Fails every test early if TestEnv has no working directory, and touches TestEnv
            // before Common is used.
            Assert.NotNull(TestEnv.WorkingDirectory);
        }

        [Fact]
        public void MarkersAreWrittenOnceAndFoundById()
        {
            string folder = TestEnv.NewFolder("Marked");
            // A random six-digit id keeps FolderExist from matching a marker that an earlier run
            // left behind.
            string id = new Random().Next(100000, 999999).ToString();
            Common.SaveInfo(id, folder);
            // A second SaveInfo into the same folder must not replace the first id, because the
            // marker is written only once.
            Common.SaveInfo("other", folder);

            Assert.Equal(id, Common.GetInfo(folder + Common.folderinfo));
            Assert.Equal(Path.GetFullPath(folder), Path.GetFullPath(Common.FolderExist(id)));
            // With true, a marker saved without the flag is not found. That gives "NA" here, while
            // SyncTests finds account folders this way.
            Assert.Equal("NA", Common.FolderExist(id, true));
            // A missing marker file reads as "0" and does not throw.
            Assert.Equal("0", Common.GetInfo(folder + "\\missing.ini"));
        }

        [Fact]
        public void PathAndNameRules()
        {
            Assert.Equal("a/b", Common.RemoveLastFolderFromString("a/b/c"));
            // The leading slash stays while more than one segment is left. A single segment leaves
            // "", not "/".
            Assert.Equal("/Alpha", Common.RemoveLastFolderFromString("/Alpha/Drafts"));
            Assert.Equal("", Common.RemoveLastFolderFromString("/Alpha"));
            // Only the text after the last dot counts, so "report.v2.pdf" gives "pdf". A name with
            // no dot comes back whole.
            Assert.Equal("pdf", Common.GetExtension("report.v2.pdf"));
            Assert.Equal("README", Common.GetExtension("README"));
            // Each of : ? * | / becomes one underscore, so the length stays the same (10 in, 10
            // out).
            Assert.Equal("a_b_c_d_e_", Common.ReplaceChars("a:b?c*d|e/"));
            // Reserved names match only as the whole name. With an extension, "con.txt" is
            // allowed.
            Assert.True(Common.IsProhibitedName("CON"));
            Assert.False(Common.IsProhibitedName("con.txt"));
        }

        [Fact]
        public void TimeFormatRules()
        {
            // The times are based on UtcNow. Months count down: 350 days gives 11, not 12. The
            // year starts between 350 and 361 days.
            DateTime now = DateTime.UtcNow;
            Assert.Equal("a minute ago", Common.GetTimeFormat(now.AddSeconds(-90)));
            Assert.Equal("an hour ago", Common.GetTimeFormat(now.AddSeconds(-3000)));
            Assert.Equal("yesterday", Common.GetTimeFormat(now.AddSeconds(-90000)));
            Assert.Equal("one month ago", Common.GetTimeFormat(now.AddDays(-40)));
            Assert.Equal("11 months ago", Common.GetTimeFormat(now.AddDays(-350)));
            Assert.Equal("one year ago", Common.GetTimeFormat(now.AddDays(-361)));
        }

        [Fact]
        public void DeleteDirectoryRemovesTheTreeAndReportsFailure()
        {
            string folder = TestEnv.NewFolder("Tree");
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "sub", "f.txt"), "x");

            // DeleteDirectory removes a non-empty tree and returns "0". On a folder that no longer
            // exists it returns "1" instead of throwing.
            Assert.Equal("0", Common.DeleteDirectory(folder));
            Assert.False(Directory.Exists(folder));
            Assert.Equal("1", Common.DeleteDirectory(folder));
        }

        [Fact]
        public void DataHelperConversions()
        {
            Assert.Equal(DBNull.Value, DataHelper.DBNullValueorStringIfNotNull(null));
            Assert.Equal("x", DataHelper.DBNullValueorStringIfNotNull("x"));
            Assert.Equal("0", DataHelper.IsNumericNullOrEmpty(DBNull.Value));
            Assert.Equal(string.Empty, DataHelper.IsStringNullOrEmpty(DBNull.Value));
            Assert.Equal(false, DataHelper.IsBooleanNullOrEmpty(DBNull.Value));
            Assert.False(DataHelper.IsDatatableContainRecords(new DataTable()));
            // The pattern is taken literally and must equal the whole input, so neither "\d{4}" as
            // a regex nor a prefix matches, and "(" needs no escaping.
            Assert.False(DataHelper.matchExactString("report-2024.pdf", @"\d{4}"));
            Assert.False(DataHelper.matchExactString("report.pdf", "report"));
            Assert.True(DataHelper.matchExactString("a(b", "a(b"));
        }

        [Fact]
        public void ErrorLogWritesItsFile()
        {
            string marker = "error-log-check-" + Guid.NewGuid();
            VeldefenSyncingLog.ErrorLog(marker);

            // FileShare.ReadWrite lets this read open the log while a writer may still hold it
            // open.
            using (var reader = new StreamReader(new FileStream(Path.Combine(TestEnv.WorkingDirectory, "NorvinixLog", "ErrorLog", "error.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                Assert.Contains(marker, reader.ReadToEnd());
            }
        }

        [Fact]
        public void StartupEntryAndNavigationPaneEntryNameTheProgramAndTheFolder()
        {
            // Makes sure the Run key exists on a fresh profile before the program writes to it.
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run").Dispose();
            Program.AddApplicationToStartup();
            // The value is the assembly path in quotes, so a path with spaces stays one command.
            using (RegistryKey run = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run"))
                Assert.Equal("\"" + typeof(Program).Assembly.Location + "\"", run.GetValue("IxneTra"));

            const string clsid = @"SOFTWARE\Classes\CLSID\{4cd32313-9e7e-4fb9-b1f6-fc63a71731e8}";
            // Passing false means no throw when the key is absent. Clearing it means the values
            // checked come only from this CreateQuickFolder call.
            Registry.CurrentUser.DeleteSubKeyTree(clsid, false);
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Classes\CLSID").Dispose();
            Common.CreateQuickFolder();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(clsid))
            {
                Assert.Equal(0x42, key.GetValue("SortOrderIndex"));
                Assert.Equal(0x28, key.OpenSubKey("ShellFolder").GetValue("FolderValueFlags"));
                Assert.Equal(TestEnv.Norvinix, key.OpenSubKey(@"Instance\InitPropertyBag").GetValue("TargetFolderPath"));
            }
            // Removes the navigation pane entry so it does not outlive the test.
            Common.RemoveQuickFolder();
        }

        [Fact]
        public void UploadSkipsTemporaryMarkerAndLockFiles()
        {
            string folder = TestEnv.NewFolder("Skipped");
            foreach (string name in new[] { "a.tmp", "b.ini", "~$c.docx" })
            {
                File.WriteAllText(Path.Combine(folder, name), "x");
                // Temporary files, .ini marker files and "~$" lock files are refused with "NA"
                // before anything is sent.
                Assert.Equal("NA", APIHelper.PostAPI("1", Path.Combine(folder, name)));
            }
        }
    }
}
