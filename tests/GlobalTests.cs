using System.Collections.Generic;
using System.IO;
using Xunit;

namespace IxneTra.Tests
{
    public class GlobalTests
    {
        [Fact]
        public void ContainsOverloads()
        {
            Global.ChangesCollections = new List<ChangesCollection>
            {
                new ChangesCollection { FullName = "/w/Norvinix/A\\b.txt", Type = WatcherChangeTypes.Created },
                new ChangesCollection { FullName = "/w/Norvinix/B/b.txt", RenameOldName = "/w/Norvinix/A/b.txt", Type = WatcherChangeTypes.All, isMove = true }
            };

            // Contains treats / and \ alike and matches the change type, but compares
            // case-sensitively, so "B.txt" is not found.
            Assert.True(Global.Contains("/w/Norvinix/A/b.txt", WatcherChangeTypes.Created));
            Assert.False(Global.Contains("/w/Norvinix/A/b.txt", WatcherChangeTypes.Deleted));
            Assert.True(Global.Contains("\\w\\Norvinix\\A\\b.txt"));
            Assert.False(Global.Contains("/w/Norvinix/A/B.txt"));
            // With true, a move entry matches on both its new and old names. With false, the same
            // move is not matched.
            Assert.True(Global.Contains("/w/Norvinix/B/b.txt", "/w/Norvinix/A/b.txt", true));
            Assert.False(Global.Contains("/w/Norvinix/B/b.txt", "/w/Norvinix/A/b.txt", false));
        }

        [Fact]
        public void AncestorSearchStopsAtTheNorvinixFolder()
        {
            string root = TestEnv.Norvinix;
            Global.ChangesCollections = new List<ChangesCollection>
            {
                new ChangesCollection { FullName = root + "/Acc/Other", Type = WatcherChangeTypes.Created },
                new ChangesCollection { FullName = root + "/Acc/New", Type = WatcherChangeTypes.Created }
            };

            // ContainsPath finds a queued ancestor of the path. "/Acc/Other" is a sibling, not an
            // ancestor.
            Assert.True(Global.ContainsPath(root + "/Acc/New/Sub/f.txt"));
            Assert.Equal(root + "/Acc/New", Global.ChangesCollections[Global.GetIndexToInsert(root + "/Acc/New/Sub/f.txt")].FullName);
            Assert.False(Global.ContainsPath(root + "/Acc/Old/f.txt"));
            // GetIndexToInsert gives the ancestor's index, or -1 when no ancestor is queued.
            Assert.Equal(-1, Global.GetIndexToInsert(root + "/Acc/Old/f.txt"));
        }
    }
}
