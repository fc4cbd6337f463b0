/*
 * Applies server-reported changes to the local synced folder tree. DoSync takes a SyncOption,
 * resolves ids to local paths through Common.FolderExist, which returns "NA" for an unknown id, or
 * through the DataBase file table, and then creates, renames, moves or deletes folders and files
 * or downloads a file. Before creating, renaming or downloading, it records the target path in
 * Global.ChangesCollections with isProcessable false unless Global.Contains already finds it.
 * IsWithinFolder guards names against leaving their base folder. Most helpers log or swallow their
 * errors instead of throwing.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using IxneTra.DataAccess;
using IxneTra.DataAccess.Model;
using IxneTra.Helper;
using Newtonsoft.Json;

namespace IxneTra
{
    public static class Synchronization
    {
        /// <summary>
        /// Serializes the record-then-create step in CreateFolder and the record-then-rename step
        /// in DownloadFileFromIdAsync across concurrent DoSync calls. The other branches add to
        /// ChangesCollections without it.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// Every branch compares syncOption for equality, so at most one runs per call. The meaning
        /// of the parameters depends on the option: TempAffectableName is a name or a JSON payload,
        /// and TargetDirectory is a folder id for fileMove but a folder name for folderMove.
        /// </summary>
        public static async Task DoSync(SyncOption syncOption, string EntityId, string TempAffectableName, string AffectableId = "0", string TargetDirectory = "")
        {
            string AffectableName = TempAffectableName;
            // Only text that is not valid JSON goes through ReplaceChars. JSON payloads stay
            // intact for the deserializing done in the folderMove and delete branches.
            if (!Common.ValidateJSON(TempAffectableName))
            {
                AffectableName = Common.ReplaceChars(TempAffectableName);
            }
            if (syncOption == SyncOption.accountSectionNew && !String.IsNullOrEmpty(EntityId))
            {
                // This is the only lookup that passes true to FolderExist; all the others pass
                // false.
                string TempPath = Common.FolderExist(EntityId, true);
                if (TempPath != "NA" && IsWithinFolder(TempPath, AffectableName))
                {
                    CreateFolder(TempPath + "\\" + AffectableName, AffectableId);
                }
            }
            if (syncOption == SyncOption.accountSectionDelete && !String.IsNullOrEmpty(AffectableId))
            {
                // The delete branches resolve AffectableId, not EntityId, to find the folder to
                // remove.
                string TempPath = Common.FolderExist(AffectableId, false);
                if (TempPath != "NA")
                {
                    DeleteFolder(TempPath);
                }
            }
            if (syncOption == SyncOption.folderSubfolderDelete && !String.IsNullOrEmpty(AffectableId))
            {
                string TempPath = Common.FolderExist(AffectableId, false);
                if (TempPath != "NA")
                {
                    DeleteFolder(TempPath);
                }
            }
            if (syncOption == SyncOption.folderName && !String.IsNullOrEmpty(EntityId))
            {
                string TempPath = Common.FolderExist(EntityId, false);
                // Renames only when the new path differs from the current one and stays inside the
                // parent. For example, C:\Sync\A\Old with the name "New" becomes C:\Sync\A\New.
                if ((TempPath != "NA") && (TempPath != Common.RemoveLastFolder(TempPath) + "\\" + AffectableName) && IsWithinFolder(Common.RemoveLastFolder(TempPath), AffectableName))
                {
                    if (!Global.Contains(Common.RemoveLastFolder(TempPath) + "\\" + AffectableName, System.IO.WatcherChangeTypes.All))
                    {
                        Global.ChangesCollections.Add(new ChangesCollection() { FullName = Common.RemoveLastFolder(TempPath) + "\\" + AffectableName, Name = Common.GetLastFolder(AffectableName), Type = System.IO.WatcherChangeTypes.Renamed, isFile = false, isProcessable = false });
                    }
                    // There is no try here, so if Directory.Move throws, for example because the
                    // destination already exists, the exception leaves DoSync and the database
                    // path is not changed.
                    System.IO.Directory.Move(TempPath, Common.RemoveLastFolder(TempPath) + "\\" + AffectableName);

                    DataBase dataBase = new DataBase();
                    dataBase.ChangePath(TempPath, System.IO.Path.Combine(Common.RemoveLastFolder(TempPath), AffectableName));
                }
            }
            if (syncOption == SyncOption.folderSubfolderNew && !String.IsNullOrEmpty(EntityId))
            {
                string TempPath = Common.FolderExist(EntityId, false);
                if (TempPath != "NA" && IsWithinFolder(TempPath, AffectableName))
                {
                    CreateFolder(TempPath + "\\" + AffectableName, AffectableId);
                }
            }
            if (syncOption == SyncOption.folderSubfileNew && !String.IsNullOrEmpty(EntityId))
            {
                string TempPath = Common.FolderExist(EntityId, false);
                if (TempPath != "NA")
                {
                    await DownloadFileFromIdAsync(AffectableId, TempPath, AffectableName);
                }
            }
            if (syncOption == SyncOption.fileName && !String.IsNullOrEmpty(EntityId))
            {
                // GetFileById returns FileId "NA" when the database lookup throws. The file is
                // renamed only if its old name still exists on disk.
                FileInformation fileInformation = GetFileById(EntityId);
                if ((fileInformation.FileId != "NA") && System.IO.File.Exists(System.IO.Path.Combine(fileInformation.FilePath, fileInformation.FileName)) && IsWithinFolder(fileInformation.FilePath, AffectableName))
                {
                    if (!Global.Contains(System.IO.Path.Combine(fileInformation.FilePath, AffectableName), System.IO.WatcherChangeTypes.All))
                    {
                        Global.ChangesCollections.Add(new ChangesCollection() { FullName = System.IO.Path.Combine(fileInformation.FilePath, AffectableName), Name = Common.GetLastFolder(AffectableName), Type = System.IO.WatcherChangeTypes.Renamed, isFile = false, isProcessable = false });
                    }
                    System.IO.File.Move(System.IO.Path.Combine(fileInformation.FilePath, fileInformation.FileName), System.IO.Path.Combine(fileInformation.FilePath, AffectableName));
                    // The database name is updated only after the file has been moved on disk.
                    // Errors from it are swallowed in RenameFile.
                    RenameFile(fileInformation.FileId, AffectableName);
                }
            }
            if (syncOption == SyncOption.folderSubfileDelete && !String.IsNullOrEmpty(EntityId))
            {
                FileInformation fileInformation = GetFileById(EntityId);
                // A file known to the database is deleted from disk and then from the table.
                // Otherwise EntityId is treated as a folder id and the name as the file to delete
                // there.
                if ((fileInformation.FileId != "NA") && !string.IsNullOrEmpty(fileInformation.FileId))
                {
                    if (System.IO.File.Exists(System.IO.Path.Combine(fileInformation.FilePath, fileInformation.FileName)))
                    {
                        System.IO.File.Delete(System.IO.Path.Combine(fileInformation.FilePath, fileInformation.FileName));
                        DeleteFile(fileInformation.FileId);
                    }
                }
                else
                {
                    string TempPath = Common.FolderExist(EntityId, false);
                    if (TempPath != "NA")
                    {
                        try
                        {
                            // A name that starts like JSON and parses is replaced by the parsed
                            // object's name field.
                            if (AffectableName.StartsWith("{") || AffectableName.StartsWith("["))
                            {
                                if (Common.ValidateJSON(AffectableName))
                                {
                                    Content content = JsonConvert.DeserializeObject<Content>(AffectableName);
                                    if (null != content)
                                    {
                                        AffectableName = content.name;
                                    }
                                }
                            }
                            // A name that would leave the folder matches this empty branch, so
                            // nothing is deleted.
                            if (!IsWithinFolder(TempPath, AffectableName))
                            {
                            }
                            else if (System.IO.File.Exists(System.IO.Path.Combine(TempPath, AffectableName)))
                            {
                                System.IO.File.Delete(System.IO.Path.Combine(TempPath, AffectableName));
                            }
                            else
                            {
                                // A name containing "…" deletes every file in the top level of
                                // TempPath whose name contains the text without the ellipsis. For
                                // example, "Report…" gives the pattern "*Report*.*".
                                if (AffectableName.Contains("…"))
                                {
                                    System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(TempPath);

                                    FileInfo[] Files = di.GetFiles("*" + AffectableName.Replace("…", "") + "*.*");
                                    foreach (FileInfo file in Files)
                                    {
                                        File.Delete(file.FullName);
                                    }
                                }
                            }
                        }
                        catch (Exception excep)
                        {
                            VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(excep));
                        }
                    }
                }
            }
            // Restores are handled exactly like new folders and new files.
            if (syncOption == SyncOption.folderSubfolderRestore && !String.IsNullOrEmpty(EntityId))
            {
                string TempPath = Common.FolderExist(EntityId, false);
                if (TempPath != "NA" && IsWithinFolder(TempPath, AffectableName))
                {
                    CreateFolder(TempPath + "\\" + AffectableName, AffectableId);
                }
            }
            if (syncOption == SyncOption.folderSubfileRestore && !String.IsNullOrEmpty(EntityId))
            {
                string TempPath = Common.FolderExist(EntityId, false);
                if (TempPath != "NA")
                {
                    await DownloadFileFromIdAsync(AffectableId, TempPath, AffectableName);
                }
            }

            if (syncOption == SyncOption.fileMove && !String.IsNullOrEmpty(AffectableId))
            {
                // AffectableId is the source folder id and EntityId is the file id used for the
                // database update.
                string TempSourcePath = Common.FolderExist(AffectableId, false);
                if (TempSourcePath != "NA")
                {
                    // TargetDirectory is a folder id here, not a path. If it is unknown ("NA"),
                    // nothing is moved.
                    String TempDestinationPath = Common.FolderExist(TargetDirectory, false);
                    String SourcePath = System.IO.Path.Combine(TempSourcePath, AffectableName);
                    String DestinationPath = System.IO.Path.Combine(TempDestinationPath, AffectableName);
                    // The move needs the source file to exist and the destination name to be free,
                    // so an existing file is never overwritten.
                    if (TempDestinationPath != "NA" && IsWithinFolder(TempSourcePath, AffectableName) && IsWithinFolder(TempDestinationPath, AffectableName)
                        && (System.IO.File.Exists(SourcePath) && !File.Exists(DestinationPath)))
                    {
                        System.IO.File.Move(SourcePath, DestinationPath);
                        // The stored path is changed only after the file has actually been moved.
                        new DataBase().ChangePathFile(EntityId, TempDestinationPath);
                    }
                }
            }
            if (syncOption == SyncOption.folderMove)
            {
                // AffectableName must hold JSON with source.id and target.id, and TargetDirectory
                // names the folder to move. For example, with source C:\Sync\A, target C:\Sync\B
                // and "Docs", C:\Sync\A\Docs moves to C:\Sync\B\Docs. A parse failure propagates
                // out of DoSync.
                FileMove fileMove = JsonConvert.DeserializeObject<FileMove>(AffectableName);
                var SourceFolderId = fileMove.source.id;
                String TempSourcePath = Common.FolderExist(Convert.ToString(SourceFolderId), false);
                var DestiFolderId = fileMove.target.id;
                String TempDestinationPath = Common.FolderExist(Convert.ToString(DestiFolderId), false);
                if ((TempSourcePath != "NA") && (TempDestinationPath != "NA")
                    && IsWithinFolder(TempSourcePath, TargetDirectory) && IsWithinFolder(TempDestinationPath, TargetDirectory))
                {
                    if (System.IO.Directory.Exists(System.IO.Path.Combine(TempSourcePath, TargetDirectory)))
                    {
                        System.IO.Directory.Move(System.IO.Path.Combine(TempSourcePath, TargetDirectory), System.IO.Path.Combine(TempDestinationPath, TargetDirectory));
                        DataBase dataBase = new DataBase();
                        // Stored paths are rewritten from the old folder path to the new one after
                        // the move.
                        dataBase.ChangePath(System.IO.Path.Combine(TempSourcePath, TargetDirectory), System.IO.Path.Combine(TempDestinationPath, TargetDirectory));
                    }
                }
            }
        }

        private static bool IsWithinFolder(string baseFolder, string name)
        {
            // Appending one separator to the normalized base stops a sibling such as C:\Sync\AB
            // from matching the base C:\Sync\A.
            string root = Path.GetFullPath(baseFolder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(baseFolder, name));
            // The test is case-insensitive, to match Windows paths. "..\B" under C:\Sync\A
            // resolves to C:\Sync\B and fails, while "x" passes.
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private static void CreateFolder(string TempPath, string Id)
        {
            try
            {
                // Only the last segment goes through ReplaceChars, and the result is substituted
                // into the path with string.Replace.
                string FolderName = Common.GetLastFolder(TempPath);
                string NewLastFolderName = Common.ReplaceChars(FolderName);
                string path = TempPath.Replace(FolderName, NewLastFolderName);
                lock (_lock)
                {
                    // Recording the path and creating the folder happen together under _lock.
                    // Directory.CreateDirectory does nothing when the folder already exists.
                    if (!Global.Contains(path, System.IO.WatcherChangeTypes.Created))
                    {
                        Global.ChangesCollections.Add(new ChangesCollection() { FullName = path, Name = Common.GetLastFolder(path), Type = System.IO.WatcherChangeTypes.Created, isFile = false, isProcessable = false });
                    }
                    System.IO.Directory.CreateDirectory(path);
                }
                // The id-to-path mapping is saved after the folder exists and outside the lock.
                // Any failure is only logged.
                Common.SaveInfo(Convert.ToString(Id), path, false);
            }
            catch (Exception exp)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(exp));
            }
        }

        private static void DeleteFolder(string TempPath)
        {
            try
            {
                string FolderName = Common.GetLastFolder(TempPath);
                // Slashes in the last segment become underscores before the recursive delete. A
                // missing folder throws, and the error is logged.
                string NewLastFolderName = FolderName.Replace("\\", "_").Replace("/", "_");
                var path = TempPath.Replace(FolderName, NewLastFolderName);
                System.IO.Directory.Delete(path, true);
            }
            catch (Exception exp)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(exp));
            }
        }

        private static async Task DownloadFileFromIdAsync(string id, string pathToStore, string fileName)
        {
            try
            {
                // A name that would leave the target folder returns before any request is sent.
                if (!IsWithinFolder(pathToStore, fileName))
                {
                    return;
                }
                var client = new HttpClient();
                var FileUrl = APIConstants.Download + id;

                // The bearer token is read from the saved settings when the call is made.
                // ResponseHeadersRead lets the body be streamed instead of buffered.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Properties.Settings.Default.authkey);
                var result = await client.GetAsync(FileUrl, HttpCompletionOption.ResponseHeadersRead);
                // Only a success status has its body saved as the file; a 403 or an error page
                // writes and records nothing.
                if (result.IsSuccessStatusCode)
                {
                    // The body is written to a ".tmp" file first, so a half-finished download
                    // never appears under the real name. A ".tmp" left by an earlier download is
                    // truncated.
                    using (var output = System.IO.File.Create(string.Format("{0}\\{1}", pathToStore, fileName + ".tmp")))
                    {
                        var content = new StreamContent(await result.Content.ReadAsStreamAsync());
                        await content.CopyToAsync(output);
                        // The stream is closed before the rename, because the ".tmp" file cannot
                        // be moved while it is still open.
                        output.Close();
                        lock (_lock)
                        {
                            if (!Global.Contains(System.IO.Path.Combine(pathToStore, fileName), System.IO.WatcherChangeTypes.All))
                            {
                                Global.ChangesCollections.Add(new ChangesCollection() { FullName = System.IO.Path.Combine(pathToStore, fileName), Name = Common.GetLastFolder(fileName), Type = System.IO.WatcherChangeTypes.Renamed, isFile = true, isProcessable = false });
                            }
                            // If a file of the final name already exists, File.Move throws. The
                            // catch logs it, SaveFile is skipped and the ".tmp" file stays behind.
                            System.IO.File.Move(string.Format("{0}\\{1}", pathToStore, fileName + ".tmp"), string.Format("{0}\\{1}", pathToStore, fileName));
                        }
                    }
                    DataBase dataBase = new DataBase();
                    // The database row is written only after the file is in place under its real
                    // name.
                    dataBase.SaveFile(new FileInformation() { FileId = id, FileName = fileName, FilePath = pathToStore });
                }
            }
            catch (Exception excep)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(excep));
            }
        }

        private static FileInformation GetFileById(string Id)
        {
            try
            {
                DataBase dataBase = new DataBase();
                return dataBase.FillFileInformation(Id);
            }
            catch (Exception)
            {
                // A database failure becomes FileId "NA", which every caller checks before
                // touching disk.
                return new FileInformation() { FileId = "NA" };
            }
        }

        private static void RenameFile(string Id, string NewName)
        {
            try
            {
                DataBase dataBase = new DataBase();
                // Database errors are swallowed, and the file rename on disk has already happened.
                dataBase.RenameFile(Id, NewName);
            }
            catch (Exception)
            {
            }
        }

        private static void DeleteFile(string Id)
        {
            try
            {
                DataBase dataBase = new DataBase();
                // Database errors are swallowed here as well, after the file has already been
                // deleted from disk.
                dataBase.DeleteFile(Id);
            }
            catch (Exception)
            {
            }
        }
    }
}
