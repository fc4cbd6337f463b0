using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxneTra.Tests
{
    /// <summary>
    /// Places the program's working directory (the Norvinix folder, logs, datastore.db) and its
    /// user settings in a new temporary folder for this test run, and puts stubs/ first on PATH.
    /// </summary>
    public static class TestEnv
    {
        public static readonly string WorkingDirectory;
        public static readonly string Repository = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));

        static TestEnv()
        {
            string root = Path.Combine(Path.GetTempPath(), "ixnetra-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "a", "b"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(root, "a", "b"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "a", "data"));
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Repository, "stubs") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            WorkingDirectory = Common.GetWorkingDirectory();
            Directory.SetCurrentDirectory(WorkingDirectory);
        }

        public static string Norvinix => Path.Combine(WorkingDirectory, "Norvinix");

        private static Watch watch;

        /// <summary>
        /// One folder watcher for the tests that need one, as the program has one.
        /// </summary>
        public static void StartWatch()
        {
            if (watch == null)
                watch = new Watch();
        }

        public static Watch Watch
        {
            get
            {
                StartWatch();
                return watch;
            }
        }

        /// <summary>
        /// Empties the Norvinix folder and the file database, for a sync from the start.
        /// </summary>
        public static void Clear()
        {
            foreach (string folder in Directory.GetDirectories(Norvinix))
                Directory.Delete(folder, true);
            new DataAccess.DataBase();
            using (var connection = new System.Data.SQLite.SQLiteConnection("Data Source=datastore.db"))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = "DELETE FROM FileInformation";
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// An empty folder under Norvinix, for one test.
        /// </summary>
        public static string NewFolder(string name)
        {
            string path = Path.Combine(Norvinix, name + "-" + Guid.NewGuid().ToString("N").Substring(0, 6));
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
