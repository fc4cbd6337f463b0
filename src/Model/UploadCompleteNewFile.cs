/*
 * Fields to finish an upload of a new file into folderId, identified by uploadId and key.
 */
namespace IxneTra.Model
{
    public class UploadCompleteNewFile
    {
        /// <summary>
        /// fileSize is an int, so sizes above 2,147,483,647 bytes cannot be represented here.
        /// </summary>
        public int folderId { get; set; }
        public string action { get; set; }
        public int fileSize { get; set; }
        public string fileName { get; set; }
        public string uploadId { get; set; }
        public string key { get; set; }
    }
}
