using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using IxneTra.DataAccess;
using Xunit;

namespace IxneTra.Tests
{
    /// <summary>
    /// Local edits in the Norvinix folder reach the stand-in through the Watch and the processor.
    /// </summary>
    public class ProcessorTests : IClassFixture<FirstSync>, System.IDisposable
    {
        public ProcessorTests()
        {
            // These flags and the watch are set before every test, since each test depends on them
            // being on.
            Properties.Settings.Default.autometicSync = true;
            Global.isSyncingEnabled = true;
            Global.isUserLogin = true;
            TestEnv.StartWatch();
            // The pause lets events from starting the watch arrive, so clearing the queue drops
            // them.
            Thread.Sleep(500);
            Global.ChangesCollections.Clear();
        }

        public void Dispose()
        {
            // Signs out after each test so later classes start without a session.
            Global.isUserLogin = false;
        }

        private static string Local(string path) => FirstSync.Local(path);

        /// <summary>
        /// The cloud id of a local folder is read from that folder's marker file.
        /// </summary>
        private static string Id(string path) => Common.GetInfo(Local(path) + Common.folderinfo);

        private static List<APIHelper.NorvinixInfo> Cloud(string type, string folder) => APIHelper.GetNorvinixList(type, Id(folder));

        /// <summary>
        /// Runs the processor as the watcher's events (and its held deletes) arrive, until the
        /// stand-in shows the change.
        /// </summary>
        private static void SendUntil(System.Func<bool> arrived)
        {
            Assert.True(StandIn.WaitFor(() =>
            {
                // The pause between passes lets watcher events, and held deletes, arrive before
                // each ProcessChanges run.
                Thread.Sleep(500);
                SyncHelper.ProcessChanges();
                return arrived();
            }, 20, false));
        }

        [Fact]
        public void CreatedFolderAndFileArrive()
        {
            Directory.CreateDirectory(Local("Acme/Projects/Made Here"));
            // Comparing ids proves the local marker names the folder that was created in the
            // cloud.
            SendUntil(() => Cloud("Folder", "Acme/Projects").Any(f => f.Name == "Made Here" && f.id == Id("Acme/Projects/Made Here")));

            File.WriteAllText(Local("Acme/Projects/Made Here/note.txt"), "local note");
            SendUntil(() => Cloud("File", "Acme/Projects/Made Here").Any(f => f.Name == "note.txt"));
            Assert.False(string.IsNullOrEmpty(new DataBase().GetIDFile(Local("Acme/Projects/Made Here"), "note.txt").FileId));
        }

        [Fact]
        public void ChangedFileArrivesAsNewVersion()
        {
            // The id is read before the edit. The download by that same id shows the file got a
            // new version rather than becoming a new file.
            string planId = new DataBase().GetIDFile(Local("Acme/Projects/Alpha"), "plan.txt").FileId;
            File.AppendAllText(Local("Acme/Projects/Alpha/plan.txt"), ", phase two");

            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Properties.Settings.Default.authkey);
            SendUntil(() => client.GetStringAsync(APIConstants.Download + planId).Result == "Alpha plan: phase one, phase two");
        }

        [Fact]
        public void RenameMoveAndDeleteArrive()
        {
            // Each step waits until it has arrived, because the next step moves the result of the
            // one before.
            File.Move(Local("Acme/Projects/Beta/notes.txt"), Local("Acme/Projects/Beta/notes-2.txt"));
            // A list holding only the new name shows a rename, not a copy.
            SendUntil(() => Cloud("File", "Acme/Projects/Beta").Select(f => f.Name).SequenceEqual(new[] { "notes-2.txt" }));

            File.Move(Local("Acme/Projects/Beta/notes-2.txt"), Local("Acme/Finance/notes-2.txt"));
            SendUntil(() => !Cloud("File", "Acme/Projects/Beta").Any() && Cloud("File", "Acme/Finance").Any(f => f.Name == "notes-2.txt"));

            Directory.Move(Local("Acme/Projects/Beta"), Local("Acme/Projects/Beta Local"));
            SendUntil(() => Cloud("Folder", "Acme/Projects").Any(f => f.Name == "Beta Local"));

            File.Delete(Local("Acme/Finance/notes-2.txt"));
            SendUntil(() => !Cloud("File", "Acme/Finance").Any(f => f.Name == "notes-2.txt"));
            Directory.Delete(Local("Acme/Projects/Beta Local"), true);
            SendUntil(() => !Cloud("Folder", "Acme/Projects").Any(f => f.Name == "Beta Local"));
        }

        [Fact]
        public void NotProcessableEntryIsNotSent()
        {
            Directory.CreateDirectory(Local("Acme/Projects/Written By The Client"));
            // The pause lets the watcher's own events for the folder pass before the queue is
            // replaced.
            Thread.Sleep(1500);
            Global.ChangesCollections = new List<ChangesCollection>
            {
                new ChangesCollection { FullName = Local("Acme/Projects/Written By The Client"), Type = WatcherChangeTypes.Created, isProcessable = false }
            };

            SyncHelper.ProcessChanges();

            // The entry leaves the queue even though it is never sent.
            Assert.Empty(Global.ChangesCollections);
            Assert.DoesNotContain(Cloud("Folder", "Acme/Projects"), f => f.Name == "Written By The Client");
        }

        [Fact]
        public void FileQueuedBeforeItsNewFolderArrives()
        {
            Directory.CreateDirectory(Local("Acme/Projects/Field Trips"));
            File.WriteAllText(Local("Acme/Projects/Field Trips/zermatt.txt"), "trip");
            Thread.Sleep(1500);
            // The file is queued ahead of its new folder, and both must still arrive.
            Global.ChangesCollections = new List<ChangesCollection>
            {
                new ChangesCollection { FullName = Local("Acme/Projects/Field Trips/zermatt.txt"), Name = "zermatt.txt", Type = WatcherChangeTypes.Created, isFile = true, isProcessable = true },
                new ChangesCollection { FullName = Local("Acme/Projects/Field Trips"), Name = "Field Trips", Type = WatcherChangeTypes.Created, isProcessable = true }
            };

            SendUntil(() => Cloud("Folder", "Acme/Projects").Any(f => f.Name == "Field Trips" && f.id == Id("Acme/Projects/Field Trips"))
                && Cloud("File", "Acme/Projects/Field Trips").Any(f => f.Name == "zermatt.txt"));
        }
    }
}
