using System.IO;
using System.Linq;
using IxneTra.DataAccess;
using Xunit;

namespace IxneTra.Tests
{
    /// <summary>
    /// A fresh stand-in and an empty Norvinix folder, signed in and synced down once.
    /// </summary>
    public class FirstSync : System.IDisposable
    {
        private readonly StandIn standIn = new StandIn();

        public FirstSync()
        {
            try
            {
                // Starts signed out before TestEnv.Clear empties the Norvinix folder.
                Global.isUserLogin = false;
                TestEnv.Clear();
                Properties.Settings.Default.autometicSync = true;
                StandIn.SignInWithoutWindow();
                // GetFolderId starts the first sync. The wait below ends once the deepest seeded
                // file, its database row and the shared note are all in place.
                NorvinixAPI.GetFolderId().Wait();
                Assert.True(StandIn.WaitFor(() => File.Exists(Local("Partner Shared/shared-note.txt")) && File.Exists(Local("Acme/Projects/Alpha/Drafts/draft1.txt"))
                    && !string.IsNullOrEmpty(new DataBase().GetIDFile(Local("Acme/Projects/Alpha/Drafts"), "draft1.txt").FileId), 60, false));
            }
            catch
            {
                // A fixture whose constructor throws is never disposed by xUnit, so StandIn is
                // ended here.
                standIn.Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            standIn.Dispose();
        }

        public static string Local(string path)
        {
            // Paths are written with "/" and mapped to the platform separator.
            return Path.Combine(TestEnv.Norvinix, path.Replace('/', Path.DirectorySeparatorChar));
        }
    }

    /// <summary>
    /// The first sync of every account down to the Norvinix folder, and IdleSync, against the
    /// stand-in's seed (stubs/NorvinixServer/seed.json).
    /// </summary>
    public class SyncTests : IClassFixture<FirstSync>
    {
        private static string Local(string path) => FirstSync.Local(path);

        [Fact]
        public void FirstSyncMirrorsEveryAccount()
        {
            // Account id "1" is Acme, found through its account marker.
            Assert.Equal(Local("Acme"), Common.FolderExist("1", true));
            Assert.Equal("1", Properties.Settings.Default.folderId);
            string projectsId = Common.GetInfo(Local("Acme/Projects") + Common.folderinfo);
            Assert.Contains(APIHelper.GetNorvinixList("Folder", "1"), f => f.id == projectsId && f.Name == "Projects");
            Assert.Equal("Alpha plan: phase one", File.ReadAllText(Local("Acme/Projects/Alpha/plan.txt")));
            Assert.Equal("first draft", File.ReadAllText(Local("Acme/Projects/Alpha/Drafts/draft1.txt")));
            Assert.True(File.Exists(Local("Acme/Projects/readme.txt")));
            Assert.True(File.Exists(Local("Acme/Finance/budget.csv")));
            Assert.False(File.Exists(Local("Acme/Projects/Alpha/secret.txt")));
            Assert.Equal("plan.txt", new DataBase().GetIDFile(Local("Acme/Projects/Alpha"), "plan.txt").FileName);

            // A folder of a partly shared account is found through its marker id.
            Assert.NotEqual("NA", Common.FolderExist(Common.GetInfo(Local("Partner Shared/Contracts/Signed") + Common.folderinfo)));
            Assert.Equal("signed copy", File.ReadAllText(Local("Partner Shared/Contracts/Signed/signed.txt")));
            Assert.True(File.Exists(Local("Partner Shared/Contracts/contract.txt")));
            Assert.Equal("a file shared alone", File.ReadAllText(Local("Partner Shared/shared-note.txt")));
            // plan.txt appears exactly once in the whole tree, with no duplicate copies.
            Assert.Equal(1, Directory.GetFiles(TestEnv.Norvinix, "plan.txt", SearchOption.AllDirectories).Length);
        }

        [Fact]
        public void CloudTreeIsListedOnceAtAnyDepth()
        {
            string draftsId = Common.GetInfo(Local("Acme/Projects/Alpha/Drafts") + Common.folderinfo);
            // "Deep" sits three levels below Projects.
            APIHelper.PostAPI(APIConstants.Folder, new { parentResourceId = draftsId, folderName = "Deep" });

            var tree = Common.GetFolderRecursive("0", Common.GetInfo(Local("Acme/Projects") + Common.folderinfo));

            // Parents come before their children and each folder is listed once, at any depth.
            Assert.Equal(new[] { "Alpha", "Beta", "Drafts", "Deep" }, tree.Select(f => f.Name));
        }

        [Fact]
        public void AccountFolderIsCreatedAdoptedOrKept()
        {
            // SyncAccount keeps a marked account folder ("EXISTS"). It adopts an unmarked folder
            // of the same name and writes its marker, or it creates a new folder.
            Assert.Equal("EXISTS", NorvinixAPI.SyncAccount(1, "Acme"));
            Directory.CreateDirectory(Local("Loose"));
            Assert.Equal("SAME_NAME_OVERWRITE_Loose", NorvinixAPI.SyncAccount(901, "Loose"));
            Assert.Equal(Local("Loose"), Common.FolderExist("901", true));
            Assert.Equal("CREATED", NorvinixAPI.SyncAccount(902, "Fresh"));
            Assert.Equal(Local("Fresh"), Common.FolderExist("902", true));
        }

        [Fact]
        public void IdleSyncUploadsWhatWasCreatedOffline()
        {
            Directory.CreateDirectory(Local("Acme/Finance/Offline Dir"));
            File.WriteAllText(Local("Acme/Finance/Offline Dir/offline.txt"), "made offline");
            // A folder whose cloud folder was deleted: its marker holds an id the cloud lacks.
            Directory.CreateDirectory(Local("Acme/Finance/Stale Dir"));
            Common.SaveInfo("777777", Local("Acme/Finance/Stale Dir"));
            File.WriteAllText(Local("Acme/Finance/Stale Dir/stale.txt"), "kept locally");

            // IdleSync reports 1 after an upload pass.
            Assert.Equal(1, new SyncHelper().IdleSync(SyncHelper.ActionToPerform.Upload));

            string staleId = Common.GetInfo(Local("Acme/Finance/Stale Dir") + Common.folderinfo);
            // The stale marker is rewritten with the id of the newly created cloud folder.
            Assert.NotEqual("777777", staleId);
            Assert.Contains(APIHelper.GetNorvinixList("File", staleId), f => f.Name == "stale.txt");

            string offlineId = Common.GetInfo(Local("Acme/Finance/Offline Dir") + Common.folderinfo);
            Assert.Contains(APIHelper.GetNorvinixList("Folder", Common.GetInfo(Local("Acme/Finance") + Common.folderinfo)), f => f.id == offlineId);
            Assert.Contains(APIHelper.GetNorvinixList("File", offlineId), f => f.Name == "offline.txt");
            Assert.False(string.IsNullOrEmpty(new DataBase().GetIDFile(Local("Acme/Finance/Offline Dir"), "offline.txt").FileId));
        }

        [Fact]
        public void IdleSyncRemovesWhatTheCloudNoLongerHas()
        {
            Directory.CreateDirectory(Local("Acme/Old Section"));
            Directory.CreateDirectory(Local("Gone Account"));
            // Saved with true, as an account marker, for an account the cloud does not have.
            Common.SaveInfo("903", Local("Gone Account"), true);
            // A folder and its subfolder, both gone from the cloud for long.
            Directory.CreateDirectory(Local("Acme/Finance/Gone/Inner"));
            // Timestamps three hours old make these folders count as gone for long.
            Directory.SetLastWriteTime(Local("Acme/Finance/Gone/Inner"), System.DateTime.Now.AddHours(-3));
            Directory.SetLastWriteTime(Local("Acme/Finance/Gone"), System.DateTime.Now.AddHours(-3));
            // A partial account and one of its sections whose markers went missing: the default
            // folders are theirs, and the account's other folders are not this section's to judge.
            string partnerId = Common.GetInfo(Local("Partner Shared") + Common.folderinfo);
            string contractsId = Common.GetInfo(Local("Partner Shared/Contracts") + Common.folderinfo);
            File.Delete(Local("Partner Shared") + Common.folderinfo);
            File.Delete(Local("Partner Shared/Contracts") + Common.folderinfo);
            Directory.SetLastWriteTime(Local("Partner Shared/Contracts"), System.DateTime.Now.AddHours(-3));

            Assert.Equal(1, new SyncHelper().IdleSync(SyncHelper.ActionToPerform.Remove));
            // The Partner Shared marker goes back as an account marker, the Contracts one as a
            // plain marker.
            Common.SaveInfo(partnerId, Local("Partner Shared"), true);
            Common.SaveInfo(contractsId, Local("Partner Shared/Contracts"));

            Assert.False(Directory.Exists(Local("Acme/Old Section")));
            Assert.False(Directory.Exists(Local("Gone Account")));
            Assert.False(Directory.Exists(Local("Acme/Finance/Gone")));
            // Folders the cloud still has, and files under an unmarked section, are kept.
            Assert.True(Directory.Exists(Local("Acme/Projects/Alpha")));
            Assert.True(File.Exists(Local("Partner Shared/Contracts/Signed/signed.txt")));
        }
    }
}
