using IxneTra.DataAccess;
using IxneTra.DataAccess.Model;
using Xunit;

namespace IxneTra.Tests
{
    public class DataBaseTests
    {
        public DataBaseTests()
        {
            Assert.NotNull(TestEnv.WorkingDirectory);
        }

        [Fact]
        public void SaveFindRenameMoveAndDelete()
        {
            DataBase db = new DataBase();
            db.SaveFile(new FileInformation { FileId = "9001", FileName = "a.txt", FilePath = "/w/Acc/Sec" });
            db.SaveFile(new FileInformation { FileId = "9002", FileName = "b.txt", FilePath = "/w/Acc/Sec/Sub" });

            Assert.Equal("/w/Acc/Sec", db.FillFileInformation("9001").FilePath);
            Assert.Equal("9002", db.GetIDFile("/w/Acc/Sec/Sub", "b.txt").FileId);
            // An unknown id yields an object whose FileId is null, not a null object.
            Assert.Null(db.FillFileInformation("9999").FileId);

            db.RenameFile("9001", "c.txt");
            Assert.Equal("c.txt", db.FillFileInformation("9001").FileName);

            db.SaveFile(new FileInformation { FileId = "9003", FileName = "d.txt", FilePath = "/w/Acc/Sec2" });
            // Only the folder and paths below it change: "/w/Acc/Sec/Sub" becomes
            // "/w/Acc/Moved/Sub", while "/w/Acc/Sec2" shares the text but is left alone.
            db.ChangePath("/w/Acc/Sec", "/w/Acc/Moved");
            Assert.Equal("/w/Acc/Moved/Sub", db.FillFileInformation("9002").FilePath);
            Assert.Equal("/w/Acc/Sec2", db.FillFileInformation("9003").FilePath);
            // "_" is matched literally, not as a wildcard, so "S_c2" changes nothing.
            db.ChangePath("/w/Acc/S_c2", "/w/Acc/Wild");
            Assert.Equal("/w/Acc/Sec2", db.FillFileInformation("9003").FilePath);
            db.ChangePathFile("9002", "/w/Acc/Other");
            Assert.Equal("9002", db.GetIDFile("/w/Acc/Other", "b.txt").FileId);

            db.DeleteFile("9001");
            db.DeleteFile("9002");
            db.DeleteFile("9003");
            Assert.Null(db.FillFileInformation("9001").FileId);
        }
    }
}
