/*
 * Keeps the local Norvinix folder in step with the remote service. SyncFile downloads one file
 * into the account's section folder or deletes the local copy. GetRootDirectories and GetDirectory
 * list remote and local folder names, and CheckOfflineChanges starts a background upload when
 * local items changed after the last sync. Both API requests send the access token stored in
 * Properties.Settings as a Bearer header, and the two token methods refresh it through the OIDC
 * client and save the new tokens back to settings. Each method catches its exceptions, logs them
 * through VeldefenSyncingLog and returns null, 0 or false.
 */
namespace IxneTra
{
    using IxneTra.DataAccess;
    using IxneTra.DataAccess.Model;
    using IdentityModel.OidcClient;
    using IdentityModel.OidcClient.Results;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;

    public static partial class NorvinixAPI
    {
        /// <summary>
        /// Serializes additions to Global.ChangesCollections together with the delete or move they
        /// announce, so the entry is in place before the file system change happens.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// Relative folder below the section. SyncFile reads it when it starts and again in its
        /// catch block, so a change between those two moments makes them build different paths.
        /// </summary>
        private static string currentPath = string.Empty;
        private static bool isRunning = false;
        private static readonly List<string> lstFolders = new List<string>();
        private static readonly List<string> lstFiles = new List<string>();
        private static string redirectUri = $"http://127.0.0.1:7890/";
        public static HttpListener http = new HttpListener();


        /// <summary>
        /// Makes the local copy of remote file id match canDownload. With canDownload false, an
        /// existing local file is deleted; with canDownload true, a missing file is downloaded and
        /// an existing one is left untouched. Being async void, it cannot be awaited and its errors
        /// reach no caller; they are logged in the catch block.
        /// </summary>
        public static async void SyncFile(int id, string TempName, string TempSection, string TempAccountName, string accountId, bool canDownload = true)
        {
            try
            {
                string AccountName = Common.ReplaceChars(TempAccountName);
                string Name = Common.ReplaceChars(TempName);
                string section = Common.ReplaceChars(TempSection);
                string path = currentPath;
                HttpClient client = new HttpClient();

                string wDir = Common.GetWorkingDirectory();
                // When FolderExist returns "NA", the account folder falls back to
                // Norvinix\<AccountName> under the working directory.
                var acntPath = Common.FolderExist(accountId, true);
                
                var accountFolder = acntPath== "NA" ? Path.Combine(wDir, @"Norvinix\" + AccountName) : acntPath;
                // Example: accountFolder C:\W\Norvinix\Acme, section Docs, path "/A" and Name
                // a.txt give C:\W\Norvinix\Acme\Docs//A/a.txt, with mixed and doubled separators.
                if (File.Exists(Path.Combine(accountFolder, section) + "/" + path + "/" + Name))
                {
                    if (!canDownload)
                    {
                        // The Deleted entry, flagged isProcessable = false, is added only if none
                        // exists for the path. Both the entry and File.Delete happen under _lock,
                        // with the entry first.
                        lock (_lock)
                        {
                            string fPath = Path.Combine(accountFolder, section) + "/" + path + "/" + Name;
                            if (!Global.Contains(fPath, WatcherChangeTypes.Deleted))
                                Global.ChangesCollections.Add(new ChangesCollection
                                {
                                    FullName = fPath,
                                    Name = Common.GetLastFolder(Name),
                                    Type = WatcherChangeTypes.Deleted,
                                    isFile = true,
                                    isProcessable = false
                                });
                            File.Delete(fPath);
                        }
                    }
                }
                else if (canDownload)
                {
                    string apiPath = APIConstants.Download + id.ToString();
                    // The token is read from settings at call time, so a token saved by
                    // CheckTokenValidity is used by later downloads. A 401 here is not retried.
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Properties.Settings.Default.authkey);

                    // ResponseHeadersRead returns as soon as the headers arrive, so the body can
                    // be streamed to disk instead of buffered in memory.
                    var response = await client.GetAsync(apiPath, HttpCompletionOption.ResponseHeadersRead);

                    // Only a success status has its body written to disk; a 403 or an error is
                    // skipped without writing anything or recording the file.
                    if (response.IsSuccessStatusCode)
                    {
                        // The body goes to a ".tmp" file first so the final name only appears once
                        // the whole download has been written; a leftover ".tmp" is truncated.
                        using (var outputStream = File.Create(Path.Combine(accountFolder, section) + "/" + path + "/" + Name + ".tmp"))
                        {
                            HttpContent content = new StreamContent(await response.Content.ReadAsStreamAsync());
                            await content.CopyToAsync(outputStream);
                            // The stream is closed before the move because File.Move cannot rename
                            // a file that is still open; the using block's later Dispose then has
                            // nothing left to release.
                            outputStream.Close();
                            lock (_lock)
                            {
                                string fPath = Path.Combine(accountFolder, section) + "/" + path + "/" + Name;
                                // Checks for an entry of any change type on the final path, so no
                                // Renamed entry is added when some change is already pending for
                                // it.
                                if (!Global.Contains(fPath, WatcherChangeTypes.All))
                                    Global.ChangesCollections.Add(new ChangesCollection
                                    {
                                        FullName = fPath,
                                        Name = Common.GetLastFolder(Name),
                                        Type = WatcherChangeTypes.Renamed,
                                        isFile = true,
                                        isProcessable = false
                                    });
                                // If the final file appeared during the download, that copy is
                                // kept and the new .tmp is discarded; File.Move would otherwise
                                // throw because the target exists.
                                if (!File.Exists(Path.Combine(accountFolder, section) + "/" + path + "/" + Name))
                                {
                                    File.Move(Path.Combine(accountFolder, section) + "/" + path + "/" + Name + ".tmp", Path.Combine(accountFolder, section) + "/" + path + "/" + Name);
                                }
                                else
                                {
                                    File.Delete(Path.Combine(accountFolder, section) + "/" + path + "/" + Name + ".tmp");
                                }
                            }
                        }

                        // A database row is written only when FillFileInformation has no FileId
                        // for this id, so downloading the same file again does not add a second
                        // row.
                        DataBase dataBase = new DataBase();
                        var fileIdFromDatabase = dataBase.FillFileInformation(id.ToString()).FileId;
                        if (string.IsNullOrEmpty(fileIdFromDatabase))
                        {
                            var filePath = Path.Combine(accountFolder, section);
                            if (!string.IsNullOrEmpty(path))
                            {
                                // path is appended without a separator, so it is expected to begin
                                // with "/"; its slashes become the system's separator, as in the
                                // paths the folder watcher reports.
                                filePath += path.Replace('/', Path.DirectorySeparatorChar);
                            }
                            dataBase.SaveFile(new FileInformation
                            {
                                FileId = id.ToString(),
                                FileName = Name,
                                FilePath = filePath
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
                // The try-block locals are out of scope here, so the names are cleaned again. This
                // path is always built under the working directory's Norvinix\<AccountName>
                // folder, not under the folder FolderExist may return.
                string AccountName = Common.ReplaceChars(TempAccountName);
                string Name = Common.ReplaceChars(TempName);
                string section = Common.ReplaceChars(TempSection);
                string path = currentPath;
                var filePath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Common.GetWorkingDirectory(), @"Norvinix\" + AccountName), section), path), Name);
                if (Global.Contains(filePath, WatcherChangeTypes.Created))
                    Global.ChangesCollections.Remove(new ChangesCollection
                    {
                        FullName = Path.Combine(filePath, Name),
                        Name = Common.GetLastFolder(Name),
                        Type = WatcherChangeTypes.Created,
                        isFile = true,
                        isProcessable = false
                    });
            }
        }

        /// <summary>
        /// Returns the bare names, not full paths, of the immediate subfolders of path; for
        /// example, C:\W holding C:\W\A and C:\W\B gives ["A", "B"]. A missing or unreadable path
        /// is logged and gives null, so callers must check for null.
        /// </summary>
        private static List<string> GetDirectory(string path)
        {
            try
            {
                List<string> result = new List<string>();
                var directories = Directory.GetDirectories(path);
                foreach (var item in directories)
                {
                    if (item != null)
                    {
                        string dirName = new DirectoryInfo(item).Name;
                        result.Add(dirName);
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
                return null;
            }
        }
        /// <summary>
        /// Fetches the listing for the folderId in settings and returns the names of its folders,
        /// or null after logging any failure.
        /// </summary>
        private static List<string> GetRootDirectories()
        {
            try
            {
                List<string> result;
                HttpResponseMessage response;
                // Each pass builds a new HttpClient carrying the current authkey. On a 401,
                // CheckTokenValidity returns true once it has saved fresh tokens, and the request
                // repeats with the new token. Any other status ends the loop, and that body is
                // parsed as it is.
                do
                {
                    result = new List<string>();
                    string apiPath = APIConstants.Folders + Properties.Settings.Default.folderId.ToString();
                    HttpClient client = new HttpClient();
                    String docPath = Path.Combine(Common.GetWorkingDirectory(), "Norvinix");
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Properties.Settings.Default.authkey);
                    response = client.GetAsync(apiPath).Result;
                } while (CheckTokenValidity(ref response));

                // The body is read as dynamic JSON and its nested collections are visited in
                // order, while type flips after each one, starting at Folder. So the 1st, 3rd and
                // later odd collections supply folder names, and the 2nd, 4th and later even ones
                // are skipped as files.
                dynamic jsonSerializer = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result);
                string type = "Folder";
                foreach (var folders in jsonSerializer)
                    foreach (var items in folders)
                    {
                        foreach (var item in items)
                        {
                            if (type == "Folder")
                            {
                                string directoryName = Convert.ToString(item["name"]);
                                if (directoryName != "")
                                    result.Add(directoryName);
                            }
                        }
                        if (type == "Folder")
                        {
                            type = "File";
                        }
                        else
                        {
                            type = "Folder";
                        }
                    }
                    
                return result;
                
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
                return null;
            }
        }
        
        /// <summary>
        /// Returns 1 when a folder anywhere under Norvinix, or a file directly inside it, has an
        /// access or write time after lastSyncedTime, and starts an upload sync without waiting for
        /// it. Returns 0 when nothing changed or on any error. Files in subfolders are not checked,
        /// because GetFiles reads only the top folder.
        /// </summary>
        public static int CheckOfflineChanges()
        {
            try
            {
                DateTime lastSynced = Properties.Settings.Default.lastSyncedTime;
                string folderPath = Path.Combine(Common.GetWorkingDirectory(), "Norvinix");
                DirectoryInfo workingFolderInfo = new DirectoryInfo(folderPath);
                var modifiedFolders = workingFolderInfo
                                        .GetDirectories("*", SearchOption.AllDirectories)
                                        .Where(o => o.LastAccessTime > lastSynced || o.LastWriteTime > lastSynced).ToList();
                var modifiedFiles = workingFolderInfo.GetFiles().Where(f => f.LastAccessTime > lastSynced || f.LastWriteTime > lastSynced).OrderByDescending(f => f.LastWriteTime);
                if (modifiedFolders.Count>0 || modifiedFiles.Count()>0)
                {
                    SyncHelper syncHelper = new SyncHelper();
                    // IsBackground lets the process exit without waiting for IdleSync to finish.
                    Thread syncThread = new Thread(delegate()
                        {
                            syncHelper.IdleSync(SyncHelper.ActionToPerform.Upload);
                        })
                    { IsBackground = true };
                    syncThread.Start();
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
                return 0;
            }
        }
        /// <summary>
        /// Returns true only when the response is 401 and a refresh with the stored refresh token
        /// yields an access token. Both new tokens are then saved, so the caller can resend its
        /// request. Any other status, a refresh with no access token or an exception gives false.
        /// The response itself is not replaced, despite being passed by ref.
        /// </summary>
        public static bool CheckTokenValidity(ref HttpResponseMessage httpResponseMessage)
        {
            try
            {
                if (httpResponseMessage.StatusCode == HttpStatusCode.Unauthorized)
                {
                    LoadOidcClient();
                    // The refresh is blocked on with .Result because this method is synchronous
                    // and is called from the synchronous loop in GetRootDirectories.
                    var loginResult = client.RefreshTokenAsync(Properties.Settings.Default.refreshToken).Result;
                    if (loginResult.AccessToken != null)
                    {
                        Properties.Settings.Default.authkey = loginResult.AccessToken;
                        Properties.Settings.Default.refreshToken = loginResult.RefreshToken;
                        Properties.Settings.Default.Save();
                        return true;
                    }
                }
            }
            catch(Exception ex)
            {
                VeldefenSyncingLog.ErrorLog("CheckTokenValidity__" + Common.GetExceptionDetails(ex));
            }
            return false;
        }

        /// <summary>
        /// Refreshes the tokens unconditionally, without waiting for a failed request first. True
        /// means new tokens were saved; false means the refresh gave no access token or threw. The
        /// error is logged under the same CheckTokenValidity__ prefix as the synchronous version.
        /// </summary>
        public static async Task<bool> CheckStartupTokenValidity()
        {
            try
            {
                LoadOidcClient();
                var loginResult = await client.RefreshTokenAsync(Properties.Settings.Default.refreshToken);
                if (loginResult.AccessToken != null)
                {
                    Properties.Settings.Default.authkey = loginResult.AccessToken;
                    Properties.Settings.Default.refreshToken = loginResult.RefreshToken;
                    Properties.Settings.Default.Save();
                    return true;
                }
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog("CheckTokenValidity__" + Common.GetExceptionDetails(ex));
            }
            return false;
        }
    }
}
