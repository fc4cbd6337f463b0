using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using IxneTra.DataAccess;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IxneTra.Tests
{
    /// <summary>
    /// Changes made in the cloud by another client reach the local folder through GetAuditData.
    /// </summary>
    public class AuditTests : IClassFixture<FirstSync>
    {
        /// <summary>
        /// Tests share one FirstSync fixture, so each sees the local tree left by the others in
        /// whatever order they ran.
        /// </summary>
        private static string Local(string path) => FirstSync.Local(path);

        /// <summary>
        /// The cloud id recorded in the local folder's info file.
        /// </summary>
        private static string Id(string path) => Common.GetInfo(Local(path) + Common.folderinfo);

        private static string FileId(string folder, string name) => new DataBase().GetIDFile(Local(folder), name).FileId;

        private static void ApplyCloudChanges() => NorvinixAPI.GetAuditData(1, "Acme", false).Wait();

        private static string NewCloudFolder(string parentId, string name)
        {
            return (string)JObject.Parse(APIHelper.PostAPI(APIConstants.Folder, new { parentResourceId = parentId, folderName = name }))["id"];
        }

        private static string UploadFromElsewhere(string folderId, string name, string content)
        {
            // A fresh temporary folder keeps the given name without touching the synced tree, so
            // the local copy can arrive only through the audit events.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, content);
            return (string)JObject.Parse(APIHelper.PostAPI(folderId, file))["id"];
        }

        private static void Restore(string kind, string id)
        {
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Properties.Settings.Default.authkey);
            Assert.True(client.PostAsync(APIConstants.NorviNixBase + kind + "/" + id + "/restore", null).Result.IsSuccessStatusCode);
        }

        [Fact]
        public void NewSectionSubfolderAndFileArrive()
        {
            string folderId = NewCloudFolder(Id("Acme/Projects/Alpha"), "Cloud Made");
            string fileId = UploadFromElsewhere(Id("Acme/Projects/Alpha"), "cloud.txt", "from another client");
            // Parent "1" is the first seeded account, so the stub logs this as a sectionNew event.
            NewCloudFolder("1", "Legal");
            // A leftover longer than the real content; the content check below shows the download
            // neither appends to it nor keeps it.
            File.WriteAllText(Local("Acme/Projects/Alpha/cloud.txt.tmp"), "a longer leftover of a download that failed");

            ApplyCloudChanges();

            Assert.Equal(folderId, Id("Acme/Projects/Alpha/Cloud Made"));
            Assert.Equal("from another client", File.ReadAllText(Local("Acme/Projects/Alpha/cloud.txt")));
            Assert.Equal(fileId, FileId("Acme/Projects/Alpha", "cloud.txt"));
            Assert.True(Directory.Exists(Local("Acme/Legal")));
        }

        [Fact]
        public void RenamesArrive()
        {
            string planId = FileId("Acme/Projects/Alpha", "plan.txt");
            APIHelper.PutAPI(APIConstants.Folders + Id("Acme/Projects/Beta"), new { name = "Beta Renamed" });
            APIHelper.PutAPI(APIConstants.Files + planId, new { name = "plan-v2.txt" });

            ApplyCloudChanges();

            Assert.False(Directory.Exists(Local("Acme/Projects/Beta")));
            Assert.True(File.Exists(Local("Acme/Projects/Beta Renamed/notes.txt")));
            Assert.False(File.Exists(Local("Acme/Projects/Alpha/plan.txt")));
            Assert.Equal("Alpha plan: phase one", File.ReadAllText(Local("Acme/Projects/Alpha/plan-v2.txt")));
            Assert.Equal("plan-v2.txt", new DataBase().FillFileInformation(planId).FileName);
        }

        [Fact]
        public void MovesArrive()
        {
            string readmeId = FileId("Acme/Projects", "readme.txt");
            string draftId = FileId("Acme/Projects/Alpha/Drafts", "draft1.txt");
            APIHelper.PutAPI(APIConstants.Files + readmeId, new { folderId = Id("Acme/Finance") });
            APIHelper.PutAPI(APIConstants.Folders + Id("Acme/Projects/Alpha/Drafts"), new { parentResourceId = Id("Acme/Finance") });

            ApplyCloudChanges();

            Assert.False(File.Exists(Local("Acme/Projects/readme.txt")));
            Assert.True(File.Exists(Local("Acme/Finance/readme.txt")));
            Assert.Equal(readmeId, FileId("Acme/Finance", "readme.txt"));
            Assert.False(Directory.Exists(Local("Acme/Projects/Alpha/Drafts")));
            Assert.True(File.Exists(Local("Acme/Finance/Drafts/draft1.txt")));
            Assert.Equal(draftId, FileId("Acme/Finance/Drafts", "draft1.txt"));
            // plan.txt may already be plan-v2.txt if RenamesArrive ran first.
            Assert.Equal(Local("Acme/Projects/Alpha"), new DataBase().FillFileInformation(FileId("Acme/Projects/Alpha", "plan.txt") ?? FileId("Acme/Projects/Alpha", "plan-v2.txt")).FilePath);
        }

        [Fact]
        public void DeletesAndRestoresArrive()
        {
            string budgetId = FileId("Acme/Finance", "budget.csv");
            string tempId = NewCloudFolder(Id("Acme/Projects"), "Temporary");
            // The folder must exist locally before its deletion can be checked.
            ApplyCloudChanges();
            Assert.True(Directory.Exists(Local("Acme/Projects/Temporary")));

            APIHelper.DeleteAPI(APIConstants.Folders + tempId);
            APIHelper.DeleteAPI(APIConstants.Files + budgetId);
            ApplyCloudChanges();
            Assert.False(Directory.Exists(Local("Acme/Projects/Temporary")));
            Assert.False(File.Exists(Local("Acme/Finance/budget.csv")));

            Restore("folders", tempId);
            Restore("files", budgetId);
            ApplyCloudChanges();
            Assert.Equal(tempId, Id("Acme/Projects/Temporary"));
            Assert.Equal("item,amount\nrent,1000\n", File.ReadAllText(Local("Acme/Finance/budget.csv")));
        }

        [Fact]
        public void FailedDownloadWritesNothing()
        {
            // These ids do not exist on the server, so both downloads get a 404.
            Synchronization.DoSync(SyncOption.folderSubfileNew, Id("Acme/Projects"), "ghost.txt", "999999").Wait();
            NorvinixAPI.SyncFile(999998, "ghost2.txt", "Projects", "Acme", "1");
            // SyncFile is not waited on; the pause gives it time to finish before the checks.
            System.Threading.Thread.Sleep(2000);

            Assert.False(File.Exists(Local("Acme/Projects/ghost.txt")));
            Assert.False(File.Exists(Local("Acme/Projects/ghost2.txt")));
            Assert.Null(new DataBase().FillFileInformation("999999").FileId);
        }

        [Fact]
        public void OwnUploadIsNotDownloadedAgain()
        {
            string path = Local("Acme/Projects/mine.txt");
            File.WriteAllText(path, "written here");
            string id = (string)JObject.Parse(APIHelper.PostAPI(Id("Acme/Projects"), path))["id"];
            // Records the upload as known locally; its subfileNew audit event must then not start
            // a download.
            new DataBase().SaveFile(new DataAccess.Model.FileInformation { FileId = id, FileName = "mine.txt", FilePath = Local("Acme/Projects") });

            ApplyCloudChanges();

            // No ".tmp" file shows no download was started.
            Assert.False(File.Exists(path + ".tmp"));
            Assert.Equal("written here", File.ReadAllText(path));
        }
    }
}
