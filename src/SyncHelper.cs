using IxneTra.Properties;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;

namespace IxneTra
{
    public class SyncHelper
    {
        private static readonly object _lock = new object();

        [AuthorInfo(message = "IdleSync Performs Upload & Remove in idle time")]
        public int IdleSync(ActionToPerform action)
        {
            // Returns 0 when sync is off or on any unhandled error, 2 when the cloud has no
            // accounts, and 1 after a full pass. With no accounts, nothing local is deleted.
            if (Properties.Settings.Default.autometicSync == false) return 0;

            try
            {
                var accountList = APIHelper.GetAccountList();

                // An empty or null account list stops the pass here. Without this check, the
                // account cleanup below would treat every local account folder as unwanted and
                // delete it.
                if (!(accountList?.Count > 0)) return 2;

                foreach (var account in accountList)
                {
                    account.accountName = Common.ReplaceChars(account.accountName);
                    var sectionList = APIHelper.GetSectionList(account.accountId, account.isPartialAccount, account.accountName);
                    if (!(sectionList?.Count > 0)) continue;

                    foreach (var folder in sectionList)
                    {
                        folder.sectionName = Common.ReplaceChars(folder.sectionName);
                        List<APIHelper.NorvinixInfo> lstCloud = new List<APIHelper.NorvinixInfo>();
                        List<APIHelper.NorvinixInfo> lstCloudFile = new List<APIHelper.NorvinixInfo>();

                        string path = Common.GetWorkingDirectory();
                        var accountPath = Common.FolderExist(account.accountId, true);
                        // "NA" from FolderExist means no mapped folder exists for the account, so
                        // the default Norvinix\<accountName> path under the working directory is
                        // used.
                        path = accountPath == "NA" ? Path.Combine(path, @"Norvinix\" + account.accountName) : accountPath;

                        string directorypath = Path.Combine(path, folder.sectionName);
                        if (account.isPartialAccount)
                        {
                            string partialSectionPath = Common.FolderExist(folder.sectionid, false);
                            // For partial accounts the section folder comes from the section id
                            // mapping. If it is unmapped, the default <account>\<section> folder is
                            // used, as for full accounts.
                            directorypath = Path.Combine(path, partialSectionPath == "NA" ? folder.sectionName : partialSectionPath);
                        }
                        // fetching shared folder and files details from cloud
                        lstCloud = Common.GetFolderRecursive("0",  folder.sectionid);
                        lstCloudFile = Common.GetFileRecursive(lstCloud, folder.sectionid );

                        List<string> lstCloudFolder = lstCloud.Select(c => Common.ReplaceChars(c.Name)).ToList();
                        List<string> lstCloudFiles = lstCloudFile.Select(c => Common.ReplaceChars(c.Name)).ToList();

                        List<string> lstDirectories = Directory.Exists(directorypath) ? Directory.GetDirectories(directorypath, "*", SearchOption.AllDirectories).ToList() : new List<string>();
                        // Files are compared with the cloud by bare file name only, across every
                        // subfolder, so a local file is kept when any cloud file in the section
                        // has the same name, whatever folder holds it. The $norvinixInfo.ini and
                        // desktop.ini markers are never acted on.
                        List<string> lstFiles = Directory.Exists(directorypath) ? Directory.GetFiles(directorypath, "*", SearchOption.AllDirectories).Where(name => !name.Contains("$norvinixInfo.ini") && !name.Contains("desktop.ini")).ToList() : new List<string>();

                        // Folders are likewise matched by last path segment only, against cloud
                        // names passed through ReplaceChars, so local names must use the same
                        // replaced characters or every folder would count as missing. Both queries
                        // are lazy and are evaluated during the loops below.
                        var folderAction = lstDirectories.Where(item => !lstCloudFolder.Contains(Common.GetLastFolder(item)));
                        var fileAction = lstFiles.Where(item => !lstCloudFiles.Contains(Common.GetLastFolder(item)));

                        foreach (var fd in folderAction)
                        {
                            DirectoryInfo info = new DirectoryInfo(fd);


                            // A folder created within the last two minutes is never removed, which
                            // gives a new local folder time to be uploaded before a Remove pass
                            // would treat it as absent from the cloud. A folder already gone with
                            // its removed parent is skipped.
                            if (action == ActionToPerform.Remove && info.Exists && info.CreationTime < DateTime.Now.AddMinutes(-2))
                            {
                                VeldefenSyncingLog.DeleteTaskLog("*** DELETING FOLDER *** -> " + info.FullName);

                                string cloudItems = "";
                                foreach (var cl in lstCloudFolder)
                                {
                                    cloudItems = cloudItems + cl + Environment.NewLine;
                                }

                                VeldefenSyncingLog.DeleteTaskLog("*** FOLDER ON CLOUD *** -> " + cloudItems);

                                string localItems = "";
                                foreach (var cl in lstDirectories)
                                {
                                    localItems = localItems + cl + Environment.NewLine;
                                }

                                VeldefenSyncingLog.DeleteTaskLog("*** LOCAL FOLDER *** -> " + localItems);

                                // The deletion is recorded in Global.ChangesCollections before
                                // Directory.Delete, and both happen under one lock, so whatever
                                // handles that collection sees the delete already marked as not
                                // processable rather than as a fresh local change. Contains keeps
                                // the same path from being added twice.
                                lock (_lock)
                                {
                                    if (!Global.Contains(fd, WatcherChangeTypes.Deleted))
                                    {
                                        Global.ChangesCollections.Add(new ChangesCollection()
                                        {
                                            FullName = fd,
                                            Name = Common.GetLastFolder(fd),
                                            Type = WatcherChangeTypes.Deleted,
                                            isFile = false,
                                            isProcessable = false
                                        });
                                    }
                                    // Recursive delete removes the whole subtree, so subfolders
                                    // that were also missing from the cloud are gone when their
                                    // turn comes.
                                    Directory.Delete(fd, true);
                                }
                            }

                            if (action == ActionToPerform.Upload)
                            {
                                string folderPath = fd;
                                try
                                {
                                    string parentid = "0";
                                    // If the folder already has an info file, the folder itself is
                                    // posted again under its parent's id. The parent is the id
                                    // stored beside the parent folder, or
                                    // Settings.Default.folderId when the parent has none. The new
                                    // id replaces the old one in the info file, so its files go to
                                    // the folder made now.
                                    if (File.Exists(folderPath + Common.folderinfo))
                                    {
                                        string data;
                                        parentid = Common.GetInfo(folderPath + Common.folderinfo);
                                        string mainFolder = Common.RemoveLastFolder(folderPath);
                                        if (File.Exists(mainFolder + Common.folderinfo))
                                        {
                                            string mainFolderParentID = Common.GetInfo(mainFolder + Common.folderinfo);
                                            data = APIHelper.PostAPI(APIConstants.Folder, new { parentResourceId = mainFolderParentID, folderName = Common.GetLastFolder(folderPath) });
                                        }
                                        else
                                        {
                                            data = APIHelper.PostAPI(APIConstants.Folder, new { parentResourceId = Properties.Settings.Default.folderId, folderName = Common.GetLastFolder(folderPath) });

                                        }
                                        dynamic responseData = JsonConvert.DeserializeObject(data);
                                        if (data.Contains("id"))
                                        {
                                            File.Delete(folderPath + Common.folderinfo);
                                            Common.SaveInfo(Convert.ToString(responseData["id"]), folderPath);
                                        }
                                    }
                                    else
                                    {
                                        // A folder with no info file is new. Its parent id comes
                                        // from the parent's info file, or from the root folderId.
                                        // The returned id is written beside the folder so that its
                                        // files and subfolders can find their parent id later.
                                        if (File.Exists(Common.RemoveLastFolder(folderPath) + Common.folderinfo))
                                        {
                                            parentid = Common.GetInfo(Common.RemoveLastFolder(folderPath) + Common.folderinfo);
                                        }
                                        else
                                        {
                                            parentid = Properties.Settings.Default.folderId;
                                        }
                                        string data = APIHelper.PostAPI(APIConstants.Folder, new { parentResourceId = parentid, folderName = Common.GetLastFolder(folderPath) });
                                        dynamic responseData = JsonConvert.DeserializeObject(data);
                                        // This is a plain substring test on the raw response, so
                                        // any body containing "id" passes, and the indexer below
                                        // decides whether an id is actually present.
                                        if (data.Contains("id"))
                                        {
                                            Common.SaveInfo(Convert.ToString(responseData["id"]), folderPath);

                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
                                }
                            }
                        }

                        foreach (var fz in fileAction)
                        {
                            FileInfo info = new FileInfo(fz);

                            // A local file is only removed when it has not been accessed for 55
                            // minutes. A recently opened or newly created file survives a Remove
                            // pass even if the cloud no longer lists it.
                            if (action == ActionToPerform.Remove && info.LastAccessTime < DateTime.Now.AddMinutes(-55))
                            {
                                Common.Delete(fz);
                            }

                            if (action == ActionToPerform.Upload)
                            {
                                string filePath = fz;
                                try
                                {
                                    string parentid = "0";

                                    // Files sitting directly in a folder named Norvinix go to the
                                    // root folderId. Other files need an info file in their own
                                    // folder. If neither applies, parentid stays "0" and the file
                                    // is skipped, so it is retried on a later pass once its folder
                                    // has an id.
                                    if (Common.GetLastFolder(Common.RemoveLastFolder(filePath)) == "Norvinix")
                                    {
                                        parentid = Properties.Settings.Default.folderId;
                                    }else if (File.Exists(Common.RemoveLastFolder(filePath) + Common.folderinfo))
                                    {
                                        parentid = Common.GetInfo(Common.RemoveLastFolder(filePath) + Common.folderinfo);
                                    }

                                    if (parentid != "0")
                                    {
                                        try
                                        {
                                            var filelist = APIHelper.GetNorvinixList("File", parentid);
                                            var FileName = Common.GetLastFolder(filePath);
                                            // The upload is skipped when the cloud folder already
                                            // holds a file of that exact name. SingleOrDefault
                                            // throws if the name appears more than once, and the
                                            // catch below then logs and skips that file.
                                            if (filelist.Where(x => x.Name == FileName).SingleOrDefault() == null)
                                            {
                                                var response = APIHelper.PostAPI(parentid, filePath);
                                                dynamic responseData = JsonConvert.DeserializeObject(response);
                                                if (responseData != null && responseData.id != null)
                                                {
                                                    string FileId = Convert.ToString(responseData.id);
                                                    DataAccess.DataBase db = new DataAccess.DataBase();
                                                    // The file id is stored locally with its folder
                                                    // path, not the full path, so the record is keyed by
                                                    // folder plus name.
                                                    db.SaveFile(new DataAccess.Model.FileInformation() { FileId = FileId, FileName = FileName, FilePath = Common.RemoveLastFolder(filePath) });
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
                                }
                            }
                        }

                        // The sync time is saved after every section, so a pass that fails partway
                        // still records progress up to the last finished section.
                        Properties.Settings.Default.lastSyncedTime = DateTime.Now;
                        Properties.Settings.Default.Save();
                    }

                    // This runs once per account after its sections. Section folders are matched
                    // by name against the cloud section names already passed through ReplaceChars.
                    ManageUnwanted(action, RemovalType.Section, sectionList.Select(x => x.sectionName).ToList(), account.accountName, account.accountId, account.isPartialAccount);
                }

                // Account folders are handled last, once every section has been processed, and
                // they are matched by full path as returned by FolderExist.
                ManageUnwanted(action, RemovalType.Account, accountList.Select(x => x.accountId).ToList(), accountNames: accountList.Select(x => x.accountName).ToList());
                GC.Collect();
                Global.IsOfflineCheckDone = true;
                return 1;
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
                return 0;
            }
        }

        [AuthorInfo(message = "Accounts & Sections | Upload & Remove while idlesync is being executed")]
        private static int ManageUnwanted(ActionToPerform action, RemovalType removalType, List<string> cloudItems, string accountName = "", string idAccount = "", bool isPartialAccount = false, List<string> accountNames = null)
        {
            try
            {
                if (removalType == RemovalType.Account)
                {
                    string rootfolder = Path.Combine(Common.GetWorkingDirectory(), "Norvinix");
                    List<string> lstLocalAccount = Directory.GetDirectories(rootfolder, "*", SearchOption.TopDirectoryOnly).ToList();
                    List<string> lstFilesAccount = Directory.GetFiles(rootfolder, "*", SearchOption.TopDirectoryOnly).Where(name => !name.Contains("$norvinixInfo.ini") && !name.Contains("desktop.ini")).ToList();
                    List<string> accountPath = new List<string>();
                    foreach (var account in cloudItems)
                    {
                        string folder = Common.FolderExist(account, true);
                        accountPath.Add(folder == "NA" && accountNames != null ? Path.Combine(rootfolder, accountNames[cloudItems.IndexOf(account)]) : folder);
                    }
                    // An account whose path FolderExist reports as "NA" keeps its default
                    // Norvinix\<accountName> folder, which the sections synced into. Every other
                    // top-level folder not mapped to a current cloud account is removed.
                    var accountFoldersToAct = lstLocalAccount.Where(item => !accountPath.Contains(item));

                    // Every loose file at the Norvinix root other than the marker files is deleted
                    // on a Remove pass, with no age check.
                    foreach (var fz in lstFilesAccount)
                    {
                        if (action == ActionToPerform.Remove)
                        {
                            Common.Delete(fz);
                        }
                    }

                    foreach (var fd in accountFoldersToAct)
                    {
                        if (action == ActionToPerform.Remove)
                        {
                            lock (_lock)
                            {
                                if (!Global.Contains(fd, WatcherChangeTypes.Deleted))
                                {
                                    Global.ChangesCollections.Add(new ChangesCollection()
                                    {
                                        FullName = fd,
                                        Name = Common.GetLastFolder(fd),
                                        Type = WatcherChangeTypes.Deleted,
                                        isFile = false,
                                        isProcessable = false
                                    });
                                }
                                Directory.Delete(fd, true);
                            }
                        }
                    }
                }
                if (removalType == RemovalType.Section)
                {
                    string path = Common.GetWorkingDirectory();
                    string accountPath = Common.FolderExist(idAccount, true);
                    path = accountPath == "NA" ? Path.Combine(path, @"Norvinix\" + accountName) : accountPath;
                    List<string> lstLocalSection = Directory.GetDirectories(path, "*", SearchOption.TopDirectoryOnly).ToList();
                    List<string> lstFilesSection = Directory.GetFiles(path, "*", SearchOption.TopDirectoryOnly).Where(name => !name.Contains("$norvinixInfo.ini") && !name.Contains("desktop.ini")).ToList();
                    var sectionFoldersToAct = lstLocalSection.Where(item => !cloudItems.Contains(Common.GetLastFolder(item)));
                    // Loose files at the account level are only removed for full accounts. In a
                    // partial account they may belong to a section that is mapped to the account
                    // folder itself.
                    if (!isPartialAccount)
                    {
                        foreach (var fz in lstFilesSection)
                        {
                            if (action == ActionToPerform.Remove)
                            {
                                Common.Delete(fz);
                            }
                        }
                    }
                    foreach (var fd in sectionFoldersToAct)
                    {
                        if (action == ActionToPerform.Remove)
                        {
                            lock (_lock)
                            {
                                if (!Global.Contains(fd, WatcherChangeTypes.Deleted))
                                {
                                    Global.ChangesCollections.Add(new ChangesCollection()
                                    {
                                        FullName = fd,
                                        Name = Common.GetLastFolder(fd),
                                        Type = WatcherChangeTypes.Deleted,
                                        isFile = false,
                                        isProcessable = false
                                    });
                                }
                                Directory.Delete(fd, true);
                            }
                        }
                    }
                }

                return 1;
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
                return 0;
            }
        }

        [AuthorInfo(message = "Sends the local changes queued in Global.ChangesCollections, in order")]
        public static void ProcessChanges()
        {
            if (Global.isSyncing || !Global.isSyncingEnabled || !Global.isUserLogin) return;
            Global.isSyncing = true;
            try
            {
                // The entries queued by now; what the watcher adds meanwhile waits for the next run.
                int count = Global.ChangesCollections.Count;
                while (count-- > 0 && Global.isSyncingEnabled && Global.isUserLogin)
                {
                    ChangesCollection change;
                    lock (_lock)
                    {
                        if (Global.ChangesCollections.Count == 0) break;
                        change = Global.ChangesCollections[0];
                        Global.ChangesCollections.RemoveAt(0);
                    }
                    // The client's own writes are queued not processable, so they are dropped here
                    // and never sent back.
                    if (change != null && change.isProcessable)
                    {
                        SendChange(change);
                    }
                }
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
            }
            finally
            {
                Global.isSyncing = false;
            }
        }

        private static void SendChange(ChangesCollection change)
        {
            try
            {
                string path = change.FullName;
                string parentFolder = Common.RemoveLastFolder(path);
                string parentId = GetParentId(parentFolder);
                // The watcher may report a change before the new folder it sits in: the change
                // goes back to the end of the queue until that folder's entry has given it an id.
                if (parentId == "0" && Global.ContainsPath(parentFolder))
                {
                    lock (_lock)
                    {
                        Global.ChangesCollections.Add(change);
                    }
                    return;
                }
                DataAccess.DataBase db = new DataAccess.DataBase();
                if (change.Type == WatcherChangeTypes.Created && !change.isFile)
                {
                    if (parentId == "0" || !Directory.Exists(path)) return;
                    string data = APIHelper.PostAPI(APIConstants.Folder, new { parentResourceId = parentId, folderName = Common.GetLastFolder(path) });
                    dynamic responseData = JsonConvert.DeserializeObject(data);
                    if (data.Contains("id"))
                    {
                        Common.SaveInfo(Convert.ToString(responseData["id"]), path);
                    }
                }
                else if (change.Type == WatcherChangeTypes.Created)
                {
                    // A file the database holds is the client's own download. A file still being
                    // written is waited for, for at most a minute.
                    if (parentId == "0" || !File.Exists(path) || !string.IsNullOrEmpty(db.GetIDFile(parentFolder, Common.GetLastFolder(path)).FileId)) return;
                    for (int i = 0; i < 60 && File.Exists(path) && !Common.IsFileReady(path); i++)
                        System.Threading.Thread.Sleep(1000);
                    string response = APIHelper.PostAPI(parentId, path);
                    if (response == "NA") return;
                    dynamic responseData = JsonConvert.DeserializeObject(response);
                    if (responseData != null && responseData.id != null)
                    {
                        db.SaveFile(new DataAccess.Model.FileInformation() { FileId = Convert.ToString(responseData.id), FileName = Common.GetLastFolder(path), FilePath = parentFolder });
                    }
                }
                else if (change.Type == WatcherChangeTypes.Changed && change.isFile)
                {
                    // The watcher also reports reads (last access); only a write, which leaves the
                    // last write no older than the last access, is sent as a new version.
                    string fileId = db.GetIDFile(parentFolder, Common.GetLastFolder(path)).FileId;
                    if (!string.IsNullOrEmpty(fileId) && File.GetLastWriteTimeUtc(path) >= File.GetLastAccessTimeUtc(path) && Common.IsFileReady(path))
                        APIHelper.PostFileUpdateAPI(APIConstants.Files, fileId, path);
                }
                else if (change.Type == WatcherChangeTypes.Renamed && change.Name != change.RenameOldName)
                {
                    if (change.isFile)
                    {
                        string fileId = db.GetIDFile(parentFolder, change.RenameOldName).FileId;
                        if (string.IsNullOrEmpty(fileId)) return;
                        APIHelper.PutAPI(APIConstants.Files + fileId, new { name = change.Name });
                        db.RenameFile(fileId, change.Name);
                    }
                    else if (File.Exists(path + Common.folderinfo))
                    {
                        APIHelper.PutAPI(APIConstants.Folders + Common.GetInfo(path + Common.folderinfo), new { name = change.Name });
                        db.ChangePath(Path.Combine(parentFolder, change.RenameOldName), path);
                    }
                }
                else if (change.Type == WatcherChangeTypes.All && change.isMove)
                {
                    if (parentId == "0") return;
                    if (change.isFile)
                    {
                        string fileId = db.GetIDFile(Common.RemoveLastFolder(change.RenameOldName), change.Name).FileId;
                        if (string.IsNullOrEmpty(fileId)) return;
                        APIHelper.PutAPI(APIConstants.Files + fileId, new { folderId = parentId });
                        db.ChangePathFile(fileId, parentFolder);
                    }
                    else if (File.Exists(path + Common.folderinfo))
                    {
                        // A folder the cloud already lists there was moved by the client itself.
                        string folderId = Common.GetInfo(path + Common.folderinfo);
                        if (APIHelper.GetNorvinixList("Folder", parentId).Any(x => x.id == folderId)) return;
                        APIHelper.PutAPI(APIConstants.Folders + folderId, new { parentResourceId = parentId });
                        db.ChangePath(change.RenameOldName, path);
                    }
                }
                else if (change.Type == WatcherChangeTypes.Deleted)
                {
                    if (change.isFile)
                    {
                        // A file the cloud no longer lists was deleted there (or with its folder);
                        // only its row goes.
                        string fileId = db.GetIDFile(parentFolder, change.Name).FileId;
                        if (string.IsNullOrEmpty(fileId)) return;
                        if (parentId != "0" && APIHelper.GetNorvinixList("File", parentId).Any(x => x.id == fileId))
                            APIHelper.DeleteAPI(APIConstants.Files + fileId);
                        db.DeleteFile(fileId);
                    }
                    else if (parentId != "0")
                    {
                        // The folder took its marker with it, so its id is looked up by name in
                        // the parent's cloud folder.
                        var folder = APIHelper.GetNorvinixList("Folder", parentId).FirstOrDefault(x => Common.ReplaceChars(x.Name) == change.Name);
                        if (folder != null)
                            APIHelper.DeleteAPI(APIConstants.Folders + folder.id);
                    }
                }
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
            }
        }

        /// <summary>
        /// The id of a local folder from its marker, as IdleSync finds it: folderId for the
        /// Norvinix folder itself, "0" for a folder without a marker.
        /// </summary>
        private static string GetParentId(string folderPath)
        {
            if (Common.GetLastFolder(folderPath) == "Norvinix")
                return Properties.Settings.Default.folderId;
            if (File.Exists(folderPath + Common.folderinfo))
                return Common.GetInfo(folderPath + Common.folderinfo);
            return "0";
        }

        public enum ActionToPerform
        {
            Remove,
            Upload
        }

        enum RemovalType
        {
            Account,
            Section,
            Folder
        }


    }


}
