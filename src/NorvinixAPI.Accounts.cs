/*
 * Reads the account's folder list with the bearer token from saved settings and saves the first
 * folder's id to settings. Each folder goes to SyncAccount, whose reply picks the name passed to
 * GetfolderId, and its audit data is awaited before the next folder. The static isRunning flag is
 * shared across folders and calls. Any exception ends the loop and is only logged.
 */
using IdentityModel.OidcClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace IxneTra
{
    public static partial class NorvinixAPI
    {
        public static async Task GetFolderId()
        {
            try
            {
                HttpClient client = new HttpClient();
                string url = APIConstants.Account;
                string first_folder_id = string.Empty;
                string authKey = Properties.Settings.Default.authkey;
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authKey);
                HttpResponseMessage response = client.GetAsync(url).Result;
                // When CheckTokenValidity returns true, the method leaves before reading the body,
                // so folderId in settings stays unchanged.
                if(CheckTokenValidity(ref response))
                {
                    return;
                }

                string result = response.Content.ReadAsStringAsync().Result;
                dynamic obj = JsonConvert.DeserializeObject(result);
                // An empty array makes obj[0] throw, which lands in the catch and skips every
                // folder.
                first_folder_id = obj[0].id;
                Properties.Settings.Default.folderId = first_folder_id;
                Properties.Settings.Default.Save();
                foreach (var folder in obj)
                {
                    string folderName = Convert.ToString(folder.name);
                    int folderId = Convert.ToInt32(folder.id);
                    bool sectionsDisabled = Convert.ToString(folder.canGetSections).ToLower().Equals("false");

                    string responseresult = SyncAccount(Convert.ToInt32(folder.id), folderName);
                    if (responseresult.Contains("SAME_NAME_OVERWRITE"))
                    {
                        isRunning = true;
                        // The reply minus its prefix becomes the name, e.g.
                        // "SAME_NAME_OVERWRITE_Sales" gives "Sales".
                        GetfolderId(Convert.ToInt32(folder.id), Convert.ToString(responseresult.Replace("SAME_NAME_OVERWRITE_", "")), sectionsDisabled);
                    }
                    if (responseresult.Contains("CREATED"))
                    {
                        isRunning = true;
                        GetfolderId(Convert.ToInt32(folder.id), folderName, sectionsDisabled);
                    }
                    // Once isRunning is true from an earlier folder or call, a folder whose reply
                    // has neither marker is not passed to GetfolderId.
                    if (!isRunning)
                    {
                        GetfolderId(Convert.ToInt32(folder.id), folderName, sectionsDisabled);
                    }

                    await GetAuditData(Convert.ToInt32(folder.id), folderName, sectionsDisabled);
                }
                isRunning = true;
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
            }

            return;
        }
    }
}
