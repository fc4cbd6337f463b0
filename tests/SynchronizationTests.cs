using System.Collections.Generic;
using System.IO;
using Xunit;

namespace IxneTra.Tests
{
    public class SynchronizationTests
    {
        public SynchronizationTests()
        {
            // Every test starts with an empty queue.
            Global.ChangesCollections = new List<ChangesCollection>();
        }

        [Fact]
        public void NewFolderRenameAndDeleteAreAppliedLocally()
        {
            string parent = TestEnv.NewFolder("Parent");
            Common.SaveInfo("7101", parent);

            Synchronization.DoSync(SyncOption.folderSubfolderNew, "7101", "Child", "7102").Wait();
            string child = Path.Combine(parent, "Child");
            Assert.True(Directory.Exists(child));
            Assert.Equal("7102", Common.GetInfo(child + Common.folderinfo));
            // The local creation is queued as not processable, so the processor does not send it
            // back to the cloud.
            Assert.Contains(Global.ChangesCollections.ToArray(), c => c.Type == WatcherChangeTypes.Created && !c.isProcessable);

            Synchronization.DoSync(SyncOption.folderName, "7102", "Renamed", "7102").Wait();
            Assert.False(Directory.Exists(child));
            Assert.True(Directory.Exists(Path.Combine(parent, "Renamed")));

            // The delete finds the folder by its parent id and its current name.
            Synchronization.DoSync(SyncOption.folderSubfolderDelete, "7101", "Renamed", "7102").Wait();
            Assert.False(Directory.Exists(Path.Combine(parent, "Renamed")));
        }

        [Fact]
        public void FileMoveToAnUnknownFolderMovesNothing()
        {
            string source = TestEnv.NewFolder("Source");
            Common.SaveInfo("7301", source);
            File.WriteAllText(Path.Combine(source, "kept.txt"), "x");

            // No folder carries id 7399, so the move does nothing and the file stays in place.
            Synchronization.DoSync(SyncOption.fileMove, "7302", "kept.txt", "7301", "7399").Wait();

            Assert.True(File.Exists(Path.Combine(source, "kept.txt")));
        }

        [Fact]
        public void NameLeavingItsFolderIsRefused()
        {
            string parent = TestEnv.NewFolder("Guarded");
            Common.SaveInfo("7201", parent);

            // Neither ".." nor "../../Escaped" may create or mark a folder outside the parent.
            Synchronization.DoSync(SyncOption.folderSubfolderNew, "7201", "..", "7202").Wait();
            Synchronization.DoSync(SyncOption.folderSubfolderNew, "7201", "../../Escaped", "7203").Wait();

            Assert.Equal("NA", Common.FolderExist("7202"));
            Assert.False(Directory.Exists(Path.Combine(TestEnv.Norvinix, "..", "Escaped")));
            Assert.False(Directory.Exists(Path.Combine(TestEnv.Norvinix, "Escaped")));
        }
    }
}
