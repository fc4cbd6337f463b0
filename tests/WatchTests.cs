using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace IxneTra.Tests
{
    public class WatchTests
    {
        private readonly Watch watch;

        public WatchTests()
        {
            Properties.Settings.Default.autometicSync = true;
            // Every test uses the shared watch from TestEnv.
            watch = TestEnv.Watch;
            Global.ChangesCollections.Clear();
        }

        [Fact]
        public void CreatedFileIsQueuedAsProcessable()
        {
            string folder = TestEnv.NewFolder("Watched");
            // The pause lets the watcher see the new folder before the file is written into it.
            Thread.Sleep(500);
            string file = Path.Combine(folder, "new.txt");
            File.WriteAllText(file, "hello");

            ChangesCollection change = null;
            // Polls for at most 100 × 100 ms, which is 10 s.
            for (int i = 0; i < 100 && change == null; i++)
            {
                Thread.Sleep(100);
                // ToList takes a snapshot, because the watcher may add to the list while it is
                // being read.
                change = Global.ChangesCollections.ToList().FirstOrDefault(c => c.FullName == file && c.Type == WatcherChangeTypes.Created);
            }
            Assert.True(change != null, string.Join("\n", Global.ChangesCollections.Select(c => c.Type + " " + c.FullName + " " + c.isProcessable)));
            Assert.True(change.isFile);
            Assert.True(change.isProcessable);
        }

        [Fact]
        public void DeleteFollowedByCreateOfTheSameNameIsAMove()
        {
            string from = TestEnv.NewFolder("From");
            string to = TestEnv.NewFolder("To");
            File.WriteAllText(Path.Combine(to, "moved.txt"), "x");
            // The watcher's own events for the file above are let pass first.
            Thread.Sleep(1000);
            Global.ChangesCollections.Clear();

            // A delete followed by a create of the same name in another folder becomes one move.
            // Repeating the pair still leaves a single move.
            watch.WatcherAction(this, new FileSystemEventArgs(WatcherChangeTypes.Deleted, from, "moved.txt"));
            watch.WatcherAction(this, new FileSystemEventArgs(WatcherChangeTypes.Created, to, "moved.txt"));
            watch.WatcherAction(this, new FileSystemEventArgs(WatcherChangeTypes.Deleted, from, "moved.txt"));
            watch.WatcherAction(this, new FileSystemEventArgs(WatcherChangeTypes.Created, to, "moved.txt"));

            var moves = Global.ChangesCollections.ToList().Where(c => c.isMove).ToList();
            Assert.Single(moves);
            // The type All marks the entry as a move, with RenameOldName holding the old path.
            Assert.Equal(WatcherChangeTypes.All, moves[0].Type);
            Assert.Equal(Path.Combine(to, "moved.txt"), moves[0].FullName);
            Assert.Equal(Path.Combine(from, "moved.txt"), moves[0].RenameOldName);
        }
    }
}
