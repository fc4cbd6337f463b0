using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using IxneTra.DataAccess;
using IxneTra.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Formatting = Newtonsoft.Json.Formatting;

namespace IxneTra
{
    public static partial class NorvinixAPI

    {
        public static OidcClient client;

        /// <summary>
        /// The newest audit entry applied for each account. An account missing here has just been
        /// fully synced, so its next audit read only records the newest entry.
        /// </summary>
        private static readonly Dictionary<int, int> lastAuditIds = new Dictionary<int, int>();

        /// <summary>
        /// Builds the OpenID Connect client for the sign-in service; the browser answers through the
        /// loopback listener on redirectUri.
        /// </summary>
        public static void LoadOidcClient()
        {
            client = new OidcClient(new OidcClientOptions
            {
                Authority = APIConstants.UserAuth,
                ClientId = "IxneTra",
                Scope = "openid profile offline_access",
                RedirectUri = redirectUri,
                Browser = new LoopbackBrowser()
            });
        }

        public static HttpContent AsJson(object obj)
        {
            return new StringContent(JsonConvert.SerializeObject(obj, Formatting.None), Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Makes or adopts the local folder of an account: "CREATED" for a new folder,
        /// "SAME_NAME_OVERWRITE_name" for an unmarked folder of the same name, "EXISTS" for a
        /// folder already marked with the account id.
        /// </summary>
        public static string SyncAccount(int accountId, string TempAccountName)
        {
            try
            {
                if (Common.FolderExist(accountId.ToString(), true) != "NA")
                    return "EXISTS";

                string accountName = Common.ReplaceChars(TempAccountName);
                string path = Path.Combine(Common.GetWorkingDirectory(), @"Norvinix\" + accountName);
                string result = "SAME_NAME_OVERWRITE_" + accountName;
                if (!Directory.Exists(path))
                {
                    CreateLocalFolder(path);
                    result = "CREATED";
                }
                Common.SaveInfo(accountId.ToString(), path, true);
                return result;
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
                return "ERROR";
            }
        }

        public static void GetfolderId(int accountId, string accountName, bool isPartialAccount)
        {
            lock (lastAuditIds)
            {
                lastAuditIds.Remove(accountId);
            }
            RecSyncAccountFolders(accountName, accountId, isPartialAccount).Wait();
        }

        /// <summary>
        /// Creates a folder with its FOLDER_ID marker and syncs its content. A section (empty
        /// section) lies in the account folder; a subfolder is pushed onto currentPath, which
        /// GetFolderContentsAsync pops again when it ends.
        /// </summary>
        public static void SyncFolder(int id, string TempName, string section, string accountName, string accountId, bool canDownload = true)
        {
            try
            {
                if (!canDownload)
                    return;
                string name = Common.ReplaceChars(TempName);
                string acntPath = Common.FolderExist(accountId, true);
                string accountFolder = acntPath == "NA" ? Path.Combine(Common.GetWorkingDirectory(), @"Norvinix\" + Common.ReplaceChars(accountName)) : acntPath;
                string path = Path.Combine(accountFolder, name);
                if (section != "")
                {
                    currentPath += "/" + name;
                    path = Path.Combine(accountFolder, section) + currentPath;
                }
                CreateLocalFolder(path);
                Common.SaveInfo(id.ToString(), path);
                GetFolderContentsAsync(id, 0, accountName, section == "" ? name : section, Convert.ToInt32(accountId)).Wait();
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
            }
        }

        /// <summary>
        /// The client's own folder creation is queued as not processable before the folder is made,
        /// so the watcher does not send it back.
        /// </summary>
        private static void CreateLocalFolder(string path)
        {
            lock (_lock)
            {
                if (Directory.Exists(path))
                    return;
                if (!Global.Contains(path, WatcherChangeTypes.Created))
                    Global.ChangesCollections.Add(new ChangesCollection { FullName = path, Name = Common.GetLastFolder(path), Type = WatcherChangeTypes.Created, isFile = false, isProcessable = false });
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Applies the account's audit entries newer than the last one seen through
        /// Synchronization.DoSync. type + event name the SyncOption.
        /// </summary>
        public static async Task GetAuditData(int accountId, string accountName, bool isPartialAccount)
        {
            try
            {
                int lastId;
                bool isFirstRead;
                lock (lastAuditIds)
                {
                    isFirstRead = !lastAuditIds.TryGetValue(accountId, out lastId);
                }
                HttpResponseMessage response;
                do
                {
                    HttpClient httpClient = new HttpClient();
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Properties.Settings.Default.authkey);
                    response = httpClient.GetAsync(string.Format(APIConstants.AuditLog, accountId, lastId)).Result;
                } while (CheckTokenValidity(ref response));

                string result = await response.Content.ReadAsStringAsync();
                VeldefenSyncingLog.JSONLog("RequestURL: " + string.Format(APIConstants.AuditLog, accountId, lastId) + Environment.NewLine + "Result: " + result);
                List<AuditData> auditList = JsonConvert.DeserializeObject<List<AuditData>>(result);
                foreach (AuditData audit in auditList)
                {
                    if (!isFirstRead)
                    {
                        try
                        {
                            await ApplyAuditData(audit);
                        }
                        catch (Exception ex)
                        {
                            VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
                        }
                    }
                    lastId = Math.Max(lastId, audit.id);
                }
                lock (lastAuditIds)
                {
                    lastAuditIds[accountId] = lastId;
                }
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
            }
        }

        private static async Task ApplyAuditData(AuditData audit)
        {
            SyncOption syncOption;
            string eventName = audit.eventName ?? "";
            if (!Enum.TryParse(audit.type + char.ToUpper(eventName[0]) + eventName.Substring(1), out syncOption))
                return;
            JObject data = audit.data as JObject ?? new JObject();
            string entityId = audit.entityId.ToString();
            if (syncOption == SyncOption.fileMove)
            {
                await Synchronization.DoSync(syncOption, entityId, (string)data["name"], (string)data["source"]?["id"], (string)data["target"]?["id"]);
            }
            else if (syncOption == SyncOption.folderMove)
            {
                await Synchronization.DoSync(syncOption, entityId, JsonConvert.SerializeObject(new { source = data["source"], target = data["target"] }), "0", (string)data["name"]);
            }
            else
            {
                string id = (string)data["id"];
                // The server also lists the files this client uploaded; a file the database
                // already holds, and that is there, is not downloaded again.
                var known = new DataBase().FillFileInformation(id);
                if ((syncOption == SyncOption.folderSubfileNew || syncOption == SyncOption.folderSubfileRestore)
                    && !string.IsNullOrEmpty(known.FileId) && File.Exists(Path.Combine(known.FilePath, known.FileName)))
                    return;
                await Synchronization.DoSync(syncOption, entityId, (string)data["name"], id);
            }
        }

        /// <summary>
        /// Opens the sign-in page in the user's browser and waits on the loopback listener for the
        /// redirect that carries the answer.
        /// </summary>
        private class LoopbackBrowser : IBrowser
        {
            public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
            {
                if (!http.IsListening)
                {
                    if (!http.Prefixes.Contains(redirectUri))
                        http.Prefixes.Add(redirectUri);
                    http.Start();
                }
                try
                {
                    Process.Start(options.StartUrl);
                }
                catch (Exception)
                {
                    Process.Start("xdg-open", "\"" + options.StartUrl + "\"");
                }
                var context = await http.GetContextAsync();
                byte[] page = Encoding.UTF8.GetBytes("<html><body>Norvinix Sync: you are signed in, you can close this window.</body></html>");
                context.Response.ContentType = "text/html";
                context.Response.ContentLength64 = page.Length;
                context.Response.OutputStream.Write(page, 0, page.Length);
                context.Response.OutputStream.Close();
                return new BrowserResult { Response = context.Request.Url.ToString(), ResultType = BrowserResultType.Success };
            }
        }
    }
}
