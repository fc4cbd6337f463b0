/*
 * Fields to finish an upload of a new version of fileId, identified by uploadId and key.
 */
namespace IxneTra.Model
{
    public class UploadCompleteNewVersionFile
    {
        public int fileId { get; set; }
        public string action { get; set; }
        public int fileSize { get; set; }
        public string fileName { get; set; }
        public string uploadId { get; set; }
        public string key { get; set; }
    }
}
