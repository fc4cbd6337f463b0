/*
 * Plain classes shaped like audit-event JSON, read and written through Newtonsoft.Json. AuditData
 * carries the event name, time, endpoint, acting User and ids, with an untyped data payload. The
 * move classes pair Content items, each an id and a name, as source or file or folder and target.
 * folderList is a flat folder record with a parent id.
 */
using Newtonsoft.Json;

namespace IxneTra.Helper
{
    public class AuditData
    {
        public int id { get; set; }
        public string endpoint { get; set; }
        public User user { get; set; }
        public int accountId { get; set; }
        public string type { get; set; }
        public int entityId { get; set; }
        /// <summary>
        /// "event" is a C# keyword, so the property has a different name and is mapped to the JSON
        /// key explicitly.
        /// </summary>
        [JsonProperty(PropertyName = "event")]
        public string eventName { get; set; }
        public long time { get; set; }
        /// <summary>
        /// Typed as object, so Newtonsoft.Json fills it with a JSON token such as a JObject, not
        /// with one of the classes below.
        /// </summary>
        public object data { get; set; }
    }
    public class User
    {
        public int id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
    }
    public class Content
    {
        public int id { get; set; }
        public string name { get; set; }
    }
    public class FileMove
    {
        public Content source { get; set; }
        public Content target { get; set; }
    }

    public class FileMoveData
    {
        public Content file { get; set; }
        public Content target { get; set; }
    }
    public class FolderMoveData
    {
        public Content folder { get; set; }
        public Content target { get; set; }
    }

    public class folderList
    {
        public int id { get; set; }
        public int parentId { get; set; }
        public int accountId { get; set; }
        public string name { get; set; }
    }
}
