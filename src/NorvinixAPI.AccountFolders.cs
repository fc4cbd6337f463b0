/*
 * Fetches an account's folder list, or for a partial account its shared folders and files, through
 * an authenticated GET, and passes each entry to SyncFolder or SyncFile under the account's local
 * folder name. For partial accounts it then deletes top-level local files that no longer appear
 * among the shared files. Each deletion is first recorded in Global.ChangesCollections under
 * _lock. Any exception is logged rather than rethrown.
 */
using IxneTra.Model;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace IxneTra
{
    public static partial class NorvinixAPI
    {
        /// <summary>
        /// Syncs the folders of an account, or the shared items of a partial account, into the local working folder
        /// </summary>
        public static async Task RecSyncAccountFolders(string TempaccountName, int accountId, bool isPartialAccount)
        {
            try
            {
                // The cleaned name is the local folder name for every sync call and for the
                // deletion scan below.
                string accountFolderName = Common.ReplaceChars(TempaccountName);
                HttpClient httpClient = new HttpClient();
                string folderRequestApi = APIConstants.Accounts + accountId.ToString() + "/folders";
                // Partial accounts swap the folders endpoint for the shared-item endpoint
                // formatted with the account id.
                if (isPartialAccount)
                    folderRequestApi = string.Format(APIConstants.SharedItem, accountId);
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Properties.Settings.Default.authkey);
                var request = httpClient.GetAsync(folderRequestApi).Result;
                // When CheckTokenValidity returns true, the method stops without reading the
                // response body.
                if (CheckTokenValidity(ref request))
                    return;

                var deserializeObject = request.Content.ReadAsStringAsync().Result;

                if (!isPartialAccount)
                {
                    dynamic result = JsonConvert.DeserializeObject(deserializeObject);
                    // A Forbidden status skips syncing even when the body parses to something
                    // non-null.
                    if (result != null && request.StatusCode != HttpStatusCode.Forbidden)
                    {
                        foreach (var item in result)
                        {
                            // Full-account folders are all passed with an empty parent id, so they
                            // are synced as top-level folders.
                            SyncFolder(Convert.ToInt32(item.id), Convert.ToString(item.name), "", accountFolderName, accountId.ToString());
                        }
                    }
                }
                else
                {
                    SharedItems result = JsonConvert.DeserializeObject<SharedItems>(deserializeObject);
                    VeldefenSyncingLog.JSONLog("RequestURL: " + folderRequestApi + Environment.NewLine + "Result: " + deserializeObject);
                    if (result != null)
                    {
                        foreach (var item in result.folders)
                        {
                            // The parent becomes an empty string when parentId is null or
                            // FolderExist returns "NA"; for example, a parentId of 7 with no local
                            // match gives "NA", so the folder is placed at the top level.
                            var parentID = item.parentId == null ? "" : Common.FolderExist(item.parentId.ToString(), false) == "NA" ? "" : Common.FolderExist(item.parentId.ToString(), false);
                            SyncFolder(Convert.ToInt32(item.id), Convert.ToString(item.name), parentID, accountFolderName, accountId.ToString(), item.permissions.canDownload);
                        }

                        foreach (var item in result.files)
                        {
                            // Files in a folder that FolderExist finds locally are skipped; only
                            // files with no folder, or whose folder is not found, are synced at
                            // the top level.
                            var parentID = "NA";
                            if (item.folderId != null)
                                parentID = Common.FolderExist(item.folderId.ToString(), false);

                            if (parentID == "NA")
                                SyncFile(Convert.ToInt32(item.id), Convert.ToString(item.name), "", accountFolderName, accountId.ToString(), item.permissions.canDownload);
                        }
                        // Only files directly inside the account folder are checked, and .ini
                        // files are never deleted.
                        foreach (var item in Directory.GetFiles(Path.Combine(Common.GetWorkingDirectory(), "Norvinix\\" + accountFolderName)).ToList().Where(x => !x.EndsWith(".ini")))
                        {
                            bool allowDeletion = true;
                            FileInfo fileinfo = new FileInfo(item);
                            foreach (var file in result.files)
                            {
                                // The match is an exact name comparison against every shared file,
                                // including files that sit inside folders.
                                if (file.name == fileinfo.Name)
                                    allowDeletion = false;
                            }

                            if (allowDeletion)
                            {
                                lock (_lock)
                                {
                                    var name = fileinfo.FullName;
                                    // The Contains check keeps one Deleted entry per path, added
                                    // with isProcessable false before the file is removed.
                                    if (!Global.Contains(name, WatcherChangeTypes.Deleted))
                                        Global.ChangesCollections.Add(new ChangesCollection() { FullName = name, Name = Common.GetLastFolder(fileinfo.Name), Type = WatcherChangeTypes.Deleted, isFile = true, isProcessable = false });

                                    File.Delete(fileinfo.FullName);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are swallowed here, so the returned task still completes normally.
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
            }
        }
    }
}
