/*
 * Mirrors one remote Norvinix folder into the local working directory. The folder listing is
 * fetched over HTTP with the saved bearer key, and each child folder and file is handed to
 * SyncFolder and SyncFile with its download permission. Local files are pruned only when the
 * folder has no subfolders. The shared currentPath is trimmed by one folder once a listing has
 * been processed. Errors are logged rather than thrown.
 */
using System;
using System.IO;
using System.Net.Http;
using System.IO.Compression;
using Newtonsoft.Json;
using IxneTra.Properties;
using System.Net;
using System.Windows.Forms;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Linq;



namespace IxneTra
{
    // Exposes methods that allow interacting with Norvinix using HTTP requests
    public static partial class NorvinixAPI
    {
        // Synchronizes the content of a folder based on its Id
        public static async System.Threading.Tasks.Task GetFolderContentsAsync(int folderid, int id, string TempaccountName, string section, int accountId)
        {
            try
            {
                string accountFolderName = Common.ReplaceChars(TempaccountName);
                HttpClient client = new HttpClient();
                string url = string.Empty;
                // A nonzero id takes precedence over folderid; for example, id 0 and folderid 7
                // request APIConstants.Folders + "7".
                if (id != 0)
                {
                    url = APIConstants.Folders + id;
                }
                else
                {
                    url = APIConstants.Folders + folderid;
                }

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Properties.Settings.Default.authkey);
                HttpResponseMessage response = client.GetAsync(url).Result;
                // CheckTokenValidity can replace the response by reference; when it returns true,
                // the method stops before syncing anything or trimming currentPath.
                if (CheckTokenValidity(ref response))
                    return;
                dynamic dynObj = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result);
                // The loop only tests whether the "folders" array has any element; an empty array
                // leaves this true and selects the leaf branch.
                Boolean isLeafFolder = true;
                foreach (var item in dynObj["folders"])
                {
                    isLeafFolder = false;
                }
                if (!isLeafFolder)
                {
                    foreach (var item in dynObj["folders"])
                    {
                        int tempFolderId = item["id"];
                        string tempFolderName = Convert.ToString(item["name"]);
                        var option = JsonConvert.DeserializeObject(Convert.ToString(item["permissions"]));
                        // canDownload defaults to true when permissions are null or lack a
                        // canDownload value.
                        bool canDowload = option != null && option.canDownload != null ? option.canDownload : true;
                        SyncFolder(tempFolderId, tempFolderName, section, accountFolderName, accountId.ToString(), canDowload);
                    }
                    foreach (var fileItem in dynObj["files"])
                    {
                        int fileid = fileItem["id"];
                        string filename = Convert.ToString(fileItem["name"]);
                        var fileoption = JsonConvert.DeserializeObject(Convert.ToString(fileItem["permissions"]));
                        bool filecanDowload = fileoption != null && fileoption.canDownload != null ? fileoption.canDownload : true;
                        SyncFile(fileid, filename, section, accountFolderName, accountId.ToString(), filecanDowload);
                    }
                    // Both branches trim the last folder from currentPath, so it steps back one
                    // level after this folder's listing is processed.
                    currentPath = Common.RemoveLastFolderFromString(currentPath);
                }


                else
                {
                    foreach (var item in dynObj["files"])
                    {
                        int fileid = item["id"];
                        string filename = Convert.ToString(item["name"]);
                        var fileoption = JsonConvert.DeserializeObject(Convert.ToString(item["permissions"]));
                        bool fileDownload = fileoption != null && fileoption.canDownload != null ? fileoption.canDownload : true;

                        SyncFile(fileid, filename, section, accountFolderName, accountId.ToString(), fileDownload);
                    }
                    // The local folder is the working directory, then Norvinix, the account
                    // folder, the section, then currentPath.
                    string pathcur = Path.Combine(Path.Combine(Common.GetWorkingDirectory(), "Norvinix\\" + accountFolderName), section) + "/" + currentPath;
                    if (Directory.Exists(pathcur))
                    {
                        // A ".tmp" file is a download of SyncFile still being written.
                        foreach (string item in (Directory.GetFiles(pathcur).ToList()).Where(x => !x.EndsWith(".ini") && !x.EndsWith(".tmp")))
                        {
                            var allowDeletion = true;
                            FileInfo file = new FileInfo(item);
                            // A local file survives only if a listed file name equals its name
                            // exactly, including case; for example, a local "a.txt" is deleted
                            // when the listing holds only "A.txt".
                            foreach (var fileItem in dynObj["files"])
                            {
                                string filename = Convert.ToString(fileItem["name"]);
                                if (filename == file.Name)
                                    allowDeletion = false;
                            }
                            if (allowDeletion)
                            {
                                File.Delete(file.FullName);
                            }
                        }
                    }
                    currentPath = Common.RemoveLastFolderFromString(currentPath);
                }

            }
            catch (Exception ex)
            {
                // Any failure, including JSON or HTTP errors, is logged here and not rethrown, so
                // callers continue.
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
            }
        }
    }
}
