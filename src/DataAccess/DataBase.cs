/*
 * Keeps a local SQLite table, FileInformation, that ties a file id to a file name and path. The
 * constructor creates the table if it is missing, so the other methods can assume it exists. Each
 * method opens its own connection, runs one parameterized statement, and disposes the connection
 * before returning, so no state is shared between calls. A null argument is stored or matched as
 * an empty string. The lookups return an empty FileInformation when no row matches, and the last
 * row read when several match.
 */
using IxneTra.DataAccess.Model;
using System;
using System.Data.SQLite;

namespace IxneTra.DataAccess
{
    public class DataBase
    {
        /// <summary>
        /// Every method builds a fresh connection from this string, so there is no open connection
        /// or transaction held between calls.
        /// </summary>
        private readonly string connection = "Data Source=datastore.db;Version=3;New=True;Compress=True;";

        /// <summary>
        /// Constructing a DataBase always runs the table check, so a newly created database file
        /// gets its table before any read or write.
        /// </summary>
        public DataBase()
        {
            InitializeTable();
        }

        /// <summary>
        /// Can be called any number of times: it only creates the table when sqlite_master has no
        /// entry named FileInformation. The table has no primary key or unique constraint, so
        /// nothing stops two rows from sharing a FILEID.
        /// </summary>
        public void InitializeTable()
        {
            using (SQLiteConnection m_dbConnection = new SQLiteConnection(connection))
            {
                using (SQLiteCommand command = m_dbConnection.CreateCommand())
                {
                    m_dbConnection.Open();

                    // Check if the FileInformation table exists in SQLite
                    command.CommandText = "SELECT name FROM sqlite_master WHERE name='FileInformation'";
                    // ExecuteScalar gives the first column of the first row, or null when the
                    // query returns no rows, which is why the check below tests for null first.
                    object result = command.ExecuteScalar();

                    // If it exists, no need to create it; simply return from the method; 
                    // otherwise, create a new table
                    if (result != null && result.ToString() == "FileInformation") return;
                    // The column order FILEID, FILENAME, FILEPATH matters, because the readers use
                    // SELECT * and read ordinals 0, 1 and 2.
                    command.CommandText = @"CREATE TABLE FileInformation (FILEID VARCHAR(20), FILENAME VARCHAR(1000),FILEPATH NVARCHAR(15000))";
                    command.ExecuteNonQuery();
                }

            }
        }
        /// <summary>
        /// Always inserts a new row and never checks for an existing id, so saving the same FileId
        /// twice leaves two rows and later lookups return whichever one is read last.
        /// </summary>
        public void SaveFile(FileInformation fileInformation)
        {
            using (SQLiteConnection m_dbConnection = new SQLiteConnection(connection))
            {
                using (SQLiteCommand command = m_dbConnection.CreateCommand())
                {
                    m_dbConnection.Open();
                    command.CommandText = "INSERT INTO FileInformation (FILEID, FILENAME,FILEPATH) VALUES(@fileId, @fileName, @filePath); ";
                    // Null properties are stored as empty strings, so rows written here never hold
                    // NULL, which GetString in the readers could not return.
                    command.Parameters.AddWithValue("@fileId", fileInformation.FileId ?? string.Empty);
                    command.Parameters.AddWithValue("@fileName", fileInformation.FileName ?? string.Empty);
                    command.Parameters.AddWithValue("@filePath", fileInformation.FilePath ?? string.Empty);
                    command.ExecuteNonQuery();
                    m_dbConnection.Close();
                }
            }
        }
        /// <summary>
        /// Starts from an object whose properties are all null and returns it unchanged when no row
        /// has this id. The loop overwrites the fields on each row, so with duplicate ids the last
        /// row read wins.
        /// </summary>
        public FileInformation FillFileInformation(string fileId)
        {
            FileInformation fileInformation = new FileInformation { };
            using (SQLiteConnection m_dbConnection = new SQLiteConnection(connection))
            {
                using (SQLiteCommand command = m_dbConnection.CreateCommand())
                {
                    m_dbConnection.Open();
                    // Relies on the column order from InitializeTable, since the reader below
                    // reads by ordinal and not by name.
                    command.CommandText = "SELECT * FROM FileInformation where FILEID = @fileId";
                    command.Parameters.AddWithValue("@fileId", fileId ?? string.Empty);

                    using (SQLiteDataReader sqlite_datareader = command.ExecuteReader())
                    {
                        while (sqlite_datareader.Read())
                        {
                            fileInformation.FileId = sqlite_datareader.GetString(0);
                            fileInformation.FileName = sqlite_datareader.GetString(1);
                            fileInformation.FilePath = sqlite_datareader.GetString(2);
                        }
                    }
                }
            }
            return fileInformation;
        }
        /// <summary>
        /// Finds the row whose name and path both match exactly. For example, "a.txt" with
        /// "C:\Sync" matches only that pair, not "A.TXT" or "C:\Sync\", because SQLite's default
        /// comparison is binary. No match returns an object with null fields.
        /// </summary>
        public FileInformation GetIDFile(string filePath, string fileName)
        {
            FileInformation fileInformation = new FileInformation { };
            using (SQLiteConnection m_dbConnection = new SQLiteConnection(connection))
            {
                using (SQLiteCommand command = m_dbConnection.CreateCommand())
                {
                    m_dbConnection.Open();
                    command.CommandText = "SELECT * FROM FileInformation where FILENAME = @fileName AND FILEPATH = @filePath";
                    command.Parameters.AddWithValue("@fileName", fileName ?? string.Empty);
                    command.Parameters.AddWithValue("@filePath", filePath ?? string.Empty);

                    using (SQLiteDataReader sqlite_datareader = command.ExecuteReader())
                    {
                        while (sqlite_datareader.Read())
                        {
                            fileInformation.FileId = sqlite_datareader.GetString(0);
                            fileInformation.FileName = sqlite_datareader.GetString(1);
                            fileInformation.FilePath = sqlite_datareader.GetString(2);
                        }
                    }
                }
            }
            return fileInformation;
        }

        /// <summary>
        /// Changes FILENAME on every row with this id. An unknown id updates nothing and raises no
        /// error.
        /// </summary>
        public void RenameFile(string FileId, string NewName)
        {
            using (SQLiteConnection m_dbConnection = new SQLiteConnection(connection))
            {
                using (SQLiteCommand command = m_dbConnection.CreateCommand())
                {
                    m_dbConnection.Open();
                    command.CommandText = "UPDATE FileInformation SET FILENAME = @newName WHERE FILEID=@fileId";
                    command.Parameters.AddWithValue("@newName", NewName ?? string.Empty);
                    command.Parameters.AddWithValue("@fileId", FileId ?? string.Empty);
                    command.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// Same pattern as RenameFile, but for FILEPATH: every row with this id gets the new path,
        /// and an unknown id changes nothing.
        /// </summary>
        public void ChangePathFile(string FileId, string NewPath)
        {
            using (SQLiteConnection m_dbConnection = new SQLiteConnection(connection))
            {
                using (SQLiteCommand command = m_dbConnection.CreateCommand())
                {
                    m_dbConnection.Open();
                    command.CommandText = "UPDATE FileInformation SET FILEPATH = @newPath WHERE FILEID=@fileId";
                    command.Parameters.AddWithValue("@newPath", NewPath ?? string.Empty);
                    command.Parameters.AddWithValue("@fileId", FileId ?? string.Empty);
                    command.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// Rewrites the path prefix of every row at or under oldPath. For example, oldPath
        /// "C:\Sync\A" with newPath "C:\Sync\B" turns "C:\Sync\A\Docs" into "C:\Sync\B\Docs",
        /// and leaves "C:\Sync\AB" alone.
        /// </summary>
        public void ChangePath(string oldPath, string NewPath)
        {
            using (SQLiteConnection m_dbConnection = new SQLiteConnection(connection))
            {
                using (SQLiteCommand command = m_dbConnection.CreateCommand())
                {
                    m_dbConnection.Open();
                    // substr is 1-based. With oldPath "C:\Sync\A" (length 9), substr(FILEPATH, 1,
                    // 9) must equal oldPath and character 10 must be '/' or '\'. The new value is
                    // newPath followed by substr(FILEPATH, 10), which is "\Docs". A null or empty
                    // oldPath has length 0, so it matches rows with an empty path or a path that
                    // starts with a slash, and newPath is put in front of them.
                    command.CommandText = "UPDATE FileInformation SET FILEPATH = @newPath || substr(FILEPATH, length(@oldPath) + 1) WHERE FILEPATH = @oldPath OR (substr(FILEPATH, 1, length(@oldPath)) = @oldPath AND substr(FILEPATH, length(@oldPath) + 1, 1) IN ('/', '\\'))";
                    command.Parameters.AddWithValue("@oldPath", oldPath ?? string.Empty);
                    command.Parameters.AddWithValue("@newPath", NewPath ?? string.Empty);
                    command.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// Removes every row with this id, so duplicates go too. An unknown id deletes nothing.
        /// </summary>
        public void DeleteFile(string FileId)
        {
            using (SQLiteConnection m_dbConnection = new SQLiteConnection(connection))
            {
                using (SQLiteCommand command = m_dbConnection.CreateCommand())
                {
                    m_dbConnection.Open();
                    command.CommandText = "DELETE FROM FileInformation WHERE FILEID=@fileId";
                    command.Parameters.AddWithValue("@fileId", FileId ?? string.Empty);
                    command.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// Returns true for any path, including null, without querying the table or the file
        /// system.
        /// </summary>
        public bool IsFileExists(string path)
        {
            return true;
        }
    }
}
