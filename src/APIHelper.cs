/*
 * Wraps a remote REST service, authenticating every request with a bearer token read from the
 * authkey setting at call time. The listing methods turn JSON into small records: accounts, the
 * sections of an account, and the child folders or files of a parent folder. Generic DELETE, PUT
 * and POST helpers send objects as JSON. Both file-upload entry points run the same four blocking
 * steps in order (create, part, raw PUT of the bytes, complete), and each step must return 200
 * before the next one runs. Every method catches its own exceptions, logs them, and returns an
 * empty or partial list, null, or the exception message.
 */
using IxneTra.Helper;
using IxneTra.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Windows.Forms;
namespace IxneTra
{
    /// <summary>
    /// Holds only static members, and each call builds a new HttpClient, so a changed auth key
    /// takes effect on the very next call.
    /// </summary>
    public class APIHelper
    {
        /// <summary>
        /// Lists the children of parentId, reading the "folders" array of the response when type is
        /// "Folder" and the "files" array otherwise. On any exception it logs and returns whatever
        /// entries it had already collected, so the result can be empty or partial.
        /// </summary>
        public static List<NorvinixInfo> GetNorvinixList(string type, string parentId)
        {
            List<APIHelper.NorvinixInfo> norvinixInfos = new List<APIHelper.NorvinixInfo>();
            // Declared outside the try so the catch can log the raw response body; it stays empty
            // if the request itself threw.
            string Result = "";
            try
            {
                // parentId is appended directly to the Folders constant; no separator is added
                // here.
                string url = APIConstants.Folders + parentId;
                HttpClient httpClient = new HttpClient()
                {
                    DefaultRequestHeaders =
                        {
                            Authorization = new AuthenticationHeaderValue("Bearer",Properties.Settings.Default.authkey)
                        }
                }; HttpResponseMessage response = httpClient.GetAsync(url).Result;
                Result = response.Content.ReadAsStringAsync().Result;
                // The body is parsed before the status is checked, so a 403 body is still walked
                // below; if it has no matching array, the loop throws and ends in the catch.
                dynamic items = JsonConvert.DeserializeObject(Result);
                // A 403 only writes a task-log entry; processing continues with the same body.
                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    dynamic resForbidden = JsonConvert.DeserializeObject(Result);
                    WindowsNotification windowsNotification = new WindowsNotification();
                    VeldefenSyncingLog.DeleteTaskLog("*** FORBIDDEN ACTION -> ***" + Result);
                }
                // The match is case-sensitive: "Folder" selects "folders", while "File", "folder"
                // or any other value selects "files".
                string entity = type == "Folder" ? "folders" : "files";
                foreach (dynamic item in items[entity])
                {
                    string id = Convert.ToString(item["id"]);
                    string Name = Convert.ToString(item["name"]);
                    norvinixInfos.Add(new APIHelper.NorvinixInfo
                    {
                        id = id,
                        Name = Name,
                        Type = type,
                    });
                }

                return norvinixInfos;
            }
            catch (Exception ex)
            {
                // Logs the raw body (possibly empty) with the same prefix as the 403 branch,
                // followed by the exception details.
                VeldefenSyncingLog.DeleteTaskLog("*** FORBIDDEN ACTION -> ***" + Result);
                VeldefenSyncingLog.DeleteTaskLog(Common.GetExceptionDetails(ex));
                return norvinixInfos;
            }
        }

        /// <summary>
        /// Returns an empty list for account "0" without a request, and null on any exception, so
        /// callers must tell null apart from empty. For full accounts every element of the folders
        /// array becomes a section. For partial accounts only downloadable shared folders become
        /// sections, and loose shared files are synced right here as a side effect.
        /// </summary>
        public static List<SectionInfo> GetSectionList(string accountId, bool isPartialAccount, string accountName)
        {
            List<SectionInfo> sectionInfos = new List<SectionInfo>();
            // "0" is treated as "no account", and no request is sent.
            if (accountId == "0")
            {
                return sectionInfos;
            }

            try
            {
                HttpClient httpClient = new HttpClient();
                string url = APIConstants.Accounts + accountId + "/folders";
                if (isPartialAccount)
                {
                    // For partial accounts the whole URL is replaced, with accountId substituted
                    // into the SharedItem format string.
                    url = string.Format(APIConstants.SharedItem, accountId);
                }
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Properties.Settings.Default.authkey);
                HttpResponseMessage response = httpClient.GetAsync(url).Result;
                string Result = response.Content.ReadAsStringAsync().Result;
                // Every request URL and raw body is written to the JSON log, error bodies
                // included.
                VeldefenSyncingLog.JSONLog("RequestURL: " + url + Environment.NewLine + "Result: " + Result);

                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    dynamic resForbidden = JsonConvert.DeserializeObject(Result);
                    WindowsNotification windowsNotification = new WindowsNotification();
                }
                if (!isPartialAccount)
                {
                    dynamic items = JsonConvert.DeserializeObject(Result);
                    // A 403 leaves the list empty on this path. The partial-account branch below
                    // makes no status check and deserializes the body as it is.
                    if (items != null && response.StatusCode != HttpStatusCode.Forbidden)
                    {
                        // The body is expected to be a JSON array whose elements expose id and
                        // name members.
                        foreach (dynamic item in items)
                        {
                            sectionInfos.Add(new APIHelper.SectionInfo
                            {
                                sectionid = Convert.ToString(item.id),
                                sectionName = Convert.ToString(item.name),
                                Type = "section",
                            });
                        }
                    }
                }
                else
                {
                    SharedItems sharedItems = JsonConvert.DeserializeObject<SharedItems>(Result);
                    if (sharedItems != null)
                    {
                        // Folders without canDownload are dropped. A null folders list throws
                        // here, and the method then returns null.
                        foreach (var item in sharedItems.folders)
                        {
                            if (item.permissions.canDownload)
                            {
                                sectionInfos.Add(new APIHelper.SectionInfo
                                {
                                    sectionid = Convert.ToString(item.id),
                                    sectionName = Convert.ToString(item.name),
                                    Type = "section",
                                });
                            }
                        }
                        // Shared files are never returned as sections; they are handed to SyncFile
                        // instead.
                        foreach (var item in sharedItems.files)
                        {
                            // "NA" is the default, so a file with no folderId is always synced
                            // directly. A file whose folderId FolderExist resolves to any other
                            // value is skipped.
                            string fileFolderResult = "NA";
                            if (item.folderId != null)
                                fileFolderResult = Common.FolderExist(item.folderId.ToString(), false);
                            if (fileFolderResult == "NA")
                            {
                                // item.id must fit in Int32, otherwise Convert throws and the
                                // method returns null; files already synced earlier in this loop
                                // stay synced.
                                NorvinixAPI.SyncFile(Convert.ToInt32(item.id), Convert.ToString(item.name), "", accountName, accountId.ToString(), item.permissions.canDownload);
                            }
                        }
                    }
                }
                return sectionInfos;
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
                return null;
            }
        }

        /// <summary>
        /// Returns one record per account in the response array, or null on any exception.
        /// </summary>
        public static List<AccountInfo> GetAccountList()
        {
            List<AccountInfo> accountInfos = new List<AccountInfo>();

            try
            {
                HttpClient httpClient = new HttpClient();

                string url = APIConstants.Account;

                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Properties.Settings.Default.authkey);
                HttpResponseMessage response = httpClient.GetAsync(url).Result;
                string Result = response.Content.ReadAsStringAsync().Result;
                dynamic items = JsonConvert.DeserializeObject(Result);
                // Indexing the first element before the loop means an empty array, or a body that
                // is not an array, throws, so the method returns null rather than an empty list.
                string firstAccountId = items[0].id;
                // A 403 does not stop the loop; the body is processed as usual.
                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    WindowsNotification windowsNotification = new WindowsNotification();
                }

                foreach (dynamic item in items)
                {
                    accountInfos.Add(new APIHelper.AccountInfo
                    {
                        accountId = Convert.ToString(item.id),
                        accountName = Convert.ToString(item.name),
                        isPartialAccount = Convert.ToString(item.canGetSections).ToLower().Equals("false")
                    });
                }

                return accountInfos;
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
                return null;
            }
        }

        /// <summary>
        /// Sends DELETE to the full URL in api. Returns HttpResponseMessage.ToString(), which is a
        /// summary of status and headers rather than the body. On failure it returns the exception
        /// message, so both outcomes come back as plain strings.
        /// </summary>
        public static string DeleteAPI(string api)
        {
            try
            {
                HttpClient httpClient = new HttpClient()
                {
                    DefaultRequestHeaders =
                        {
                            Authorization = new AuthenticationHeaderValue("Bearer",Properties.Settings.Default.authkey)
                        }
                };

                HttpResponseMessage response = httpClient.DeleteAsync(api).Result;

                if(response.StatusCode == HttpStatusCode.Forbidden)
                {
                    // On 403 the body is read and parsed, but nothing from it reaches the return
                    // value.
                    dynamic resForbidden = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result);
                    WindowsNotification windowsNotification = new WindowsNotification();
                }

                return response.ToString();
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
                return ex.Message;
            }
        }

        /// <summary>
        /// Sends obj as the JSON body from NorvinixAPI.AsJson. There are three result shapes: null
        /// on 403, the response summary string for any other status, and the exception message if
        /// the call throws.
        /// </summary>
        public static string PutAPI(string api, object obj)
        {
            try
            {
                HttpClient httpClient = new HttpClient()
                {
                    DefaultRequestHeaders =
                        {
                            Authorization = new AuthenticationHeaderValue("Bearer",Properties.Settings.Default.authkey)
                        }
                };

                HttpResponseMessage response = httpClient.PutAsync(api, NorvinixAPI.AsJson(obj)).Result;
                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    return null;
                }
                return response.ToString();
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
                return ex.Message;
            }
        }

        /// <summary>
        /// Returns the response body for any status, error statuses included, or the exception
        /// message if the call throws.
        /// </summary>
        public static string PostAPI(string api, object obj)
        {
            try
            {
                HttpClient httpClient = new HttpClient()
                {
                    DefaultRequestHeaders =
                        {
                            Authorization = new AuthenticationHeaderValue("Bearer",Properties.Settings.Default.authkey)
                        }
                };

                HttpResponseMessage response = httpClient.PostAsync(api, NorvinixAPI.AsJson(obj)).Result;
                // The body is read once here, before the status check; the 403 branch reads it a
                // second time.
                string message = response.Content.ReadAsStringAsync().Result;
                if(response.StatusCode == HttpStatusCode.Forbidden)
                {
                    dynamic resForbidden = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result);
                    WindowsNotification windowsNotification = new WindowsNotification();
                }
                return message;
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
                return ex.Message;
            }
        }


        /// <summary>
        /// Uploads a local file as a new file in folder FolderId. It returns the body of the
        /// complete step on success, "NA" for skipped files, and the exception message from any
        /// failed step. Callers get a string in every case, so they must look at its content to
        /// tell success apart.
        /// </summary>
        public static string PostAPI(string FolderId, string file)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(file);
                // Returns "NA" without uploading for Office lock files ("~$"), .tmp and .ini
                // files, and files with the Hidden or System attribute, whatever else is set.
                if (fileInfo.FullName.Contains("~$") || fileInfo.Extension == ".tmp" || fileInfo.Extension == ".ini" || fileInfo.Attributes.HasFlag(FileAttributes.Hidden) || fileInfo.Attributes.HasFlag(FileAttributes.System))
                    return "NA";

                // true selects the create body that carries folderId.
                HttpResponseMessage response = CreateRequestPostAPI(FolderId, fileInfo, true);

                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    dynamic resultObj = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result);

                    // uploadId and key from the create response tie the later steps together. The
                    // whole file is sent as part 1, the only part.
                    HttpResponseMessage responsePartUpload = PartRequestPostAPI(fileInfo, Convert.ToString(resultObj.uploadId), Convert.ToString(resultObj.key), 1);

                    if (responsePartUpload != null && responsePartUpload.StatusCode == HttpStatusCode.OK)
                    {
                        dynamic resultObjUpload = JsonConvert.DeserializeObject(responsePartUpload.Content.ReadAsStringAsync().Result);

                        // The bytes go to the URL returned by the part step, through a plain PUT
                        // with no auth header.
                        HttpWebResponse responseUpload = UploadFile(Convert.ToString(resultObjUpload.url), file);

                        if (responseUpload != null && responseUpload.StatusCode == HttpStatusCode.OK)
                        {
                            // Complete reuses uploadId and key from the create response, not from
                            // the part response.
                            HttpResponseMessage httpResponseMessage = CompleteRequestPostAPI(FolderId, fileInfo, Convert.ToString(resultObj.uploadId),
                                                 Convert.ToString(resultObj.key), true);
                            if (httpResponseMessage != null && httpResponseMessage.StatusCode == HttpStatusCode.OK)
                            {
                                return httpResponseMessage.Content.ReadAsStringAsync().Result;
                            }
                            else
                            {
                                // Thrown only to reach the catch below, which logs it and returns
                                // its message.
                                throw new Exception("Error during COMPLETE request for file " + fileInfo.FullName);
                            }
                        }
                        else
                        {
                            throw new Exception("Error during UPLOAD request for file " + fileInfo.FullName + " at URL: " + resultObjUpload.url);
                        }
                    }
                    else
                    {
                        throw new Exception("Error during PART request for file " + fileInfo.FullName);
                    }
                }
                else
                {
                    throw new Exception("Error during CREATE request for file " + fileInfo.FullName);
                }
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
                return ex.Message;
            }
        }

        /// <summary>
        /// Runs the same four steps as the folder upload, but uploads a new version of the existing
        /// file fileId and returns the complete step's body, "NA", or an error message.
        /// </summary>
        public static string PostFileUpdateAPI(string api, string fileId, string file)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(file);
                if (fileInfo.FullName.Contains("~$") || fileInfo.Extension == ".tmp" || fileInfo.Extension == ".ini" || fileInfo.Attributes.HasFlag(FileAttributes.Hidden) || fileInfo.Attributes.HasFlag(FileAttributes.System))
                    return "NA";

                // false selects the create body that carries fileId in place of folderId.
                HttpResponseMessage response = CreateRequestPostAPI(fileId, fileInfo, false);

                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    dynamic resultObj = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result);

                    HttpResponseMessage responsePartUpload = PartRequestPostAPI(fileInfo, Convert.ToString(resultObj.uploadId), Convert.ToString(resultObj.key), 1);

                    if (responsePartUpload != null && responsePartUpload.StatusCode == HttpStatusCode.OK)
                    {
                        dynamic resultObjUpload = JsonConvert.DeserializeObject(responsePartUpload.Content.ReadAsStringAsync().Result);

                        HttpWebResponse responseUpload = UploadFile(Convert.ToString(resultObjUpload.url), file);

                        if (responseUpload != null && responseUpload.StatusCode == HttpStatusCode.OK)
                        {
                            // The complete step also gets false, so it sends fileId to match the
                            // create step.
                            HttpResponseMessage httpResponseMessage = CompleteRequestPostAPI(fileId, fileInfo, Convert.ToString(resultObj.uploadId),
                                                     Convert.ToString(resultObj.key), false);
                            if (httpResponseMessage != null && httpResponseMessage.StatusCode == HttpStatusCode.OK)
                            {
                                return httpResponseMessage.Content.ReadAsStringAsync().Result;
                            }
                            else
                            {
                                throw new Exception("Error during COMPLETE request for file " + fileInfo.FullName);
                            }
                        }
                        else
                        {
                            throw new Exception("Error during UPLOAD request for file " + fileInfo.FullName + " at URL: " + resultObjUpload.url);
                        }
                    }
                    else
                    {
                        throw new Exception("Error during PART request for file " + fileInfo.FullName);
                    }
                }
                else
                {
                    throw new Exception("Error during CREATE request for file " + fileInfo.FullName);
                }
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
                return ex.Message;
            }

        }

        /// <summary>
        /// Sends the create step and returns its response, or null on any exception. ID is parsed
        /// as a folder id when isNewFile is true and as a file id otherwise; a non-numeric ID
        /// throws and gives null.
        /// </summary>
        private static HttpResponseMessage CreateRequestPostAPI(string ID, FileInfo fileInfo, bool isNewFile)
        {
            try
            {
                // Create, part and complete all post to the same UploadNewFileVersion path
                // relative to NorviNixBase. The server tells them apart by the action field in the
                // body.
                using (var httpClient = new HttpClient { BaseAddress = new Uri(APIConstants.NorviNixBase) })
                {
                    httpClient.DefaultRequestHeaders.TryAddWithoutValidation("authorization", "Bearer " + Properties.Settings.Default.authkey);

                    if (isNewFile)
                    {
                        UploadNewFile uploadNewFile = new UploadNewFile
                        {
                            fileName = fileInfo.Name,
                            fileSize = Convert.ToInt32(fileInfo.Length),
                            action = "create",
                            contentType = Common.GetMimeType(fileInfo.FullName),
                            folderId = Convert.ToInt32(ID)
                        };
                        // Returning inside the using blocks disposes the content and the client,
                        // but PostAsync buffers the response body by default, so callers can still
                        // read it afterwards.
                        using (var content = new StringContent(JsonConvert.SerializeObject(uploadNewFile), Encoding.UTF8, "application/json"))
                        {
                            return httpClient.PostAsync(APIConstants.UploadNewFileVersion, content).Result;
                        }
                    }
                    else
                    {
                        UploadNewVersionFile uploadNewVersionFile = new UploadNewVersionFile
                        {
                            fileName = fileInfo.Name,
                            fileSize = Convert.ToInt32(fileInfo.Length),
                            action = "create",
                            contentType = Common.GetMimeType(fileInfo.FullName),
                            fileId = Convert.ToInt32(ID)
                        };
                        using (var content = new StringContent(JsonConvert.SerializeObject(uploadNewVersionFile), Encoding.UTF8, "application/json"))
                        {
                            return httpClient.PostAsync(APIConstants.UploadNewFileVersion, content).Result;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
                return null;
            }
        }

        /// <summary>
        /// Requests the upload URL for one part. contentLength is the full file length, since
        /// callers send the whole file as part 1.
        /// </summary>
        private static HttpResponseMessage PartRequestPostAPI(FileInfo fileInfo, string uploadId, string key, int partNumber)
        {
            try
            {
                using (var httpClient = new HttpClient { BaseAddress = new Uri(APIConstants.NorviNixBase) })
                {
                    httpClient.DefaultRequestHeaders.TryAddWithoutValidation("authorization", "Bearer " + Properties.Settings.Default.authkey);
                    UploadPartFile uploadPartFile = new UploadPartFile
                    {
                        action = "part",
                        contentLength = Convert.ToInt32(fileInfo.Length),
                        partNumber = partNumber,
                        uploadId = uploadId,
                        key = key
                    };

                    using (var content = new StringContent(JsonConvert.SerializeObject(uploadPartFile), Encoding.UTF8, "application/json"))
                    {
                        return httpClient.PostAsync(APIConstants.UploadNewFileVersion, content).Result;
                    }
                }
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
                return null;
            }
        }

        /// <summary>
        /// Sends the complete step, which finalises the upload through the uploadId and key issued
        /// by the create step. ID is a folder id or a file id under the same isNewFile rule as
        /// create.
        /// </summary>
        private static HttpResponseMessage CompleteRequestPostAPI(string ID, FileInfo fileInfo, string uploadId, string key, bool isNewFile)
        {
            try
            {
                using (var httpClient = new HttpClient { BaseAddress = new Uri(APIConstants.NorviNixBase) })
                {
                    httpClient.DefaultRequestHeaders.TryAddWithoutValidation("authorization", "Bearer " + Properties.Settings.Default.authkey);
                    if (isNewFile)
                    {
                        UploadCompleteNewFile uploadCompleteNewFile = new UploadCompleteNewFile
                        {
                            fileName = fileInfo.Name,
                            fileSize = Convert.ToInt32(fileInfo.Length),
                            action = "complete",
                            uploadId = uploadId,
                            key = key,
                            folderId = Convert.ToInt32(ID),
                        };
                        using (var content = new StringContent(JsonConvert.SerializeObject(uploadCompleteNewFile), Encoding.UTF8, "application/json"))
                        {
                            return httpClient.PostAsync(APIConstants.UploadNewFileVersion, content).Result;
                        }
                    }
                    else
                    {
                        UploadCompleteNewVersionFile uploadCompleteNewVersionFile = new UploadCompleteNewVersionFile
                        {
                            fileName = fileInfo.Name,
                            fileSize = Convert.ToInt32(fileInfo.Length),
                            action = "complete",
                            uploadId = uploadId,
                            key = key,
                            fileId = Convert.ToInt32(ID),
                        };
                        using (var content = new StringContent(JsonConvert.SerializeObject(uploadCompleteNewVersionFile), Encoding.UTF8, "application/json"))
                        {
                            return httpClient.PostAsync(APIConstants.UploadNewFileVersion, content).Result;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
                return null;
            }
        }

        /// <summary>
        /// PUTs the file's raw bytes to url and returns the closed response so callers can check
        /// its status. It returns null on any exception.
        /// </summary>
        private static HttpWebResponse UploadFile(string url, string file)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(file);
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                request.Method = "PUT";
                using (Stream requestStream = request.GetRequestStream())
                {
                    // The file is copied in 8000-byte chunks; a 20,000-byte file is read as 8000,
                    // 8000 and 4000 bytes, and the next read returns 0, which ends the loop.
                    var buffer = new byte[8000];
                    // FileShare.ReadWrite lets the file open even while another process has it
                    // open for writing.
                    using (FileStream fileStream = System.IO.File.Open(file, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite))
                    {
                        int bytesRead = 0;
                        while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            requestStream.Write(buffer, 0, bytesRead);
                        }
                    }
                }
                // Closed at once, its status kept: an open response holds the connection, and
                // later requests to the host wait for it.
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                response.Close();
                return response;
            }
            catch (Exception ex)
            {
                // GetResponse throws WebException for error statuses, so a rejected PUT lands
                // here, returns null, and makes the caller report an UPLOAD error.
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
                return null;
            }
        }
        /// <summary>
        /// One child entry from GetNorvinixList; Type repeats the type argument that was passed in.
        /// </summary>
        public class NorvinixInfo
        {
            public string Name { get; set; }
            public string Type { get; set; }
            public string id { get; set; }
        }

        /// <summary>
        /// One section from GetSectionList, where Type is set to "section" in both branches.
        /// </summary>
        public class SectionInfo
        {
            public string sectionName { get; set; }
            public string Type { get; set; }
            public string sectionid { get; set; }
        }

        /// <summary>
        /// One account from GetAccountList; isPartialAccount decides which URL and which parsing
        /// path GetSectionList uses for it.
        /// </summary>
        public class AccountInfo
        {
            public string accountName { get; set; }
            public string accountId { get; set; }
            public bool isPartialAccount { get; set; }
        }
    }
}
