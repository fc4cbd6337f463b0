/*
 * Reads the service's request addresses from the APIRequests section of the application
 * configuration into static strings, which are all filled once when the class is first used.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace IxneTra
{
    public static class APIConstants
    {

        /// <summary>
        /// This must stay above the string fields, because static initializers run in text order
        /// and every later field reads from this collection.
        /// </summary>
        public static NameValueCollection APIRequests = ConfigurationManager.GetSection("APIRequests") as NameValueCollection;   


        /// <summary>
        /// Each key must be present in the section, because calling ToString on a missing entry
        /// throws during type initialization.
        /// </summary>
        public static string NorviNixBase = APIRequests["NorviNixBase"].ToString();
        
        public static string UserAuth = APIRequests["UserAuth"].ToString();
        public static string User = APIRequests["User"].ToString();
        public static string Accounts = APIRequests["Accounts"].ToString();
        public static string Account = APIRequests["Account"].ToString();
        public static string Folder = APIRequests["Folder"].ToString();
        public static string Folders = APIRequests["Folders"].ToString();
        public static string UploadNewFileVersion = APIRequests["UploadNewFileVersion"].ToString();
        public static string Files = APIRequests["Files"].ToString();
        public static string Download = APIRequests["Download"].ToString();
        public static string AuditLog = APIRequests["AuditLog"].ToString();
        public static string SharedItem = APIRequests["SharedItem"].ToString();
    }

}
